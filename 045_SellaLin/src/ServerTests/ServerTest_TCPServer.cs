/*
 * Tries to open one TCP connection through the given proxy, with SSL, certificate ignoring and AD
 * authentication switched on or off by the constructor flags. It waits up to the timeout for the
 * connect callback and disconnects before returning the result. ServerTest_ClearSteth_TURNS
 * creates these for "tcp" entries with all three flags off.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Threading;
using TeldaVik.TCP.Clients;

namespace SellaLin.ServerTests
{
    class ServerTest_TCPServer : IServerTest
    {
        public ServerTest_TCPServer(int id, string title, string ip, int port, bool enableSSL, bool ignoreCertificate, bool enableADAuthentication)
        {
            ID = id;
            Title = title;
            IP = ip;
            Port = port;
            EnableSSL = enableSSL;
            IgnoreCertificate = ignoreCertificate;
            EnableADAuthentication = enableADAuthentication;
        }

        /// <summary>
        /// The result stays Pending if BeginConnect returns false and its callback never ran;
        /// otherwise it is whatever the callback reported, or Timedout.
        /// </summary>
        public AsyncConnectionResult Test(HTTPProxy proxy, int timeout)
        {
            TCPClient_Vanilla client = new TCPClient_Vanilla(-1, -1, null, (src, m) => Log(m));
            ManualResetEvent connectionResultEvent = new ManualResetEvent(false);
            AsyncConnectionResult result = AsyncConnectionResult.Pending;

            client.EnableSSL = EnableSSL;
            client.IgnoreCertificate = IgnoreCertificate;
            client.Proxy = proxy;
            client.EnableADAuthentication = EnableADAuthentication;
            result = AsyncConnectionResult.Pending;

            bool success = client.BeginConnect(IP, Port, r =>
                        {
                            result = r;
                            connectionResultEvent.Set();
                        });

            // On timeout, Disconnect aborts the attempt and the code then waits for the callback,
            // so that a late callback cannot overwrite Timedout.
            if (success && !connectionResultEvent.WaitOne(timeout))
            {
                client.Disconnect();
                connectionResultEvent.WaitOne();
                result = AsyncConnectionResult.Timedout;
            }

            // Runs on every path, so that even a successful test leaves no connection open.
            client.Disconnect();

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

        public bool EnableSSL
        {
            get;
            set;
        }

        public bool IgnoreCertificate
        {
            get;
            set;
        }

        public bool EnableADAuthentication
        {
            get;
            set;
        }

        private void Log(string msg)
        {
            if (LogMethod != null)
                LogMethod("ServerTest_TCPServer." + msg);
        }

        #endregion
    }
}
