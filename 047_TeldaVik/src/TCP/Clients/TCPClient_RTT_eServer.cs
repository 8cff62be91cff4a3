/*
 * Measures one round trip to a server. It connects with TCPClient_Vanilla, sends a prebuilt
 * server-availability request and waits for the matching response, which MessageHandler signals
 * through an AutoResetEvent. BeginGetAverage runs that Echo on a background task and times it. It
 * then reports the time, the availability flag from the response and the caller's token.
 * CancelGetAverage sets a manual event and disconnects the client. The ping bytes are built once
 * in the constructor and reused for every Echo.
 */
using ZalsaNex;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using RenviVex;

namespace TeldaVik.TCP.Clients
{
    public class TCPClient_RTT_eServer
    {
        private object _token;

        private TCPClient_Vanilla client;
        private string _address;
        private int _port;

        /// <summary>
        /// Set by MessageHandler when a ServerAvailabilityResp arrives; Echo waits on it.
        /// </summary>
        private AutoResetEvent _serverResponseReceived;
        /// <summary>
        /// Availability reported by the last response; Echo clears it before each ping once
        /// connected.
        /// </summary>
        private bool _isServerAvailableValue;

        private byte[] _serverpingmsg;

        /// <summary>
        /// Manual-reset, so once CancelGetAverage sets it the check in BeginGetAverage keeps seeing
        /// it until the next BeginGetAverage resets it.
        /// </summary>
        private ManualResetEvent _cancelGetAverageEvent = null;

        #region Forwarders

        public HTTPProxy Proxy
        {
            get { return client.Proxy; }
            set { client.Proxy = value; }
        }
        public bool EnableSSL
        {
            get { return client.EnableSSL; }
            set { client.EnableSSL = value; }
        }
        public bool IgnoreCertificate
        {
            get { return client.IgnoreCertificate; }
            set { client.IgnoreCertificate = value; }
        }

        #endregion

        #region public functions

        public TCPClient_RTT_eServer(string address, int port, object token)
        {
            _address = address;
            _port = port;

            _token = token;

            client = new TCPClient_Vanilla(-1, -1, MessageHandler, (Action<LogMsgSource, string>)null);

            _serverResponseReceived = new AutoResetEvent(false);
            ServerAvailabilityReq pingReq = new ServerAvailabilityReq();
            pingReq.Init(ApplicationEndpoint.AdapterLayer, ApplicationEndpoint.DataAcquisition);
            _serverpingmsg = pingReq.GetXml();

            _cancelGetAverageEvent = new ManualResetEvent(false);
		}

        /// <summary>
        /// Runs as the client's message callback and ignores every command other than
        /// ServerAvailabilityRespCmd.
        /// </summary>
        public void MessageHandler(MessageHeaderData mhd, byte[] msg)
        {
            switch (mhd.CommandId)
            {
                case CapSureRemoteCmd.ServerAvailabilityRespCmd:
                    {
                        ServerAvailabilityResp pingResp = new ServerAvailabilityResp();
                        pingResp.InitfromXml(msg, mhd);

                        _isServerAvailableValue = pingResp.isAvailable;
                        _serverResponseReceived.Set();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the connection succeeds within msTimeout and a
        /// ServerAvailabilityResp arrives within a further msTimeout, so a successful call can take
        /// up to about twice msTimeout. The client is disconnected before and after the attempt,
        /// whatever the outcome.
        /// </summary>
        public bool Echo(string ip, int port, int msTimeout)
        {
            client.Disconnect();
            var ret = false;

            ManualResetEvent connectedEventResult = new ManualResetEvent(false); ;
            AsyncConnectionResult connectedResult = AsyncConnectionResult.Fail;
            AsyncConnectedCallback callback = new AsyncConnectedCallback((AsyncConnectionResult async_result) =>
            {
                connectedResult = async_result;
                connectedEventResult.Set();
            });
            if (client.BeginConnect(ip, port, callback))
            {
                // The wait's return value is not used; if the wait times out, connectedResult
                // stays Fail unless the callback has set it.
                connectedEventResult.WaitOne(msTimeout);
                if (connectedResult == AsyncConnectionResult.Success)
                {
                    // A fresh event for each ping, so a Set left over from an earlier response
                    // cannot let this wait pass at once.
                    _serverResponseReceived = new AutoResetEvent(false);
                    _isServerAvailableValue = false;
                    if (client.SendMessage(_serverpingmsg) == true)
                    {
                        if (_serverResponseReceived.WaitOne(msTimeout))
                        {
                            ret = true;
                        }
                    }
                }
            }
            client.Disconnect();

            return ret;
        }

        /// <summary>
        /// Times a single Echo and reports its duration in ms. It reports -1 when the echo failed,
        /// was cancelled, or took msTimeout ms or more. The availability flag goes to the callback
        /// in every case, including failures.
        /// </summary>
        public void BeginGetAverage(int msTimeout, Action<double, bool, object> completedCallback)
        {
            _cancelGetAverageEvent.Reset();

            var task = new Task<double>((obj) =>
            {
                Stopwatch sw = new Stopwatch();
                double rttRet = -1;
                sw.Start();
                var success = Echo(_address, _port, msTimeout);
                sw.Stop();
                client.Disconnect();

                // A 1 ms wait only polls the manual event and does not block.
                var cancelled = _cancelGetAverageEvent.WaitOne(1);
                var duration = (double)sw.ElapsedTicks / (double)Stopwatch.Frequency * 1000.0;
                if ((success == true) && (cancelled == false) && (duration < msTimeout))
                {
                    rttRet = duration;
                }
                else
                {
                    rttRet = -1;
                }
                if (completedCallback != null)
                {
                    completedCallback(rttRet, _isServerAvailableValue, _token);
                }

                return rttRet;
            }
            , null
            , TaskCreationOptions.LongRunning);
            task.Start();
        }

        /// <summary>
        /// Sets the event that BeginGetAverage checks after its echo returns, so that result is
        /// reported as -1, and disconnects the shared client.
        /// </summary>
        public void CancelGetAverage()
        {
            _cancelGetAverageEvent.Set();
            client.Disconnect();
        }

        #endregion
    }
}
