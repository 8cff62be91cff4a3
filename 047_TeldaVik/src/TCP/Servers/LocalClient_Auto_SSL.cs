/*
 * Keeps the per-connection state of a client served over an SslStream. DetectedType, which starts
 * as Unknown, decides whether replies go out as WebSocket frames or as raw CRM buffers.
 * SendMessage and SendPong build the bytes and write them to the stream while holding a lock on
 * the socket object, so two senders using these methods cannot interleave one header with another
 * payload. Each instance starts its own background worker in the constructor, and that worker runs
 * the tasks handed to EnqueueMessageTask one at a time, in arrival order. Dispose closes the
 * stream and socket, drops references and signals the worker to stop, while Disconnect closes the
 * connection but leaves the worker running.
 */
using ZalsaNex;
using RenviVex;
using TeldaVik.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TeldaVik.TCP.Servers
{
    /// <summary>
    /// 실/가상 클라이언트 정보를 담고 있는 관리 객체.
    /// 내부적으로 SslStream으로 Authenticated Server와 통신을 암/복호화한다.
    /// </summary>
    internal class LocalClient_Auto_SSL : ILocalClient_Auto
    {
        /// <summary>
        /// 전송 메시지 처리 쓰레드
        /// </summary>
        Thread _thMessageProcessing;
        /// <summary>
        /// 메시지 처리 작업 큐
        /// </summary>
        ConcurrentQueue<Task> _messageProcessingQueue;
        /// <summary>
        /// 메시지 작업큐에 큐잉작업이 있음을 알린다.
        /// </summary>
        AutoResetEvent _messageQueuedEvent;
        /// <summary>
        /// 메시지 처리 쓰레드 종료 신호
        /// </summary>
        ManualResetEvent _stopMessageProcessingEvent;
        #region [.field.]
        /// <summary>
        /// 클라이언트의 소켓.
        /// </summary>
        public Socket socket { get; set; }
        /// <summary>
        /// 클라이언트 소켓 스트리밍 네트워크 객체.
        /// </summary>
        public SslStream stream { get; set; }
        /// <summary>
        /// 클라이언트 소켓 Negotiate 스트리밍 네트워크 객체.
        /// </summary>
        public NegotiateStream negStream { get; set; }
       
        #region [.Network.]
        /// <summary>
        /// 클라이언트의 원격 주소(ip:port).
        /// </summary>
        public string remoteEndPoint { get; set; }
        /// <summary>
        /// 유효성 검증.
        /// </summary>
        public IIdentity Identity { get; set; }
        /// <summary>
        /// 세션 정보 저장 Object 
        /// </summary>
        public Object Token { get; set; }
        #endregion
        #region [.CapSureRemoteMessaging protocol.]
        /// <summary>
        /// CRM 프로토콜의 버전별 MessageCheckPattern값.<br/>
        /// 프로토콜 버전이 변경된 클라이언트로 응답을 보내기 위해서는 이 값을 확인하여 해당 버전에 맞게 응답한다.
        /// </summary>
        public short MessageCheckPattern { get; set; }

        /// <summary>
        /// 클라이언트로부터 수신한 바이트열로 메시지를 구성한다.<br/>
        /// 소켓이벤트 수신으로 넘어온 바이트 버퍼를 CRM 프로토콜 Comple/Fragment 처리
        /// MESSAGE = MESSAGE + (FRAGMENT1[+FRAGMENT2+...])
        /// </summary>
        public PendingBuffer2 MessageBuilder_PB { get; set; }
        /// <summary>
        /// 클라이언트로부터 수신한 바이트열로 완성된 WebSocket message를 구성한다.<br/>
        /// 소켓이벤트 수신으로 넘어온 바이트 버퍼를 WebSocket 프로토콜 Comple/Fragment 처리
        /// </summary>
        public WSMessageBuilder MessageBuilder_WS { get; set; }
        /// <summary>
        /// Send타임아웃 (밀리초단위)
        /// </summary>
        public int SendTimeout
        {
            // Returns 0 when no socket is attached or reading the timeout throws, so a 0 can mean
            // either case.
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
            // Assignments made while socket is null are dropped, and errors from the socket are
            // swallowed.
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
        #endregion
        #region [.websocket.]
        /// <summary>
        /// WebSocket 데이터 형식(text/binary)
        /// </summary>
        public WSDataType DataType { get; set; }
        /// <summary>
        /// websocket 유효한 클라이언트인가?
        /// </summary>
        public bool isValidClient { get; set; }
        /// <summary>
        /// 핸드쉐이크 데이터가 유효한가?
        /// </summary>
        public bool isValidHandShakeData { get; set; }
        /// <summary>
        /// 핸드쉐이크 데이터의 StringBuilder
        /// </summary>
        public StringBuilder handShakeData { get; set; }
        /// <summary>
        /// WebSocket 프로토콜의 프레임열 저장
        /// </summary>
        public IEnumerable<byte> frames { get; set; }
        /// <summary>
        /// WebSocket 프로토콜의 프레임 opcode 저장
        /// </summary>
        public byte frame_opcode { get; set; }
        #endregion
        #region [.AutoDetectedType.]
        /// <summary>
        /// 클라이언트로부터 최초 인입된 바이트를 통해 CRM/WebSocket 확인
        /// </summary>
        public AutoDetectedType DetectedType { get; set; }
        /// <summary>
        /// 최초 버퍼 처리시 CRM/WebSocket 확인 이전 수신된 버퍼 저장
        /// </summary>
        public List<byte[]> SniffBuffer { get; set; }
        /// <summary>
        /// SniffBuffer에 들어 있는 총 바이트수
        /// </summary>
        public int SniffBufferLength { get; set; }
        #endregion
        #endregion
        #region [.ctor.]
        /// <summary>
        /// Every instance, including those made by Clone, starts a worker thread here that lives
        /// until Dispose signals it. SniffBufferLength and negStream keep their defaults, 0 and
        /// null.
        /// </summary>
        public LocalClient_Auto_SSL()
        {
            this.MessageBuilder_PB = new PendingBuffer2();
            this.isValidClient = false;
            this.isValidHandShakeData = false;
            this.handShakeData = new StringBuilder();
            this.frames = null;
            this.frame_opcode = 0;
            this.MessageBuilder_WS = new WSMessageBuilder();
            // While this stays Unknown, SendMessage writes nothing and returns false, and SendPong
            // also returns false.
            this.DetectedType = AutoDetectedType.Unknown;
            this.SniffBuffer = new List<byte[]>();
            // The queue and both events must exist before the thread starts, because
            // MessageProcessThread reads them at once.
            _messageProcessingQueue = new ConcurrentQueue<Task>();
            _messageQueuedEvent = new AutoResetEvent(false);
            _stopMessageProcessingEvent = new ManualResetEvent(false);
            _thMessageProcessing = new Thread(MessageProcessThread);
            _thMessageProcessing.IsBackground = true;
            _thMessageProcessing.Start();
        }
        #endregion
        #region [.IDisposable method.]
        /// <summary>
        /// Each close has its own try, so a missing or already closed stream still lets the socket
        /// close and the references be cleared. Once socket is null, the lock in the send methods
        /// throws and they return false.
        /// </summary>
        public void Dispose()
        {
            //Stream 종료
            try { this.stream.Close(); } catch { }
            //Socket 종료
            try { this.socket.Close(); } catch { }
            //객체레퍼런스 해제
            this.socket = null;
            this.stream = null;
            this.Token = null;
            this.frames = null;
            this.isValidClient = false;
            this.isValidHandShakeData = false;
            this.handShakeData.Clear();
            this.MessageBuilder_WS.Clear();
            this.MessageBuilder_PB.Reset(null);
            // The queued event wakes a worker blocked in WaitOne. The stop event, once set, stays
            // set and ends the outer loop at a check that sees it.
            _messageQueuedEvent.Set();
            _stopMessageProcessingEvent.Set();
        }
        #endregion
        #region [.public method.]
        /// <summary>
        /// Copies only the address, token, check pattern and data type. The clone has no socket or
        /// stream and starts with DetectedType Unknown, so its SendMessage returns false until
        /// those are supplied. It also runs its own worker thread.
        /// </summary>
        public void Clone(out ILocalClient clone)
        {
            clone = new LocalClient_Auto_SSL();
            clone.remoteEndPoint = this.remoteEndPoint;
            clone.Token = this.Token;
            clone.MessageCheckPattern = this.MessageCheckPattern;
            (clone as LocalClient_Auto_SSL).DataType = this.DataType;
        }
        /// <summary>
        /// 클라이언트에게 응답버퍼 메시지 전송
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public bool SendMessage(byte[] buffer)
        {
            try
            {
                // A null buffer, or a DetectedType still Unknown, skips both branches and falls
                // through to return false.
                if (buffer != null)
                {
                    #region [.DetectedType = WebSocket.]
                    if (this.DetectedType == AutoDetectedType.WebSocket)
                    {
                        // 0x81 is FIN plus the text opcode and 0x82 is FIN plus the binary opcode,
                        // so each reply goes out as one unfragmented frame.
                        byte frame_opcode = 0x81;
                        if (this.DataType == WSDataType.Binary)
                        {
                            frame_opcode = 0x82;
                            //바이너리 전송을 위해서 MCP를 변경한다.
                            if (this.MessageCheckPattern != 0)
                            {
                                // The buffer is replaced only when Factory.Create yields a
                                // MessageHeaderData whose pattern differs from this client's; text
                                // frames are never converted.
                                MessageHeaderData msgData = MessageHeaderData.Factory.Create(buffer) as MessageHeaderData;
                                if (msgData != null)
                                {
                                    if (msgData.MessageCheckPattern != this.MessageCheckPattern)
                                    {
                                        buffer = msgData.ConvertTo(this.MessageCheckPattern, buffer);
                                    }
                                }
                            }
                        }
                        // The header is the first byte plus a 1, 3 or 9 byte length field. The top
                        // bit of the length byte stays 0, so the payload is sent unmasked, as a
                        // server frame is.
                        List<byte> lstResponseHead = new List<byte>();
                        lstResponseHead.Add(frame_opcode);

                        byte payloadLength = 0x00;
                        // Lengths up to 125 go straight into the second byte; for example, a
                        // 5-byte buffer gives the header 0x81 0x05.
                        if (buffer.Length <= 125)
                        {
                            payloadLength |= (byte)(buffer.Length);
                            lstResponseHead.Add(payloadLength);
                        }
                        else if (buffer.Length >= 126 && buffer.Length <= 65535)
                        {
                            // 126 (0x7E) announces a 16-bit big-endian length; for 300 bytes
                            // (0x012C) the bytes after the opcode are 0x7E 0x01 0x2C.
                            payloadLength |= 0x7E;
                            byte dlen1 = (byte)((buffer.Length & 0xFF00) >> 8);
                            byte dlen2 = (byte)((buffer.Length & 0xFF));
                            lstResponseHead.Add(payloadLength);
                            lstResponseHead.Add(dlen1);
                            lstResponseHead.Add(dlen2);
                        }
                        else if (buffer.Length > 65535 && buffer.Length <= Int32.MaxValue)
                        {
                            // 127 (0x7F) announces a 64-bit big-endian length whose upper four
                            // bytes are always zero, because an array length fits in 32 bits.
                            byte[] dlenByte = new byte[9];
                            dlenByte[0] = (byte)(payloadLength | 0x7F);
                            lstResponseHead.Add(dlenByte[0]);
                            dlenByte[1] = 0x00;
                            lstResponseHead.Add(dlenByte[1]);
                            dlenByte[2] = 0x00;
                            lstResponseHead.Add(dlenByte[2]);
                            dlenByte[3] = 0x00;
                            lstResponseHead.Add(dlenByte[3]);
                            dlenByte[4] = 0x00;
                            lstResponseHead.Add(dlenByte[4]);
                            // Each step moves the mask down one byte while the shift falls from 24
                            // to 0 bits. For 70000 (0x00011170) this yields 0x00 0x01 0x11 0x70,
                            // so the full header is 0x82 0x7F 00 00 00 00 00 01 11 70.
                            uint mask = 0xFF000000;
                            for (int i = 5, shift = 3; i <= 8; i++, shift--)
                            {
                                if (i > 5) mask = mask >> 8;
                                dlenByte[i] = (byte)((buffer.Length & mask) >> (shift * 8));
                                lstResponseHead.Add(dlenByte[i]);
                            }
                        }
                        // Header and payload are written inside one lock, so another call to these
                        // methods cannot write between them. A null socket makes the lock throw,
                        // and the outer catch turns that into false.
                        lock (this.socket)
                        {
                            this.stream.Write(lstResponseHead.ToArray(), 0, lstResponseHead.ToArray().Length);
                            this.stream.Write(buffer, 0, buffer.Length);
                        }
                        return true;
                    }
                    #endregion
                    #region [.DetectedType = CRM.]
                    else if (this.DetectedType == AutoDetectedType.CRM)
                    {
                        // The CRM path writes the raw buffer without WebSocket framing, under the
                        // socket lock.
                        int cntBytesSent = 0;
                        // cntBytesSent stays 0, so each Write sends the whole array from offset 0.
                        if (this.MessageCheckPattern != 0)
                        {
                            MessageHeaderData msgData = MessageHeaderData.Factory.Create(buffer) as MessageHeaderData;
                            if (msgData != null)
                            {
                                if (msgData.MessageCheckPattern != this.MessageCheckPattern)
                                {
                                    // Only the converted copy is written, and the method returns
                                    // without sending the original buffer.
                                    byte[] cookedBuffer = msgData.ConvertTo(this.MessageCheckPattern, buffer);
                                    lock (this.socket)
                                    {
                                        this.stream.Write(cookedBuffer, cntBytesSent, cookedBuffer.Length - cntBytesSent);
                                    }
                                    return true;
                                }
                            }
                        }
                        lock (this.socket)
                        {
                            this.stream.Write(buffer, cntBytesSent, buffer.Length - cntBytesSent);
                        }
                        return true;
                    }
                    #endregion
                }
            }
            catch { }

            // Reached on a null buffer, an Unknown type, or any exception from conversion or
            // writing. A write that fails partway still returns false after some bytes may already
            // have gone out.
            return false;
        }
        /// <summary>
        /// 클라이언트에게 응답버퍼에 대해 frame Size 만큼 fragment 처리하여 메시지 전송
        /// </summary>
        /// <param name="message"></param>
        /// <param name="frameSize"></param>
        /// <returns></returns>
        public bool SendFragmentedMessage(byte[] message, int frameSize)
        {
            return false;
        }
        /// <summary>
        /// WebSocket 전송처리
        /// </summary>
        /// <param name="pingdata"></param>
        /// <returns></returns>
        public bool SendPong(byte[] pingdata)
        {
            try
            {
                // Only a WebSocket connection gets a pong; CRM and Unknown connections get false.
                if (this.DetectedType == AutoDetectedType.WebSocket)
                {
                    byte[] pongdata = pingdata;
                    // 0x8A is FIN plus the pong opcode, and the ping payload is echoed back
                    // unchanged.
                    byte frame_opcode = 0x8A;
                    List<byte> lstResponseHead = new List<byte>();
                    lstResponseHead.Add(frame_opcode);

                    byte payloadLength = 0x00;
                    // Control frames carry at most 125 bytes, so longer data is refused with false
                    // rather than given an extended length; null data throws and also ends in
                    // false.
                    if (pongdata.Length <= 125)
                    {
                        payloadLength |= (byte)(pongdata.Length);
                        lstResponseHead.Add(payloadLength);
                    }
                    else
                    {
                        return false;
                    }

                    lock (this.socket)
                    {
                        byte[] headdata = lstResponseHead.ToArray();
                        this.stream.Write(headdata, 0, headdata.Length);
                        this.stream.Write(pongdata, 0, pongdata.Length);
                    }

                    return true;
                }
            }
            catch { }

            return false;
        }
        /// <summary>
        /// 클라이언트와의 관계에서 DISCONNECTED 처리
        /// </summary>
        public void Disconnect()
        {
            // Unlike Dispose, this keeps the socket and stream references, the token and the
            // worker thread. It only closes the connection and resets both message builders.
            try
            {
                this.stream.Close();
            }
            catch { }
            try
            {
                this.socket.Close();
            }
            catch (Exception)
            {
            }
            this.MessageBuilder_PB.Reset(null);
            this.MessageBuilder_WS.Clear();
        }
        #endregion
        #region [.메시지 처리 작업 관련.]
        /// <summary>
        /// 클라이언트로 부터 들어온 메시지 처리작업 큐
        /// </summary>
        /// <param name="todo"></param>
        public void EnqueueMessageTask(Task todo)
        {
            // The task is queued before the event is set, so a woken worker already sees it. It
            // must be unstarted, because the worker calls Start on it.
            _messageProcessingQueue.Enqueue(todo);
            _messageQueuedEvent.Set();
        }
        private void MessageProcessThread()
        {
            // The 1 ms wait only polls the stop signal; the blocking wait is at the bottom of the
            // loop.
            while (!_stopMessageProcessingEvent.WaitOne(1))
            {
                Task task = null;

                // Drains all queued work, running each task to completion before taking the next,
                // so tasks for one client never overlap.
                while (_messageProcessingQueue.Count > 0)
                {
                    if (_messageProcessingQueue.TryDequeue(out task))
                    {
                        try
                        {
                            // Start throws for a task that has already started, and Wait rethrows
                            // a faulted task's error; both land in the empty catch and the loop
                            // moves on.
                            task.Start();
                            task.Wait();
                            task = null;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                // Blocks until EnqueueMessageTask or Dispose sets the event. A task queued while
                // the inner loop was draining leaves the event set, so the loop goes round again
                // at once.
                _messageQueuedEvent.WaitOne();
            }
        }
        #endregion
    }
}
