/*
 * Carries the request for a concurrent audio connection: public and private endpoint addresses,
 * optional UDP and TCP server addresses, a conference id, a buffer size and a connection timeout.
 * The same fields can be written and read as escaped JSON text or as a flat XML message, and
 * GetTransportByteStream passes the whole object to the base class's GetByteStream. A typical
 * sender constructs the object, calls Init, and then serializes it. A receiver fills an instance
 * through InitFromJSON or InitfromXmlInternal.
 */
using System;
using System.Xml;
using System.Xml.Linq;


namespace ZalsaNex
{
    /// <summary>ConcurrentAudio connection request cmd class</summary>
    [Serializable]
    public class ConcurrentAudioConnectionReq : BaseMessage<ConcurrentAudioConnectionReq>
    {
        public string _publicIp;
        public int _publicPort;
        public string _privateIp;
        public int _privatePort;
        public string _udpServerUrl;
        public int _udpServerPort;
        public string _tcpServerUrl;
        public int _tcpServerPort;
        /// <summary>
        /// Written to JSON as a quoted string, not a number, so that InitFromJSON can read it back
        /// with decimal.Parse.
        /// </summary>
        public decimal _conferenceId;
        public int _bufferSize;
        /// <summary>
        /// Seven seconds is both the default and, on the XML path, the lowest value accepted.
        /// </summary>
        public int _audioConnectTimeoutSeconds;
        /// <summary>
        /// Only the command id is fixed here; endpoints default to Unknown, text fields to empty
        /// strings and numbers to zero, except the timeout.
        /// </summary>
        public ConcurrentAudioConnectionReq()
        {
            CommandId = DraneRenRemoteCmd.ConcurrentAudioConnectionReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _publicIp = "";
            _publicPort = 0;
            _privateIp = "";
            _privatePort = 0;
            _udpServerUrl = "";
            _udpServerPort = 0;
            _tcpServerUrl = "";
            _tcpServerPort = 0;
            _conferenceId = 0;
            _bufferSize = 0;
            _audioConnectTimeoutSeconds = 7;
        }

        /// <summary>
        /// Fills every field in one call; the trailing parameters are optional for callers that
        /// have no relay servers. The status is reset to NoStatus, and CommandId keeps the value
        /// set by the constructor.
        /// </summary>
        public void Init(
          ApplicationEndpoint sourceEndpoint,
          ApplicationEndpoint destinationEndpoint,
          string publicIp,
          int publicPort,
          string privateIp,
          int privatePort, string udpServerUrl = "", int udpServerPort = 0, string tcpServerUrl = "", int tcpServerPort = 0, decimal conferenceId = 0, int bufferSize = 0, int ConnectTimeoutSeconds = 7)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _publicIp = publicIp;
            _publicPort = publicPort;
            _privateIp = privateIp;
            _privatePort = privatePort;
            _udpServerUrl = udpServerUrl;
            _udpServerPort = udpServerPort;
            _tcpServerUrl = tcpServerUrl;
            _tcpServerPort = tcpServerPort;
            _conferenceId = conferenceId;
            _bufferSize = bufferSize;
            _audioConnectTimeoutSeconds = ConnectTimeoutSeconds;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream() => GetByteStream(this);

        /// <summary>Retrieves the cmd body as json text</summary>
        /// <returns>json text</returns>
        public string GetJSON() => "{\"publicIp\":\"" + Uri.EscapeDataString(_publicIp) + "\",\"publicPort\":" + (object)_publicPort + ",\"privateIp\":\"" + Uri.EscapeDataString(_privateIp) + "\",\"privatePort\":" + (object)_privatePort + ",\"udpServerUrl\":\"" + Uri.EscapeDataString(_udpServerUrl) + "\",\"udpServerPort\":" + (object)_udpServerPort + ",\"tcpServerUrl\":\"" + Uri.EscapeDataString(_tcpServerUrl) + "\",\"tcpServerPort\":" + (object)_tcpServerPort + ",\"conferenceId\":\"" + (object)_conferenceId + "\",\"bufferSize\":" + _bufferSize.ToString() + ",\"connectTimeoutSeconds\":" + _audioConnectTimeoutSeconds.ToString() + "}";

