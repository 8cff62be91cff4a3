using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.Remoting;
using TeldaVik.Utilities;

namespace TURNServer
{
    /// <summary>
    /// Relays over a single UDP socket. Datagrams from an endpoint already mapped to a link go to
    /// that link. An unmapped endpoint may send a link command naming a decimal link id to join
    /// one. Links idle longer than LINK_TIMEOUT_SECONDS are destroyed by a background thread.
    /// </summary>
    sealed class UDPServer_Pool
    {
        #region Constants
        private const int RCV_PACKET_SIZE = 10000;
        private const int MAX_NUM_CONNECTIONS = 500;
        private const int MAX_NUM_READ_THREADS = 1000;
        private const int GM_LINK_CODE = 0xDEAF;
        private const string RESPONSE_LINK_ESTABLISHED_STR = "Link Established";
        private const int LINK_TIMEOUT_SECONDS = 15;
        #endregion Constants

        #region NetworkAttributes Attributes
        private Socket _listeningSocket;
        private String _listeningIP;
        private int _listeningPort;
        private AddressFamily _listeningAF;
        private SocketType _listeningST;
        private ProtocolType _listeningPT;
        //stores chosen linkID / linkIDs as well as epoint addresses
        private ConcurrentDictionary<decimal, IUDPLink<decimal>> _links;
        private ConcurrentDictionary<String, decimal> _epToLinkID; // All undecifered incoming communications go here first. If they fit, they will be placed into a link and removed from here
        private List<decimal> _linkIds;
        private object _linkIdsLock;
        private object linkClientLock;
        private UDPLinkOption _linkOption;
        //READ/WRITE pool
        private SocketAsyncEventArgsPool m_readWritePool;
        //BufferManager
        private BufferManager m_bufferManager;
        #endregion NetworkAttributes Attributes

        #region Pre-Initialized Communication Messages
        private byte[] RESPONSE_LINK_ESTABLISHED;
        #endregion Pre-Initialized Communication Messages

        volatile private int packet_count;
        private object packet_count_lock;

        /// <summary>
        /// Order matters. Pools, dictionaries and the response bytes are built before the socket
        /// starts receiving, because completions run on other threads and use them at once. A bind
        /// failure is only logged, so construction still succeeds with no receives posted.
        /// </summary>
        public UDPServer_Pool(String ip, int port, UDPLinkOption option)
        {
            this._listeningIP = ip;
            this._listeningPort = port;
            this._listeningAF = AddressFamily.InterNetwork;
            this._listeningST = SocketType.Dgram;
            this._listeningPT = ProtocolType.Udp;
            //
            this.RESPONSE_LINK_ESTABLISHED = Encoding.ASCII.GetBytes(RESPONSE_LINK_ESTABLISHED_STR);
            //
            this._links = new ConcurrentDictionary<decimal, IUDPLink<decimal>>();
            this._epToLinkID = new ConcurrentDictionary<string, decimal>();
            this._linkIds = new List<decimal>();
            this._linkIdsLock = new object();
            this._linkOption = option;
            this.linkClientLock = new object();
            //
            this.m_readWritePool = new SocketAsyncEventArgsPool( MAX_NUM_READ_THREADS );
            // Each pooled event args gets its own RCV_PACKET_SIZE slice, so 1000 × 10000 =
            // 10,000,000 bytes are reserved up front.
            this.m_bufferManager = new BufferManager( MAX_NUM_READ_THREADS * RCV_PACKET_SIZE , RCV_PACKET_SIZE );
            //  Thread Pool Pattern
            InitPools();
            //
            this.packet_count = 0;
            this.packet_count_lock = new object();
            //
            CreateListeningSocket();
            //Create a thread for the LinkWalker so that links can be closed when they've been idle for too long/over-due
            Thread t = new Thread(LinkWalker);
            // Background threads, so these endless loops don't keep the process alive.
            t.IsBackground = true;
            t.Start();

            Thread t2 = new Thread(PacketCounter);
            t2.IsBackground = true;
            t2.Start();   
        }

        #region Initialization
        private void InitPools()
        {
            //PRE_ALLOCATE the buffer space 
            this.m_bufferManager.InitBuffer();
            //Preallocate SocketAsyncEventArgs in the pool
            for (int j = 0; j < MAX_NUM_READ_THREADS; j++)
            {
                SocketAsyncEventArgs readEventArg = new SocketAsyncEventArgs();
                readEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(OnDataReceived);

                // ReceiveFromAsync needs RemoteEndPoint set with the socket's address family. Each
                // completion overwrites it with the sender's address.
                readEventArg.RemoteEndPoint = new IPEndPoint(IPAddress.Any, this._listeningPort);

                // assign a byte buffer from the buffer block to
                // this particular SocketAsyncEventArg instance
                this.m_bufferManager.SetBuffer(readEventArg);
                // add SocketAsyncEventArg to the pool
                this.m_readWritePool.Push(readEventArg);
            }
        }
        #endregion Initialization

