using System;
using System.Threading.Tasks;
using RenviVex;
using TeldaVik.TCP.Servers.Base;

namespace TeldaVik.TCP.Servers
{
    /// <summary>
    /// Server for clients speaking the framed ZalsaNex protocol: each client's bytes are joined
    /// into whole messages by its PendingBuffer2, and every message is handed to the callback on
    /// that client's own processing thread, in arrival order.
    /// </summary>
    public class TCPServer_Vanilla : TCPServer
    {
        private Action<byte[], ILocalClient> _messageReceivedCallback;
        private Action<LogMsgSource, string> _logMethod;

        public TCPServer_Vanilla(string ip, int port, int maxClients, int clientBufferSize, Action<byte[], ILocalClient> messageReceivedCallback, Action<LogMsgSource, string> logMethod)
            : base(ip, port, maxClients, clientBufferSize)
        {
            _messageReceivedCallback = messageReceivedCallback;
            _logMethod = logMethod;
        }

        protected override ILocalClient CreateLocalClient()
        {
            if (EnableNegotiate)
                return new LocalClient_Neg();
            if (EnableSSL)
                return new LocalClient_SSL();
            return new LocalClient();
        }

        internal override void ProcessClientData(StateObject so, byte[] buffer, int offset, int length)
        {
            ILocalClient lClient = so.lClient;
            lClient.MessageBuilder_PB.Append(buffer, offset, length);
            while (lClient.MessageBuilder_PB.HasFullMessage())
            {
                byte[] msg = lClient.MessageBuilder_PB.GetMessage();
                if (_messageReceivedCallback != null)
                {
                    lClient.EnqueueMessageTask(new Task(() => _messageReceivedCallback(msg, lClient)));
                }
            }
        }

        protected override void Log(LogMsgSource type, string message)
        {
            if (_logMethod != null)
                _logMethod(type, "TCPServer_Vanilla." + message);
        }
    }
}
