/*
 * Plain TCP client that keeps a connection alive and detects a silent server. Opening a connection
 * sends one ImAlive at once and starts a heartbeat timer; each tick sends another and, when a
 * heartbeat timeout is set, compares the time since the last ImAlive received with it, closing the
 * connection and raising the dropped event once it is exceeded. Received bytes are rebuilt into
 * whole messages, ImAlive ones refresh the last-seen time, and every message goes to the caller's
 * callback. Disconnect destroys the timer and clears timing and buffer state, so each connection
 * starts fresh.
 */
using RenviVex;
using ZalsaNex;
using TeldaVik.TCP.Clients.Base;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Timers;

namespace TeldaVik.TCP.Clients
{
    public class TCPClient_Vanilla : TCPClient
    {
        Action<MessageHeaderData, byte[]> _messageReceivedCallback;
        Action<LogMsgSource, string> _logMethod;

        Timer _heartBeatTimer;
        /// <summary>
        /// Guards timer creation, teardown and each tick, so a tick cannot use a timer that
        /// Disconnect is destroying.
        /// </summary>
        object _timerLock;
        byte[] heartbeatmsg;
        /// <summary>
        /// Time of the last ImAlive received; null until one arrives or the first timeout check
        /// seeds it.
        /// </summary>
        DateTime? _lastHeartBeat;
        object _heartBeatLock;
        int _heartbeat_timeout = -1;
        int _heartbeat_interval = -1;

        PendingBuffer2 _pendingBuffer = new PendingBuffer2();

        public TCPClient_Vanilla(int heartbeat_timeout, int heartbeat_interval, Action<MessageHeaderData, byte[]> messageReceivedCallback, Action<LogMsgSource, string> logMethod)
        {
            _logMethod = logMethod;
            _messageReceivedCallback = messageReceivedCallback;
            _heartbeat_timeout = heartbeat_timeout;
            _heartbeat_interval = heartbeat_interval;
            ImAliveNotif imalive = new ImAliveNotif();
            imalive.Init(ApplicationEndpoint.RemoteClient, ApplicationEndpoint.Primary);
            heartbeatmsg = imalive.GetXml();

            _lastHeartBeat = null;
            _heartBeatLock = new object();
            _timerLock = new object();

            // The heartbeat timeout doubles as the send timeout; zero or below sets it to 0.
            if (_heartbeat_timeout > 0)
            {
                SendTimeout = _heartbeat_timeout;
            }
            else
            {
                SendTimeout = 0;
            }
        }

        /// <summary>
        /// Same as the first constructor except that serverSide_timeout is passed into the ImAlive
        /// message itself.
        /// </summary>
        public TCPClient_Vanilla(int heartbeat_timeout, int heartbeat_interval, int serverSide_timeout, Action<MessageHeaderData, byte[]> messageReceivedCallback, Action<LogMsgSource, string> logMethod)
        {
            _logMethod = logMethod;
            _messageReceivedCallback = messageReceivedCallback;
            _heartbeat_timeout = heartbeat_timeout;
            _heartbeat_interval = heartbeat_interval;
            ImAliveNotif imalive = new ImAliveNotif();
            imalive.Init(ApplicationEndpoint.RemoteClient, ApplicationEndpoint.Primary, serverSide_timeout);
            heartbeatmsg = imalive.GetXml();

            _lastHeartBeat = null;
            _heartBeatLock = new object();
            _timerLock = new object();

            if (_heartbeat_timeout > 0)
            {
                SendTimeout = _heartbeat_timeout;
            }
            else
            {
                SendTimeout = 0;
            }
        }

        /// <summary>
        /// The timeout is read on every tick and applies at once, but the interval only when the
        /// next connection creates its timer, and SendTimeout is not updated.
        /// </summary>
        public void UpdateTimeoutValues(int heartbeat_timeout, int heartbeat_interval)
        {
            _heartbeat_timeout = heartbeat_timeout;
            _heartbeat_interval = heartbeat_interval;
        }

