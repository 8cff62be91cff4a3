using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Tells the caller that the Bluetooth vitals device has been disconnected; no payload beyond
    /// the command id and status.
    /// </summary>
    [Serializable]
    public class BTVitalsDeviceDisconnectResp : BaseMessage<BTVitalsDeviceDisconnectResp>
    {
        public BTVitalsDeviceDisconnectResp()
        {
            CommandId = CapSureRemoteCmd.BTVitalsDeviceDisconnectRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            return "{\"Result\":" + (int)StatusResultId + "}";
        }

        public override byte[] GetXml()
        {
            byte[] xmlPacket = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                xmlPacket = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xmlPacket = null;
            }
            return xmlPacket;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.BTVitalsDeviceDisconnectRespCmd)
                {
                    StatusResultId = (CapSureRemoteCmdResult)GetXmlValueInt(abstracts, X_STATUS);
                }
                else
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