        #region Packet Count DEBUG
        /// <summary>
        /// Debug only. Logs once a second, and only when the count has grown; prev starts at -1 so
        /// the first tick logs even a zero count.
        /// </summary>
        private void PacketCounter()
        {
            int prev = -1;

            while (true)
            {
                Thread.Sleep(1000);
                if (this.packet_count > prev)
                {
                    prev = this.packet_count;
                    LogWrapper.Instance.log(RenviVex.LogMsgSource.UDP_TURN, "PACKETS ROUTED:" + this.packet_count);
                }
            }

        }
        #endregion Packet Count DEBUG

        #region LinkWalker - WATCH CAPS WITH CARE
        private void LinkWalker()
        {
            while (true)
            {
                Thread.Sleep(1000);
                //Get a copy of the link at this point in time
                decimal[] _l = null;
                // Works on a snapshot so that Destroy, which may remove ids through RemoveLink,
                // runs without this lock held and cannot shift the ids being walked.
                lock (_linkIdsLock)
                {
                    _l = new decimal[_linkIds.Count];
                    _linkIds.CopyTo(_l);
                }

                if (_l != null)
                {
                    //
                    DateTime now = DateTime.Now;
                    //
                    for (int i = 0; i < _l.Length; i++)
                    {
                        IUDPLink<decimal> link;
                        if (_links.TryGetValue(_l[i], out link))
                        {
                            //check if the link has been inactive
                            TimeSpan diff = now.Subtract(link.LastRoute);
                            // Checked once per second, so an idle link is destroyed between 15 and
                            // about 16 seconds after its last route.
                            if (diff.TotalSeconds > LINK_TIMEOUT_SECONDS)
                            {
                                LogWrapper.Instance.log(RenviVex.LogMsgSource.UDP_TURN, "LINK TIMED OUT:" + _l[i]);
                                link.Destroy();
                            }
                        }
                    }
                }
            }

        }
        #endregion End LinkWalker

        #region Listening Socket Program - DO NOT TOUCH

        /// <summary>
        /// Creates the initial UDP listening socket. For now I don't see the use in using
        /// a preconfigured TcpListener since we need to control the receiver ports going forwards.
        /// We might not use a full blown listener at all actually....
        /// </summary>
        private void CreateListeningSocket()
        {
            try
            {
                LogWrapper.Instance.log(RenviVex.LogMsgSource.UDP_TURN, "UDPServer_Pool.CreateListeningSocket()  at " + this._listeningIP + ":" + this._listeningPort);
                //Create a new listening socket and bind to the port and ip
                this._listeningSocket = new Socket(this._listeningAF, this._listeningST, this._listeningPT);
                IPEndPoint ipep = new IPEndPoint(IPAddress.Parse(_listeningIP), _listeningPort);
                this._listeningSocket.Bind(ipep);

                WaitOnAllForData();
            }
            catch (Exception e)
            {
                LogWrapper.Instance.log(RenviVex.LogMsgSource.Fail, "UDPServer_Pool.CreateListeningSocket() threw exception:" + e.Message + ";" + e.StackTrace);
            }
        }

       
        /// <summary>
        /// Posts up to 501 concurrent receives. WaitForData is called before the count test, so
        /// each count from 0 through 500 posts one. Stops earlier if the pool runs empty.
        /// </summary>
        private void WaitOnAllForData()
        {
            int count = 0;
            while (WaitForData())
            {
                if (count == MAX_NUM_CONNECTIONS)
                {
                    break;
                }
                count++;
            }
            Console.WriteLine("Waiting for data...");

        }