        /// <summary>Extracts the cmd body from the json object</summary>
        /// <param name="json_o">json object</param>
        /// <returns>true if call convertion succeeds</returns>
        public override bool InitFromJSON(object json_o)
        {
            // Base fields are read first; the result of that call does not affect the returned
            // flag.
            base.InitFromJSON(json_o);
            var flag = false;
            try
            {
                dynamic json = json_o;
                // A missing text value becomes an empty string before unescaping, so "a%20b" reads
                // back as "a b" and an absent value reads back as "".
                _publicIp = Uri.UnescapeDataString((string)json.publicIp ?? "");
                _publicPort = (int)json.publicPort;
                _privateIp = Uri.UnescapeDataString((string)json.privateIp ?? "");
                _privatePort = (int)json.privatePort;
                _udpServerUrl = Uri.UnescapeDataString((string)json.udpServerUrl ?? "");
                _udpServerPort = (int)json.udpServerPort;
                _tcpServerUrl = Uri.UnescapeDataString((string)json.tcpServerUrl ?? "");
                _tcpServerPort = (int)json.tcpServerPort;
                // Expects the quoted form written by GetJSON, such as "12345"; text that does not
                // parse throws and makes the method return false.
                _conferenceId = decimal.Parse((string)json.conferenceId);
                // These two keys are optional; when absent, the current values stay, which on a
                // fresh instance are 0 and 7.
                if (json.bufferSize != null)
                    _bufferSize = json.bufferSize;
                if (json.connectTimeoutSeconds != null)
                    _audioConnectTimeoutSeconds = json.connectTimeoutSeconds;

                // Reached only if every read above succeeded. Any exception skips it and leaves
                // the fields already assigned in place, so a false result can leave the object
                // partly updated.
                flag = true;
            }
            catch (Exception)
            {
            }

            return flag;
        }

        /// <summary>Retrieves the entire message as a byteArray based on the xml document structure</summary>
        /// <returns>byteArray representation of the entire xml message</returns>
        public override byte[] GetXml()
        {
            // Both values are created by CreateInitialXml and passed by reference to each
            // AddXmlElementLevel2 call so elements are appended under the same parent.
            XmlDocument doc = null;
            XmlNode parentNode = null;
            try
            {
                CreateInitialXml(ref doc, ref parentNode);
                AddXmlElementLevel2(ref doc, ref parentNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref parentNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref parentNode, X_PUBLICIP, _publicIp);
                AddXmlElementLevel2(ref doc, ref parentNode, X_PUBLICPORT, _publicPort);
                AddXmlElementLevel2(ref doc, ref parentNode, X_PRIVATEIP, _privateIp);
                AddXmlElementLevel2(ref doc, ref parentNode, X_PRIVATEPORT, _privatePort);
                AddXmlElementLevel2(ref doc, ref parentNode, X_UDPSERVERIP, _udpServerUrl);
                AddXmlElementLevel2(ref doc, ref parentNode, X_UDPSERVERPORT, _udpServerPort);
                AddXmlElementLevel2(ref doc, ref parentNode, X_TCPSERVERIP, _tcpServerUrl);
                AddXmlElementLevel2(ref doc, ref parentNode, X_TCPSERVERPORT, _tcpServerPort);
                AddXmlElementLevel2(ref doc, ref parentNode, X_CONFERENCEID, _conferenceId);
                AddXmlElementLevel2(ref doc, ref parentNode, X_BUFFERSIZE, _bufferSize);
                AddXmlElementLevel2(ref doc, ref parentNode, X_CONNECTTIMEOUTSECONDS, _audioConnectTimeoutSeconds);

                return XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building the document yields null instead of a byte array, so
                // callers must check for it.
                return null;
            }
        }

        /// <summary>Extracts command body from xml general command message</summary>
        /// <param name="abstracts">xml command element</param>
        /// <param name="cmd">command</param>
         protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Fields are read only when the command id matches this class; any other id is
                // treated as a failed message.
                if (CommandId == DraneRenRemoteCmd.ConcurrentAudioConnectionReqCmd)
                {
                    int s = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)s;
                    _publicIp = GetXmlValueString(abstracts, X_PUBLICIP);
                    _publicPort = GetXmlValueInt(abstracts, X_PUBLICPORT);
                    _privateIp = GetXmlValueString(abstracts, X_PRIVATEIP);
                    _privatePort = GetXmlValueInt(abstracts, X_PRIVATEPORT);
                    _udpServerUrl = GetXmlValueString(abstracts, X_UDPSERVERIP);
                    // Missing server addresses are turned into empty strings, matching the
                    // constructor defaults.
                    _udpServerUrl = _udpServerUrl != null ? _udpServerUrl : "";
                    _udpServerPort = GetXmlValueInt(abstracts, X_UDPSERVERPORT);
                    _tcpServerUrl = GetXmlValueString(abstracts, X_TCPSERVERIP);
                    _tcpServerUrl = _tcpServerUrl != null ? _tcpServerUrl : "";
                    _tcpServerPort = GetXmlValueInt(abstracts, X_TCPSERVERPORT);
                    _conferenceId = GetXmlValueDecimal(abstracts, X_CONFERENCEID);
                    _bufferSize = GetXmlValueInt(abstracts, X_BUFFERSIZE);
                    _audioConnectTimeoutSeconds = GetXmlValueInt(abstracts, X_CONNECTTIMEOUTSECONDS);
                    // Enforces a floor of seven seconds: a received value of 3 becomes 7, while 10
                    // is kept.
                    if (_audioConnectTimeoutSeconds < 7)
                    {
                        _audioConnectTimeoutSeconds = 7;
                    }
                }
                else
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
            catch
            {
                // Any exception during reading also marks the message as failed with unknown
                // endpoints rather than letting the error escape.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }

    }
}
