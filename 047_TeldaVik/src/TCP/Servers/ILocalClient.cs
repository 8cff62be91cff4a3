using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Security.Principal;
using System.Net.Security;
using ZalsaNex;
using System.Threading.Tasks;
using TeldaVik.Utilities;

namespace TeldaVik.TCP.Servers
{
    /// <summary>
    /// Contract for one accepted connection: its socket and streams, identity, framing buffers and
    /// send methods.
    /// </summary>
    public interface ILocalClient : IDisposable
    {
        // tcp stuff
        Socket socket { get; set; }
        SslStream stream { get; set; }
        NegotiateStream negStream { get; set; }

        // info
        string remoteEndPoint { get; set; }
        IIdentity Identity { get; set; }
        object Token { get; set; }
        /// <summary>
        /// In LocalClient_Auto, a nonzero value converts each outgoing message whose header carries
        /// a different pattern; zero sends messages as given.
        /// </summary>
        short MessageCheckPattern { get; set; }


        // use these to tack messages received over a socket
        PendingBuffer2 MessageBuilder_PB { get; set; }
        WSMessageBuilder MessageBuilder_WS { get; set; }

        int SendTimeout { get; set; }

        void Dispose();
        /// <summary>
        /// LocalClient_Auto copies only endpoint, token, check pattern and data type into the
        /// clone; socket and streams are not carried over.
        /// </summary>
        void Clone(out ILocalClient clone);
        bool SendMessage(byte[] buffer);
        void Disconnect();
        /// <summary>
        /// LocalClient_Auto calls Start on the task itself, so the task passed in must not be
        /// started yet.
        /// </summary>
        void EnqueueMessageTask(Task todo);
    }

    public delegate void LocalClientEventHandler(object sender, ILocalClient client);
 
    // this is interface is only used within TeldaVik to support support auto mode for supporting aceptance of websockets connections and CRM/html connections
    // The methods of this object and manipulated in TcpServer and are not exposed
    internal interface ILocalClient_Auto : ILocalClient, IWSLocalClient
    {
        AutoDetectedType DetectedType { get; set; }
        List<byte[]> SniffBuffer { get; set; }
        int SniffBufferLength { get; set; }
    } //ILocalClient_Auto

    public interface IWSLocalClient
    {
        WSDataType DataType { get; set; }

        bool isValidClient { get; set; }
        bool isValidHandShakeData { get; set; }
        StringBuilder handShakeData { get; set; }

        IEnumerable<byte> frames { get; set; }
        byte frame_opcode { get; set; }

        /// <summary>
        /// The ping payload must fit a WebSocket control frame, at most 125 bytes.
        /// </summary>
        bool SendPong(byte[] pingdata);
    } 
}
