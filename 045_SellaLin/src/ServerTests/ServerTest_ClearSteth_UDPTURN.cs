/*
 * Checks one UDP relay server by asking UDPClient_RTT_TURN for a single round-trip measurement. It
 * reports Success when a time comes back and Timedout otherwise.
 */
using System;
using System.Threading;
using TeldaVik.UDP.Clients;
using TeldaVik.TCP.Clients;

namespace SellaLin.ServerTests
{
    class ServerTest_ClearSteth_UDPTURN : IServerTest
    {
        public ServerTest_ClearSteth_UDPTURN(int id, string title, string ip, int port)
        {
            ID = id;
            Title = title;
            IP = ip;
            Port = port;
        }

        /// <summary>
        /// Blocks until the client's callback fires. The timeout is handed to BeginGetAverage and
        /// not to the wait, so whether this returns depends on the client always calling back.
        /// </summary>
        public AsyncConnectionResult Test(HTTPProxy proxy, int timeout)
        {
            var connectionResultEvent = new ManualResetEvent(false);
            AsyncConnectionResult result = AsyncConnectionResult.Timedout;

            UDPClient_RTT_TURN client = new UDPClient_RTT_TURN(IP, Port, null);

            client.BeginGetAverage(1, timeout, (rtt, token) =>
            {
                // Any rtt of -1 or below leaves the preset Timedout as the result.
                if (rtt > -1)
                    result = AsyncConnectionResult.Success;

                connectionResultEvent.Set();
            });

            connectionResultEvent.WaitOne();

            return result;
        }

        #region Implementation of IServerTest

        public Action<string> LogMethod
        {
            get;
            set;
        }

        public CustomListItem UIElement
        {
            get;
            set;
        }

        public int ID
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string IP
        {
            get;
            set;
        }

        public int Port
        {
            get;
            set;
        }

        private void Log(string msg)
        {
            if (LogMethod != null)
                LogMethod("ServerTest_ClearSteth_UDPTURN." + msg);
        }

        #endregion
    }
}