        /// <summary>
        /// Async Listen For Any Incoming UDP Data
        /// </summary>
        private bool WaitForData( bool wait = false)
        {
            // Pop never blocks; null means all 1000 event args are in flight.
            SocketAsyncEventArgs readEventPayload = this.m_readWritePool.Pop();
            if (readEventPayload == null)
            {
                LogWrapper.Instance.log(RenviVex.LogMsgSource.Fail, "UDPServer_Pool.WaitForData() - HIT THE LIMIT!! wait:" + wait);
               
                //if we're waiting wait for a new EventArg object to block until one is returned to the pool.
                //This only happens if the thread calling this blocked method is a worker thread on the inside
                //of the callback chain from this function.
                if (wait)
                {
                    // Loops because another thread can take the freed item between the signal and
                    // this Pop.
                    while (readEventPayload == null)
                    {
                        m_readWritePool.availableEvent.WaitOne();
                        readEventPayload = this.m_readWritePool.Pop();
                    }
                }
                else
                {
                    return false;
                }
            }
            try
            { 
                /*asynchronously dispatch PacketReceived to the callback*/
                if (!this._listeningSocket.ReceiveFromAsync(readEventPayload))
                {
                    // A false return means the receive finished synchronously and Completed will
                    // not be raised, so the handler is invoked by hand. A new thread stops
                    // repeated synchronous completions from nesting OnDataReceived ever deeper on
                    // one stack.
                    ThreadStart ts = () =>
                    {
                        OnDataReceived(null, readEventPayload);
                        LogWrapper.Instance.log(RenviVex.LogMsgSource.Fail, "UDPServer_Pool.WaitForData() - Receive was done synchronously!!!!");
                    };

                    Thread t = new Thread(ts);
                    t.IsBackground = true;
                    t.Start();
                }
            }
            catch (Exception e)
            {
                LogWrapper.Instance.log(RenviVex.LogMsgSource.Fail, "UDPServer_Pool.WaitForData() threw exception:" + e.Message + ";" + e.StackTrace);
            }
            return true;
        }

        /// <summary>
        /// Wait for next client
        /// If there are any clients available in SocketAsyncEventArgs, implement wait for new data
        /// Otherwise, wait for for a client to become available.
        /// </summary>

