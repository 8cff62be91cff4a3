/*
 * Request message that carries the addresses, ports and settings for setting up an audio
 * connection, either point-to-point or through a media server conference. It is written out as a
 * transport byte stream (through the base class), as a hand-built JSON string or as XML, and it is
 * rebuilt from parsed JSON or from XML. The constructor sets defaults, and Init overwrites every
 * field and clears the status. The connect timeout defaults to 7 seconds. The XML reader raises
 * any smaller value to 7, but the JSON reader takes whatever value it is given.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class AudioConnectionReq : BaseMessage<AudioConnectionReq>
    {
        public string _publicIp;
        public int _publicPort;
        public string _privateIp;
        public int _privatePort;
        public bool _twoWayCommunication; // Is this connection 2-way (full duplex)?  true = yes
        public int _ChannelType; // 0 = standard audio for monitor data.

        // For conference connections
        public string _serverUrl;   // Media server.  Used when establishing a conference connection.
        public int _serverPort;     // This is either Media Server IP, port or conference key (DraneRen eConferencing)
        public AudioConnectionType _connectionType; // 0 = Point to point  1 = Media server
        public decimal _conferenceId;         // conferenceId as established in the Signalling server for this group.  Identifies two or more clients participating in the same conference.
        public bool _bypassSTUNServer; // If true, don't use STUN server.  We just have a conferenceKey 
        public int _bufferSize; // Buffer size for the audio messages
        /// <summary>
        /// Seconds allowed for the audio connection to be established; 7 is the default here, in
        /// Init and as the floor in the XML reader.
        /// </summary>
        public int _audioConnectTimeoutSeconds;

        /// <summary>
        /// Strings start as empty rather than null, so GetJSON can pass them to
        /// Uri.EscapeDataString on a fresh object without it throwing ArgumentNullException.
        /// </summary>
        public AudioConnectionReq()
        {
            // The command id is fixed here and Init never changes it, so every instance identifies
            // itself as an audio connection request.
            CommandId = DraneRenRemoteCmd.AudioConnectionReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _publicIp = "";
            _publicPort = 0;
            _privateIp = "";
            _privatePort = 0;
            _twoWayCommunication = false;
            _ChannelType = 0;

            // For conference connections
            _serverUrl = "";
            _serverPort = 0;
            _connectionType = AudioConnectionType.P2P;
            _conferenceId = 0m;
            _bypassSTUNServer = false;
            _bufferSize = 0;
            _audioConnectTimeoutSeconds = 7;

        }


        /// <summary>
        /// Replaces every payload field and both endpoints in one call. The conference parameters
        /// default to the constructor's values, so a point-to-point caller can pass only the first
        /// eight arguments.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string publicIp, int publicPort, string privateIp, int privatePort, bool twoWayCommunication, int udpChannelType,
                         string serverUrl = "", int serverPort = 0, 
                         AudioConnectionType connectionType = AudioConnectionType.P2P, decimal conferenceId = 0m,
                         bool bypassSTUNServer = false, int bufferSize = 0,
                         int ConnectTimeoutSeconds = 7)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _publicIp = publicIp;
            _publicPort = publicPort;
            _privateIp = privateIp;
            _privatePort = privatePort;
            _twoWayCommunication = twoWayCommunication;  
            _ChannelType = udpChannelType;

            // For conference connections
            _serverUrl = serverUrl;   // Media server.  Used when establishing a conference connection.
            _serverPort = serverPort;     // This is either Media Server IP, port or conference key (DraneRen eConferencing)
            _connectionType = connectionType; // 0 = Point to point  1 = Media server
            _conferenceId = conferenceId;         // conferenceId as established in the Signalling server for this group.  Identifies two or more clients participating in the same conference.
            _bypassSTUNServer = bypassSTUNServer; // If true, don't use STUN server.  We just have a conferenceKey 
            _bufferSize = bufferSize;
            _audioConnectTimeoutSeconds = ConnectTimeoutSeconds;

            // Clears any earlier result so the request goes out with no status set.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        
        public string GetJSON()
        {
            int connectionTypeInt = (int)_connectionType;
            // Built separately and spliced in between bypassSTUNServer and connectTimeoutSeconds;
            // the leading comma belongs to this fragment.
            string bufferInfo = ",\"bufferSize\":" + _bufferSize.ToString();
            string message = "{\"" + "publicIp" + "\":\"" + Uri.EscapeDataString(_publicIp) + "\",\"" + "publicPort" + "\":" + _publicPort + ",\"" +
                                           "privateIp" + "\":\"" + Uri.EscapeDataString(_privateIp) + "\",\"" + "privatePort" + "\":" + _privatePort + ",\"" +
                                           "twoWayCommunication" + "\":" + _twoWayCommunication.ToString().ToLower() + ",\"" + "udpChannelType" + "\":" + _ChannelType + ",\"" +
                                           "serverUrl" + "\":\"" + Uri.EscapeDataString(_serverUrl) + "\",\"" + "serverPort" + "\":" + _serverPort + ",\"" +
                                           "connectionType" + "\":" + connectionTypeInt + ",\"" + "conferenceId" + "\":\"" + _conferenceId + "\",\"" +
                                           "bypassSTUNServer" + "\":" + _bypassSTUNServer.ToString().ToLower() + bufferInfo + ",\"" +
                                           "connectTimeoutSeconds" + "\":" + _audioConnectTimeoutSeconds.ToString() + 
                                           "}";
            return message;
        }
        

        /// <summary>
        /// The base fields are read first, then the payload. Any missing required property or
        /// failed cast throws inside the try and the method returns false. Fields assigned before
        /// the failure keep their new values, so a false result can leave the object partly
        /// updated.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool result = false;

            try
            {
                // A null property becomes an empty string before decoding, because
                // UnescapeDataString throws on null.
                _publicIp = Uri.UnescapeDataString((string)json_o.publicIp ?? "");
                _publicPort = (int)json_o.publicPort;
                _privateIp = Uri.UnescapeDataString((string)json_o.privateIp ?? "");
                _privatePort = (int)json_o.privatePort;
                _twoWayCommunication = (bool)json_o.twoWayCommunication;
                _ChannelType = (int)json_o.udpChannelType;
                _serverUrl = Uri.UnescapeDataString((string)json_o.serverUrl ?? "");
                _serverPort = (int)json_o.serverPort;
                _connectionType = (AudioConnectionType)json_o.connectionType;
                // conferenceId must arrive as a string. A null or non-numeric value throws here
                // and the method returns false.
                _conferenceId = decimal.Parse((string)json_o.conferenceId);
                _bypassSTUNServer = (bool)json_o.bypassSTUNServer;
                // bufferSize and connectTimeoutSeconds are optional. When they are absent, the
                // current values (from the constructor or an earlier Init) stay. Unlike the XML
                // path, no minimum timeout is applied.
                if (json_o.bufferSize != null)
                {
                    _bufferSize = json_o.bufferSize;
                }
                if (json_o.connectTimeoutSeconds != null)
                {
                    _audioConnectTimeoutSeconds = json_o.connectTimeoutSeconds;
                }
                result = true;
            }
            catch (Exception) { }

            return result;
        }
        
        /// <summary>
        /// Writes the enum as its underlying integer, the same number GetJSON emits, so
        /// InitfromXmlInternal can read it back with GetXmlValueInt.
        /// </summary>
        private string AudioConnectionType2Str(AudioConnectionType connType)
        {
            return ((int)connType).ToString();
        }

        /// <summary>
        /// Writes the command id and status first, then each payload field under its own element.
        /// Any exception makes the method return null rather than a partial document, so callers
        /// must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] result = null;

            XmlDocument docElements = null;
            XmlNode rootElement = null;

            try
            {
                CreateInitialXml(ref docElements, ref rootElement);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref docElements, ref rootElement, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref docElements, ref rootElement, X_PUBLICIP, _publicIp);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_PUBLICPORT, _publicPort);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_PRIVATEIP, _privateIp);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_PRIVATEPORT, _privatePort);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_TWO_WAY_COMM, _twoWayCommunication);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_AUDIO_CHAN_TYPE, _ChannelType);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_SERVERIP, _serverUrl);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_SERVERPORT, _serverPort);
                // Converted to an integer string rather than the enum name, to match the integer
                // read in InitfromXmlInternal.
                AddXmlElementLevel2(ref docElements, ref rootElement, X_CONNECTIONTYPE, AudioConnectionType2Str(_connectionType));
                AddXmlElementLevel2(ref docElements, ref rootElement, X_CONFERENCEID, _conferenceId);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_BYPASSSTUN, _bypassSTUNServer);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_BUFFERSIZE, _bufferSize);
                AddXmlElementLevel2(ref docElements, ref rootElement, X_CONNECTTIMEOUTSECONDS, _audioConnectTimeoutSeconds);
                result = XmlDocument2ByteArray(docElements);
            }
            catch 
            {
                result = null;
            }
            
            return result;
        }

        /// <summary>
        /// Only fills the payload when the command id passed in is AudioConnectionReqCmd. Any other
        /// id, or any exception while reading, calls Init with Unknown endpoints and a Fail status
        /// instead.
        /// </summary>
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.AudioConnectionReqCmd)
                {
                    int iStatus = GetXmlValueInt(abstracts, X_STATUS);
                    // The stored integer is cast straight to the result enum without any range
                    // check.
                    StatusResultId = (DraneRenRemoteCmdResult)(iStatus);

                    _publicIp = GetXmlValueString(abstracts, X_PUBLICIP);
                    _publicPort = GetXmlValueInt(abstracts, X_PUBLICPORT);
                    _privateIp = GetXmlValueString(abstracts, X_PRIVATEIP);
                    _privatePort = GetXmlValueInt(abstracts, X_PRIVATEPORT);
                    _twoWayCommunication = GetXmlValueBool(abstracts, X_TWO_WAY_COMM);
                    _ChannelType = GetXmlValueInt(abstracts, X_AUDIO_CHAN_TYPE);
                    _serverUrl = GetXmlValueString(abstracts, X_SERVERIP);
                    // A null server address is replaced with an empty string so that a later
                    // GetJSON call can escape it.
                    _serverUrl = _serverUrl ?? "";
                    _serverPort = GetXmlValueInt(abstracts, X_SERVERPORT);
                    _connectionType = (AudioConnectionType)(GetXmlValueInt(abstracts, X_CONNECTIONTYPE));
                    _conferenceId = GetXmlValueDecimal(abstracts, X_CONFERENCEID);
                    _bypassSTUNServer = GetXmlValueBool(abstracts, X_BYPASSSTUN);
                    _bufferSize = GetXmlValueInt(abstracts, X_BUFFERSIZE);
                    _audioConnectTimeoutSeconds = GetXmlValueInt(abstracts, X_CONNECTTIMEOUTSECONDS);
                    // Any timeout under 7 seconds is raised to 7; for example, 3 becomes 7, while
                    // 10 stays 10.
                    if(_audioConnectTimeoutSeconds < 7)
                    {
                        _audioConnectTimeoutSeconds = 7;
                    }
                }
                else
                {
                    // Reached when the command id is wrong; the object is marked as failed instead
                    // of being left holding stale payload data.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception from the XML readers or casts ends here, with the same failed
                // state as a wrong command id.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
