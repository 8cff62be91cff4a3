/*
 * Wraps a TCP client with a heartbeat. A timer periodically sends a fixed notification while
 * connected, and any incoming message whose header parses counts as proof the server is alive. If
 * more than the timeout passes since that proof, the timer disconnects and calls
 * OnDroppedConnection. Every connect variant first disconnects, which clears the last-heartbeat
 * timestamp so each connection starts its timeout fresh. The timestamp is shared between the timer
 * callback and message processing and is only touched under _heartBeatLock.
 */
namespace ObleBex.Client
{
    using System;
    using System.Net; //IPAddress
    using System.Timers;
    using ZalsaNex;

    /// <summary>
    /// Implementation of concrete TCPClient that is acting as a CapSure client.
    /// </summary>
    internal class TCPClient_Vanilla : TCPClient
    {
        private Action<MessageHeaderData, byte[]> _messageReceivedCallback;
        private Action<string> _logMethod;
        /// <summary>
        /// A value of zero or less disables the feature: timeout of zero or less skips the
        /// staleness check; interval of zero or less means no timer is created.
        /// </summary>
        private int _heartbeat_timeout = -1;
        private int _heartbeat_interval = -1;
        private Timer _heartBeatTimer;
        byte[] heartbeatmsg;
        /// <summary>
        /// Null means nothing has been received since the last disconnect; the first timer tick
        /// then starts the clock instead of timing out.
        /// </summary>
        private DateTime? _lastHeartBeat;
        private Object _heartBeatLock;

        public TCPClient_Vanilla(int heartbeat_timeout,int heartbeat_interval
            ,Action<MessageHeaderData, byte[]> messageReceivedCallback
            ,Action<string> logMethod)
        {
            _logMethod = logMethod;
            _messageReceivedCallback = messageReceivedCallback;
            _heartbeat_timeout = heartbeat_timeout;
            _heartbeat_interval = heartbeat_interval;
            ImAliveNotif imAlive = new ImAliveNotif();
            imAlive.Init(ApplicationEndpoint.Kiosk, ApplicationEndpoint.GMCapSureImage);
            // Built once here and resent unchanged on every timer tick.
            this.heartbeatmsg = imAlive.GetXml();
            _lastHeartBeat = null;
            _heartBeatLock = new Object();

            // The timer keeps running whether or not a connection exists; ticks while disconnected
            // do nothing.
            if (_heartbeat_interval > 0) {
                _heartBeatTimer = new Timer(_heartbeat_interval);
                _heartBeatTimer.Elapsed += new ElapsedEventHandler(this._heartBeatTimer_Elapsed);
                _heartBeatTimer.Start();
            }
        }

        /// <summary>
        /// update timeout/heartbeat values.
        /// </summary>
        /// <param name="heartbeat_timeout"></param>
        /// <param name="heartbeat_interval"></param>
        public void UpdateTimeoutValues(int heartbeat_timeout,int heartbeat_interval)
        {
            // The timeout is read on every tick, so a new value applies from the next tick. The
            // interval is only used when constructing the timer, so changing it here does not
            // alter an existing timer's period or create one.
            _heartbeat_timeout = heartbeat_timeout;
            _heartbeat_interval = heartbeat_interval;
        }

        /// <summary>
        /// Connects to ip:port. Returns true if successful.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool Connect(string ip, int port)
        {
            // The Disconnect override also resets the heartbeat timestamp, so a stale value from
            // the old connection cannot trigger an immediate timeout.
            this.Disconnect(); //cleanup incase a previous connection exists

            return this.ConnectTo(ip, port);
        }

        public bool Connect_SSL(string ip, int port,string certAuthorityName)
        {
            this.Disconnect(); //cleanup incase a previous connection exists

            return this.ConnectTo_SSL(ip, port,certAuthorityName);
        }

