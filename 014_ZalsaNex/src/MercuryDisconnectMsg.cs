/*
 * Represents a disconnect notice that has no payload beyond the base message fields. Its JSON form
 * is an empty object and its XML holds only the command id. Parsing XML for a different command,
 * or any error while doing so, resets it to Unknown endpoints and the Fail result.
 */
using System;
using System.Xml;
using ZalsaNex.Utilities;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class MercuryDisconnectMsg : BaseMessage<MercuryDisconnectMsg>
    {
        public MercuryDisconnectMsg()
        {
            //   Base mesage
            CommandId = CapSureRemoteCmd.MercuryDisconnectMsg;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Init sets only the endpoints and leaves StatusResultId untouched.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }

        public override byte[] GetTransportByteStream()
        { return GetByteStream(this); }

        public string GetJSON()
        {
            return
                "{" +
                "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // With nothing of its own to read, the method returns true unless base.InitFromJSON
            // throws.
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {
                retVal = true;
            }
            catch (Exception) { }
            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] retXml = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                // Unlike the other messages, no status element is written, so the status is not
                // carried in XML.
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                retXml = XmlDocument2ByteArray(doc);
            }
            catch
            { retXml = null; }
            return retXml;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only the command id is checked, because a matching message has nothing further
                // to read.
                if (CommandId != CapSureRemoteCmd.MercuryDisconnectMsg)
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
        }
    }
}
