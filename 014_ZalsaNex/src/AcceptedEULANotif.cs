/*
 * Defines a notification message that has no payload of its own beyond its command id, endpoints
 * and status. The constructor fixes the command id and Init sets the two endpoints. The message is
 * sent as a byte stream, as an empty JSON object, or as an XML document holding only the command
 * id and status. Reading XML back restores only the status.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class AcceptedEULANotif : BaseMessage<AcceptedEULANotif>
    {
        public AcceptedEULANotif() : base()
        {
            // InitfromXmlInternal compares the incoming command against this same id to decide
            // whether to accept the document.
            this.CommandId = CapSureRemoteCmd.AcceptedEULANotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public String GetJSON()
        {
            // There is no payload, so the JSON is always "{}".
            string retVal = "{" +
            "}";
            return retVal;
        }

        /// <summary>
        /// Returns true once the base call has run, since no member is read from the JSON here.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {

                retVal = true;
            }
            catch (Exception)
            { }
            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument xmlDocument = null;
            XmlNode root = null;
            try
            {
                // Any exception while building or serializing is caught and yields null, so
                // callers must check for null.
                CreateInitialXml(ref xmlDocument, ref root);
                AddXmlElementLevel2(ref xmlDocument, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDocument, ref root, X_STATUS, StatusResultId2Str());
                retVal = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        override protected void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.AcceptedEULANotifCmd)
                {
                    // The integer is cast straight to the enum, so a value with no named member is
                    // kept as it is.
                    int val_a = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)val_a;
                }
                else
                {
                    // A command other than this notification's own id is handled like a parse
                    // failure: a three-argument Init receives Unknown endpoints and Fail.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }

        }
    }
}
