/*
 * Carries the reply to a UDP connection request and turns it into XML and back: the status, public
 * and private address/port pairs, channel type and connection type. Unlike the request's Init,
 * this Init takes the status as an argument, so whoever answers sets the result explicitly. GetXml
 * writes the command id, the status and then each field as second-level elements.
 * InitfromXmlInternal reads the same tags back only when the command id is the response command,
 * and otherwise marks the message Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class UdpConnectionResp : BaseMessage<UdpConnectionResp>
    {
        public string _publicIp;
        public int _publicPort;
        public string _privateIp;
        public int _privatePort;
        /// <summary>
        /// Uses the same X_AUDIO_CHAN_TYPE tag as the request's channel-type field, so both
        /// messages share that element name.
        /// </summary>
        public int _udpChannelType;
        public UdpConnectionType _connectionType;

        public UdpConnectionResp()
        {
            // Anything declared in this CTOR is default setting only, not set after InitFromXML
            CommandId = DraneRenRemoteCmd.UdpConnectionRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _publicIp = "";
            _publicPort = 0;
            _privateIp = "";
            _privatePort = 0;
            _udpChannelType = 0;
            _connectionType = UdpConnectionType.P2P;
        }

        /// <summary>
        /// The connection type defaults to P2P. No server address, conference id or STUN flag is
        /// carried in a response.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId, string publicIp, int publicPort, string privateIp, int privatePort, int udpChannelType, UdpConnectionType connectionType = UdpConnectionType.P2P)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _publicIp = publicIp;
            _publicPort = publicPort;
            _privateIp = privateIp;
            _privatePort = privatePort;
            _udpChannelType = udpChannelType;
            _connectionType = connectionType;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Same mapping as in the request: the enum's underlying integer as text, which is read
        /// back with GetXmlValueInt and a cast.
        /// </summary>
        private string UdpConnectionType2Str(UdpConnectionType connType)
        {
            return ((int)connType).ToString();
        }

        /// <summary>
        /// Returns null instead of throwing when building or converting the document fails.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xmlByteAry = null;
            XmlDocument xDoc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref xDoc, ref rootNode);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_PUBLICIP, _publicIp);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_PUBLICPORT, _publicPort);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_PRIVATEIP, _privateIp);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_PRIVATEPORT, _privatePort);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_AUDIO_CHAN_TYPE, _udpChannelType);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_CONNECTIONTYPE, UdpConnectionType2Str(_connectionType));
                xmlByteAry = XmlDocument2ByteArray(xDoc);
            }
            catch
            {
                xmlByteAry = null;
            }
            return xmlByteAry;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only an element passed with the response command id is parsed; any other id goes
                // to the Fail path.
                if (CommandId == DraneRenRemoteCmd.UdpConnectionRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)status;
                    // Unlike the request's server address, these strings get no null replacement,
                    // so a missing tag leaves whatever GetXmlValueString returns.
                    _publicIp = GetXmlValueString(abstracts, X_PUBLICIP);
                    _publicPort = GetXmlValueInt(abstracts, X_PUBLICPORT);
                    _privateIp = GetXmlValueString(abstracts, X_PRIVATEIP);
                    _privatePort = GetXmlValueInt(abstracts, X_PRIVATEPORT);
                    _udpChannelType = GetXmlValueInt(abstracts, X_AUDIO_CHAN_TYPE);
                    _connectionType = (UdpConnectionType)GetXmlValueInt(abstracts, X_CONNECTIONTYPE);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception while reading marks the message Fail through the inherited
                // three-argument Init, and fields read before the exception keep their values.
                Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
