/*
 * Wraps the base TCP client for use through a TURN relay. After the socket connects, it sends a
 * TURNLinkReq carrying a link id and blocks until the receive path parses the matching
 * TURNLinkResp. It then announces itself with an ImAlive message. Incoming bytes are rebuilt into
 * whole messages in a pending buffer, and each one goes through ProcessCapSureMsg, which signals
 * the link wait, notes the far side's first ImAlive and forwards all but link responses to the
 * caller's callback. A timer started in the constructor sends ImAlive heartbeats whenever
 * connected, and Echo reuses that exchange to probe a relay without linking.
 */
using RenviVex;
using ZalsaNex;
using TeldaVik.TCP.Clients.Base;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace TeldaVik.TCP.Clients
{
    public class TCPClient_TURN : TCPClient
    {
        /// <summary>
        /// Raised synchronously on the receive path when isFarSideReady is set to true, which
        /// ProcessCapSureMsg does on the first ImAlive from the far side.
        /// </summary>
        public event EventHandler FarSideClientConnected;

        /// <summary>
        /// Manual-reset handle that Connect and BeginConnect reset before sending the link request;
        /// ProcessCapSureMsg sets it only after writing the outcome to isLinked, so a waiter that
        /// sees it set can read isLinked.
        /// </summary>
        ManualResetEvent _linkRespReceivedEvent;

        Action<MessageHeaderData, byte[]> _messageReceivedCallback;

        Action<LogMsgSource, string> _logMethod;

        bool _isFarsideReady;

        Timer _heartBeatTimer;
        /// <summary>
        /// ImAlive bytes built once in the constructor and reused by the timer, by Echo and as the
        /// reply to the far side's first ImAlive.
        /// </summary>
        byte[] heartbeatmsg;
        DateTime? _lastHeartBeat;
        object _heartBeatLock;
        /// <summary>
        /// Set by each incoming ImAlive; Echo replaces it with a fresh unsignalled handle before
        /// probing, so only a reply to its own heartbeat counts.
        /// </summary>
        AutoResetEvent _heartBeatReceived;

        /// <summary>
        /// While true, the wrapper built by BeginConnect skips the link handshake and passes the
        /// connect result straight to the caller.
        /// </summary>
        bool _doNotLinkWhenConnected;

        /// <summary>
        /// Written by ProcessCapSureMsg from the TURNLinkResp status and cleared before each link
        /// request, so a success from an earlier connection cannot satisfy a new wait.
        /// </summary>
        private bool isLinked { get; set; }

        int _heartbeat_interval = -1;

        /// <summary>
        /// Holds bytes that do not yet form a whole message between socket reads; Disconnect resets
        /// it so a partial message from one connection is not joined to the next.
        /// </summary>
        PendingBuffer2 _pendingBuffer = new PendingBuffer2();

        public TCPClient_TURN(int heartbeat_interval, Action<MessageHeaderData, byte[]> messageReceivedCallback, Action<LogMsgSource, string> logMethod)
        {
            _heartbeat_interval = heartbeat_interval;

            _logMethod = logMethod;
            _messageReceivedCallback = messageReceivedCallback;

            _linkRespReceivedEvent = new ManualResetEvent(false);

            ImAliveNotif imalive = new ImAliveNotif();
            imalive.Init(ApplicationEndpoint.LocalServer, ApplicationEndpoint.LocalServer);
            heartbeatmsg = imalive.GetXml();
            _heartBeatReceived = new AutoResetEvent(false);

            _lastHeartBeat = null;
            _heartBeatLock = new object();
            // The timer lives as long as the instance, not one connection, and its interval is in
            // milliseconds; zero or below means no heartbeats at all.
            if (_heartbeat_interval > 0)
            {
                _heartBeatTimer = new Timer(_heartbeat_interval);
                _heartBeatTimer.Elapsed += new ElapsedEventHandler(_heartBeatTimer_Elapsed);
                _heartBeatTimer.Start();
            }
        }

        public bool isFarSideReady
        {
            get
            {
                return _isFarsideReady;
            }
            set
            {
                _isFarsideReady = value;
                // Setting true raises the event every time, even if it was already true; setting
                // false raises nothing.
                if (_isFarsideReady)
                {
                    OnFarSideClientConnected(new EventArgs());
                }
            }
        }
        public override bool EnableSSL
        {
            get
            {
                return base.EnableSSL;
            }

            set
            {
                // These three options cannot be changed through this class; reads return the base
                // value.
                throw new NotSupportedException();
            }
        }

        public override bool IgnoreCertificate
        {
            get
            {
                return base.IgnoreCertificate;
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public override bool EnableADAuthentication
        {
            get
            {
                return base.EnableADAuthentication;
            }

            set
            {
                throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// Plain connects are rejected so callers must supply a link id; the linkId overloads reach
        /// the socket through base.Connect and base.BeginConnect, bypassing these throws.
        /// </summary>
        public override bool Connect(string ip, int port)
        {
            throw new NotSupportedException();
        }
        public override bool BeginConnect(string ip, int port, AsyncConnectedCallback callback)
        {
            throw new NotSupportedException();
        }
        public bool Connect(string ip, int port, decimal linkId)
        {
            // Blocks the caller until the link outcome is known; returns true only when the socket
            // connects, the link request is sent, a successful TURNLinkResp arrives and the
            // ImAlive announcement is sent.
            if (base.Connect(ip, port))
            {
                Log(LogMsgSource.Debug, "Connect() - Connected to the TURN server");
                TURNLinkReq turnlink = new TURNLinkReq();
                turnlink.Init(linkId);
                byte[] turnlinkbytes = turnlink.GetXml();

                _linkRespReceivedEvent.Reset();
                isLinked = false;
                if (SendMessage(turnlinkbytes))
                {
                    bool linkRespArrived = false;
                    int processInterval = 250;

                    // Polls in 250 ms steps so the wait ends if the socket drops instead of
                    // hanging; while the connection stays up there is no overall time limit.
                    while (IsConnected)
                    {
                        if ((linkRespArrived = _linkRespReceivedEvent.WaitOne(processInterval)) == true)
                            break;
                    }
                    // Both checks are needed: the event only says a response arrived, isLinked
                    // says whether it reported success.
                    if (linkRespArrived && isLinked)
                    {
                        Log(LogMsgSource.Debug, "Connect() - Linked to the TURN server");
                        ImAliveNotif imalive = new ImAliveNotif();
                        imalive.Init(ApplicationEndpoint.LocalServer, ApplicationEndpoint.LocalServer);
                        byte[] imalivebytes = imalive.GetXml();

                        return SendMessage(imalivebytes);
                    }
                    Log(LogMsgSource.Error, "Connect() - TURN server link failed");
                }
            }
            else
            {
                Log(LogMsgSource.Error, "Connect() - TURN server connection failed");
            }
            return false;
        }
        /// <summary>
        /// Returns the base result of starting the connect; the link handshake then runs inside the
        /// connect callback, blocking the thread that delivers it, and the caller's callback gets a
        /// single overall outcome.
        /// </summary>
        public bool BeginConnect(string ip, int port, decimal linkId, AsyncConnectedCallback callback)
        {
            AsyncConnectedCallback connectedCallback = async_result =>
            {
                if (!_doNotLinkWhenConnected && async_result == AsyncConnectionResult.Success)
                {
                    Log(LogMsgSource.Debug, "BeginConnect() - Connected to the TURN server");
                    
                    TURNLinkReq turnlink = new TURNLinkReq();
                    turnlink.Init(linkId);
                    byte[] turnlinkbytes = turnlink.GetXml();

                    _linkRespReceivedEvent.Reset();
                    isLinked = false;
                    bool turnLinkRespArrived = false;
                    if (SendMessage(turnlinkbytes))
                    {
                        int processInterval = 250;

                        while (IsConnected)
                        {
                            if ((turnLinkRespArrived = _linkRespReceivedEvent.WaitOne(processInterval)) == true)
                                break;
                        }
                        if (turnLinkRespArrived && isLinked)
                        {
                            Log(LogMsgSource.Debug, "BeginConnect() - Linked to the TURN server");

                            ImAliveNotif imalive = new ImAliveNotif();
                            imalive.Init(ApplicationEndpoint.LocalServer, ApplicationEndpoint.LocalServer);
                            byte[] imalivebytes = imalive.GetXml();

                            if (SendMessage(imalivebytes))
                            {
                                if (callback != null)
                                {
                                    callback.Invoke(AsyncConnectionResult.Success);
                                }
                                return;
                            }
                        }
                    }
                    // Reached when the link request could not be sent, no response came before the
                    // socket dropped, the response reported failure, or the ImAlive send failed;
                    // with no callback the failure is only logged.
                    Log(LogMsgSource.Error, "BeginConnect() - TURN server link failed");
                    if (callback != null)
                    {
                        // A response that arrived maps to Fail, including a successful link whose
                        // ImAlive send failed; no response means the request was never sent or the
                        // connection ended, reported as Canceled.
                        if (turnLinkRespArrived)
                        {
                            callback.Invoke(AsyncConnectionResult.Fail);
                            return;
                        }
                        callback.Invoke(AsyncConnectionResult.Canceled);
                        return;
                    }
                }
                else if (callback != null)
                {
                    // Connect failures, and any result while _doNotLinkWhenConnected is set, pass
                    // through unchanged.
                    callback.Invoke(async_result);
                }
            };
            return base.BeginConnect(ip, port, connectedCallback);
        }
        
        /// <summary>
        /// Drops any current connection, connects without linking, sends one heartbeat and returns
        /// true only if an ImAlive comes back. Connect and reply each wait up to msTimeout, so a
        /// call can take about twice that, and the client is disconnected again before returning.
        /// </summary>
        public bool Echo(string ip, int port, int msTimeout)
        {
            Disconnect();
            bool result = false;
            ManualResetEvent connectedEventResult = new ManualResetEvent(false);
            AsyncConnectionResult connectedResult = AsyncConnectionResult.Fail;
            // async connect
            AsyncConnectedCallback connected_cb = async_result =>
            {
                connectedResult = async_result;
                connectedEventResult.Set();
            };
            // This flag is cleared again before returning, so a later BeginConnect on this
            // instance still links.
            _doNotLinkWhenConnected = true;
            if (base.BeginConnect(ip, port, connected_cb))
            {
                // On timeout connectedResult keeps its initial Fail, so the probe reports false
                // without sending a heartbeat.
                connectedEventResult.WaitOne(msTimeout);
                if (connectedResult == AsyncConnectionResult.Success)
                {
                    // Wait for HeartBeatRequest
                    _heartBeatReceived = new AutoResetEvent(false);
                    if (SendMessage(heartbeatmsg) && _heartBeatReceived.WaitOne(msTimeout))
                    {
                        result = true;
                    }
                }
            }
            Disconnect();
            _doNotLinkWhenConnected = false;
            return result;
        }
        /// <summary>
        /// Leaves isFarSideReady and isLinked as they were; only the heartbeat time and partial
        /// input are cleared after the base teardown.
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();
            lock (_heartBeatLock)
            {
                _lastHeartBeat = null;
            }
            _pendingBuffer.Reset();
        }
        /// <summary>
        /// One read may hold part of a message or several; complete messages are handled in arrival
        /// order and any incomplete tail waits for later reads.
        /// </summary>
        protected override void ProcessSocketMessage(byte[] byMsg)
        {
            if (byMsg != null && byMsg.Length > 0)
            {
                this._pendingBuffer.Append(byMsg);
                while (_pendingBuffer.HasFullMessage())
                {
                    var cmd = _pendingBuffer.GetMessage();
                    ProcessCapSureMsg(cmd);
                }
            }
        }

        private void ProcessCapSureMsg(byte[] msg)
        {
            // A null header means the bytes were not recognised; such a message is dropped without
            // logging or forwarding.
            MessageHeaderData msgHeader = MessageHeaderData.Factory.Create(msg);
            if (msgHeader != null)
            {
                // Only a link response sets this, so ImAlive and every other message still reach
                // the caller's callback while the link response is consumed here.
                bool processed = false;
                try
                {
                    switch (msgHeader.CommandId)
                    {
                        case CapSureRemoteCmd.ImAliveNotifCmd:
                            // The first ImAlive while the flag is false raises
                            // FarSideClientConnected and answers at once with our heartbeat, not
                            // waiting for the next timer tick.
                            if (!isFarSideReady)
                            {
                                isFarSideReady = true;
                                SendMessage(heartbeatmsg);
                            }
                            if (_heartBeatReceived != null)
                            {
                                _heartBeatReceived.Set();
                            }
                            lock (_heartBeatLock)
                            {
                                _lastHeartBeat = DateTime.Now;
                            }
                            break;
                        case CapSureRemoteCmd.TURNLinkRespCmd:
                            processed = true;
                            TURNLinkResp turnlinkresp = new TURNLinkResp();
                            turnlinkresp.InitfromXml(msg, msgHeader);
                            if (turnlinkresp.GetStatusResult() == CapSureRemoteCmdResult.Success)
                            {
                                isLinked = true;
                            }
                            else
                            {
                                isLinked = false;
                                // A refused link closes the socket before the event is set, so the
                                // wait loop may end either through the event or through
                                // IsConnected turning false.
                                Disconnect();
                            }
                            _linkRespReceivedEvent.Set();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed; if one happens after processed was set, the
                    // link response is still not forwarded.
                    Log(LogMsgSource.Error, "ProcessCapSureMsg() threw exception:" + ex.Message + ";" + ex.StackTrace);
                }

                if (!processed  && this._messageReceivedCallback != null)
                {
                    this._messageReceivedCallback.Invoke(msgHeader, msg);
                }
            }
        }

        private void OnFarSideClientConnected(EventArgs e)
        {
            // Copying the delegate to a local keeps a handler removed on another thread between
            // the check and the call from causing a null call.
            EventHandler handler = FarSideClientConnected;
            if (handler != null)
            {
                handler(this, e);
            }

        }

        void _heartBeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Timer ticks come on a pool thread whether or not a connection exists; this check
            // makes idle ticks do nothing.
            if (this.IsConnected)
            {
                this.SendMessage(heartbeatmsg);
            }
        }

        /// <summary>
        /// Prefixes the class name; with no log method given, messages are discarded.
        /// </summary>
        protected override void Log(LogMsgSource type, string msg)
        {
            if (this._logMethod != null)
                this._logMethod(type, "TCPClient_TURN." + msg);
        }
    }
}
