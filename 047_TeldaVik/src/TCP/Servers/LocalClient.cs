/*
 * Holds one accepted TCP connection: its socket and streams, identity and token, the receive
 * buffer, and a private worker thread that runs queued message tasks one at a time. The
 * constructor starts the worker at once, and the worker lives until Dispose sets the stop event.
 * SendMessage writes straight to the socket and may first rewrite the message header to this
 * client's check pattern. Disconnect only closes the socket and resets the buffer, so the worker
 * thread keeps waiting until Dispose is also called.
 */
using System;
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
    internal class LocalClient : ILocalClient, IDisposable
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

        private Thread _thMessageProcessing;
        private ConcurrentQueue<Task> _messageProcessingQueue;
        private AutoResetEvent _messageQueuedEvent;
        private ManualResetEvent _stopMessageProcessingEvent;

        /// <summary>
        /// Reads and writes the socket's send timeout in milliseconds; with no socket, or when the
        /// socket throws (for example once closed), the getter returns 0 and the setter does
        /// nothing.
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
        /// Each instance gets its own background worker, so building a client, or a clone, costs
        /// one thread until Dispose.
        /// </summary>
        public LocalClient() : base()
        {
            MessageBuilder_PB = new PendingBuffer2();
            _messageProcessingQueue = new ConcurrentQueue<Task>();
            _messageQueuedEvent = new AutoResetEvent(false);
            _stopMessageProcessingEvent = new ManualResetEvent(false);
            _thMessageProcessing = new Thread(MessageProcessThread);
            _thMessageProcessing.IsBackground = true;
            _thMessageProcessing.Start();
        }

        /// <summary>
        /// Each close is in its own try so a missing or already closed stream or socket does not
        /// stop the rest of the teardown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                negStream.Close();
            }
            catch { }
            try
            {
                socket.Close();
            }
            catch { }
            socket = null;
            stream = null;
            negStream = null;
            Identity = null;
            Token = null;
            MessageBuilder_PB.Reset(null);
            // Waking the worker first lets it leave its blocking wait and see the stop event on
            // its next loop check, ending the thread.
            _messageQueuedEvent.Set();
            _stopMessageProcessingEvent.Set();
        }

        /// <summary>
        /// The clone gets only the endpoint text, token and check pattern; it has no socket,
        /// streams or identity, and starts its own worker thread.
        /// </summary>
        public void Clone(out ILocalClient clone)
        {
            clone = new LocalClient();
            clone.remoteEndPoint = this.remoteEndPoint;
            clone.Token = this.Token;
            clone.MessageCheckPattern = this.MessageCheckPattern;
        }

        /// <summary>
        /// Returns false for a null message or when any step throws, for example after the socket
        /// is closed; a false result can follow a partial send.
        /// </summary>
        public bool SendMessage(byte[] message)
        {
            if (message != null)
            {
                try
                {
                    int total = 0;
                    
                    // A pattern of 0 means no conversion is asked for, so the message is sent
                    // unchanged; conversion also needs a header the factory can parse.
                    if (MessageCheckPattern != 0)
                    {
                        var header = MessageHeaderData.Factory.Create(message);
                        if (header != null)
                        {
                            if (header.MessageCheckPattern != MessageCheckPattern)
                            {
                                //need conversion
                                byte[] newMessage = header.ConvertTo(MessageCheckPattern, message);
                                // Socket.Send may accept fewer bytes than offered, so it is called
                                // again from the offset already sent until the whole converted
                                // message is out.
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
                        int thislength = socket.Send(message, total, message.Length - total, SocketFlags.None);
                        total += thislength;
                    } while (total < message.Length);
                    
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
        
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
        }

        /// <summary>
        /// Tasks must be unstarted: the worker calls Start on them, and a task already started
        /// throws there and is dropped without running again.
        /// </summary>
        public void EnqueueMessageTask(Task todo)
        {
            _messageProcessingQueue.Enqueue(todo);
            _messageQueuedEvent.Set();
        }

        /// <summary>
        /// Runs queued tasks in FIFO order, one at a time, waiting for each to finish, so work for
        /// one client never overlaps; exceptions from a task are swallowed and the loop goes on.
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
                // Blocks until a new task is queued or Dispose signals; the AutoResetEvent lets
                // one set wake one wait.
                _messageQueuedEvent.WaitOne();
            }
        }
    }


}
