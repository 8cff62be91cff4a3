/*
 * Carries the fields of a UDP connection request and turns them into XML and back: public and
 * private address/port pairs, server address and port, channel type, connection type, conference
 * id and two flags. A sender starts from the constructor's defaults, fills the fields with Init
 * and calls GetXml. GetXml writes the command id, the status and then each field as a second-level
 * element. On the receiving side, InitfromXmlInternal is called with the parsed element and the
 * command id. It reads the same tags back only when that id is the request command, and any other
 * id or any exception leaves a Fail status instead.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    // Udp Connection Req Command is initiated by the client to the server:
    [Serializable]
    public class UdpConnectionReq : BaseMessage<UdpConnectionReq>
    {
        public string _publicIp;
        public int _publicPort;
        public string _privateIp;
        public int _privatePort;
        public bool _twoWayCommunication;
        /// <summary>
        /// Written and read under the X_AUDIO_CHAN_TYPE tag rather than a tag of its own name.
        /// </summary>
        public int _ChannelType;
        /// <summary>
        /// Written and read under the X_SERVERIP tag even though it holds a URL string; the
        /// constructor and Init default it to an empty string.
        /// </summary>
        public string _serverUrl;
        public int _serverPort;
        public UdpConnectionType _connectionType;
        /// <summary>
        /// Decimal rather than int, so it is read back with GetXmlValueDecimal instead of
        /// GetXmlValueInt.
        /// </summary>
        public decimal _conferenceId;
        public bool _bypassSTUNServer;

        public UdpConnectionReq()
        {
            // Anything declared in this CTOR is default setting only, not set after InitFromXML
            CommandId = DraneRenRemoteCmd.UdpConnectionReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _publicIp = "";
            _publicPort = 0;
            _privateIp = "";
            _privatePort = 0;
            _twoWayCommunication = false;
            _ChannelType = 0;
            _serverUrl = "";
            _serverPort = 0;
            _connectionType = UdpConnectionType.P2P;
            _conferenceId = 0;
            _bypassSTUNServer = false;
        }

        /// <summary>
        /// Sets every field at once for an outgoing request. The last five parameters are optional,
        /// so a call with only the first eight gives a P2P connection with an empty server address,
        /// server port 0, conference 0 and STUN not bypassed. The status is always reset to
        /// NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string publicIp, int publicPort, string privateIp, int privatePort, bool twoWayCommunication, int udpChannelType, string serverUrl = "", int serverPort = 0, UdpConnectionType connectionType = UdpConnectionType.P2P, decimal conferenceId = 0, bool bypassSTUNServer = false)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _publicIp = publicIp;
            _publicPort = publicPort;
            _privateIp = privateIp;
            _privatePort = privatePort;
            _twoWayCommunication = twoWayCommunication;
            _ChannelType = udpChannelType;
            _serverUrl = serverUrl;
            _serverPort = serverPort;
            _connectionType = connectionType;
            _conferenceId = conferenceId;
            _bypassSTUNServer = bypassSTUNServer;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Writes the enum's underlying integer, not its name: a member whose value is 2 becomes
        /// "2", which is the form the reader's GetXmlValueInt and cast expect.
        /// </summary>
        private string UdpConnectionType2Str(UdpConnectionType connType)
        {
            return ((int)connType).ToString();
        }

        /// <summary>
        /// Any exception while building or converting the document is swallowed and null is
        /// returned, so callers must check for null before sending.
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
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_TWO_WAY_COMM, _twoWayCommunication);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_AUDIO_CHAN_TYPE, _ChannelType);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_SERVERIP, _serverUrl);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_SERVERPORT, _serverPort);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_CONNECTIONTYPE, UdpConnectionType2Str(_connectionType));
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_CONFERENCEID, _conferenceId);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_BYPASSSTUN, _bypassSTUNServer);
                xmlByteAry = XmlDocument2ByteArray(xDoc);
            }
            catch
            {
                xmlByteAry = null;
            }
            return xmlByteAry;
        }

        /// <summary>
        /// Fills the fields from a received element. The command id is stored first, so it is kept
        /// even when parsing later fails.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.UdpConnectionReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)status;
                    _publicIp = GetXmlValueString(abstracts, X_PUBLICIP);
                    _publicPort = GetXmlValueInt(abstracts, X_PUBLICPORT);
                    _privateIp = GetXmlValueString(abstracts, X_PRIVATEIP);
                    _privatePort = GetXmlValueInt(abstracts, X_PRIVATEPORT);
                    _twoWayCommunication = GetXmlValueBool(abstracts, X_TWO_WAY_COMM);
                    _ChannelType = GetXmlValueInt(abstracts, X_AUDIO_CHAN_TYPE);
                    _serverUrl = GetXmlValueString(abstracts, X_SERVERIP);
                    // For backwards compatibility (just in-case missing this tag for old formatted messages), set to empty if null.
                    _serverUrl = _serverUrl != null ? _serverUrl : "";
                    _serverPort = GetXmlValueInt(abstracts, X_SERVERPORT);
                    // The integer is cast to the enum with no range check, so an unknown number is
                    // kept as an undefined enum value.
                    _connectionType = (UdpConnectionType)GetXmlValueInt(abstracts, X_CONNECTIONTYPE);
                    _conferenceId = GetXmlValueDecimal(abstracts, X_CONFERENCEID);
                    _bypassSTUNServer = GetXmlValueBool(abstracts, X_BYPASSSTUN);
                }
                else
                {
                    // This three-argument call cannot bind to this class's Init, which needs at
                    // least eight arguments, so the inherited Init runs and marks the message Fail
                    // with unknown endpoints.
                    Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A missing or malformed tag ends up here. Only the Fail Init runs, so fields read
                // before the exception keep their new values.
                Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
