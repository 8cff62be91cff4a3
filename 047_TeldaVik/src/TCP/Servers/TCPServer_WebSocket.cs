using System;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RenviVex;
using TeldaVik.TCP.Servers.Base;

namespace TeldaVik.TCP.Servers
{
    /// <summary>
    /// RFC 6455 server: answers the opening handshake, joins frames with the client's
    /// WSMessageBuilder (and fragments through frames/frame_opcode), hands text and binary
    /// messages to their callbacks, answers ping with pong and drops the client on close.
    /// </summary>
    public class TCPServer_WebSocket : TCPServer
    {
        private const string WS_GUID = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";

        private Action<byte[], ILocalClient> _textReceivedCallback;
        private Action<byte[], ILocalClient> _binaryReceivedCallback;
        private Action<LogMsgSource, string> _logMethod;

        public TCPServer_WebSocket(string ip, int port, int maxClients, int clientBufferSize, Action<byte[], ILocalClient> textReceivedCallback, Action<byte[], ILocalClient> binaryReceivedCallback, Action<LogMsgSource, string> logMethod)
            : base(ip, port, maxClients, clientBufferSize)
        {
            _textReceivedCallback = textReceivedCallback;
            _binaryReceivedCallback = binaryReceivedCallback;
            _logMethod = logMethod;
        }

        protected override ILocalClient CreateLocalClient()
        {
            if (EnableSSL)
                return new LocalClient_Auto_SSL() { DetectedType = AutoDetectedType.WebSocket };
            return new LocalClient_WS();
        }

        internal override void ProcessClientData(StateObject so, byte[] buffer, int offset, int length)
        {
            ILocalClient lClient = so.lClient;
            IWSLocalClient wsClient = (IWSLocalClient)lClient;

            if (!wsClient.isValidClient)
            {
                wsClient.handShakeData.Append(Encoding.UTF8.GetString(buffer, offset, length));
                string request = wsClient.handShakeData.ToString();
                if (!request.Contains("\r\n\r\n"))
                    return;

                Match key = Regex.Match(request, "Sec-WebSocket-Key:\\s*(\\S+)", RegexOptions.IgnoreCase);
                if (!request.StartsWith("GET ") || !key.Success)
                {
                    Log(LogMsgSource.ERROR, "ProcessClientData() - Invalid handshake from " + lClient.remoteEndPoint);
                    lClient.Disconnect();
                    return;
                }
                wsClient.isValidHandShakeData = true;

                string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key.Groups[1].Value + WS_GUID)));
                byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                if (lClient.stream != null)
                {
                    lClient.stream.Write(response, 0, response.Length);
                }
                else
                {
                    int total = 0;
                    do
                    {
                        total += lClient.socket.Send(response, total, response.Length - total, SocketFlags.None);
                    } while (total < response.Length);
                }
                wsClient.isValidClient = true;
                return;
            }

            while (length > 0)
            {
                var builder = lClient.MessageBuilder_WS;
                builder.AppendBuffer(buffer, offset, length);
                if (!builder.IsFullMessage())
                    return;

                offset += builder.RunOffIndex;
                length -= builder.RunOffIndex;
                byte fin = builder.FIN;
                byte opcode = builder.OPCODE;
                byte[] message = builder.Message;
                builder.Clear();

                // a fragmented message: the first frame carries the opcode, continuations carry 0
                if (opcode == 0x0 || fin == 0)
                {
                    if (opcode != 0x0)
                        wsClient.frame_opcode = opcode;
                    wsClient.frames = (wsClient.frames ?? Enumerable.Empty<byte>()).Concat(message).ToArray();
                    if (fin == 0)
                        continue;
                    opcode = wsClient.frame_opcode;
                    message = wsClient.frames.ToArray();
                    wsClient.frames = null;
                }

                switch (opcode)
                {
                    case 0x1:
                        wsClient.DataType = WSDataType.Text;
                        if (_textReceivedCallback != null)
                            lClient.EnqueueMessageTask(new Task(() => _textReceivedCallback(message, lClient)));
                        break;
                    case 0x2:
                        wsClient.DataType = WSDataType.Binary;
                        if (_binaryReceivedCallback != null)
                            lClient.EnqueueMessageTask(new Task(() => _binaryReceivedCallback(message, lClient)));
                        break;
                    case 0x8:
                        lClient.Disconnect();
                        return;
                    case 0x9:
                        wsClient.SendPong(message);
                        break;
                    default:
                        break;
                }
            }
        }

        protected override void Log(LogMsgSource type, string message)
        {
            if (_logMethod != null)
                _logMethod(type, "TCPServer_WebSocket." + message);
        }
    }
}
