/*
 * Defines the reply to a group-add request; apart from the endpoints, its only content is a result
 * status. Init sets the endpoints and status together. The status is then sent as the Result
 * number in JSON or as the status element in XML, and read back the same way.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class AddGroupResp : BaseMessage<AddGroupResp>
    {
        public AddGroupResp() : base()
        {
            this.CommandId = CapSureRemoteCmd.AddGroupRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The enum goes out as its underlying integer, so a status with value 2 produces
            // {"Result":2}.
            int eVal = (int)this.StatusResultId;
            string retVal = "{" +
                "\"Result\":" + eVal +
            "}";
            return retVal;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {
                dynamic json = json_o;
                // A missing or unconvertible Result throws, is caught, and returns false with the
                // status left as it was after the base call.
                this.StatusResultId = (CapSureRemoteCmdResult)json.Result;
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
                // Any failure while building returns null instead of a partial document.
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
                if (this.CommandId == CapSureRemoteCmd.AddGroupRespCmd)
                {
                    int val_a = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)val_a;
                }
                else
                {
                    // On a different command id, or on a failure reading the status, this class's
                    // own Init resets both endpoints to Unknown and the status to Fail. CommandId
                    // keeps the received value.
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