        protected override void OnOpenedConnection(EventArgs e)
        {
            base.OnOpenedConnection(e);
            
            CreateTimer();
        }

        public override void Disconnect()
        {
            base.Disconnect();

            DestroyTimer();
            lock (_heartBeatLock)
            {
                _lastHeartBeat = null;
            }
            _pendingBuffer.Reset();
        }

        private void CreateTimer()
        {
            lock (_timerLock)
            {
                // With an interval of zero or below no heartbeat is sent, no timer exists and the
                // timeout is never checked.
                if (_heartbeat_interval > 0)
                {
                    SendMessage(heartbeatmsg);
                    _heartBeatTimer = new Timer(_heartbeat_interval);
                    _heartBeatTimer.Elapsed += new ElapsedEventHandler(_heartBeatTimer_Elapsed);
                    _heartBeatTimer.Start();
                }
            }
        }

        private void DestroyTimer()
        {
            lock (_timerLock)
            {
                // Does nothing when no timer exists, so Disconnect may be called repeatedly.
                if (_heartBeatTimer != null)
                {
                    _heartBeatTimer.Stop();
                    _heartBeatTimer.Close();
                    _heartBeatTimer = null;
                }
            }
        }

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
            MessageHeaderData msgHeader = MessageHeaderData.Factory.Create(msg);
            if (msgHeader != null)
            {
                switch (msgHeader.CommandId)
                {
                    case CapSureRemoteCmd.ImAliveNotifCmd:
                        lock (_heartBeatLock)
                        {
                            _lastHeartBeat = DateTime.Now;
                        }
                        break;
                    default: break;
                }

                // Every recognised message, ImAlive included, reaches the callback.
                if (this._messageReceivedCallback != null)
                {
                    this._messageReceivedCallback(msgHeader, msg);
                }
            }
        }

        void _heartBeatTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_timerLock)
            {
                // A tick already queued when DestroyTimer ran finds null here and stops.
                if (_heartBeatTimer == null)
                    return;

                // Stopping during the tick and restarting at the end keeps ticks from overlapping
                // when a send is slow.
                _heartBeatTimer.Stop();
                if (this.IsConnected)
                {
                    if (SendMessage(heartbeatmsg))
                    {
                        if(_heartbeat_timeout > 0)
                        {
                            DateTime last_heartbeat;
                            lock (_heartBeatLock)
                            {
                                // With no ImAlive yet, the first check seeds the time with now, so
                                // the timeout counts from this tick instead of expiring at once.
                                if (_lastHeartBeat == null)
                                {
                                    _lastHeartBeat = DateTime.Now;
                                }
                                last_heartbeat = _lastHeartBeat.Value;
                            }

                            DateTime now = DateTime.Now;
                            TimeSpan elapsed = now.Subtract(last_heartbeat);
                            // Example: interval 5000, timeout 15000, last ImAlive at t=0: ticks
                            // near 5, 10 and 15 s pass (15000 is not greater than 15000), and the
                            // tick near 20 s disconnects.
                            if(elapsed.TotalMilliseconds > _heartbeat_timeout)
                            {
                                Log(LogMsgSource.Warning, "_heartBeatTimer_Elapsed() - Connection to server timed out!!!");
                                // Disconnect re-enters _timerLock on the same thread, which
                                // Monitor allows, and sets the timer to null; the return skips the
                                // restart below, which would use that null field.
                                Disconnect();
                                OnDroppedConnection(new EventArgs());
                                return;
                            }
                        }
                    }
                }
                // Also reached when disconnected or when the heartbeat send failed; those ticks
                // skip the timeout check.
                _heartBeatTimer.Start();
            }
        }

        protected override void Log(LogMsgSource type, string msg)
        {
            if (this._logMethod != null)
                this._logMethod(type, "TCPClient_Vanilla." + msg);
        }
    }
}
