using RenviVex;
using System;
using TeldaVik.TCP.Clients;

namespace ZalsaNex
{
    /// <summary>
    /// The TCP relay (TURN) client under the name and calls its users (052 TcpUtils, 015
    /// RTTClient_TCP) use: a TCPClient_TURN whose asynchronous link result is raised as
    /// ConnectedAsync.
    /// </summary>
    public class TCPTURNClient : TCPClient_TURN
    {
        public event EventHandler<AsyncConnectionResult> ConnectedAsync;

        public TCPTURNClient()
            : this(null, null)
        {
        }

        public TCPTURNClient(Action<LogMsgSource, string> logMethod, Action<MessageHeaderData, byte[]> messageReceivedCallback)
            : base(-1, messageReceivedCallback, logMethod)
        {
        }

        /// <summary>
        /// Starts connecting and linking with linkId; returns whether the attempt started. The
        /// outcome comes later through ConnectedAsync.
        /// </summary>
        public bool Connect_Async(string ip, int port, decimal linkId)
        {
            return BeginConnect(ip, port, linkId, result =>
            {
                EventHandler<AsyncConnectionResult> handler = ConnectedAsync;
                if (handler != null)
                    handler(this, result == TeldaVik.TCP.Clients.AsyncConnectionResult.Success ? AsyncConnectionResult.Success
                                : result == TeldaVik.TCP.Clients.AsyncConnectionResult.Canceled ? AsyncConnectionResult.Canceled
                                : AsyncConnectionResult.Fail);
            });
        }

        public bool Connect_Proxy(string proxyIp, int proxyPort, string ip, int port, decimal linkId)
        {
            Proxy = new HTTPProxy(proxyIp, proxyPort);
            return Connect_Async(ip, port, linkId);
        }

        public bool Echo_Proxy(string proxyIp, int proxyPort, string ip, int port, int msTimeout)
        {
            Proxy = new HTTPProxy(proxyIp, proxyPort);
            return Echo(ip, port, msTimeout);
        }

        /// <summary>
        /// Closes the relay connection; the flag makes no difference here.
        /// </summary>
        public void Disconnect(bool wait)
        {
            Disconnect();
        }
    }
}
