/*
 * Carries the removal of one drawing item, identified by its uid and the uid of its surface. Init
 * sets the endpoints and both ids. GetXml writes them after the command id, and
 * InitfromXmlInternal reads them back when the command id matches. A mismatched command id or any
 * exception resets the message through the inherited three-argument Init with unknown endpoints
 * and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class Signal_DrawRemoveNotif : BaseMessage<Signal_DrawRemoveNotif>
    {
        /// <summary>
        /// uid travels in the X_IDENTIFIER element, the same element name the add and update
        /// messages use for their uid.
        /// </summary>
        public string uid;
        public string surfaceUID;

        // CTOR
        public Signal_DrawRemoveNotif()
        {
            CommandId = CapSureRemoteCmd.Signal_DrawRemoveNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            uid = "";
            surfaceUID = "";
        }

        /// <summary>
        /// Init sets only the endpoints and the two ids. StatusResultId is left as it was, and no
        /// status element is written.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            string _uid,
            string _surfaceUID)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            // Instance data
            uid = _uid;
            surfaceUID = _surfaceUID;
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

                // The item uid is written before the surface uid.
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_IDENTIFIER, uid);
                AddXmlElementLevel2(ref doc, ref commandNode, X_SURFACEUID, surfaceUID);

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

                if (CommandId == CapSureRemoteCmd.Signal_DrawRemoveNotifCmd)
                {
                    // If reading surfaceUID throws, uid already holds its new value when the catch
                    // runs the reset.
                    uid = GetXmlValueString(abstracts, X_IDENTIFIER);
                    surfaceUID = GetXmlValueString(abstracts, X_SURFACEUID);
                }
                else
                {
                    // With a mismatched command id both ids keep their earlier values.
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
