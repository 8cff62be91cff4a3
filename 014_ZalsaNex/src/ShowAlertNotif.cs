/*
 * Carries two text lines for the show-alert notification. Init sets both lines and resets the
 * status to NoStatus. GetXml writes the command id, the status and the two messages as separate
 * elements, and a failure while building returns null. InitfromXmlInternal reads the status and
 * then both messages when the command id matches. A mismatched command id or any exception resets
 * the message through the inherited three-argument Init with unknown endpoints and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ShowAlertNotif : BaseMessage<ShowAlertNotif>
    {
        /// <summary>
        /// Both lines start as empty strings and travel as separate XML elements, Message1 first
        /// and then Message2.
        /// </summary>
        public string _Message1;
        public string _Message2;

        // CTOR
        public ShowAlertNotif()
        {
            CommandId = CapSureRemoteCmd.ShowAlertNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _Message1 = "";
            _Message2 = "";
        }

        /// <summary>
        /// Init stores both strings without checks; a null message is passed on to
        /// AddXmlElementLevel2 unchanged.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            string Message1, string Message2)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            // Instance data
            _Message1 = Message1;
            _Message2 = Message2;

            // A notification built through Init therefore always sends NoStatus in its status
            // element.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;

            // create root
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                // Message1 and Message2 are added in that order after the command id and the
                // status.
                AddXmlElementLevel2(ref doc, ref commandNode, X_MESSAGE1, _Message1);
                AddXmlElementLevel2(ref doc, ref commandNode, X_MESSAGE2, _Message2);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            } // end try-catch

            // done.
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ShowAlertNotifCmd)
                {
                    int resultType = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultType;

                    // Each message is read by its own element name, so one missing message does
                    // not shift the other into its field.
                    _Message1 = GetXmlValueString(abstracts, X_MESSAGE1);
                    _Message2 = GetXmlValueString(abstracts, X_MESSAGE2);
                }
                else
                {
                    // With a mismatched command id both messages keep their earlier values.
                    this.Init(ApplicationEndpoint.Unknown, 
                        ApplicationEndpoint.Unknown, 
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, 
                    ApplicationEndpoint.Unknown, 
                    CapSureRemoteCmdResult.Fail);
            } // end try-catch
        } // end InitfromXml
    }
}
