using System;
using System.Xml;

namespace ZalsaNex
{
    /// <summary>
    /// Asks the hub to connect this station to a callee, given by its full name, address, TCP and
    /// UDP ports and the call connection id (053 MercuryControl sends it; the hub's answer comes as
    /// EnterpriseConnectionRespCmd).
    /// </summary>
    [Serializable]
    public class EnterpriseConnectionReq : BaseMessage<EnterpriseConnectionReq>
    {
        private const string X_CALLEEFQN = "calleeFQN";
        private const string X_CALLCONNECTIONID = "callConnectionId";

        public string _calleeFQN = "";
        public string _calleeIp = "";
        public int _calleeTCPPort;
        public int _calleeUDPPort;
        public string _callConnectionId = "";

        public EnterpriseConnectionReq()
        {
            CommandId = CapSureRemoteCmd.EnterpriseConnectionReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public override byte[] GetTransportByteStream()
        { return GetByteStream(this); }

        public override byte[] GetXml()
        {
            byte[] retXml = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_CALLEEFQN, _calleeFQN);
                AddXmlElementLevel2(ref doc, ref rootNode, X_IPADDRESS, _calleeIp);
                AddXmlElementLevel2(ref doc, ref rootNode, X_TCPSERVERPORT, _calleeTCPPort.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_UDPSERVERPORT, _calleeUDPPort.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_CALLCONNECTIONID, _callConnectionId);
                retXml = XmlDocument2ByteArray(doc);
            }
            catch
            { retXml = null; }
            return retXml;
        }
    }
}