        public bool Connect_HTTPProxy_SSL(string ip, int port, string ip_out, int port_out, string certAuthorityName_out)
        {
            this.Disconnect(); //cleanup incase a previous connection exists
            return this.ConnectTo_HTTPProxy_SSL(ip, port, ip_out, port_out, certAuthorityName_out);
        }

        /// <summary>
        /// Connects to ip:port Asynchronously. 
        /// Sets the "ConnectedAsync" event handler when connection failed or succeeded.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public bool Connect_Async(string ip, int port)
        {
            this.Disconnect(); //cleanup incase a previous connection exists
            
            // True only means the attempt was started; the outcome arrives later through
            // HandleAsyncConnect.
            bool success = this.ConnectTo_Async(ip, port);
            if (success) {
                this.Log("TCPClient_Vanilla.Connect_Async() - Attempting to connect...");
                return true;
            }
            else {
                this.Log("TCPClient_Vanilla.Connect_Async() - Failed");;
                return false;
            }
        }

        public bool Connect_SSL_Async(string ip, int port, string certAuthorityName)
        {
            this.Disconnect(); //cleanup incase a previous connection exists

            bool success = this.ConnectTo_SSL_Async(ip, port,certAuthorityName);
            if (success) {
                this.Log("TCPClient_Vanilla.Connect_SSL_Async() - Attempting to connect...");
                return true;
            }
            else {
                this.Log("TCPClient_Vanilla.Connect_SSL_Async() - Failed");
                return false;
            }
        }

        /// <summary>
        /// Callback for indicating a Async connection has been established (or not)
        /// </summary>
        /// <param name="cr"></param>
        protected override void HandleAsyncConnect(AsyncConnectionResult cr)
        {
            // Forwards the async result unchanged to whoever subscribed through OnConnectedAsync.
            OnConnectedAsync(cr);
        }

        /// <summary>
        /// Disconnects from the server and releases TCP connection.
        /// </summary>
        public override void Disconnect()
        {
            base.Disconnect();
            // Cleared under the lock because the timer callback may be reading or seeding it at
            // the same moment.
            lock (_heartBeatLock) {
                _lastHeartBeat = null;
            }
        }

        protected override void Log(string msg)
        {
            if (this._logMethod != null) {
                this._logMethod(msg);
            }
        }

        protected override void ProcessCapSureMsg(byte[] msg, ref bool bCloseConnection)
        {
            MessageHeaderData mdata = MessageHeaderData.Factory.Create(msg);
            // Only messages with parsable header data refresh the timestamp; unparsable ones are
            // still passed to the callback, with null header data.
            if (mdata != null) {
                lock (this._heartBeatLock) {
                    _lastHeartBeat = DateTime.Now;
                }
            }

            if (this._messageReceivedCallback != null) {
                this._messageReceivedCallback(mdata, msg);
            }
        }

        private void _heartBeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (IsConnected) {
                // The staleness check runs only after a successful send; if sending fails, nothing
                // is timed out on this tick.
                if (SendMessage(this.heartbeatmsg)) {
                    if (this._heartbeat_timeout > 0) {
                        DateTime last;
                        lock (_heartBeatLock) {
                            // Example with interval 5000 and timeout 15000 and no replies: the
                            // tick at about 5s seeds the timestamp, ticks at 10s, 15s and 20s see
                            // spans up to 15000 which is not greater, and the tick at about 25s
                            // sees 20000 and drops the connection.
                            if (!this._lastHeartBeat.HasValue) {
                                this._lastHeartBeat = DateTime.Now;
                            }
                            last = _lastHeartBeat.Value;
                        }
                        DateTime now = DateTime.Now;
                        TimeSpan span = now.Subtract(last);
                        if (span.TotalMilliseconds > this._heartbeat_timeout) {
                            this.Log("TCPClient_Vanilla.HeartBeat() - Connection to server timed out!!!");
                            // Disconnect clears the timestamp, so a later reconnect begins with a
                            // fresh timeout window.
                            this.Disconnect();
                            this.OnDroppedConnection(new EventArgs());
                        }
                    }
                }
            }
        }
    }
}
