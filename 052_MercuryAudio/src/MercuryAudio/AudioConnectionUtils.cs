using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using ZalsaNex;
using GMLocalizationLib;
using System.Threading;
using RenviVex;

namespace MercuryAudio
{
    public abstract class AudioConnectionUtils
    {
        protected int GM_TURN_LINK_CODE = 0xDEAF;
        
        //create a 32 char hexadecimal string where all values are zeroed out
        private const string GUID_SEC0 = "00000000";

        private const string GUID_SEC1 = "0000";

        private const string GUID_SEC2 = "0000";


        protected SendToRemoteDelegate _sendRemoteMethod;

        /// <summary>
        /// Static, so the connected flag is shared by every instance of every subclass.
        /// </summary>
        protected static bool _isConnected;        
        protected bool _isTURNConnected;
        public IPEndPoint _DestinationEndPoint;
        public decimal _conferenceId;
        protected Action<string> _logMethod;

        //Our audio socket
        protected Socket _Socket;


        protected bool _isPublicIP_PortValid;
        protected string _publicIP;
        protected int _publicPort;
        protected string _localIP;
        protected int _localPort;
		protected Action<string> _logger;

        protected string _TURNIP;
        protected int _TURNPort;
        protected string _TCPIP;
        protected int _TCPPort;
        protected IPEndPoint TURNserver;
        protected bool _UseProxy;
        protected string _ProxyIP;
        protected int _ProxyPort;

        //Provides a way to convert guid to a decimal and vice versa
        [StructLayout(LayoutKind.Explicit)]
        public struct DecimalGuidConverter
        {
            /// <summary>
            /// Decimal and Guid overlay the same 16 bytes, so writing one field reinterprets those
            /// bytes as the other.
            /// </summary>
            [FieldOffset(0)]
            public Decimal Decimal;
            [FieldOffset(0)]
            public Guid Guid;
        }
        public DecimalGuidConverter _converter;

        protected AudioConnectionType _connectionType;
        protected bool _defeatRollover;

		protected int _audioConnectionTimeoutSeconds;

        //Messages passed to the delegate will be in thier most verbose/serial form
        //that is, we should pass messages complete with XML no matter what protocol is used by this class to communicate
        public delegate void SendToRemoteDelegate(byte[] byData);

        //Same goes for these delegates
        public delegate void OnSuccessDelegate(ZalsaNex.AudioConnectionType connectionType);
        public delegate void OnFailureDelegate(string errorMsg);

        protected AudioConnectionUtils() { }

		public abstract bool EstablishAudioConnection(ApplicationEndpoint sourceEndpoint,
                                                        ApplicationEndpoint destinationEndpoint,
                                                        SendToRemoteDelegate sendRemoteMethod,
                                                        AudioConnectionType connectionType,
                                                        bool bypassSTUNServer,
                                                        out string pIP,
                                                        out int pPort,
                                                        int BufferSize,
                                                        int AudioConnectionTimeoutSeconds);

        public abstract bool DisconnectAudioConnection();

        /// <summary>
        /// Responds to the AudioConnectionResp Message
        /// </summary>
        /// <param name="AudioConnectionResp"></param>
        public abstract void Respond2AudioConnResp(AudioConnectionResp ucResp, OnFailureDelegate OnFailure);


        //
        // Methods used to communicate with the Destination Endpoint
        //
        public abstract void Respond2AudioConnReq(
										AudioConnectionReq ucReq,
                                        string stunSvr,
                                        int stunSvrPort,
                                        SendToRemoteDelegate sendRemoteMethod,
                                        OnSuccessDelegate OnSuccess,
                                        OnFailureDelegate OnFailue,
                                        bool bypassSTUNServer, 
                                        int ConnectTimeout, 
                                        out string pIP, 
                                        out int pPort);


        public bool AudioIsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        /// <summary>
        /// For subclasses which are connection oriented (e.g. TCP) , 
        /// sets the SEND timeout used when writing to the socket
        /// </summary>
        /// <param name="Timeout"></param>
        public void SetSendTimeout(int Timeout)
        {
        }

