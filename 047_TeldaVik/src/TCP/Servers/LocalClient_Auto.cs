/*
 * Holds one accepted TCP connection whose protocol is found at run time, either WebSocket or the
 * raw message format, and sends in whichever format was detected. Until DetectedType leaves
 * Unknown, SendMessage returns false, and the sniff buffer and handshake fields hold what the
 * listener has read so far. For WebSocket it builds an unmasked frame header by hand and writes
 * header and payload under a lock on the socket; for the raw format it writes the bytes as given,
 * after any header conversion. Like the plain client, each instance starts a background worker
 * that runs queued tasks in order until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Principal;

using ZalsaNex;
using TeldaVik.Utilities;
using System.Threading;
using System.Collections.Concurrent;

namespace TeldaVik.TCP.Servers
{
    internal class LocalClient_Auto : ILocalClient_Auto, IDisposable, IWSLocalClient
    {
        public Socket socket { get; set; }
        public SslStream stream { get; set; }
        public NegotiateStream negStream { get; set; }
        public string remoteEndPoint { get; set; }

        public IIdentity Identity { get; set; }
        public object Token { get; set; }
        public short MessageCheckPattern { get; set; }

        public PendingBuffer2 MessageBuilder_PB { get; set; }
        public WSMessageBuilder MessageBuilder_WS { get; set; }

        /// <summary>
        /// Send timeout in milliseconds; returns 0 with no socket or when reading it throws.
        /// </summary>
        public Int32 SendTimeout
        {
            get
            {
                try
                {
                    if (socket != null)
                    {
                        return socket.SendTimeout;
                    }
                }
                catch { }
                return 0;
            }
            set
            {
                try
                {
                    if (socket != null)
                    {
                        socket.SendTimeout = value;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Worker thread, its task queue and the two events that wake and stop it; all are set up
        /// in the constructor.
        /// </summary>
        private Thread _thMessageProcessing;
        private ConcurrentQueue<Task> _messageProcessingQueue;
        private AutoResetEvent _messageQueuedEvent;
        private ManualResetEvent _stopMessageProcessingEvent;

        /// <summary>
        /// Text or binary; picks the WebSocket opcode used by SendMessage and is copied to clones.
        /// </summary>
        public WSDataType DataType { get; set; }

        public bool isValidClient { get; set; }
        public bool isValidHandShakeData { get; set; }
        
        public StringBuilder handShakeData { get; set; }
        
        public IEnumerable<byte> frames { get; set; }

        public byte frame_opcode { get; set; }

        /// <summary>
        /// Starts as Unknown, so nothing can be sent until detection sets WebSocket or CRM.
        /// </summary>
        public AutoDetectedType DetectedType { get; set; }

        /// <summary>
        /// Chunks read before the protocol is decided, with their total length kept beside them.
        /// </summary>
        public List<byte[]> SniffBuffer { get; set; }
        public Int32 SniffBufferLength { get; set; }

        /// <summary>
        /// Starts with no valid handshake, empty handshake text and builders, and an Unknown type,
        /// then launches the worker thread.
        /// </summary>
        public LocalClient_Auto() : base()
        {
            MessageBuilder_PB = new PendingBuffer2();

            isValidClient = false;
            isValidHandShakeData = false;
            handShakeData = new StringBuilder();
            frames = null;
            frame_opcode = 0;
            MessageBuilder_WS = new WSMessageBuilder();

            DetectedType = AutoDetectedType.Unknown;
            SniffBuffer = new List<byte[]>();

            _messageProcessingQueue = new ConcurrentQueue<Task>();
            _messageQueuedEvent = new AutoResetEvent(false);
            _stopMessageProcessingEvent = new ManualResetEvent(false);
            _thMessageProcessing = new Thread(MessageProcessThread);
            _thMessageProcessing.IsBackground = true;
            _thMessageProcessing.Start();
        }

        /// <summary>
        /// The socket close is guarded so a null or closed socket does not stop clearing the
        /// WebSocket and buffer state below.
        /// </summary>
        public void Dispose()
        {
            try
            {
                socket.Close();
            }
            catch { }
            socket = null;
            stream = null;
            Token = null;
            frames = null;

            isValidClient = false;
            isValidHandShakeData = false;
            handShakeData.Clear();
            MessageBuilder_WS.Clear();
            MessageBuilder_PB.Reset(null);

            // Wakes the blocked worker so its loop can see the stop event and end.
            _messageQueuedEvent.Set();
            _stopMessageProcessingEvent.Set();
        }

        /// <summary>
        /// The clone keeps endpoint, token, check pattern and data type, but starts with no socket
        /// and an Unknown detected type.
        /// </summary>
        public void Clone(out ILocalClient clone)
        {
            clone = new LocalClient_Auto();
            clone.remoteEndPoint = this.remoteEndPoint;
            clone.Token = this.Token;
            clone.MessageCheckPattern = this.MessageCheckPattern;
            (clone as LocalClient_Auto).DataType = this.DataType;
        }
        /// <summary>
        /// Returns false for a null buffer, an Unknown type, or any exception while converting or
        /// sending.
        /// </summary>
        public bool SendMessage(byte[] buffer)
        {
            try
            {
                if (buffer != null)
                {
                    // First byte 0x81 is FIN plus the text opcode; binary data switches it to
                    // 0x82.
                    if (DetectedType == AutoDetectedType.WebSocket)
                    {
                        //곧 websocket형식으로 송출

                        byte OPCODE = 0x81;
                        if (DataType == WSDataType.Binary)
                        {
                            OPCODE = 0x82;

                            //binary의 경우, crm의 checkcode가 컨버팅 된다.
                            //SendMessage(Message message)의 binary 일 경우, 여기서 처리하게 됨
                            if (MessageCheckPattern != 0)
                            {
                                var header = MessageHeaderData.Factory.Create(buffer);
                                if (header != null)
                                {
                                    if (header.MessageCheckPattern != this.MessageCheckPattern)
                                    {
                                        //need conversion
                                        byte[] newMessage = header.ConvertTo(MessageCheckPattern, buffer);
                                        buffer = newMessage;
                                    }
                                }
                            }
                        }

                        // Server frames are sent unmasked, so the mask bit stays clear and only
                        // the payload length is encoded after the opcode byte.
                        List<byte> sb = new List<byte>();

                        sb.Add(OPCODE);

                        byte b = new byte();

                        // Lengths up to 125 fit in the second byte itself.
                        if (buffer.Length <= 125)
                        {
                            b |= (byte)buffer.Length;
                            sb.Add(b);
                        }
                        else if (buffer.Length >= 126 && buffer.Length <= 65535)
                        {
                            b |= (byte)126;

                            byte len1 = (byte)((buffer.Length & 65280) >> 8);
                            byte len2 = (byte)(buffer.Length & 255);

                            sb.Add(b);
                            sb.Add(len1);
                            sb.Add(len2);
                        }
                        else if (buffer.Length > 65535 && buffer.Length <= int.MaxValue)
                        {
                            byte[] lenbytes = new byte[1 + 8];

                            lenbytes[0] = (byte)(b | 127);
                            sb.Add(lenbytes[0]);
                            lenbytes[1] = (byte)((0) & 255);
                            sb.Add(lenbytes[1]);
                            lenbytes[2] = (byte)((0) & 255);
                            sb.Add(lenbytes[2]);
                            lenbytes[3] = (byte)((0) & 255);
                            sb.Add(lenbytes[3]);
                            lenbytes[4] = (byte)((0) & 255);
                            sb.Add(lenbytes[4]);

                            // Takes the int length one byte at a time from the top; 70000
                            // (0x00011170) yields 0x00, 0x01, 0x11, 0x70.
                            uint mask = 0xFF000000;
                            for (int i = 5, shift = 3; i <= 8; i++, shift--)
                            {
                                if (i > 5) mask >>= 8;
                                lenbytes[i] = (byte)((buffer.Length & mask) >> (shift * 8));
                                sb.Add(lenbytes[i]);
                            }
                        }

                        // Header and payload are written under one lock on the socket so a pong or
                        // another frame sent on this client cannot land between them.
                        lock (socket)
                        {
                            byte[] head = sb.ToArray();

                            int total = 0;
                            do
                            {
                                // Send may take only part of the array, so each loop resumes at
                                // the offset already written.
                                total += socket.Send(head, total, head.Length - total, SocketFlags.None);
                            } while (total < head.Length);

                            total = 0;
                            do
                            {
                                total += socket.Send(buffer, total, buffer.Length - total, SocketFlags.None);
                            } while (total < buffer.Length);
                        }
                        return true;
                    }
                    else if (DetectedType == AutoDetectedType.CRM)
                    {
                        //그대로 송출
                        int total = 0;
                        if (MessageCheckPattern != 0)
                        {
                            var header = MessageHeaderData.Factory.Create(buffer);
                            if (header != null)
                            {
                                if (header.MessageCheckPattern != MessageCheckPattern)
                                {
                                    //need conversion
                                    byte[] newMessage = header.ConvertTo(MessageCheckPattern, buffer);
                                    do
                                    {
                                        int thislength = socket.Send(newMessage, total, newMessage.Length - total, SocketFlags.None);
                                        total += thislength;
                                    } while (total < newMessage.Length);
                                    return true;
                                }
                            }
                        }

                        do
                        {
                            int thislength = socket.Send(buffer, total, buffer.Length - total, SocketFlags.None);
                            total += thislength;

                        } while (total < buffer.Length);
                        return true;
                    }
                }
            }
            catch {}
            return false;
        }

        /// <summary>
        /// Sends a pong frame (0x8A, FIN plus the pong opcode) echoing the ping payload; only for
        /// WebSocket clients, otherwise false.
        /// </summary>
        public bool SendPong(byte[] pingdata)
        {
            try
            {
                if (DetectedType == AutoDetectedType.WebSocket)
                {
                    byte OPCODE = 0x8A;

                    List<byte> sb = new List<byte>();

                    sb.Add(OPCODE);

                    byte b = new byte();

                    // Control frame payloads are limited to 125 bytes, so longer ping data is
                    // refused with false rather than framed.
                    if (pingdata.Length <= 125)
                    {
                        b |= (byte)pingdata.Length;
                        sb.Add(b);
                    }
                    else
                    {
                        return false;
                    }

                    // Same lock as SendMessage so the pong is not split by a data frame from
                    // another thread.
                    lock (socket)
                    {
                        byte[] head = sb.ToArray();

                        int total = 0;
                        do
                        {
                            total += socket.Send(head, total, head.Length - total, SocketFlags.None);
                        } while (total < head.Length);

                        total = 0;
                        do
                        {
                            total += socket.Send(pingdata, total, pingdata.Length - total, SocketFlags.None);
                        } while (total < pingdata.Length);
                    }
                    return true;
                }
            }
            catch {}
            return false;
        }

        /// <summary>
        /// Leaves the worker thread running; only Dispose stops it.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                socket.Close();
            }
            catch (Exception)
            {
            }
            MessageBuilder_PB.Reset(null);
            MessageBuilder_WS.Clear();
        }

        /// <summary>
        /// The task must be unstarted, since the worker starts it; a started task throws on Start
        /// and is dropped.
        /// </summary>
        public void EnqueueMessageTask(Task todo)
        {
            _messageProcessingQueue.Enqueue(todo);
            _messageQueuedEvent.Set();
        }

        /// <summary>
        /// Runs tasks in order, one at a time, waiting for each; exceptions are swallowed so one
        /// failing task does not end the thread.
        /// </summary>
        private void MessageProcessThread()
        {
            while (_stopMessageProcessingEvent.WaitOne(1) == false)
            {
                Task todo = null;
                while (_messageProcessingQueue.Count > 0)
                {
                    if (_messageProcessingQueue.TryDequeue(out todo))
                    {
                        try
                        {
                            todo.Start();
                            todo.Wait();
                            todo = null;
                        }
                        catch (Exception)
                        {
                            
                        }
                    }
                }
                // Sleeps until a task is queued or Dispose wakes it.
                _messageQueuedEvent.WaitOne();
            }
        }
    }
}
