using ZalsaNex;
using TeldaVik.Utilities;
using System;
using System.Collections.Concurrent;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace TeldaVik.TCP.Servers
{
    /// <summary>
    /// 실/가상 클라이언트 정보를 담고 있는 관리 객체.
    /// <para>Stream 암호화 : SslStream/NegotiateStream, 첨부인증-Negotiateonly</para>
    /// <para>메시지 파싱: ICRMPacket</para>
    /// </summary>
    class LocalClient_Neg : ILocalClient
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
        #endregion
        #endregion
        #region [.ctor.]
        /// <summary>
        /// Like the other client types, each instance starts its own background thread that runs
        /// queued tasks one at a time.
        /// </summary>
        public LocalClient_Neg()
        {
            this.MessageBuilder_PB = new PendingBuffer2();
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
        /// 객체 종료. 메모리 반환
        /// </summary>
        public void Dispose()
        {
            //Stream 종료
            try { this.negStream.Close(); } catch { }
            // NegotiateStream is closed first, then SslStream, then the socket. Each close is
            // guarded on its own, so a null member does not stop the later ones.
            try { this.stream.Close(); } catch { }
            try { this.socket.Close(); } catch { }
            //객체레퍼런스 해제
            this.socket = null;
            this.stream = null;
            this.negStream = null;
            this.Identity = null;
            this.Token = null;

            this.MessageBuilder_PB.Reset(null);

            // Setting the queued event wakes a thread that is blocked waiting for work, so it can
            // see the stop signal and exit.
            _messageQueuedEvent.Set();
            _stopMessageProcessingEvent.Set();
        }
        #endregion
        #region [.public method.]
        /// <summary>
        /// The clone gets no socket or streams and starts its own processing thread; its sends
        /// return false until those are assigned.
        /// </summary>
        public void Clone(out ILocalClient clone)
        {
            clone = new LocalClient_Neg();
            clone.remoteEndPoint = this.remoteEndPoint;
            clone.Token = this.Token;
            clone.MessageCheckPattern = this.MessageCheckPattern;
        }
        /// <summary>
        /// 클라이언트에게 응답버퍼 메시지 전송
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        /// <remarks>
        /// CRM 응답 : 공통 - str
        /// (1) 단순응답의 경우 :
        /// res = MessageCheckPattern + RequestCode + ResultCode + 메시지body
        /// (2) 응답대기 1회의 경우 :
        /// (2-1)res = MessageCheckPattern + REC_PENDING_NOZIP + intLength + ( MessageCheckPattern + ResponseCode + ResultCode + 메시지body )
        /// (2-2)res = MessageCheckPattern + REC_PENDING_ZIP + intUnCompressedLength + intCompressedLength + ( MessageCheckPattern + ResponseCode + ResultCode + 메시지body )
        /// (3) 응답대기 2회(pending) 이상의 경우 :
        /// (3-1)RBType_Piece1_NoZip : res = MessageCheckPattern + REC_PENDING_NOZIP + intLength + ( MessageCheckPattern + ResponseCode + ResultCode + 메시지body )
        /// (3-2)RBType_Piece2_NoZip : res = MessageCheckPattern + RequestCode + ResultCode + 메시지body
        /// (3-3)RBType_Piece1_Zip : res = REC_PENDING_ZIP + intUnCompressedLength + intCompressedLength + ( MessageCheckPattern + ResponseCode + ResultCode + 메시지body )
        /// (3-4)RBType_Piece2_Zip : res = MessageCheckPattern + RequestCode + ResultCode + 메시지body (1)
        /// </remarks>
        public bool SendMessage(byte[] message)
        {
            if (message != null)
            {
                try
                {
                // Replies on this class go through negStream only, never the SslStream field.
                int cntBytesSent = 0;
                    if (this.MessageCheckPattern != 0)
                    {
                        // Header conversion is attempted only when the client declared a nonzero
                        // pattern; otherwise the message is sent as is.
                        MessageHeaderData msgData = MessageHeaderData.Factory.Create(message) as MessageHeaderData;
                        if (msgData != null)
                        {
                            if (msgData.MessageCheckPattern != this.MessageCheckPattern)
                            {
                                // The converted copy replaces the message on the wire; the
                                // caller's array is sent only when no conversion is needed.
                                byte[] cookedBuffer = msgData.ConvertTo(this.MessageCheckPattern, message);
                                lock (this.socket)
                                {
                                    negStream.Write(cookedBuffer, cntBytesSent, cookedBuffer.Length - cntBytesSent);
                                }
                                return true;
                            }
                        }
                    }
                    lock (this.socket)
                    {
                        negStream.Write(message, cntBytesSent, message.Length - cntBytesSent);
                    }
                    return true;
                }
                catch (Exception)
                {
                }
            }
            // Null input and any write failure, including a null or closed negStream, both return
            // false.
            return false;
        }
        /// <summary>
        /// 클라이언트와의 관계에서 DISCONNECTED 처리
        /// </summary>
        public void Disconnect()
        {
            try
            {
                this.negStream.Close();
            }
            catch { }
            try
            {
                this.stream.Close();
            }
            catch { }
            try
            {
                this.socket.Close();
            }
            catch { }
            // Disconnect clears Identity and the receive buffer but does not stop the processing
            // thread; only Dispose does that.
            this.Identity = null;
            this.MessageBuilder_PB.Reset(null);
        }
        #endregion
        #region [.메시지 처리 작업 관련.]
        /// <summary>
        /// 클라이언트로 부터 들어온 메시지 처리작업 큐
        /// </summary>
        /// <param name="todo"></param>
        public void EnqueueMessageTask(Task todo)
        {
            // Queued tasks must be unstarted; the processing thread starts them itself.
            _messageProcessingQueue.Enqueue(todo);
            _messageQueuedEvent.Set();
        }
        private void MessageProcessThread()
        {
            // The 1 ms wait only polls for stop; the thread actually blocks on the queued event
            // below.
            while (!_stopMessageProcessingEvent.WaitOne(1))
            {
                Task task = null;

                while (_messageProcessingQueue.Count > 0)
                {
                    if (_messageProcessingQueue.TryDequeue(out task))
                    {
                        try
                        {
                            // Each task runs to completion before the next is dequeued. Exceptions
                            // from Start on an already started task, or from a faulted task, are
                            // swallowed.
                            task.Start();
                            task.Wait();
                            task = null;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                // A Set made while the queue was draining leaves this AutoResetEvent signaled, so
                // queued work is not missed.
                _messageQueuedEvent.WaitOne();
            }
        }
        #endregion
    }
}
