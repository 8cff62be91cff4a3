/*
 * Keeps the per-connection state of a WebSocket client on a plain Socket and writes replies as
 * WebSocket frames with Socket.Send, not through a stream. SendMessage and SendPong build a frame
 * header, then send the header and payload while holding a lock on the socket, looping on Send
 * until every byte is out. The handshake and frame properties, and DataType, which picks text or
 * binary frames, are only initialized here and get their values from outside. Each instance starts
 * a background worker that runs queued tasks one at a time in order until Dispose signals it to
 * stop.
 */
using ZalsaNex;
using RenviVex;
using TeldaVik.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TeldaVik.TCP.Servers
{
    /// <summary>
    /// 실/가상 클라이언트 정보를 담고 있는 관리 객체.
    /// </summary>
    class LocalClient_WS : ILocalClient, IWSLocalClient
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
            // Returns 0 when no socket is attached or reading the value throws.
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
            // Assignments made while socket is null are dropped, and socket errors are swallowed.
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
        #endregion
        #region [.ctor.]
        /// <summary>
        /// MessageBuilder_PB is not created here and stays null unless assigned. The worker thread
        /// starts at once and runs in the background until Dispose.
        /// </summary>
        public LocalClient_WS()
        {
            this.isValidClient = false;
            this.isValidHandShakeData = false;
            this.handShakeData = new StringBuilder();
            this.frames = null;
            this.frame_opcode = 0;
            this.MessageBuilder_WS = new WSMessageBuilder();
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
        /// Only the socket is closed; stream and negStream are left untouched. Once socket is null,
        /// the lock in the send methods throws and they return false.
        /// </summary>
        public void Dispose()
        {
            //Socket 종료
            try { this.socket.Close(); } catch { }
            //객체레퍼런스 해제
            this.socket = null;
            this.Token = null;
            this.frames = null;
            this.isValidClient = false;
            this.isValidHandShakeData = false;
            this.MessageBuilder_WS.Clear();
            this.handShakeData.Clear();
            // The queued event wakes a worker blocked in WaitOne. The stop event stays set and
            // ends the outer loop at a check that sees it.
            _messageQueuedEvent.Set();
            _stopMessageProcessingEvent.Set();
        }
        #endregion
        #region [.public method.]
        /// <summary>
        /// The clone gets the address, token, check pattern and data type but no socket, and it
        /// runs its own worker thread.
        /// </summary>
        public void Clone(out ILocalClient clone)
        {
            clone = new LocalClient_WS();
            clone.remoteEndPoint = this.remoteEndPoint;
            clone.Token = this.Token;
            clone.MessageCheckPattern = this.MessageCheckPattern;
            (clone as LocalClient_WS).DataType = this.DataType;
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
                // 0x81 is FIN plus the text opcode and 0x82 is FIN plus the binary opcode, so each
                // reply is a single unfragmented frame.
                byte frame_opcode = 0x81;
                if (this.DataType == WSDataType.Binary)
                {
                    frame_opcode = 0x82;
                    //바이너리 전송을 위해서 MCP를 변경한다.
                    if (this.MessageCheckPattern != 0)
                    {
                        // Only binary replies are rewritten, and only when this client's pattern
                        // is nonzero and differs from the one parsed from the buffer.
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
                // The header is the first byte plus a 1, 3 or 9 byte length field. The top bit of
                // the length byte is left 0, so the payload is unmasked.
                List<byte> lstResponseHead = new List<byte>();
                lstResponseHead.Add(frame_opcode);

                byte payloadLength = 0x00;
                // There is no null check: a null buffer throws here and the catch returns false.
                // Lengths up to 125 go directly into the second byte; for example, 20 bytes gives
                // 0x81 0x14.
                if (buffer.Length <= 125)
                {
                    payloadLength |= (byte)(buffer.Length);
                    lstResponseHead.Add(payloadLength);
                }
                else if (buffer.Length >= 126 && buffer.Length <= 65535)
                {
                    // 126 (0x7E) announces a 16-bit big-endian length; 1000 bytes (0x03E8) gives
                    // 0x7E 0x03 0xE8.
                    payloadLength |= 0x7E;
                    byte dlen1 = (byte)((buffer.Length & 0xFF00) >> 8);
                    byte dlen2 = (byte)((buffer.Length & 0xFF));
                    lstResponseHead.Add(payloadLength);
                    lstResponseHead.Add(dlen1);
                    lstResponseHead.Add(dlen2);
                }
                else if (buffer.Length > 65535 && buffer.Length <= Int32.MaxValue)
                {
                    // 127 (0x7F) announces a 64-bit big-endian length whose top four bytes are
                    // zero, since an array length fits in 32 bits.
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
                    // The mask slides down one byte per step while the shift falls from 24 to 0
                    // bits; 70000 (0x00011170) produces 0x00 0x01 0x11 0x70.
                    uint mask = 0xFF000000;
                    for (int i = 5, shift = 3; i <= 8; i++, shift--)
                    {
                        if (i > 5) mask = mask >> 8;
                        dlenByte[i] = (byte)((buffer.Length & mask) >> (shift * 8));
                        lstResponseHead.Add(dlenByte[i]);
                    }
                }
                // Locking the socket keeps each header next to its payload when several threads
                // send. A null socket makes the lock throw, so the method returns false.
                lock (this.socket)
                {
                    byte[] headdata = lstResponseHead.ToArray();

                    // Socket.Send may accept fewer bytes than requested, so the loop resends from
                    // the offset reached until the whole header is written.
                    int cntBytesSent = 0;
                    while (cntBytesSent < headdata.Length)
                        cntBytesSent +=
                            this.socket.Send(
                                headdata,
                                cntBytesSent,
                                headdata.Length - cntBytesSent,
                                SocketFlags.None
                            );

                    // The counter is reset because it now indexes the payload instead of the
                    // header.
                    cntBytesSent = 0;
                    while (cntBytesSent < buffer.Length)
                        cntBytesSent +=
                            this.socket.Send(
                                buffer,
                                cntBytesSent,
                                buffer.Length - cntBytesSent,
                                SocketFlags.None
                            );
                }
                return true;
            }
            catch { }

            // Reached on any exception, including a socket error midway through a frame, after
            // which part of the frame may already be on the wire.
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
                // The ping payload is echoed unchanged, since a pong carries the same application
                // data. 0x8A is FIN plus the pong opcode.
                byte[] pongdata = pingdata;
                byte frame_opcode = 0x8A;
                List<byte> lstResponseHead = new List<byte>();
                lstResponseHead.Add(frame_opcode);

                byte payloadLength = 0x00;
                // Control frames are limited to 125 bytes, so longer ping data is refused with
                // false; this method has no extended length path.
                if (pongdata.Length <= 125)
                {
                    payloadLength |= (byte)(pongdata.Length);
                    lstResponseHead.Add(payloadLength);
                }
                else
                {
                    return false;
                }

                // Same sending pattern as SendMessage: header, then payload, under the socket
                // lock, each looped until fully sent.
                lock (this.socket)
                {
                    byte[] headdata = lstResponseHead.ToArray();

                    int cntBytesSent = 0;
                    while (cntBytesSent < headdata.Length)
                        cntBytesSent +=
                            this.socket.Send(
                                headdata,
                                cntBytesSent,
                                headdata.Length - cntBytesSent,
                                SocketFlags.None
                            );

                    cntBytesSent = 0;
                    while (cntBytesSent < pongdata.Length)
                        cntBytesSent +=
                            this.socket.Send(
                                pongdata,
                                cntBytesSent,
                                pongdata.Length - cntBytesSent,
                                SocketFlags.None
                            );
                }

                return true;
            }
            catch { }

            return false;
        }
        /// <summary>
        /// 클라이언트와의 관계에서 DISCONNECTED 처리
        /// </summary>
        public void Disconnect()
        {
            // Closes the socket but keeps the reference, the token and the worker thread, and
            // clears only the WebSocket message builder.
            try
            {
                this.socket.Close();
            }
            catch { }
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
            // The task is queued before the event is set, so a woken worker finds it. It must be
            // unstarted, because the worker calls Start.
            _messageProcessingQueue.Enqueue(todo);
            _messageQueuedEvent.Set();
        }
        private void MessageProcessThread()
        {
            // The 1 ms wait only polls the stop signal; blocking happens on the queued event at
            // the end of the loop.
            while (!_stopMessageProcessingEvent.WaitOne(1))
            {
                Task task = null;

                // Tasks run one at a time in FIFO order, each awaited before the next is dequeued,
                // so work for one client never overlaps.
                while (_messageProcessingQueue.Count > 0)
                {
                    if (_messageProcessingQueue.TryDequeue(out task))
                    {
                        try
                        {
                            // Start throws for a task that has already started, and Wait rethrows
                            // a faulted task's error. The empty catch drops both and the loop
                            // continues.
                            task.Start();
                            task.Wait();
                            task = null;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                // An auto-reset event lets one wait through per Set. If a task was queued while
                // the inner loop drained, the event is already set and the loop goes round again
                // at once.
                _messageQueuedEvent.WaitOne();
            }
        }
        #endregion
    }
}