        public abstract void CloseSocket();

        //
        // Methods brokered through the AudioManager to the audio specific Socket
        //
        public abstract int SendTo(byte[] buffer, int size, SocketFlags socketFlags);
        public abstract bool Poll(int microSeconds, SelectMode mode);
        public abstract int Receive(byte[] buffer, int size, SocketFlags socketFlags);
        public abstract bool VerifyAudioChunk(byte[] buffer);

        //Provides a way to log info
        protected void SendToLog(string msg)
        {
            try
            {
                // Logging failures are swallowed so a faulty log sink cannot break connection
                // setup.
                if (_logMethod != null && msg != null)
                {
                    _logMethod(msg);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Defeat state roll-over for codec2. L
        /// Publicly available since from the UI layer, we want the 
        /// ability to defeat if we have the "Degraded with Codec2" case
        /// set in the main Settings form
        /// </summary>
        public bool DefeatRollover
        {
            set {_defeatRollover = value;}
            get {return _defeatRollover;}
        }


		//
		// Common Helper Methods
		//

		public bool GetPublicIpAndPort(ref Socket _Socket, string stunSvr, int stunSvrPort)
        {            
            bool retVal = false;
            string msg = string.Format("UdpUtils.GetPublicIpAndPort() - entered. stunSvr: {0}, stunSvrPort: {1}",
                stunSvr, stunSvrPort.ToString());
            SendToLog(msg);
            // Cleared up front so a failed or partial lookup never leaves a stale address marked
            // valid.
            _isPublicIP_PortValid = false;
            try
            {
                // With a null socket nothing is sent and the method returns false.
                if (_Socket != null )
                {
                    IPAddress ipAddr;

                    if (isIpAddress(stunSvr))
                    {
                        ipAddr = IPAddress.Parse(stunSvr);
                    }
                    else
                    {
                        IPAddress[] addresses = Dns.GetHostAddresses(stunSvr);
                        // Only the first resolved IPv4 address is tried; a result without one
                        // throws and is caught below.
                        ipAddr = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork);
                    }

                    // IPAddress.Address is obsolete and throws for IPv6 addresses; an IPv6 result
                    // lands in the catch and returns false.
                    IPEndPoint stun = new IPEndPoint(ipAddr.Address, stunSvrPort);

                    byte[] data = ASCIIEncoding.ASCII.GetBytes("msg");

                    // The relay is expected to answer with the sender's address as seen from
                    // outside, in the form "ip:port".
                    _Socket.SendTo(data, (EndPoint)stun);

                    byte[] receive_buffer = new byte[100];

                    // This was taking a mysteriously 2 Sec to return. I hope this is resolved now
                    // It seems to have been DNS related. I'll still set the timeout to be safe.
                    int originalReceiveTimeOut = _Socket.ReceiveTimeout;
                    // Receive blocks for at most two seconds; a timeout throws and the catch
                    // clears the public address.
                    _Socket.ReceiveTimeout = 2000;
                    int received = _Socket.Receive(receive_buffer);
                    // Restored only on success; if Receive throws, the socket keeps the two-second
                    // timeout.
                    _Socket.ReceiveTimeout = originalReceiveTimeOut;

                    string ipdata = "";
                    if (received > 0)
                    {
                        ipdata = Encoding.ASCII.GetString(receive_buffer, 0, received);
                    }

                    if (ipdata != null && ipdata != "")
                    {
                        string[] addr = ipdata.Split(new char[] { ':' });
                        // A reply with any other number of ':' parts, such as an IPv6 address,
                        // leaves the result false without raising.
                        if (addr.Length == 2)
                        {
                            _publicIP = addr[0];
                            // A non-numeric port throws here and is handled by the catch, which
                            // resets the stored address.
                            _publicPort = Convert.ToInt32(addr[1]);

                            _isPublicIP_PortValid = true;

                            string msg2 = string.Format("UdpUtils.GetPublicIpAndPort() - _publicIP: {0}; _publicUdpPort: {1}",
                            _publicIP, _publicPort.ToString());
                            SendToLog(msg2);

                            retVal = true;
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                retVal = false;
                _publicIP = "";
                _publicPort = 0;
                _isPublicIP_PortValid = false;
                SendToLog("UdpUtils.GetPublicIpAndPort() - exception: " + excp.Message);
            }
            SendToLog("UdpUtils.GetPublicIpAndPort() - exiting. gotIpPort: " + retVal.ToString());
            return retVal;
        }

		protected decimal GetUniqueConferenceId()
        {
                Guid convertableGuid = GetConvertableGuid();
                return GuidToDecimal(convertableGuid);
        }

        /// <summary>
        /// Returns a unique guid with 12 of the significant bits zeroed out
        /// This guid can then be safely converted to a decimal and back to a guid
        /// without issue
        /// </summary>
        /// <returns>An instance of a Guid struct</returns>
        protected Guid GetConvertableGuid()
        {
            Guid guid = Guid.NewGuid();
            string tempAsString = guid.ToString();

            string[] sections = tempAsString.Split(new char[] { '-' });

            // The first three groups are forced to zero and only the last two random groups are
            // kept, so ids differ only in those 16 hex digits.
            string tempGuidString = String.Format("{0}-{1}-{2}-{3}-{4}",
                GUID_SEC0, GUID_SEC1, GUID_SEC2, sections[3], sections[4]);

            Guid guidNew = new Guid(tempGuidString);

            return guidNew;
        }

        /// <summary>
        /// Converts a much larger 32-char to a smaller decimal
        /// See http://en.wikipedia.org/wiki/Decimal for math and details.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        protected Decimal GuidToDecimal(Guid guid)
        {
            // The Guid's bytes are read back as a Decimal through the overlaid field;
            // GetConvertableGuid zeroes the first eight bytes so the reinterpreted value stays
            // within this scheme.
            _converter.Guid = guid;
            return _converter.Decimal;
        }

		/// <summary>
        /// Determines whether a given string is an ip address or not (v4 or v6)
        /// </summary>
        /// <param name="addr"></param>
        /// <returns>True, if the given string is in the form of an ip address (v4 or v6)
        /// False otherwise
        /// </returns>
        protected static bool isIpAddress(string addr)
        {
            bool bRet = false;

            IPAddress _addr;
            // Any address that parses, including IPv6, is treated as literal; other strings are
            // resolved through DNS.
            if (IPAddress.TryParse(addr, out _addr))
            {
                switch (_addr.AddressFamily)
                {
                    case AddressFamily.InterNetwork:
                        bRet = true;
                        break;
                    case AddressFamily.InterNetworkV6:
                        bRet = true;
                        break;
                    default:
                        bRet = false;
                        break;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Returns the port number from a given IPEndpoint in string form. e.g. "12.34.56.78:45045"
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        protected int GetPortFromEndPoint(EndPoint ep)
        {
            int port = 0;
            try
            {
                if (ep != null)
                {
                    string epString = ep.ToString();   // e.g. "12.34.56.78:45045"

                    // Splitting on ':' takes the second part, which fits an IPv4 "a.b.c.d:port";
                    // an IPv6 endpoint yields a wrong part and the conversion error falls back to
                    // 0.
                    string[] strAry = epString.Split(new char[] { ':' });

                    port = Convert.ToInt32(strAry[1]);
                }
            }
            catch
            {
                // Any parse failure reports port 0 rather than throwing.
                port = 0;
            }
            return port;
        }

        protected void c_ConnectedAsync(object sender, AsyncConnectionResult r)
        {
            Logger.Instance.log(LogMsgSource.RenviVex, "c_ConnectedAsync() - " + r.ToString());
        }

        protected void c_DroppedConnection(object sender, EventArgs e)
        {
            Logger.Instance.log(LogMsgSource.RenviVex, "c_DroppedConnection() - Disconnected");
        }

        public static bool TestTURN(string IP, int Port)
        {
            // Always returns false; no connection is attempted.
            bool retValue = false;

            return retValue;
        }
    }
}