        private void OnDataReceived(object sender, SocketAsyncEventArgs e)
        {
            //Optimistic start waiting for more data synchronously since we often times already have it buffered
            //locally when we get the call;

            bool waited = WaitForData();


            // A replacement receive was posted before handling, so the socket keeps listening
            // while this datagram is processed. waited records whether that post succeeded.
            try
            {
                if (e.BytesTransferred > 0)
                {
                    IPEndPoint remoteEP = (IPEndPoint)e.RemoteEndPoint;
                    // The "address:port" key must match the one built in RemoveLink, or mappings
                    // would outlive their link.
                    String ep = remoteEP.Address + ":" + remoteEP.Port;
                    
                    //UNLOCKED CACHE LOOK FIRST, THIS IS COMMON CASE IF LINK IS ALREADY DEFINED
                    //CALCULATED RISK - TIMING ATTACK - CASE: LOCK WAS TAKEN, WE LOOK UP, GIVE DEFAULT VALUE INSTEAD - 1 in 101,325,600
                    decimal linkId = 0;
                    if (_epToLinkID.TryGetValue(ep, out linkId))
                    {
                        IUDPLink<decimal> link;
                        if (_links.TryGetValue(linkId, out link))
                        {
                            bool routed = link.RouteBuffer(e.Buffer, e.Offset, e.BytesTransferred, remoteEP);
                            //Count routed packets for DEBUG
                            if (routed)
                            {
                                bool lockTaken = false;
                                try
                                {
                                    // packet_count is volatile, but ++ is a read-modify-write, so
                                    // the lock stops concurrent increments from being lost.
                                    Monitor.Enter(this.packet_count_lock, ref lockTaken);
                                    this.packet_count++;
                                }
                                finally
                                {
                                    if (lockTaken)
                                    {
                                        Monitor.Exit(this.packet_count_lock);
                                    }
                                }
                            }
                        }

                    }

                    //No mapping exists of ep to a link of mapping but has incorrect link-id
                    else
                    {
                        bool lockTaken = false;
                        try
                        {
                            // Serializes link creation and endpoint registration, so two first
                            // packets for the same id cannot create two links.
                            Monitor.Enter(this.linkClientLock, ref lockTaken);

                            linkId = 0;
                            //If look up failed before we took the lock, we need to verify that
                            //the look up didn't just fail on us because of
                            //the time it took until we got into the lock. 
                            if (!_epToLinkID.TryGetValue(ep, out linkId))
                            {
                                linkId = 0;

                                bool foundLINKCMD = false;


                                //SYN message from debuging program
                                if (e.BytesTransferred == 3)
                                {
                                    // A 3-byte "msg" datagram is answered with the sender's own
                                    // address and port as ASCII text.
                                    String full = Encoding.ASCII.GetString(e.Buffer, e.Offset, e.BytesTransferred);
                                    if (full.Equals("msg"))
                                    {
                                        Console.WriteLine(ep + " - STUN request received");
                                        byte[] msg = Encoding.ASCII.GetBytes(ep);
                                        this._listeningSocket.SendTo(msg, remoteEP);
                                    }
                                }

                                //Check to see if it's a link command
                                else if (e.BytesTransferred >= 8)
                                {

                                    //get the first 4 bytes to check for our key message
                                    int code = GetIntFromByteArr(e.Buffer, e.Offset);

                                    // Wire format is a 4-byte little-endian code, then a 4-byte
                                    // little-endian body length, then that many ASCII bytes
                                    // holding the decimal link id. Anything else from an unmapped
                                    // endpoint is dropped.
                                    if (code == GM_LINK_CODE)
                                    {
                                        Console.WriteLine(ep + " - Link request received");
                                        //get the body length
                                        int bodyLength = GetIntFromByteArr(e.Buffer, e.Offset + 4);

                                        //get the body

                                        if (bodyLength >= 0 && bodyLength <= e.BytesTransferred - 8)
                                        {
                                            // bodyLength runs from 0 to BytesTransferred - 8, so a
                                            // 12-byte datagram allows a body of at most 4 bytes.
                                            // Negative lengths, which come from a high top byte,
                                            // are rejected.
                                            String body = Encoding.ASCII.GetString(e.Buffer, e.Offset + 8, bodyLength);
                                            // If parsing fails, foundLINKCMD stays false and no
                                            // link is joined.
                                            foundLINKCMD = Decimal.TryParse(body, out linkId);
                                        }
                                    }
                                }

                                if (foundLINKCMD)
                                {
                                    IUDPLink<decimal> link;
                                    if (!_links.TryGetValue(linkId, out link))
                                    {
                                        // Created and registered under linkClientLock, so _links
                                        // and _linkIds gain the id together.
                                        link = LinkFactory<Decimal>.CreateUDPLink(this._linkOption);
                                        link.Key = linkId;
                                        link.SetRemoveLinkCallback(this.RemoveLink);
                                        link.SetListeningSocket(ref this._listeningSocket);

                                        _links.TryAdd(linkId, link);
                                        lock (this._linkIdsLock)
                                        {
                                            _linkIds.Add(linkId);
                                        }
                                    }
                                    // Here we're adding the end point to the link's list of end-points
                                    if (link != null && link.AddClient(ref remoteEP))
                                    {
                                        // The endpoint is mapped only after the link accepts it.
                                        // If AddClient refuses, no confirmation is sent and later
                                        // datagrams from that endpoint take the slow path again.
                                        _epToLinkID.TryAdd(ep, linkId);
                                        //SEND CONFIRM MESSAGE
                                        this._listeningSocket.SendTo(this.RESPONSE_LINK_ESTABLISHED, remoteEP);
                                        LogWrapper.Instance.log(RenviVex.LogMsgSource.UDP_TURN, "LINKED: " + linkId + "   ;   " + ep);
                                    }


                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(this.linkClientLock);
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                LogWrapper.Instance.log(RenviVex.LogMsgSource.Fail, "UDPServer_Pool.DataReceived() threw exception:" + ee.Message + ";" + ee.StackTrace);
            }
            //put it back in the pool for the next usage
            
            
            this.m_readWritePool.Push(e);

            // e was pushed back first, so this blocking wait can find at least e. It restores the
            // receive that could not be posted at the start.
            if (!waited)
            {
                WaitForData(true);
            }
        }

        /// <summary>
        /// Remove callback handed to every link. TryRemove ignores missing entries, so a repeat
        /// call only logs again.
        /// </summary>
        private void RemoveLink(decimal id, IPEndPoint[] epoints)
        {
            IUDPLink<decimal> l;
            _links.TryRemove(id, out l);

            if (epoints != null)
            {
                for (int i = 0; i < epoints.Length; i++)
                {
                    if (epoints[i] != null)
                    {
                        String k = epoints[i].Address + ":" + epoints[i].Port;
                        decimal v;
                        _epToLinkID.TryRemove(k, out v);
                    }
                }
            }

            lock (this._linkIdsLock)
            {
                this._linkIds.Remove(id);
            }
            LogWrapper.Instance.log(RenviVex.LogMsgSource.UDP_TURN, "LINK DESTROYED:" + id);
        }
        #endregion End Listening Socket Program

        #region Utility Functions

        /// <summary>
        /// Reads four bytes as little-endian. Example: 01 02 00 00 gives 0x0201 = 513. A top byte
        /// of 0x80 or more yields a negative int.
        /// </summary>
        private int GetIntFromByteArr(byte[] bArr, int arrOffset)
        {
            // Throws when the four bytes would run past the end of the array.
            if (bArr == null || bArr.Length < arrOffset + 4)
            {
                throw new IndexOutOfRangeException("Byte array range exceeded");
            }
            try
            {

                int code = 0;
                code |= bArr[arrOffset + 3];
                code <<= 8;
                code |= bArr[arrOffset + 2];
                code <<= 8;
                code |= bArr[arrOffset + 1];
                code <<= 8;
                code |= bArr[arrOffset + 0];
                return code;
            }
            catch
            {
                throw new AccessViolationException("Invalid access to byte array");
            }
        }

        #endregion Utility Functions
    }
}
