/*
 * Requests a user's attributes by decimal user key, in JSON and XML form. It follows the same
 * cycle as the other messages: Init, then GetJSON, GetXml or GetTransportByteStream, then
 * InitFromJSON or InitfromXmlInternal on receipt. Before Init the key is -1. The JSON member is
 * UserPk with a capital U, and the XML element is the userpk one, which differ from the names the
 * access request uses.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable]
    public class GetUserAttr2Req : BaseMessage<GetUserAttr2Req>
    {
        public GetUserAttr2Req()
        {
            CommandId = CapSureRemoteCmd.GetUserAttr2ReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // If Init is never called, -1 is the key that GetJSON and GetXml send, giving
            // {"UserPk":-1} in JSON.
            userPk = -1;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal pk)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
            this.userPk = pk;
        }
        public decimal userPk;

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        /// <summary>
        /// The member name UserPk has to match what InitFromJSON reads. A key of 15 yields
        /// {"UserPk":15}.
        /// </summary>
        public string GetJSON()
        {
            return "{\"UserPk\":" + userPk + "}";
        }

        /// <summary>
        /// Returns true only when UserPk reads as a decimal. On any exception userPk keeps its
        /// prior value, which may still be -1, and false is returned.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool rs = false;
            try
            {
                dynamic o = json_o;
                userPk = (decimal)o.UserPk;
                rs = true;
            }
            catch (Exception)
            {
            }
            return rs;
        }
        public override byte[] GetXml()
        {
            byte[] myByteStream = null;
            XmlDocument doc = null;
            XmlNode envelopeNode = null;
            try
            {
                CreateInitialXml(ref doc, ref envelopeNode);

                AddXmlElementLevel2(ref doc, ref envelopeNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_STATUS, StatusResultId2Str());
                // The key is handed over as a decimal and read back with GetXmlValueDecimal under
                // the same element name.
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_USERPK, userPk);

                myByteStream = XmlDocument2ByteArray(doc);
            }
            catch
            {
                myByteStream = null;
            }
            return myByteStream;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only this request's command fills the status and key; any other command takes
                // the fallback below.
                if (CommandId == CapSureRemoteCmd.GetUserAttr2ReqCmd)
                {
                    var resultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultId;
                    // If the element is missing or not a decimal, the status read just above stays
                    // in place when the catch runs.
                    userPk = GetXmlValueDecimal(abstracts, X_USERPK);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any read error ends here. It calls the base Init with Unknown endpoints and the
                // Fail result, and leaves userPk untouched.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
