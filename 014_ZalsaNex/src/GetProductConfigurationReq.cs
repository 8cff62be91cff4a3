/*
 * Builds and reads the request that asks for the product configuration. The request carries only
 * its command ID and its endpoints. A new instance starts with Unknown endpoints, and Init sets
 * the real ones. The XML form holds just the command ID, so parsing only checks that the incoming
 * command matches this request.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;


namespace ZalsaNex
{
    [Serializable]
    public class GetProductConfigurationReq : BaseMessage<GetProductConfigurationReq>
    {
        public GetProductConfigurationReq()
            : base()
        {
            CommandId = CapSureRemoteCmd.GetProductConfigurationReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            return "{}";
        }
        /// <summary>
        /// Reads nothing beyond the base fields. Once the base call returns, the result is true,
        /// which matches the empty object that GetJSON writes.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool result = false;

            try
            {
                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }
        public override byte[] GetXml()
        {
            byte[] responseByteArray = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                // If any step of building the document throws, the catch turns it into a null
                // return instead of an exception.
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                responseByteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                responseByteArray = null;
            }
            return responseByteArray;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // A mismatched command keeps the received value in CommandId, then calls the
                // three-argument Init with Unknown endpoints and a Fail result. A parse error does
                // the same through the catch.
                if (CommandId != CapSureRemoteCmd.GetProductConfigurationReqCmd)
                {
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
