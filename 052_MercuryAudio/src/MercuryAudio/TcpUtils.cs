/*
 * Sets up and runs a TCP audio link that travels through a TURN relay client instead of a direct
 * socket. On the caller side, EstablishAudioConnection resolves the relay and sends an XML
 * connection request through the supplied send delegate. When the peer's response arrives,
 * Respond2AudioConnResp connects to the relay and repeats a 16-byte "GM Tcp connected" handshake
 * until TcpIsConnected sets `_isConnected` or time runs out. On the callee side,
 * Respond2AudioConnReq answers the request, joins the same conference on the relay and waits for
 * that handshake before confirming with an AudioConnectionEstabMsg. Relay messages land in
 * IncomingQueue through the handler passed at connect time; SendTo, Receive and Poll wrap, unwrap
 * and wait on that queue, standing in for socket calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using ZalsaNex;

using RenviVex;
using ISteth;


namespace MercuryAudio
{
    /// <summary>
    /// Overrides the socket-style members of AudioConnectionUtils so callers can send, receive and
    /// poll as if on a socket while traffic goes through `_TCPTURNClient`.
    /// </summary>
    public class TcpUtils : AudioConnectionUtils
    {
        /// <summary>
        /// Created fresh by every ConnectToTURNServer call; SendTo uses it directly, so a relay
        /// connection must exist before any send.
        /// </summary>
        private TCPTURNClient _TCPTURNClient;   //For both TCP and TLS 
        /// <summary>
        /// Filled from the relay client's message callback and drained by Receive; every access in
        /// the handlers and Receive locks it.
        /// </summary>
        private Queue<byte[]> IncomingQueue = new Queue<byte[]>();

        /// <summary>
        /// Only stores settings; nothing connects here. The TCP relay address and port are what the
        /// connect paths use, while the UDP pair is only stored.
        /// </summary>
        public TcpUtils(Action<string> logMethod,
                        string localIP,
                        Action<string> LogFunc,
                        string TURNIP_UDP,
                        int TURNPort_UDP,
                        string TURNIP_TCP,
                        int TURNPort_TCP,
                        bool UseProxy,
                        string ProxyIP,
                        int ProxyPort,
                        bool DefeatRollover,
                        int port = 0)
        {
            _logMethod = logMethod;
            _localIP = localIP;
            _publicIP = "";
            _publicPort = 0;
            _isPublicIP_PortValid = false;
            _DestinationEndPoint = null;

            _isConnected = false;
            _isTURNConnected = false;

            _localPort = port;

            _logger = LogFunc;
            _TURNIP = TURNIP_UDP;
            _TURNPort = TURNPort_UDP;

            _TCPIP = TURNIP_TCP;
            _TCPPort = TURNPort_TCP;
            _UseProxy = UseProxy;
            _ProxyIP = ProxyIP;
            _ProxyPort = ProxyPort;
            _defeatRollover = DefeatRollover;
        }

        //
        //=== Caller end establish tcp connection
        // callback is sendUcRemoteMsg_X (for XML)
        //

        public override bool EstablishAudioConnection(ApplicationEndpoint sourceEndpoint, 
                                                      ApplicationEndpoint destinationEndpoint, 
                                                      SendToRemoteDelegate sendRemoteMethod, 
                                                      AudioConnectionType connectionType, 
                                                      bool bypassSTUNServer, 
                                                      out string pIP, 
                                                      out int pPort,
                                                      int BufferSize,
                                                      int AudioConnectionTimeoutSeconds)
        {
            pIP = "";
            pPort = -1;
            _sendRemoteMethod = sendRemoteMethod;

            bool ret = false;
            _connectionType = connectionType;
            _audioConnectionTimeoutSeconds = AudioConnectionTimeoutSeconds;

            string DebugString = string.Format("TcpUtils.EstablishAudioConnection() - entered. connectionType: {0}, bypassSTUNServer: {1}", connectionType.ToString(), bypassSTUNServer.ToString());
            SendToLog(DebugString);

            // Drops any socket left from an earlier attempt before a new request is built.
            CloseSocket();

            try
            {
                // With no discovered public address the local address and port are advertised
                // instead, so the check below fails only when `_localIP` is empty.
                if (_publicIP == "")
                {
                    _publicIP = _localIP;
                    _publicPort = _localPort;
                }

                pIP = _publicIP;
                pPort = _publicPort;

                if (_publicIP != "")
                {
                    _conferenceId = GetUniqueConferenceId();

                    IPAddress turnIp;

                    try
                    {
                        // A literal address is parsed directly; otherwise the first address DNS
                        // returns is used.
                        if (isIpAddress(_TCPIP))
                        {
                            turnIp = IPAddress.Parse(_TCPIP);
                        }
                        else
                        {
                            IPAddress[] addresslist = System.Net.Dns.GetHostAddresses(_TCPIP);
                            turnIp = addresslist[0];
                        }
                        TURNserver = new IPEndPoint(turnIp, _TCPPort);
                    }
                    catch
                    {
                        // A resolve failure returns false and leaves TURNserver null, which also
                        // stops Respond2AudioConnResp from connecting to the relay later.
                        TURNserver = null;
                        return (false);
                    }

                    SendToLog("TcpUtils.EstablishAudioConnection() - sendingConnectionReq");

                    string debugStr = string.Format("\t_publicIP: {0}, _publicPort: {1}, _localIP: {2}, _localTcpPort: {3}, stunSvr: {4}, stunSvrPort: {5}, connectionType: {6}, _conferenceId: {7}", _publicIP, _publicPort.ToString(), _localIP, _localPort.ToString(), _TCPIP, _TCPPort.ToString(), connectionType.ToString(), _conferenceId.ToString());
                    SendToLog(debugStr);

                    ZalsaNex.AudioConnectionReq ucReq = new ZalsaNex.AudioConnectionReq();
                    ucReq.Init(sourceEndpoint, 
                               destinationEndpoint, 
                               _publicIP, 
                               _publicPort, 
                               _localIP, 
                               _localPort, 
                               false, 
                               1, 
                               _TCPIP, 
                               _TCPPort, 
                               connectionType, 
                               _conferenceId, 
                               bypassSTUNServer, 
                               BufferSize, 
                               AudioConnectionTimeoutSeconds);
                    byte[] message = ucReq.GetXml();

                    sendRemoteMethod(message); 
                    // True means only that the request was handed to the send delegate; the relay
                    // connection is made when the response comes back.
                    ret = true; 
                }
            }
            catch
            {
                ret = false;
            }

            return (ret);
        }

        //
        //=== callee - tcp connect request
        //

        public override void Respond2AudioConnReq(AudioConnectionReq ucReq,
                                                  string stunSvr,
                                                  int stunSvrPort,
                                                  SendToRemoteDelegate sendRemoteMethod,
                                                  OnSuccessDelegate OnSuccess,
                                                  OnFailureDelegate OnFailure,
                                                  bool bypassSTUNServer,
                                                  int ConnectTimeoutSeconds,
                                                  out string pIP,
                                                  out int pPort)
        {
            // Callee side: answers the request, joins the relay conference named in it and waits
            // for the caller's handshake, reporting the outcome through OnSuccess or OnFailure.
            pIP = "";
            pPort = -1;
            _sendRemoteMethod = sendRemoteMethod;

            SendToLog("TcpUtils.Respond2AudioConnReq() - entered");
            try
            {
                if (ucReq != null)
                {
                    // Tears down any earlier relay session and socket before answering a new
                    // request.
                    DisconnectAudioConnection();

                    if(_Socket != null)
                    {
                        _Socket.Close();
                        _Socket.Dispose();
                        _Socket = null;
                    }

                    // Prefers the request's own bypass setting when it names a server; the value
                    // is only logged in what follows.
                    bool bypass = (ucReq._serverUrl != null && ucReq._serverUrl != "" ? ucReq._bypassSTUNServer : bypassSTUNServer);
                    SendToLog("TcpUtils.Respond2TcpConnReq() - bypass: " + bypass.ToString());

                    if (ucReq._serverUrl != null && ucReq._serverUrl != "" && ucReq._serverPort > 0)
                    {
                        string debugStr = ucReq._serverUrl;
                        debugStr = ucReq._serverPort.ToString();
                    }

                    string logstr = string.Format("TcpUtils.Respond2TcpConnReq() - _connectionType: {0}, _publicIP: {1}; _publicPort: {2}; stunSvr: {3}; stunPort: {4}", ucReq._connectionType.ToString(), _localIP, _localPort.ToString(), ucReq._serverUrl, ucReq._serverPort.ToString());
                    SendToLog(logstr);

                    if (_localIP != "")
                    {
                        ZalsaNex.AudioConnectionResp ucResp = new ZalsaNex.AudioConnectionResp();
                        // The response advertises the local address and port as both the public
                        // and the private endpoint.
                        ucResp.Init(ucReq.DestinationEndpoint, 
                                    ucReq.SourceEndpoint, 
                                    CapSureRemoteCmdResult.Success, 
                                    _localIP, 
                                    _localPort, 
                                    _localIP, 
                                    _localPort, 
                                    1, 
                                    ucReq._connectionType);
                        byte[] message = ucResp.GetXml();

                        // The response is sent before the relay connection is tried, so the caller
                        // can start connecting meanwhile.
                        sendRemoteMethod(message);

                        bool ret = false;
                        string failureString =  "";

                        IPAddress stunIp1 = IPAddress.Parse(ucReq._publicIp);

                        // A port of -1 becomes 0, which IPEndPoint accepts.
                        if (ucReq._publicPort == -1)
                            ucReq._publicPort = 0;

                        IPEndPoint dest_End_Point = new IPEndPoint(stunIp1, ucReq._publicPort);

                        IPAddress turnIP;

                        if (isIpAddress(ucReq._serverUrl))
                        {
                            turnIP = IPAddress.Parse(ucReq._serverUrl);
                        }
                        else
                        {
                            IPAddress[] addresslist = System.Net.Dns.GetHostAddresses(ucReq._serverUrl);
                            turnIP = addresslist[0];
                        }
                        // This endpoint is only used for the log line; the relay connection is
                        // made from the server URL and port.
                        IPEndPoint turnAddr = new IPEndPoint(turnIP, ucReq._serverPort);
                        logstr = string.Format("TcpUtils.Respond2TcpConnReq() - _serverUrl: {0}, turnAddr: {1}", ucReq._serverUrl, turnAddr.Address.ToString());
                        SendToLog(logstr);

                        _conferenceId = ucReq._conferenceId;

                        // Joins the conference ID the caller chose, so both sides meet in the same
                        // relay session.
                        ret = ConnectToTURNServer(ucReq._serverUrl, ucReq._serverPort, ucReq._conferenceId, CalleeHandleMessage);
                        
                        if (ret)
                        {
                            ret = CalleeEstablishAudioConnection(ucReq, sendRemoteMethod, dest_End_Point, ConnectTimeoutSeconds, out failureString);
                            if (ret)
                            {
                                OnSuccess(ucReq._connectionType);
                            }
                        }
                        // Covers a failed relay connect, a handshake timeout and a handshake
                        // exception alike: the peer gets a false AudioConnectionEstabMsg and
                        // OnFailure gets the error text.
                        if (!ret)
                        {
                            SendToLog("TcpUtils.Respond2TcpConnReq() - failed to establish tcp connection, sending TcpConnectionEstabMsg(connectionEstablished = false)");
                            AudioConnectionEstabMsg audio_connectionEstabMsg = new AudioConnectionEstabMsg();
                            audio_connectionEstabMsg.Init(ucReq.DestinationEndpoint, ucReq.SourceEndpoint, false, ucReq._ChannelType);      // peer-to-peer

                            message = audio_connectionEstabMsg.GetXml();
                            sendRemoteMethod(message);
                            OnFailure(failureString);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Parse or DNS failures on the request's addresses end up here with a generic
                // message.
                OnFailure("Error responding to TCP connection");
            }
        }

        //
        //=== callee enstablish tcp connection - 1st tcp message from caller recordOrPbMgr
        //

        public  bool CalleeEstablishAudioConnection(AudioConnectionReq ucReq, SendToRemoteDelegate sendRemoteMethod, IPEndPoint sending_end_point, int ConnectTimeoutSeconds, out string errorString )
        {
            bool ret = false;
            // Waits until the deadline, each pass polling the incoming queue for about 100 ms.
            DateTime endTime = DateTime.Now.AddSeconds(ConnectTimeoutSeconds);
            while ( (endTime > DateTime.Now) && (ret == false))
            {
                try
                {
                    //Poll for 1/10th second
                    if (Poll(100,SelectMode.SelectRead))
                    {
                        Byte[] receiveBytes = new Byte[16];
                        // The handshake is exactly 16 ASCII characters; a shorter payload leaves
                        // zero bytes in the array and fails the comparison.
                        Receive(receiveBytes, 16, SocketFlags.None);
                        string eString = System.Text.Encoding.Default.GetString(receiveBytes);
                        if (eString.CompareTo("GM Tcp connected") == 0)
                        {
                            // we have a connection
                            SendToLog("TcpUtils.CalleeEstablishAudioConnection() - got string, sending AudioConnectionEstabMsg(connectionEstablished = true)");
                            AudioConnectionEstabMsg audio_connectionEstabMsg = new AudioConnectionEstabMsg();
                            audio_connectionEstabMsg.Init(ucReq.DestinationEndpoint, ucReq.SourceEndpoint, true, ucReq._ChannelType);
                            byte[] message = audio_connectionEstabMsg.GetXml();
                            sendRemoteMethod(message);
                            // Ends the loop; the peer has been told the connection is established.
                            ret = true;
                        }
                        else
                        {
                            SendToLog("TcpUtils.CalleeEstablishAudioConnection() - Got TCPinit string, failed to match. String was " + eString);
                        }
                    }
                } // end of try
                catch (Exception ex1)
                {
                    SendToLog("TcpUtils.CalleeEstablishAudioConnection() - Exception while establishing connection" + ex1.Message);
                    ret = false;
                    errorString = "Exception while establishing connection" + ex1.Message;
                    // Any exception ends the wait at once with false.
                    break;
                }
            } // end of while
            errorString = "";
            return (ret);
        }

        private void CallerHandleMessage(ZalsaNex.MessageHeaderData mhd, byte[] msg)
        {
            // Keep-alive notifications are dropped so only payload messages reach Receive.
            if (mhd.CommandId == ZalsaNex.CapSureRemoteCmd.ImAliveNotifCmd)
                return;

            lock (IncomingQueue)
                IncomingQueue.Enqueue(msg);

        }

        private void CalleeHandleMessage(ZalsaNex.MessageHeaderData mhd, byte[] msg)
        {
            if (mhd.CommandId == ZalsaNex.CapSureRemoteCmd.ImAliveNotifCmd)
                return;

            lock (IncomingQueue)
                IncomingQueue.Enqueue(msg);
        }

        private bool ConnectToTURNServer(string ip, int port, decimal conferenceId, Action<ZalsaNex.MessageHeaderData, byte[]> HandleMessage)
        {
            string logmsg = string.Format("TCP ConnectToTURNServer() - ip: {0}, port: {1}, conferenceId: {2}", ip, port.ToString(), conferenceId.ToString());

            // Whichever handler is passed decides where relay messages go; both handlers here
            // queue them for Receive.
            _TCPTURNClient = new ZalsaNex.TCPTURNClient(Logger.Instance.log, HandleMessage);
            _TCPTURNClient.ConnectedAsync += c_ConnectedAsync;
            _TCPTURNClient.DroppedConnection+= c_DroppedConnection;

            // Connects through the configured proxy when `_UseProxy` is set, otherwise directly;
            // either way the result is stored in `_isTURNConnected`.
            if (_UseProxy)
            {
                _isTURNConnected = _TCPTURNClient.Connect_Proxy(_ProxyIP, _ProxyPort, ip, port, conferenceId);
            }
            else
            {

                _isTURNConnected = _TCPTURNClient.Connect_Async(ip, port, conferenceId);
            }
            
            SendToLog("TCP ConnectToTURNServer() - leaving, connected = " + _isTURNConnected.ToString());

            return (_isTURNConnected);
        }

        //
        //=== caller - tcp connect response - finish tcp establish
        //
        public override void Respond2AudioConnResp(AudioConnectionResp ucResp, OnFailureDelegate OnFailure)
        {
            try
            {
                SendToLog("TcpUtils.Respond2TcpConnResp() - entered");
                if (ucResp != null)
                {
                    _isConnected = false;

                    IPAddress remoteIP = null;
                    _DestinationEndPoint = null;

                    // If the peer advertises the same public IP as ours, both are taken to be
                    // behind one NAT and its private address is used.
                    if (ucResp._publicIp != _publicIP)
                    {
                        remoteIP = IPAddress.Parse(ucResp._publicIp);
                        _DestinationEndPoint = new IPEndPoint(remoteIP, ucResp._publicPort);
                    }
                    else
                    {
                        remoteIP = IPAddress.Parse(ucResp._privateIp);	// or we are behind the same NAT
                        _DestinationEndPoint = new IPEndPoint(remoteIP, ucResp._privatePort);
                    }

                    // The relay is joined only if not already connected and
                    // EstablishAudioConnection resolved a server.
                    if ((_isTURNConnected == false) && (TURNserver != null))
                    {
                        _isTURNConnected = ConnectToTURNServer(_TCPIP, 
                                                               _TCPPort, 
                                                               _conferenceId, 
                                                               CallerHandleMessage);
                        if (_isTURNConnected)
                        {
                            // Blocks this thread until TcpIsConnected(true) is called elsewhere or
                            // the timeout passes.
                            CallerEstablishAudioConnection();
                        }
                    }

                    // Reached whenever `_isConnected` is still false, whether the handshake timed
                    // out, the relay connect failed or it was skipped.
                    if (_isConnected == false)
                    {
                        string logstr = string.Format("TcpUtils.Respond2AudioConnResp() - Timeout on establishing connection to TURN server");
                        SendToLog(logstr);
                        logstr = "Timeout on establishing connection to TURN server";
                        OnFailure(logstr);
                    }
                    
                } // end of if(ucResp != null)

            } 
            catch (Exception ex1)
            {
                SendToLog("TcpUtils.Respond2AudioConnResp() - Exception processing TCP connection response: " + ex1.Message);
                OnFailure("Exception processing TCP connection response");
            }
        }

        private void CallerEstablishAudioConnection()
        {
            SendToLog("Entering TcpUtils.CallerEstablishAudioConnection()");
            // The deadline comes from the timeout given to EstablishAudioConnection.
            DateTime endTime = DateTime.Now.AddSeconds(this._audioConnectionTimeoutSeconds);
            while ((endTime > DateTime.Now) && (_isConnected == false))
            {
                try
                {
                    //Send init  16 bytes buffer 
                    Byte[] sendBytes = System.Text.Encoding.ASCII.GetBytes("GM Tcp connected");
                    // With `_defeatRollover` set, the loop only waits out the timeout without
                    // sending the handshake.
                    if (_defeatRollover)
                    {
                        SendToLog("TcpUtils.CallerEstablishAudioConnection() - Defeating rollover - NOT sending connect message.");
                    }
                    else
                    {
                        SendTo(sendBytes, sendBytes.Length, SocketFlags.None);
                    }
                }
                catch (Exception)
                {

                }
                // Resends the handshake about every 100 ms until `_isConnected` turns true; send
                // exceptions are ignored and the loop goes on.
                Thread.Sleep(100);
            }
        }

        #region IAudioConnection overrides


        //
        //=== Tcp connection established (really not connected but the OnSuccess was sent already)
        // called by rocordOrPbMgr(callee) and app_controller(caller) 
        // a first tcp command needs to be sent for either side (caller and callee) to set the _isPublicIP_PortValid flag 
        public void TcpIsConnected(bool connected)
        {
            // Setting this true is what ends the caller's handshake loop in
            // CallerEstablishAudioConnection.
            _isConnected = connected;
        }

        //
        //=== Disconnect Audio Connection
        //

        public override bool DisconnectAudioConnection()
        {
            // Returns false whether or not the disconnect throws.
            bool ret = false;

            try
            {
                if(_TCPTURNClient != null) 
                    _TCPTURNClient.Disconnect(false);
            }
            catch
            {
                ret = false;
            }

            return (ret);
        }

        //
        //=== TCP Client API SendTo - Send Data to TCP server.  Not name SendTo.......
        //
        public override int SendTo(byte[] buffer, int size, SocketFlags socketFlags)
        {
            byte[] NewBuf = buffer;

            // When size is smaller than the array, only the first size bytes are sent; when they
            // are equal, the caller's array is used as is.
            if (buffer.Length != size)
            {
                NewBuf = new byte[size];
            }

            Buffer.BlockCopy(buffer, 0, NewBuf, 0, size);

            BinaryMsg2 binmsg = new BinaryMsg2();
            // Wraps the payload as a MercuryAudioMsg binary message so the receiving side can
            // unwrap it in Receive.
            binmsg.Init(ApplicationEndpoint.CAPSURE_ENDPOINT, ApplicationEndpoint.MERCURY_ENDPOINT, NewBuf, ProprietaryMessageCode.MERCURY_AUDIO, ProprietaryMessageCode.MERCURY_AUDIO, CapSureRemoteCmd.MercuryAudioMsg);
            byte[] Encapsulation = binmsg.GetByteArrayEncapsulation();

            bool client_result = _TCPTURNClient.SendMessage(Encapsulation);

            // Success returns the full array length rather than size; a refused send returns 0.
            if (client_result == true)
                return (buffer.Length);

            return (0);
        }

        //
        //=== Receive API of the Tcp Client being used
        //

        public override int Receive(byte[] buffer, int size, SocketFlags socketFlags)
        {
            byte[] NewBuf;
            lock (IncomingQueue)
            {
                // Returns 0 at once when nothing is queued; it does not wait.
                if (IncomingQueue.Count == 0)
                    return (0);

                NewBuf = IncomingQueue.Dequeue();
            }

            MessageHeaderData hdr;
            // Each queued entry is one whole relay message with its header, so one call consumes
            // exactly one message.
            hdr = MessageHeaderData.Factory.Create(NewBuf);	// header is included in message

            BinaryMsg2 binrxmsg = new BinaryMsg2();
            // Only binary messages are unwrapped into the payload.
            if (hdr != null &&  hdr.IsXml == false)
            {
                binrxmsg.InitfromByteArrayEncapsulation(NewBuf, hdr);
            }
            // Copies at most the smallest of payload length, size and buffer length; payload bytes
            // beyond that are lost, since the message is already dequeued.
            int count = Math.Max(0, Math.Min(binrxmsg._bMsg.Length, Math.Min(size, buffer.Length)));
            Buffer.BlockCopy(binrxmsg._bMsg, 0, buffer, 0, count);
            return count;
        }

        //
        //=== Polling operation from the Tcp Client being used (_Sock)
        //

        public override bool Poll(Int32 microSeconds, SelectMode mode)
        {
            // mode is ignored; this only reports whether IncomingQueue has a message.
            bool result = false;

            try
            {

                // The argument counts in steps of 10, each followed by a 10 ms sleep, so Poll(100)
                // waits up to about 100 ms.
                for (int time = 0; time < microSeconds; time = time + 10)
                {
                    if(IncomingQueue.Count > 0)
                        return (true);

                    System.Threading.Thread.Sleep(10);
                }

                return false;
            }
            catch (Exception)
            {
            }
            return result;
        }

        //
        //=== Close Socket - disconnect connetion from TCPTURNClient
        //

        public override void CloseSocket()
        {
            // Only disposes the base-class socket; the relay client is left as it is.
            if( _Socket != null)
            {
                _Socket.Close();
                _Socket.Dispose();
                _Socket = null;
            }
        }

        /// <summary>
        /// Checks whether the relay at IP and Port accepts a connection, giving it about 200 ms (20
        /// checks, 10 ms apart).
        /// </summary>
        public static bool TestTURN(string IP, int Port)
        {
            IPAddress turnIp;
            IPAddress[] addresslist;

            if (isIpAddress(IP))
            {
                turnIp = IPAddress.Parse(IP);
            }
            else
            {	// it may be a qualified name so try to resolve it.
                try
                {
                    addresslist = System.Net.Dns.GetHostAddresses(IP);
                }
                catch
                {
                    return false;
                }
                turnIp = addresslist[0];
            }

            // set up turnserver and client connections for RTP/RTCP accpt first NIC adapater address
            IPEndPoint turnserver;
            turnserver = new IPEndPoint(turnIp, Port);

            Guid newGuid = Guid.NewGuid();
            string guidstr = newGuid.ToString();
            string[] sections = guidstr.Split('-');
            // Zeroes the first three GUID groups and keeps the last two random, so the conference
            // ID carries only 64 random bits.
            string constructedGuid = ("00000000-0000-0000-" + sections[3] + "-" + sections[4]);
            Guid Conference_ID = new Guid(constructedGuid);
            DecimalGuidConverter conString = new DecimalGuidConverter();
            conString.Guid = Conference_ID;
            decimal conDec = conString.Decimal;

            TCPTURNClient _TCPTURNClient = new TCPTURNClient(Logger.Instance.log, TestHandleMessage);
            // Connects using the original IP string; the address resolved above only decides
            // whether the host can be resolved at all.
            _TCPTURNClient.Connect_Async(IP, Port, conDec);
            bool connected = false;
            for (int i = 0; i < 20; i++)
            {
                Thread.Sleep(10);
                if (_TCPTURNClient.IsConnected == true)
                {
                    connected = true;
                    break;
                }
            }

            return (connected);
        }

        /// <summary>
        /// Received messages are ignored; TestTURN only checks connection state.
        /// </summary>
        private static void TestHandleMessage(MessageHeaderData mhd, byte[] msg)
        {
            CapSureRemoteCmd cmd = mhd.CommandId;
        }

        public override bool VerifyAudioChunk(byte[] buffer)
        {
            byte[] verifyBits = new byte[2];

            // Buffers shorter than 2 bytes make BlockCopy throw.
            Buffer.BlockCopy(buffer, 0, verifyBits, 0, 2);

            // A chunk is accepted only when its first two bytes are exactly 0x7f then 0xac.
            if ((verifyBits[0] != 0x7f) || (verifyBits[1] != 0xac))
            {
                // Either byte matching its check value is enough to log the connect-string message
                // instead of the size message.
                if((verifyBits[0] == 0x47) || (verifyBits[1] == 0x4d))
                    Logger.Instance.log(LogMsgSource.CTI, "Probably a GM connect string.");
                else
                    Logger.Instance.log(LogMsgSource.CTI, "Incoming audio chunk verify block did not match. Chunk size: " + buffer.Length);

                return (false);
            }

            return (true);
        }

        #endregion
    }

}
