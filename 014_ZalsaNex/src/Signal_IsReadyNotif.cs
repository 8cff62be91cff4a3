/*
 * Carries no payload: this ready signal consists only of its command id and endpoints. Init sets
 * the endpoints. GetXml writes an XML body holding just the command id element and returns null if
 * building fails. InitfromXmlInternal stores the incoming command id and, only when it does not
 * match, resets through the inherited three-argument Init with unknown endpoints and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class Signal_IsReadyNotif : BaseMessage<Signal_IsReadyNotif>
    {
        // CTOR
        public Signal_IsReadyNotif()
        {
            CommandId = CapSureRemoteCmd.Signal_IsReadyNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// This two-argument overload sets only the endpoints and leaves StatusResultId untouched.
        /// The resets below go to the inherited three-argument overload instead.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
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

                // The command id is the only element added beneath the command node.
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());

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

                // With a matching command id there is no payload to read, so only CommandId
                // changes.
                if (CommandId == CapSureRemoteCmd.Signal_IsReadyNotifCmd)
                {
                    // Nothing to do here.
                }
                else
                {
                    // A mismatched command id still stays stored in CommandId before the reset
                    // runs.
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
