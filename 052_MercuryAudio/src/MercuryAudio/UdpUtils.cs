/*
 * Sets up and runs a UDP audio link between a caller and a callee. The caller binds a datagram
 * socket, optionally learns its public address from a STUN server, and sends a connection request
 * through a delegate. The callee answers with its own addresses and waits for the "GM Udp
 * connected" handshake string. The caller then repeats that string toward the chosen endpoint
 * until connected or timed out. For relay paths each side first registers a conference id with the
 * relay and waits for "Link Established". All of this shares _Socket, the public and private
 * address fields, _DestinationEndPoint, TURNserver and _conferenceId, and the SendTo, Receive and
 * Poll overrides then carry audio over the same socket.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets; 
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;

using RenviVex;

using ZalsaNex;



namespace MercuryAudio
{
    /// <summary>
    /// This thing takes care of the UDP connection between 2 end points of the audio connection
    /// </summary>
    public class UdpUtils: AudioConnectionUtils
    {
        /// <summary>
        /// Constructor for the UdpUtils class
        /// </summary>
        /// <param name="localIP">IP address associated with the local endpoint</param>
        /// <param name="port">Exchange port in the local endpoint - if port=0 the Socket system will dynamically generate a port</param>
        public UdpUtils(Action<string> logMethod, string localIP, Action<string> LogFunc, string TURNIP_UDP, int TURNPort_UDP, string TURNIP_TCP, int TURNPort_TCP, bool DefeatRollover, int port = 0)
        {
            // No socket is opened here; it is created on first use by EstablishAudioConnection or
            // Respond2AudioConnReq. CallerEstablishAudioConnection writes to _logger directly,
            // while other messages go through SendToLog.
            _logMethod = logMethod;
            _localIP = localIP;
            _publicIP = ""; // these are discovered using a STUN server
            _publicPort = 0; // Port associated with the public IP
            // Starts false and nothing in this class changes it; IsPublicIPAndPortValid returns it
            // unchanged.
            _isPublicIP_PortValid = false;
            _DestinationEndPoint = null;
            _isConnected = false;
            _isTURNConnected = false;
            // A value of 0 lets the bind pick a port; InitUDPSocket overwrites this with the port
            // actually bound.
            _localPort = port;
            _logger = LogFunc;
            // The UDP host and port serve as the STUN server for P2P discovery and as the relay
            // for the UDP connection type.
            _TURNIP = TURNIP_UDP;
            _TURNPort = TURNPort_UDP;

            // Used only as the relay address for the GMTurn connection type, despite the name.
            _TCPIP = TURNIP_TCP;
            _TCPPort = TURNPort_TCP;

            // When true, CallerEstablishAudioConnection sends no handshake packets and only waits
            // out its timeout.
            _defeatRollover = DefeatRollover;
        }

        /// <summary>
        /// Creates a UDP socket connection. The parameters define the local
        /// endpoint associated with this connection
        /// </summary>
        /// <param name="localIP">IP address for the local endpoint</param>
        /// <param name="port">Port for the local endpoint - if port = 0, the Socket system will dynamically generate a port</param>
        /// <returns>true if the socket was successfully created otherwise false</returns>
        public bool InitUDPSocket(string localIP, int port)
        {
            // Any failure, such as an unparsable localIP or a port already in use, returns false,
            // and the exception is not logged.
            try
            {
                // IPv4 only, so every address resolved later for this socket must be IPv4.
                _Socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                System.Net.IPAddress ipAddress = System.Net.IPAddress.Parse(localIP);

                // With port 0 the operating system assigns a free ephemeral port.
                _Socket.Bind(new System.Net.IPEndPoint(ipAddress, port));
                SendToLog("InitUDPSocket() Bind() - localIP: " + localIP + " port: " + port.ToString());
                // Reads the bound port back, so after binding to port 0 _localPort holds the
                // assigned port, for example 51234, and that port is what gets advertised to the
                // peer.
                _localPort = GetPortFromEndPoint(_Socket.LocalEndPoint);
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }

        public bool IsPublicIPAndPortValid()
        {
            return _isPublicIP_PortValid;
        }

        /// <summary>
        /// finalizer for the UdpUtils class
        /// </summary>
        ~UdpUtils()
        {
            CloseSocket();
        }

        public override void CloseSocket()
        {
            // terminate the UDP connection
            if (_Socket != null)
            {
                _Socket.Close();
                _Socket.Dispose();
                _Socket = null;
            }
           
        }

        /// <summary>
        /// Opens the local socket, determines the public endpoint and sends an audio connection request to the remote side
        /// </summary>
        public override bool EstablishAudioConnection(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, SendToRemoteDelegate sendRemoteMethod, AudioConnectionType connectionType, bool bypassSTUNServer, out string pIP, out int pPort, int BufferSize, int AudioConnectionTimeoutSeconds)
        {
            // Both values are kept for the later response handling; CallerEstablishAudioConnection
            // uses the timeout as its deadline.
            _connectionType = connectionType;
            _audioConnectionTimeoutSeconds = AudioConnectionTimeoutSeconds;

            // An existing socket is reused, so repeated calls keep the same local port and any NAT
            // mapping already made for it.
            if (_Socket == null)
            {
                string localIP = _localIP;
                // UDP and P2P with STUN bind to all interfaces. P2P with bypass and GMTurn bind to
                // the configured local address.
                if ((connectionType == AudioConnectionType.UDP) ||
                     ((connectionType == AudioConnectionType.P2P) && (!bypassSTUNServer)))
                {
                    // get any port available - use all interfaces to get a hole we can poke through         
                    localIP = "0.0.0.0";
                }
                // Always binds to port 0 here, so a port passed to the constructor is replaced by
                // an ephemeral one on the caller side.
                bool result = InitUDPSocket(localIP, 0);
                if (!result)
                {
                    pIP = "";
                    pPort = -1;
                    return false;
                }
            }

            // These defaults are what the caller sees on every failure path below unless the
            // public address was already filled in.
            pIP = "";
            pPort = -1;

            bool retValue = false;

            string tstring = string.Format("UdpUtils.EstablishAudioConnection() - entered. connectionType: {0}, bypassSTUNServer: {1}", connectionType.ToString(), bypassSTUNServer.ToString());
            SendToLog(tstring);

            try
            {
                // get public IP address and port from STUN server
                bool success = false;
                // Only P2P without bypass queries STUN, and it uses the UDP TURN host and port as
                // the STUN server.
                if ((connectionType == AudioConnectionType.P2P) && (!bypassSTUNServer))
                {
                    // Try getting public ip and port from STUN server
                    success = GetPublicIpAndPort(ref _Socket, _TURNIP, _TURNPort);
                }
                else
                {
                    // UDP, GMTurn and bypassed P2P skip discovery and go on with whatever public
                    // address is already stored.
                    success = true;
                }

                // A failed STUN query returns false with pIP "" and pPort -1, and no request is
                // sent.
                if (success)
                {
                    // If empty, default to local IP / port
                    if (_publicIP == "")
                    {
                        _publicIP = _localIP;
                        _publicPort = _localPort;
                    }

                    SendToLog("EstablishAudioConnection() - PublicIP = " + _publicIP + " PublicPort " + _publicPort.ToString());
                    
                    pIP = _publicIP;
                    pPort = _publicPort;
                    // Is false only when _localIP itself is empty; the method then returns false
                    // without sending a request.
                    if (_publicIP != "")
                    {
                        // The UDP relay path needs a fresh conference id and a resolved relay
                        // endpoint before the request goes out.
                        if (connectionType == AudioConnectionType.UDP)
                        {
                            // this needs to be unique
                            _conferenceId = GetUniqueConferenceId();

                            // Get TURN public IP and port
                            IPAddress TurnIP;
                            try
                            {
                                // A host name is resolved and its first IPv4 address used; a DNS
                                // result with no IPv4 address throws into the catch below and aborts.
                                if (isIpAddress(_TURNIP) == true)
                                {
                                    TurnIP = IPAddress.Parse(_TURNIP);
                                }
                                else
                                {
                                    IPAddress[] IpAddrs = Dns.GetHostAddresses(_TURNIP);
                                    // The socket is IPv4 only, so an IPv4 address is picked even
                                    // when IPv6 addresses are listed first.
                                    TurnIP = Array.Find(IpAddrs, a => a.AddressFamily == AddressFamily.InterNetwork);
                                }
                                // Stored for Respond2AudioConnResp, which registers with this
                                // relay once the callee's answer arrives.
                                TURNserver = new IPEndPoint(TurnIP, _TURNPort);
                            }
                            catch
                            {
                                // Any resolution failure returns false before a request is sent,
                                // so the remote side never hears of this attempt.
                                SendToLog("EstablishAudioConnection() - bad STUN IP address.");
                                TURNserver = null;
                                
                                return false;
                            }
                        }
                        else if (connectionType == AudioConnectionType.GMTurn)
                        {
                            // this needs to be unique
                            _conferenceId = GetUniqueConferenceId();

                            // Get TURN public IP and port
                            IPAddress TurnIP;
                            try
                            {
                                // Same resolution steps as the UDP branch, but with the TCP-named
                                // host and port; a failure here is not logged.
                                if (isIpAddress(_TCPIP) == true)
                                {
                                    TurnIP = IPAddress.Parse(_TCPIP);
                                }
                                else
                                {
                                    IPAddress[] IpAddrs = Dns.GetHostAddresses(_TCPIP);
                                    TurnIP = Array.Find(IpAddrs, a => a.AddressFamily == AddressFamily.InterNetwork);
                                }
                                TURNserver = new IPEndPoint(TurnIP, _TCPPort);
                            }
                            catch
                            {
                                TURNserver = null;

                                return false;
                            }
                        }
                        else
                        {
                            // Plain P2P needs no relay, so the id is 0 and Respond2AudioConnResp
                            // connects to the peer directly.
                            _conferenceId = 0;
                            TURNserver = null;
                        }

                        SendToLog("UdpUtils.EstablishAudioConnection() - sendingUdpConnectionReq");

                        AudioConnectionReq mmr = new AudioConnectionReq();
                        string teststring = string.Format("\t_publicIP: {0}, _publicUdpPort: {1}, _localIP: {2}, _localUdpPort: {3}, stunSvr: {4}, stunSvrPort: {5}, connectionType: {6}, _conferenceId: {7}",
                            _publicIP, _publicPort.ToString(), _localIP, _localPort.ToString(), _TURNIP, _TURNPort, connectionType.ToString(), _conferenceId.ToString());
                        SendToLog(teststring);

                        // The request carries both the public and the private address, so the
                        // callee can pick the private pair when both sides share a public address.
                        // The UDP TURN host and port are included for every connection type.
                        mmr.Init(sourceEndpoint, destinationEndpoint, _publicIP, _publicPort, _localIP, _localPort, false, 1, _TURNIP, _TURNPort, connectionType, _conferenceId, 
                            bypassSTUNServer, BufferSize, AudioConnectionTimeoutSeconds);

                        // Send open connection message to remote via media server.
                        byte[] openmr = mmr.GetXml();
                        // The reply comes back through Respond2AudioConnResp, which completes the
                        // caller side of the link.
                        sendRemoteMethod(openmr);

                        retValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception returns false, but pIP and pPort may already hold the public
                // address set above.
                SendToLog("EstablishAudioConnection() exception - " + ex.Message);
                retValue = false;

                return false;
            }

            return retValue;
        }

        /// <summary>
        /// Answers an incoming audio connection request and tries to establish the link with the caller
        /// </summary>
        public override void Respond2AudioConnReq(AudioConnectionReq ucReq, string stunSvr, int stunSvrPort, SendToRemoteDelegate sendRemoteMethod, OnSuccessDelegate OnSuccess, OnFailureDelegate OnFailue, bool bypassSTUNServer, int ConnectTimeoutSeconds, out string pIP, out int pPort)
        {

            // Set first so that every early return and exception path leaves the failure values in
            // place.
            pIP = "";
            pPort = -1;
            SendToLog("UdpUtils.Respond2UdpConnReq() - entered");

            // The bind address is chosen by the request's connection type, using the same rule as
            // EstablishAudioConnection.
            string localIP = _localIP;
            if ((ucReq._connectionType == AudioConnectionType.UDP) ||
                 ((ucReq._connectionType == AudioConnectionType.P2P) && (!bypassSTUNServer)))
            {
                // get any port available - use all interfaces to get a hole we can poke through         
                localIP = "0.0.0.0";
            }
            if (_Socket == null)
            {
                // Unlike the caller side, this binds to _localPort, which is the constructor port
                // or the port from an earlier bind. The result is not checked here.
                InitUDPSocket(localIP, _localPort);
            }
            try
            {
                // If the socket is still null, the method returns without sending anything and
                // without calling either callback.
                if ((ucReq != null) && (_Socket != null))
                {
                    // Clears any connected state on a reused socket before a new negotiation; the
                    // result is ignored.
                    DisconnectAudioConnection();
                    // get public ip address and port from STUN server
                    bool success = false;

                    // The request's bypass flag applies only when the request names a server. For
                    // example, an empty _serverUrl means the local bypassSTUNServer decides.
                    bool bypassSvr = ((ucReq._serverUrl != null) && (ucReq._serverUrl != "")) ? ucReq._bypassSTUNServer : bypassSTUNServer;
                    SendToLog("UdpUtils.Respond2UdpConnReq() - bypass: " + bypassSvr.ToString());
                    
                    if ((ucReq._connectionType == AudioConnectionType.P2P) &&
                        (!bypassSvr))
                    {
                        string stunServer = stunSvr;
                        int stunPort = stunSvrPort;

                        // The request's server replaces the local STUN defaults only when both a
                        // non-empty host and a positive port are given.
                        if ((ucReq._serverUrl != null) &&
                            (ucReq._serverUrl != "") &&
                            (ucReq._serverPort > 0))
                        {
                            stunServer = ucReq._serverUrl;
                            stunPort = ucReq._serverPort;
                        }

                        success = GetPublicIpAndPort(ref _Socket, stunServer, stunPort);
                    }
                    else
                    {
                        // if TURN, no STUN request is needed
                        success = true;
                    }

                    if (success)
                    {
                        // If empty, default to local IP / port
                        if (_publicIP == "")
                        {
                            // Same local fallback as on the caller side, so the response always
                            // carries some address when _localIP is set.
                            _publicIP = _localIP;
                            _publicPort = _localPort;
                        }

                        pIP = _publicIP;
                        pPort = _publicPort;
                        string tempstring = string.Format("UdpUtils.Respond2UdpConnReq() - _connectionType: {0}, _publicIP: {1}; _publicUdpPort: {2}; stunSvr: {3}; stunPort: {4}, remotePublicIP: {5}, remotePublicPort: {6}",
                                                            ucReq._connectionType.ToString(), _publicIP, _publicPort.ToString(), ucReq._serverUrl, ucReq._serverPort.ToString(),
                                                            ucReq._publicIp, ucReq._publicPort.ToString());
                        SendToLog(tempstring);

                        if (_publicIP != "")
                        {
                            // Respond with success
                            AudioConnectionResp mmer = new AudioConnectionResp();
                            // Source and destination are swapped so the answer goes back to the
                            // requester. It is sent before the link attempt so the caller can
                            // begin its handshake while this side listens.
                            mmer.Init(ucReq.DestinationEndpoint, ucReq.SourceEndpoint, CapSureRemoteCmdResult.Success, _publicIP, _publicPort, _localIP, _localPort, 1, ucReq._connectionType);

                            byte[] mmrxml = mmer.GetXml();
                            sendRemoteMethod(mmrxml);

                            IPAddress ipAddressRemote = null;
                            IPEndPoint localEndPoint = null;
                            bool puncture = false;

                               if (ucReq._publicIp != _publicIP)
                                {
                                    puncture = true;
                                    ipAddressRemote = IPAddress.Parse(ucReq._publicIp);
                                    localEndPoint = new IPEndPoint(ipAddressRemote, ucReq._publicPort);
                                }
                                // we are on the same local network - just use the private stuff
                                else
                                {
                                    ipAddressRemote = IPAddress.Parse(ucReq._privateIp);
                                    localEndPoint = new IPEndPoint(ipAddressRemote, ucReq._privatePort);
                                }

                            // Forced true after the branch, so the P2P callee always sends
                            // hole-punch packets. The UDP relay path below passes false
                            // explicitly.
                            puncture = true;

                            string errorString = "";
                            bool success2 = false;

                            // Make connection based on TURN or STUN
                            if (ucReq._connectionType == AudioConnectionType.P2P)
                            {
                                // On this path localEndPoint is both the hole-punch target and the
                                // address that is logged.
                                SendToLog("Respond2AudioConnReq - calling CalleeEstablishAudioConnection P2P");
                                success2 = CalleeEstablishAudioConnection(ucReq, puncture, sendRemoteMethod, localEndPoint, ConnectTimeoutSeconds, out errorString);
                            }
                            else if (ucReq._connectionType == AudioConnectionType.UDP)
                            {
                                // Resolved outside any inner try, so a DNS failure falls to the
                                // outer catch and reports only the generic error. A GMTurn request
                                // matches neither branch, so success2 stays false and the failure
                                // path runs with an empty error string.
                                IPAddress TurnIP;
                                if (isIpAddress(ucReq._serverUrl) == true)
                                {
                                    TurnIP = IPAddress.Parse(ucReq._serverUrl);
                                }
                                else
                                {
                                    IPAddress[] IpAddrs = Dns.GetHostAddresses(ucReq._serverUrl);
                                    TurnIP = Array.Find(IpAddrs, a => a.AddressFamily == AddressFamily.InterNetwork);
                                }
                                IPEndPoint turnAddr = new IPEndPoint(TurnIP, ucReq._serverPort);
                                tempstring = string.Format("UdpUtils.Respond2UdpConnReq() - _serverUrl: {0}, turnAddr: {1}",
                                                            ucReq._serverUrl, turnAddr.Address.ToString());
                                SendToLog(tempstring);

                                // Taken from the request so both sides send the same conference id
                                // in their relay link packets.
                                _conferenceId = ucReq._conferenceId;
                                if (ConnectToTURNServer(turnAddr.Address.ToString(), ucReq._serverPort, _conferenceId))
                                {
                                    SendToLog("Respond2AudioConnReq - calling CalleeEstablishAudioConnection TURN");
                                    // No hole punching through a relay; localEndPoint is used here
                                    // only for logging.
                                    success2 = CalleeEstablishAudioConnection(ucReq, false, sendRemoteMethod, localEndPoint, ConnectTimeoutSeconds, out errorString);
                                }
                                else
                                {
                                    success2 = false;
                                    errorString = "Not connected to the TURN!!!!";
                                    SendToLog("Respond2AudioConnReq - " + errorString);
                                }
                            }

                            // respond to the caller - success or failure?
                            if (success2)
                            {
                                // Success is reported only locally; the established message itself
                                // was already sent inside CalleeEstablishAudioConnection.
                                OnSuccess(ucReq._connectionType);
                            }
                            else
                            {
                                SendToLog("UdpUtils.Respond2AudioConnReq() - failed to establish udp connection, sending AudioConnectionEstabMsg(connectionEstablished = false)");

                                // Send disconnect message...
                                AudioConnectionEstabMsg mmae = new AudioConnectionEstabMsg();
                                // Tells the caller the link failed, with connectionEstablished
                                // false, before the local failure callback runs.
                                mmae.Init(ucReq.DestinationEndpoint, ucReq.SourceEndpoint, false, ucReq._ChannelType);

                                mmrxml = mmae.GetXml();
                                sendRemoteMethod(mmrxml);

                                OnFailue(errorString);
                            }
                        }
                    }
                    else
                    {
                        SendToLog("UdpUtils.Respond2AudioConnReq() - failed to get public ip and port, sending AudioConnectionEstabMsg(connectionEstablished = false)");

                        // Send disconnect message...
                        AudioConnectionEstabMsg mmae = new AudioConnectionEstabMsg();
                        mmae.Init(ucReq.DestinationEndpoint, ucReq.SourceEndpoint, false, ucReq._ChannelType);

                        byte[] mmrxml = mmae.GetXml();
                        sendRemoteMethod(mmrxml);

                        OnFailue("Failed to get public ip and port");
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, no failure message is sent to the remote side; only the local
                // callback fires.
                OnFailue("Error responding to UDP connection");
            }
        }

        /// <summary>
        /// Writes value as four bytes with the least significant byte first. For example,
        /// 0x12345678 at offset 0 gives 78 56 34 12. Throws IndexOutOfRangeException when the array
        /// is null or holds fewer than offset plus 4 bytes.
        /// </summary>
        private static void InsertIntInByteArr(byte[] bArr, int value, int arrOffset)
        {
            if (bArr == null || (bArr.Length < (arrOffset + 4)))
            {
                throw new IndexOutOfRangeException("Byte array range exceeded");
            }
            try
            {
                bArr[arrOffset] = (byte)(value & 0xff);
                bArr[arrOffset + 1] = (byte)((value & 0xff00) >> 8);
                bArr[arrOffset + 2] = (byte)((value & 0xff0000) >> 16);
                // The mask is applied as long so the top byte comes out as 0 to 255 even for
                // negative values; -1 becomes FF FF FF FF.
                bArr[arrOffset + 3] = (byte)((value & (long)0xff000000) >> 24);
            }
            catch (Exception ex)
            {
                throw new AccessViolationException("Invalid access to byte array");
            }
        }
        /// <summary>
        /// Builds the link packet: a 4-byte GM_TURN_LINK_CODE, a 4-byte length, then the conference
        /// id as ASCII decimal digits. For example, id 12345 gives a 13-byte packet whose length
        /// field is 05 00 00 00. The packet is resent up to 15 times, and each send is followed by
        /// a 0.1 second wait for the reply.
        /// </summary>
        private bool ConnectToTURNServer(string ip, int port, decimal conferenceId)
        {
            string tstring = string.Format("UDP ConnectToTURNServer() - ip: {0}, port: {1}, conferenceId: {2}", ip, port.ToString(), conferenceId.ToString());
            SendToLog(tstring);

            //   - ConferenceId (convert to ascii)

            byte[] conferenceIdAsciiArray = Encoding.ASCII.GetBytes(conferenceId.ToString());

            // Convert Connection message to bytes

            byte[] sendArray = new byte[8 + conferenceIdAsciiArray.Length];
            // Both integer fields are written least significant byte first by InsertIntInByteArr.
            InsertIntInByteArr(sendArray, GM_TURN_LINK_CODE, 0);
            InsertIntInByteArr(sendArray, conferenceIdAsciiArray.Length, 4);
            Buffer.BlockCopy(conferenceIdAsciiArray, 0, sendArray, 8, conferenceIdAsciiArray.Length);

            bool stopWaiting = false;

            // how many waits to trigger - more then x number of waits!!
            int countWaits = 0;

            bool isSuccess = false;
            try
            {
                // ip must be a literal address; callers pass Address.ToString() of an endpoint
                // they have already resolved.
                IPEndPoint turnEndPoint = new IPEndPoint(IPAddress.Parse(ip), port);

                // The shared _Socket is used so the link packet leaves from the same local port
                // that SendTo later uses for audio.
                SendToLog("Local End Point: " + _Socket.LocalEndPoint.ToString());

                do
                {
                    try
                    {
                        // A failed send is only logged, and the loop still polls and counts this
                        // round.
                        _Socket.SendTo(sendArray, turnEndPoint);
                    }
                    catch (Exception ex)
                    {
                        SendToLog("ConnectToTURNServer - _Socket.SendTo() failed.");
                    }

                    // 100000 microseconds is 0.1 seconds, so with no reply the whole loop takes
                    // about 1.5 seconds.
                    if (_Socket.Poll(100000, SelectMode.SelectRead)) // 0.1 seconds 100000
                    {
                        try
                        {
                            byte[] recv = new byte[50];
                            int recv_size = _Socket.Receive(recv);
                            // "Link Established" is exactly 16 ASCII characters, so replies of any
                            // other length are skipped without being logged.
                            if (recv_size == 16)
                            {
                                string r = Encoding.ASCII.GetString(recv, 0, recv_size);

                                if (r.Equals("Link Established"))
                                {
                                    isSuccess = true;
                                    break;
                                }
                                else
                                {                                    
                                    SendToLog("Connection response didn't match 1 - " + r);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            SendToLog("ConnectToTURNServer -_Socket.Receive failed.");
                        }
                    }

                    // The loop ends either on the break after a matching reply or after the
                    // fifteenth round, because stopWaiting is never set.
                    countWaits++;
                } while ((!stopWaiting) && (countWaits < 15));
            }
            catch (Exception e)
            {
                // Covers an unparsable ip or a null _Socket; the method then returns false.
                SendToLog("ConnectToTURNServer - Big Exception.");
 
            }

            SendToLog("UDP ConnectToTURNServer() - leaving, connected = " + isSuccess.ToString());

            return isSuccess;
        }

        /// <summary>
        /// This method is invoked on the Callee only to establish the UDP communication link with Caller
        /// 
        /// Returns - true if successful otherwise false.
        /// Parameters:
        ///   ucReq - the incoming request for a connection
        ///   punchHole - punch a hole through firewall
        /// </summary>
        public bool CalleeEstablishAudioConnection(AudioConnectionReq ucReq, bool punchHole, SendToRemoteDelegate sendRemoteMethod, IPEndPoint sending_end_point, int ConnectTimeoutSeconds, out string errorString)
        {
            // Repeats until the deadline: optionally sends a filler packet to the caller, polls
            // briefly, and reads one datagram. When that datagram is exactly "GM Udp connected",
            // it sends the established message through sendRemoteMethod and leaves on the next
            // pass.
            SendToLog("UdpUtils.Entering CalleeEstablishAudioConnection - ConnectTimeoutSeconds: " + ConnectTimeoutSeconds);
            SendToLog("UdpUtils.CalleeEstablishAudioConnection() - Destination IP: " + sending_end_point.Address.ToString() + " Port: " + sending_end_point.Port.ToString());

            byte[] sendBytes = Encoding.ASCII.GetBytes("junk");

            // A ConnectTimeoutSeconds of 0 or less makes the loop skip entirely, returning false
            // with the timeout error.
            DateTime waitTime = System.DateTime.Now.AddSeconds(ConnectTimeoutSeconds);

            bool success = false;
            // Preset so that running out of time needs no extra assignment; only the exception
            // path replaces it.
            errorString = "Timeout on establishing connection";
            while (waitTime > System.DateTime.Now)
            {
                try
                {
                    if (success == true)
                    {
                        break;
                    }

                    if (punchHole)
                    {
                        // An outbound packet to the caller's public mapping lets the caller's
                        // packets come back in through this side's NAT; its content is never
                        // checked.
                        _Socket.SendTo(sendBytes, sending_end_point); // poke a whole in the firewall
                    }

                    // Poll waits only 100 microseconds, so with punchHole set a filler packet goes
                    // out on almost every pass.
                    if (_Socket.Poll(100, SelectMode.SelectRead))
                    {
                        // fill out the ack...
                        byte[] poll_buff = new byte[65000];
                        // 65000 bytes is large enough for any datagram likely to arrive here, so
                        // the handshake string is never cut short.
                        int ret = _Socket.Receive(poll_buff, poll_buff.Length, SocketFlags.None);

                        string ret_string = Encoding.ASCII.GetString(poll_buff, 0, ret);

                        string comparestring = "";
                        comparestring = "GM Udp connected";
                        // Only P2P and UDP requests are matched; for other types incoming data is
                        // read and dropped until the timeout.
                        if (ucReq._connectionType == AudioConnectionType.P2P || ucReq._connectionType == AudioConnectionType.UDP)
                        {

                            // Requires an exact match, so a filler packet from the peer or any
                            // other traffic is logged and ignored.
                            if (String.Compare(ret_string, comparestring) == 0)
                            {
                                SendToLog("AudioUtils.CalleeEstablishAudioConnection() - matched string, sending AudioConnectionEstabMsg(connectionEstablished = true)");

                                AudioConnectionEstabMsg mmae = new AudioConnectionEstabMsg();
                                mmae.Init(ucReq.DestinationEndpoint, ucReq.SourceEndpoint, true, ucReq._ChannelType);

                                byte[] mmaexml = mmae.GetXml();
                                sendRemoteMethod(mmaexml);

                                success = true;
                            }
                            else
                            {
                                SendToLog("Connection response didn't match 2 - " + ret_string + " " + comparestring);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The first exception ends the attempt at once, and its message is put into
                    // errorString.
                    SendToLog("UdpUtils.CalleeEstablishAudioConnection() - Exception while establishing connection" + ex.Message);
                    success = false;
                    errorString = "Exception while establishing connection" + ex.Message;
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// This method is invoked by Caller to communicate the UDP response message to the Callee
        /// </summary>
        public override void Respond2AudioConnResp(AudioConnectionResp ucResp, OnFailureDelegate OnFailure)
        {
            try
            {
                SendToLog("Entering UdpUtils.Respond2AudioConnResp()");

                // With no response or no socket, nothing happens and OnFailure is not called.
                if ((ucResp != null) && (_Socket != null))
                {
                    _isConnected = false; // until proven otherwise
                    IPAddress ipAddressRemote = null;

                    _DestinationEndPoint = null;
                    // Same public-versus-private choice as the callee makes, so both sides aim at
                    // matching address pairs.
                    if (ucResp._publicIp != _publicIP)
                    {
                        ipAddressRemote = IPAddress.Parse(ucResp._publicIp);
                        _DestinationEndPoint = new IPEndPoint(ipAddressRemote, ucResp._publicPort);

                        SendToLog("UdpUtils.Respond2UdpConnResp() - ucResp._publicIp: " + ucResp._publicIp);
                    }
                    else
                    {
                        // both sides are on the same lan - we need the private info!!!
                        ipAddressRemote = IPAddress.Parse(ucResp._privateIp);
                        _DestinationEndPoint = new IPEndPoint(ipAddressRemote, ucResp._privatePort);

                        SendToLog("UdpUtils.Respond2UdpConnResp() - ucResp._privateIp: " + ucResp._privateIp);
                    }

                    // Make connection based on TURN or STUN
                    if (ucResp._connectionType == AudioConnectionType.P2P)
                    {
                        // P2P goes straight to the chosen peer endpoint with no relay
                        // registration.
                        CallerEstablishAudioConnection();
                    }
                    else if (ucResp._connectionType == AudioConnectionType.UDP)
                    {
                        // Needs the TURNserver stored by a UDP-type EstablishAudioConnection. The
                        // destination is replaced by the relay, so the handshake and later audio
                        // all go through it.
                        if ((!_isTURNConnected) &&
                            (TURNserver != null))
                        {
                            _DestinationEndPoint = TURNserver;
                            if (ConnectToTURNServer(TURNserver.Address.ToString(), TURNserver.Port, _conferenceId))
                            {
                                CallerEstablishAudioConnection();
                            }
                        }
                    }
                    else if (ucResp._connectionType == AudioConnectionType.GMTurn)
                    {
                        // _isConnected was just cleared above, so this branch is skipped only when
                        // no relay endpoint was stored.
                        if ((_isConnected == false) &&
                            (TURNserver != null))
                        {
                            _DestinationEndPoint = TURNserver;
                            if (ConnectToTURNServer(TURNserver.Address.ToString(), TURNserver.Port, _conferenceId))
                            {
                                CallerEstablishAudioConnection();
                            }
                        }
                    }

                    // Also reached when a relay branch was skipped or registration failed, so
                    // every such case is reported as a timeout.
                    if (_isConnected == false)
                    {
                        SendToLog("UdpUtils.Respond2UdpConnResp() - Timeout on establishing connection");
                        OnFailure("Timeout on establishing connection");
                    }
                }
            }
            catch (Exception ex)
            {
                SendToLog("UdpUtils.Respond2UdpConnResp() - Exception processing UDP connection response: " + ex.Message);
                 
                // Typically raised by an unparsable address in the response, such as an empty
                // private IP.
                OnFailure("Exception processing UDP connection response");
            }

            SendToLog("Leaving UdpUtils.Respond2AudioConnResp()");
        }

        /// <summary>
        /// Sends the handshake string every 100 ms until the deadline, or until _isConnected is set
        /// true outside this method. For example, a 10 second timeout gives about 100 sends. The
        /// calling thread is blocked for that whole time.
        /// </summary>
        private void CallerEstablishAudioConnection()
        {
            // done when a response is received

            Byte[] sendBytes = Encoding.ASCII.GetBytes("GM Udp connected");

            // The string must match the one CalleeEstablishAudioConnection compares against,
            // character for character.
            _logger("UdpUtils.CallerEstablishAudioConnection - Sending GM Udp connected string a whole bunch a times.");
            _logger("UdpUtils.CallerEstablishAudioConnection() - Destination IP: " + _DestinationEndPoint.Address.ToString() + " Port: " + _DestinationEndPoint.Port.ToString());

            // The deadline comes from the timeout stored by EstablishAudioConnection, not from the
            // response.
            DateTime waitTime = System.DateTime.Now.AddSeconds(_audioConnectionTimeoutSeconds);

            while (waitTime > System.DateTime.Now)
            {
                if (_isConnected == true)
                {
                    break;
                }
                if (_defeatRollover)
                {
                    // This feature is used to defeat encoded rollover - used with QuQ devices
                    SendToLog("UdpUtils.CallerEstablishAudioConnection() - Defeating rollover - NOT sending connect message.");
                }
                else
                {
                    // The destination is whatever Respond2AudioConnResp chose: the peer for P2P,
                    // or the relay for UDP and GMTurn.
                    _Socket.SendTo(sendBytes, _DestinationEndPoint);
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Terminate the UDP connection
        /// </summary>
        public override bool DisconnectAudioConnection()
        {
            // Returns false when there is no socket or Disconnect throws. Otherwise it returns
            // true once the socket reports not connected.
            bool retValue = false;

            try
            {

                if (_Socket != null)
                {
                    // Only try disconnecting if the socket is valid
                    if (_Socket.Connected)
                    {
                        // Passing true keeps the socket usable, so Respond2AudioConnReq can go on
                        // using it after this call.
                        _Socket.Disconnect(true);
                    }

                    if (_Socket.Connected == false)
                    {
                        // Disconnect was successful - either because we got what we what or it didn't work at all
                        retValue = true;
                    }
                }
            }
            catch
            {
                retValue = false;
            }

            return retValue;
        }

        /// <summary>
        /// Audio always goes to _DestinationEndPoint; with no socket, 0 bytes are reported and
        /// nothing is sent.
        /// </summary>
        public override int SendTo(byte[] buffer, int size, SocketFlags socketFlags)
        {
            int retValue = 0;

            if (_Socket != null)
            {
                retValue = _Socket.SendTo(buffer, size, socketFlags, _DestinationEndPoint);
            }

            return retValue;
        }

        /// <summary>
        /// With no socket this returns 0 instead of throwing, which a caller cannot tell apart from
        /// an empty datagram.
        /// </summary>
        public override int Receive(byte[] buffer, int size, SocketFlags socketFlags)
        {
            int retValue = 0;

            if (_Socket != null)
            {
                retValue = _Socket.Receive(buffer, size, socketFlags);
            }

            return retValue;
        }

        /// <summary>
        /// Socket errors are swallowed and reported as false, the same as no data being ready.
        /// </summary>
        public override bool Poll(int microSeconds, SelectMode mode)
        {
            bool retValue = false;

            try
            {
                if (_Socket != null)
                {
                    retValue =_Socket.Poll(microSeconds, mode);
                }
            }
            catch (Exception ex)
            {

            }

            return retValue;
        }

        /// <summary>
        /// Checks whether a link through the given TURN server can be established
        /// </summary>
        /// <param name="IP">Address or host name of the TURN server</param>
        /// <param name="Port">Port of the TURN server</param>
        /// <returns>true if the server answered with an established link</returns>
        public static bool TestTURN(string IP, int Port)
        {
            // A self-contained probe with its own socket. It sends the same link packet as
            // ConnectToTURNServer under a fresh random conference id and needs no other state from
            // this class.
            int GM_TURN_LINK_CODE = 57007;
            bool isSuccess = false;
            Socket Socket = null;

            // Binds on all interfaces with an ephemeral port, as the caller side does for relay
            // use.
            string ipAddrString = "0.0.0.0";
            IPAddress ipAddress;
            if (AudioConnectionUtils.isIpAddress(ipAddrString) == true)
            {
                ipAddress = IPAddress.Parse(ipAddrString);
            }
            else
            {
                IPAddress[] IpAddrs = Dns.GetHostAddresses(ipAddrString);
                ipAddress = IpAddrs[0];
            }

            Guid guid = Guid.NewGuid();

            // Generate a shorter conferenceId from a Guid.
            string rawId = guid.ToString();
            string[] parts = rawId.Split(new char[] { '-' });
            // Keeps only the last two groups of a new Guid, which are 16 hex digits, and zeroes
            // the rest. For example, "…-89ab-0123456789ab" becomes
            // "00000000-0000-0000-89ab-0123456789ab".
            string hexConferenceId = String.Format("{0}-{1}-{2}-{3}-{4}", "00000000", "0000", "0000", parts[3], parts[4]);

            Guid shorterGuid = new Guid(hexConferenceId);
            DecimalGuidConverter converter = new DecimalGuidConverter();
            converter.Guid = shorterGuid;
            // The shortened Guid is passed through DecimalGuidConverter to get the decimal
            // conference id sent to the relay.
            Decimal conferenceId = converter.Decimal;

            // Convert Connection message to bytes
            byte[] conferenceIdAsciiArray = Encoding.ASCII.GetBytes(conferenceId.ToString());
            // Same layout as in ConnectToTURNServer: code, length, then the id's ASCII digits.
            byte[] sendArray = new byte[8 + conferenceIdAsciiArray.Length];
            InsertIntInByteArr(sendArray, GM_TURN_LINK_CODE, 0);
            InsertIntInByteArr(sendArray, conferenceIdAsciiArray.Length, 4);
            Buffer.BlockCopy(conferenceIdAsciiArray, 0, sendArray, 8, conferenceIdAsciiArray.Length);

            bool stopWaiting = false;

            // how many waits to trigger - more then x number of waits!!
            int countWaits = 0;

            // first - we need to bind to a port
            try
            {
                Socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                IPEndPoint localEndPoint = new IPEndPoint(ipAddress, 0);

                Socket.Bind(localEndPoint);

                string localIP = localEndPoint.ToString();
                string[] s = localIP.Split(new char[] { ':' });
            }
            catch (Exception ex)
            {
                // A socket that cannot be created or bound makes the probe fail before anything is
                // sent.
                return false;
            }

            // now - we'll negotiate for a connection

            try
            {

                IPAddress IPAddr;
                if (AudioConnectionUtils.isIpAddress(IP) == true)
                {
                    IPAddr = IPAddress.Parse(IP);
                }
                else
                {
                    IPAddress[] IpAddrs = Dns.GetHostAddresses(IP);
                    // The first IPv4 address is chosen, because the probe socket is IPv4 only.
                    IPAddr = Array.Find(IpAddrs, a => a.AddressFamily == AddressFamily.InterNetwork);
                }

                IPEndPoint turnEndPoint = new IPEndPoint(IPAddr, Port);
                do
                {
                    try
                    {
                        Socket.SendTo(sendArray, turnEndPoint);
                    }
                    catch (Exception ex)
                    {
                        // Unlike ConnectToTURNServer, any send or receive error ends the probe at
                        // once with false.
                        return false;
                    }

                    if (Socket.Poll(100000, SelectMode.SelectRead)) // 0.1 seconds 100000
                    {
                        try
                        {
                            byte[] recv = new byte[50];
                            int recv_size = Socket.Receive(recv);
                            // Only a 16-byte reply equal to "Link Established" counts as success.
                            if (recv_size == 16)
                            {
                                string r = Encoding.ASCII.GetString(recv, 0, recv_size);

                                if (r.Equals("Link Established"))
                                {
                                    isSuccess = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            return false;
                        }
                    }

                    // At most 10 rounds of 0.1 seconds each, so an unresponsive relay fails after
                    // about one second.
                    countWaits++;
                } while ((!stopWaiting) && (countWaits < 10));
            }
            catch (Exception e)
            {
                return false;
            }

            // Reached after a matching reply or after the tenth round; the socket is closed and
            // isSuccess is returned.
            Socket.Close();
            Socket.Dispose();
            Socket = null;

            return isSuccess;
        }

        private static void TestHandleMessage(MessageHeaderData mhd, byte[] msg)
        {
            switch (mhd.CommandId)
            {
                default:
                    {
                        break;
                    }
            }
        }



        public override bool VerifyAudioChunk(byte[] buffer)
        {
            // Compares the first two bytes with a fixed marker. A buffer shorter than two bytes
            // makes Buffer.BlockCopy throw ArgumentException, and a null buffer throws
            // ArgumentNullException.
            byte[] VerificationArray = new byte[2];
            Buffer.BlockCopy(buffer, 0, VerificationArray, 0, 2);
            if ((VerificationArray[0] != 0x7F) || (VerificationArray[1] != 0xAC))
            {
                // Mismatches are logged with the chunk length and rejected. Bytes after the first
                // two are not examined.
                Logger.Instance.log(LogMsgSource.AudioModule, "Incoming audio chunk verify block did not match. Chunk size: " + buffer.Length);
                return false;
            }

            return true;
        }
    }
}
