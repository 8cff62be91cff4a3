using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;


using ZalsaNex;
using TeldaVik.Utilities;

namespace TURNServer
{
    /// <summary>
    /// Listens for incoming connections and receives up to MAX_MSG_SIZE bytes of data.
    /// This server pools its SocketAsyncEventArgs objects.
    /// The buffers issued to the SocketAsyncEventArgs objects are taken from a single shared buffer manager.
    /// </summary>
    internal sealed class TCPServer_Pool_LinkChecker
    {

        /// <summary>
        /// Per-connection state kept in SocketAsyncEventArgs.UserToken. linkid stays null until a
        /// link request succeeds, and from then on received bytes are routed to the link instead of
        /// being parsed.
        /// </summary>
        private class ClientToken
        {
            public Socket m_socket { get; set; }
            public PendingBuffer PendingBuf { get; set; }
            public string endpoint { get; set; }
            public DateTime lastReceived { get; set; }
            public decimal? linkid { get; set; }
        }


        // The number of bytes to be received by the client.  This is the length of the 
        // data that the server will be sending back to the client.
        private const Int32 RCV_PACKET_SIZE = 10000;

        //the max number of requests to connection to this socket at a given time
        private const Int32 MAX_NUM_CONNECTIONS = 500;


        // the max length of the packet the client sends to the server
        private const Int32 MAX_MSG_SIZE = 15000;

        // seconds to wait before considering a link timed out
        private const Int32 LINK_TIMEOUT_SECONDS = 15;



        // Socket: mimic the server so the client can connect to it
        private Socket _listeningSocket;
        private String _listeningIP; //IP we're listening on
        private Int32 _listeningPort; //Port we're listening on
        private AddressFamily _listeningAF;
        private SocketType _listeningST;
        private ProtocolType _listeningPT;

        // link and go time
        // when a client connects on this socket
        // and they match a _linkid
        // we add them to the link
        private ConcurrentDictionary<decimal, ITCPLink<decimal>> _links;
        private List<decimal> _linkIds;
        private object _linkIdsLock;

        // using the endpoints if we have to disconnect the client for some reason might be useful for debug and some other things 
        // you can lookup our client in here via the toString of the enpoint object which should be IP:port of the client
        private ConcurrentDictionary<string, SocketAsyncEventArgs> _epToEventArg;
        private List<string> _epCol;
        private object _epColLock;

        //writing lock
        private object linkClientLock;


        //the options and pooled resources we sent to initialize our objects
        private TCPLinkOption _linkOption;
        private SocketAsyncEventArgsPool m_readWritePool;
        private BufferManager m_bufferManager;


        //the function to use for logging
        private Action<string> _logMethod;

        //the object for checking our ids
        private ILinkChecker<decimal> _linkChecker;




        // Constructor in the Class launch our threads
        public TCPServer_Pool_LinkChecker( String ip, Int32 port, TCPLinkOption tcpLinkOption, LinkCheckerOption lcOption, Action<string> logMethod)
        {
            _listeningIP = ip;
            _listeningPort = port;
            // The listener is IPv4 only, so ip must parse as an IPv4 address.
            _listeningAF = AddressFamily.InterNetwork;
            _listeningST = SocketType.Stream;
            _listeningPT = ProtocolType.Tcp;


            _links = new ConcurrentDictionary<decimal, ITCPLink<decimal>>();
            _linkIds = new List<decimal>();
            _linkIdsLock = new object();


            _epToEventArg = new ConcurrentDictionary<string, SocketAsyncEventArgs>();
            _epCol = new List<string>();
            _epColLock = new object();



            _linkOption = tcpLinkOption;
            _logMethod = logMethod;
            _linkChecker = LinkCheckerFactory<decimal>.CreateLinkChecker(lcOption);
            _linkChecker.SetLog(logMethod);


            linkClientLock = new object();

            m_readWritePool = new SocketAsyncEventArgsPool(MAX_NUM_CONNECTIONS);
            // 10000 bytes for each of the 500 connections gives a 5,000,000-byte block, and each
            // args gets one 10000-byte slice. A message may be up to 15000 bytes, so it can span
            // receives.
            m_bufferManager = new BufferManager(RCV_PACKET_SIZE * MAX_NUM_CONNECTIONS, RCV_PACKET_SIZE);

            // initialize our socket so we can write to it
            InitPools();

            // create a socket to listen for clients
            CreateListeningSocket();

            //start the thread
            Thread lwThread = new Thread(new ThreadStart(LinkWalker));
            // Background thread, so it does not keep the process alive.
            lwThread.IsBackground = true;
            lwThread.Start();
        }

        private void InitPools()
        {
            // allocate buffers such that the maximum number of sockets can have one outstanding read
            // posted to the socket simultaneously
            m_bufferManager.InitBuffer();

            for (Int32 i = 0; i < MAX_NUM_CONNECTIONS; i++)
            {
                SocketAsyncEventArgs e = new SocketAsyncEventArgs();
                // ReceiveFromAsync requires RemoteEndPoint to be set, so each args gets the
                // listening endpoint.
                e.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(_listeningIP), _listeningPort);
                e.Completed += OnDataReceived;

                // assign a byte buffer from the buffer pool to this SocketAsyncEventArg object
                m_bufferManager.SetBuffer(e);
                // All 500 args are created up front. The pool never grows past
                // MAX_NUM_CONNECTIONS.
                m_readWritePool.Push(e);
            }
        }


        private void Log(string message)
        {
            if (_logMethod != null)
                _logMethod(message);
        }



        // If a client or link does not get data for LINK_TIMEOUT_SECONDS it is closed
        private void LinkWalker()
        {
            // Once every second wake up and check the timestamps that the client last sent data
            // if the client did not send data then we close the connection
            while (true)
            {
                // Both lists are copied under their locks and then walked without them. Closing
                // clients and destroying links takes those same locks again.
                Thread.Sleep(1000);
                bool lockTaken = false;
                string[] endpoints = null;
                try
                {
                    lockTaken = false;
                    Monitor.Enter(_epColLock, ref lockTaken);
                    endpoints = new string[_epCol.Count];
                    _epCol.CopyTo(endpoints);
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(_epColLock);
                }

                bool lockTaken2 = false;
                decimal[] linkIds = null;
                try
                {
                    lockTaken2 = false;
                    Monitor.Enter(_linkIdsLock, ref lockTaken2);
                    linkIds = new decimal[_linkIds.Count];
                    _linkIds.CopyTo(linkIds);
                }
                finally
                {
                    if (lockTaken2)
                        Monitor.Exit(_linkIdsLock);
                }


                if (endpoints != null)
                {
                    DateTime now = DateTime.Now;
                    for (int i = 0; i < endpoints.Length; i++)
                    {
                        SocketAsyncEventArgs arg;
                        if (_epToEventArg.TryGetValue(endpoints[i], out arg))
                        {
                            try
                            {
                                ClientToken clientToken = (ClientToken)(arg.UserToken);
                                // A client that has sent nothing for more than 15 seconds is
                                // closed, for example one whose last data arrived 16 seconds ago.
                                // Only clients not yet linked are listed here.
                                TimeSpan secs = now.Subtract(clientToken.lastReceived);
                                if (secs.TotalSeconds > LINK_TIMEOUT_SECONDS)
                                {
                                    Log("UNLINKED CLIENT TIMED OUT:" + endpoints[i]);
                                    // The catch skips an entry whose args were already recycled
                                    // and have a null token.
                                    CloseSocketClient(ref arg);
                                }
                            }
                            catch { }
                        }
                    }
                }

                if (linkIds != null)
                {
                    DateTime now = DateTime.Now;
                    for (int i = 0; i < linkIds.Length; i++)
                    {
                        ITCPLink<decimal> link;
                        if (_links.TryGetValue(linkIds[i], out link))
                        {


                            // A link is timed by its own LastRoute, not by its members' receive
                            // times.
                            TimeSpan secs = now.Subtract(link.LastRoute);
                            if (secs.TotalSeconds > LINK_TIMEOUT_SECONDS)
                            {
                                Log("LINK TIMED OUT:" + linkIds[i]);
                                // Destroy ends in RemoveLink, which removes the link from both
                                // _links and _linkIds.
                                link.Destroy();
                            }
                        }
                    }
                }


            }
        }

        #region Connecting / Listening


        // create a socket to listen for connections 
        // references the server ip setup in the constructor
        private void CreateListeningSocket()
        {
            try
            {
                Log("TCPServer_Pool_LinkChecker.CreateListeningSocket()  at " + _listeningIP + ":" + _listeningPort);
                Log("Max number of clients set to: " + MAX_NUM_CONNECTIONS);
              
                _listeningSocket = new Socket(_listeningAF, _listeningST, _listeningPT);
                IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse(_listeningIP), _listeningPort);

                _listeningSocket.Bind(endpoint);
                _listeningSocket.Listen(MAX_NUM_CONNECTIONS);

                // Accepting is a chain: each OnClientConnect starts the next BeginAccept.
                _listeningSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
                Log("Waiting for clients...");
            }
            catch (Exception ex)
            {
                Log("TCPServer_Pool_LinkChecker.CreateListeningSocket() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
        }

        // when a client successfully connects to the listening socket
        // from the call to CreateListeningSocket();
        private void OnClientConnect(IAsyncResult asyn)
        {
            try
            {
                //spin up the asynch listener
                Socket newclient = _listeningSocket.EndAccept(asyn);
                IPEndPoint ipepart = (IPEndPoint)(newclient.RemoteEndPoint);
                string endpoint = ipepart.Address.ToString() + ":" + ipepart.Port;
                Log("TCPServer_Pool_LinkChecker.OnClientConnect() - " + endpoint);

                // Pop returns null once all 500 args are in use, and the new socket is then
                // refused.
                SocketAsyncEventArgs args = m_readWritePool.Pop();
                if (args != null)
                {
                    var clientToken = new ClientToken();
                    clientToken.m_socket = newclient;
                    clientToken.PendingBuf = new PendingBuffer(MAX_MSG_SIZE);
                    clientToken.endpoint = endpoint;
                    clientToken.lastReceived = DateTime.Now;
                    clientToken.linkid = null;

                    args.AcceptSocket = newclient;
                    args.UserToken = clientToken;


                    // Registering the client puts it under LinkWalker's idle timeout until it
                    // links.
                    AddClientToCol(args);


                    WaitForClientData(args);
                }
                else
                {
                    //has to be closed by hand as pool line was null
                    try
                    {
                        newclient.Close();
                    }
                    catch { }
                    Log("HIT MAX NUMBER OF CONNECTIONS!!!!!!!!!!!!!!");
                }
            }
            catch (ObjectDisposedException odex)
            {
                Log("TCPServer_Pool_LinkChecker.OnClientConnect() - ObjectDisposedException: " + odex.Message);
            }
            catch (SocketException socex)
            {
                Log("TCPServer_Pool_LinkChecker.OnClientConnect() - SocketException: " + socex.Message);
            }
            catch (Exception ex)
            {
                Log("TCPServer_Pool_LinkChecker.OnClientConnect() - Exception: " + ex.Message);
            }

            //always keep on listening asynchronously
            try
            {
                // Accept is re-armed after every connection, whether it succeeded or failed, so
                // one bad client does not stop the listener.
                _listeningSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
            }
            catch (ObjectDisposedException odex)
            {
                Log("TCPServer_Pool_LinkChecker.OnClientConnect() beginaccept - ObjectDisposedException: " + odex.Message);
            }
            catch (SocketException socex)
            {
                Log("TCPServer_Pool_LinkChecker.OnClientConnect() beginaccept - SocketException: " + socex.Message);
            }
            catch (Exception ex)
            {
                Log("TCPServer_Pool_LinkChecker.OnClientConnect() beginaccept - Exception: " + ex.Message);
            }
        }

        // if we got here the client successfully connected
        // now we spin up an async listener to wait for data the client is sending to us       
        private bool WaitForClientData(SocketAsyncEventArgs args)
        {
            try
            {
                bool lockTaken = false;
                try
                {
                    lockTaken = false;
                    // Locking the args orders this receive post with CloseSocketClient, which
                    // nulls AcceptSocket under the same lock.
                    Monitor.Enter(args, ref lockTaken);
                    if (args.AcceptSocket != null)
                    {
                        // false means the receive completed synchronously and Completed will not
                        // be raised, so the handler is called directly.
                        while (args.AcceptSocket != null && !args.AcceptSocket.ReceiveFromAsync(args))
                            OnDataReceived(null, args);
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(args);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log("TCPServer_Pool_LinkChecker.WaitForClientData() threw exception:" + ex.Message + ";" + ex.StackTrace);
                CloseSocketClient(ref args);
                return false;
            }
        }




        // ++When the client connects the buffer is filled and sent to us with this function
        private void OnDataReceived(object sender, System.Net.Sockets.SocketAsyncEventArgs e)
        {
            try
            {
                if (e.SocketError == SocketError.Success)
                {
                    if (e.BytesTransferred > 0)
                    {

                        ClientToken token = (ClientToken)e.UserToken;
                        token.lastReceived = DateTime.Now;
                        // if link id was set we don't have to do anything
                        // the link will take care of it
                        if (token.linkid.HasValue)
                        {
                            ITCPLink<decimal> link;
                            if (_links.TryGetValue((decimal)token.linkid, out link))
                            {
                                if (link != null)
                                    link.RouteBuffer(token.m_socket.Handle, e.Buffer, e.Offset, e.BytesTransferred);
                            }
                        }
                        else
                        {
                            bool keepReading = false;
                            int totalBytesRead = 0;
                            // A message left incomplete by an earlier receive is finished first.
                            // The new bytes complete it before any fresh message is looked for at
                            // totalBytesRead.
                            if (token.PendingBuf.HasData())
                            {
                                int bytesAppended = token.PendingBuf.AppendBuffer(e.Buffer, e.Offset, e.BytesTransferred);
                                if (bytesAppended > 0)
                                {
                                    if (token.PendingBuf.HasFullMessage())
                                    {
                                        byte[] msg = token.PendingBuf.GetMessage();
                                        ProcessZalsaNex(msg, ref e);
                                        token.PendingBuf.ClearData();
                                        if (e == null)
                                            return;
                                    }
                                    // If the pending message used up every byte of this receive,
                                    // there is nothing left to parse.
                                    totalBytesRead += bytesAppended;
                                    //if we read all then stop
                                    if (totalBytesRead >= e.BytesTransferred)
                                        keepReading = true;
                                }
                                else
                                {
                                    // When nothing could be appended, parsing of this buffer is
                                    // abandoned.
                                    keepReading = true; //something went wrong
                                }
                            }

                            // keepReading set to true means stop parsing this buffer. The loop
                            // runs while it is false and consumes one whole message per pass.
                            while (!keepReading)
                            {


                                //we want at least the Type and Length 
                                bool breakFlag = false;
                                // A message can only be parsed once its 6-byte type and length
                                // header has fully arrived.
                                if ((totalBytesRead + 6 <= e.BytesTransferred))
                                {
                                    // The length is read 2 bytes into the message, after the
                                    // 2-byte type, and covers the whole message including the 6
                                    // header bytes. For example, with 50 bytes received and a
                                    // length of 20 at offset 0, bytes 0 to 19 form one message and
                                    // parsing resumes at 20.
                                    int messageLength = ZalsaNex.Utilities.BytewiseHelper.GetIntFromByteArr(e.Buffer, e.Offset + totalBytesRead + 2);

                                    // the length covers the Type and Length fields and may not exceed MAX_MSG_SIZE
                                    if (messageLength < 6 || messageLength > MAX_MSG_SIZE)
                                    {
                                        Log("TCPServer_Pool_LinkChecker.OnDataReceived() - invalid message length " + messageLength + " from " + token.endpoint);
                                        CloseSocketClient(ref e);
                                        return;
                                    }

                                    if (totalBytesRead + messageLength <= e.BytesTransferred)
                                    {
                                        //we have enough bytes we can create the right message
                                        byte[] fullMessage = new byte[messageLength];
                                        Buffer.BlockCopy(e.Buffer, e.Offset + totalBytesRead, fullMessage, 0, messageLength);
                                        ProcessZalsaNex(fullMessage, ref e);
                                        if (e == null)
                                            return;
                                        totalBytesRead += messageLength;

                                        if (totalBytesRead >= e.BytesTransferred)
                                            keepReading = true;
                                    }
                                    else
                                    {
                                        breakFlag = true;
                                    }

                                }
                                else
                                {
                                    breakFlag = true;
                                }

                                // Whatever is left, whether a partial header or a partial body, is
                                // kept in PendingBuf so the next receive can complete it.
                                if (breakFlag)
                                {
                                    //we need to save the rest and try to read more for the next message
                                    //try to save it
                                    int messageLength = 0;
                                    try
                                    {
                                        // The expected length is only known when the whole header
                                        // arrived. Otherwise 0 is passed and the header is
                                        // completed on a later receive.
                                        if (e.BytesTransferred >= totalBytesRead + 6)
                                            messageLength = ZalsaNex.Utilities.BytewiseHelper.GetIntFromByteArr(e.Buffer, e.Offset + totalBytesRead + 2);
                                    }
                                    catch (Exception ex)
                                    {
                                        messageLength = 0;
                                        Log("TCPServer_Pool_LinkChecker.OnDataReceived() - Exception: " + ex.Message);
                                    }
                                    token.PendingBuf.SavePooledBuffer(e.Buffer, e.Offset, e.BytesTransferred, totalBytesRead, messageLength);
                                    keepReading = true;
                                }
                            } //while (!keepReading)
                        }




                        // sender is null only on the synchronous path, where WaitForClientData
                        // called this method directly and its loop posts the next receive. Here
                        // the next receive is posted only when this method was raised by the
                        // Completed event.
                        if (sender != null)
                            WaitForClientData(e);
                    }
                    else
                    {
                        //we were unable to unlink if we're here
                        if (e.AcceptSocket != null)
                            CloseSocketClient(ref e);
                    }
                }
                else
                {
                    //we were unable to unlink if we're here
                    if (e.AcceptSocket != null)
                        CloseSocketClient(ref e);
                }
            }
            catch (Exception ex)
            {
                Log("TCPServer_Pool_LinkChecker.OnDataReceived() threw exception:" + ex.Message + ";" + ex.StackTrace);
                CloseSocketClient(ref e);
            }
        }

        /// <summary>
        /// Link requests are handled and an ImAlive (047 TCPClient_TURN.Echo's probe) is sent back.
        /// Any other command is parsed and then dropped.
        /// </summary>
        private void ProcessZalsaNex(byte[] msg, ref SocketAsyncEventArgs args)
        {
            MessageHeaderData mhd = MessageHeaderData.Factory.Create(msg);
            if (mhd != null)
            {
                ClientToken token = (ClientToken)args.UserToken;


                try
                {
                    switch (mhd.CommandId)
                    {
                        case CapSureRemoteCmd.TURNLinkReqCmd:
                            TURNLinkReq req = new TURNLinkReq();
                            req.InitfromXml(msg, mhd);
                            TURNLinkResp resp = ProcessLinkReq(req, ref args);
                            byte[] respData = resp.GetXml();
                            try
                            {
                                // The response is sent synchronously on the client socket. A send
                                // failure is ignored and the client is left to the timeouts.
                                args.AcceptSocket.Send(respData);
                            }
                            catch { }
                            break;
                        case CapSureRemoteCmd.ImAliveNotifCmd:
                            args.AcceptSocket.Send(msg);
                            break;

                        default:
                            break;
                    }

                }
                catch (Exception ex)
                {
                    // A failure while handling a message closes the sender.
                    Log("TCPServer_Pool_LinkChecker.ProcessZalsaNex() threw exception:" + ex.Message + ";" + ex.StackTrace);
                    CloseSocketClient(ref args);
                }


            }
        }

        // here we process a link request
        // we do this once
        // we check to see if a link exists
        // we add this client to the link if id is valid
        private TURNLinkResp ProcessLinkReq(TURNLinkReq req, ref SocketAsyncEventArgs args)
        {
            //dont think we have to lock anything here but it's good to make sure
            TURNLinkResp resp = new TURNLinkResp();
            // The response defaults to failure. Only a successful AddClient turns it into success.
            resp.Init(CapSureRemoteCmdResult.Fail);

            bool lockTaken = false;
            try
            {
                lockTaken = false;
                // Holding linkClientLock makes the lookup, the check and the creation one step.
                // Two clients sending the same id at once therefore end up in a single link.
                Monitor.Enter(linkClientLock, ref lockTaken);
                {
                    decimal linkid = 0;
                    ITCPLink<decimal> link = null;
                    linkid = req.id;
                    if (!_links.TryGetValue(linkid, out link))
                    {
                        // Only ids accepted by the link checker may create a new link. A client
                        // joining a link that already exists is not checked again.
                        if (_linkChecker.Check(linkid))
                        {
                            //ok we are allowed to create new links
                            link = LinkFactory<decimal>.CreateTCPLink(_linkOption);
                            link.Key = linkid;
                            link.SetRemoveLinkCallback(RemoveLink);
                            _links.TryAdd(linkid, link);

                           
                            bool lockTaken2 = false;
                            try
                            {
                                lockTaken2 = false;
                                Monitor.Enter(_linkIdsLock, ref lockTaken2);
                                _linkIds.Add(linkid);
                            }
                            finally
                            {
                                if (lockTaken2)
                                    Monitor.Exit(_linkIdsLock);
                            }
                        }
                        else
                        {
                            Log("UNSANCTIONED LINK ATTEMPT!!! ID: " + linkid);
                        }
                    }

                    if (link != null)
                    {
                        ClientToken token = (ClientToken)(args.UserToken);
                        // The client leaves the idle-client table before joining, so LinkWalker
                        // stops timing it on its own. From here its idleness is judged by the
                        // link's LastRoute.
                        RemoveClientFromCol(token.endpoint);
                        if (link.AddClient(ref args))
                        {
                            // linkid is set only after AddClient succeeds. If the add fails, the
                            // client stays unlinked and later data is still parsed as messages.
                            token.linkid = linkid;
                            resp.Init(CapSureRemoteCmdResult.Success);
                            Log("LINKED: " + linkid + "   ;   " + token.endpoint);
                        }
                        else
                            Log("FAILED TO ADD CLIENT TO LINK: " + linkid + "   ;   " + token.endpoint);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("TCPServer_Pool_LinkChecker.ProcessLinkReq() threw exception:" + ex.Message + ";" + ex.StackTrace);
                resp.Init(CapSureRemoteCmdResult.Fail);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(linkClientLock);
            }
            return resp;
        }

        // this is called by the link when it is being destroyed
        private void RemoveLink(decimal id, SocketAsyncEventArgs[] args)
        {
            ITCPLink<decimal> link;
            // The link is removed from _links first, so CloseSocketClient cannot find it and call
            // Destroy on it again.
            _links.TryRemove(id, out link);//so it doesnt get processes after removeclient
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] != null)
                    {
                        if (args[i].AcceptSocket != null)
                        {
                            // Passing true skips the link lookup, so closing each member goes
                            // straight to socket close and pool return.
                            CloseSocketClient(ref args[i], true);
                        }
                    }
                }
            }

            bool lockTaken = false;
            try
            {
                lockTaken = false;
                Monitor.Enter(_linkIdsLock, ref lockTaken);
                // Dropping the id stops LinkWalker from checking this link on later passes.
                _linkIds.Remove(id);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_linkIdsLock);
            }

            Log("LINK DESTROYED:" + id);
        }


        //unlink a client from their social group
        private void CloseSocketClient(ref SocketAsyncEventArgs args, bool isLinkBeingDestroyed = false)
        {
            if (args == null)
                return;
            ITCPLink<decimal> link = null;
            bool isLinked = false;

            bool lockTaken = false;
            try
            {
                lockTaken = false;
                Monitor.Enter(args, ref lockTaken);
                {
                    if (args != null)
                    {
                        if (args.AcceptSocket != null)
                        {
                            // While the link itself is being torn down, the client is closed
                            // directly instead of handing the work back to the link.
                            if (!isLinkBeingDestroyed)
                            {
                                if (args.UserToken != null)
                                {
                                    decimal? id = ((args.UserToken as ClientToken).linkid);
                                    if (id.HasValue)
                                    {
                                        if (_links.TryGetValue(((args.UserToken as ClientToken).linkid.Value), out link))
                                        {
                                            //we found the link
                                            isLinked = true;
                                        }
                                    }
                                }
                            }

                            // An unlinked client is closed here. A linked one is closed by
                            // destroying its link, which calls back into RemoveLink.
                            if (!isLinked)
                            {
                                //unlink it if we are not linked to a group
                                Log("TCPServer_Pool_LinkChecker.CloseSocketClient()");

                                ClientToken token = (ClientToken)(args.UserToken);
                                if (token != null)
                                    RemoveClientFromCol(token.endpoint);

                                try
                                {
                                    args.AcceptSocket.Close();
                                }
                                catch { }
                                // The args are cleared before going back to the pool. The next
                                // connection that pops them then starts with no socket and no
                                // token.
                                args.AcceptSocket = null;
                                args.UserToken = null;
                                m_readWritePool.Push(args);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(args);
            }

            // Destroy runs after the args lock is released. It reaches RemoveLink, which closes
            // every member's args in turn.
            if (isLinked)
            {
                link.Destroy(); //because sometimes it returns a zombie that will repeatedly call this
                return;
            }

            // This clears the caller's reference once the args have been returned to the pool.
            args = null;

        }

        #endregion

        #region ClientArgsCol methods


        /// <summary>
        /// The dictionary and the list are kept in step. The list is what LinkWalker snapshots, and
        /// the dictionary is how it finds the args.
        /// </summary>
        private void RemoveClientFromCol(string endpoint)
        {
            SocketAsyncEventArgs arg;
            _epToEventArg.TryRemove(endpoint, out arg);

            bool lockTaken = false;
            try
            {
                lockTaken = false;
                Monitor.Enter(_epColLock, ref lockTaken);
                _epCol.Remove(endpoint);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_epColLock);
            }
        }

        private void AddClientToCol(SocketAsyncEventArgs arg)
        {
            ClientToken token = (ClientToken)(arg.UserToken);
            // The key is the IP:port string. A second client arriving with the same string does
            // not replace the first in the dictionary.
            _epToEventArg.TryAdd(token.endpoint, arg);
            bool lockTaken = false;
            try
            {
                lockTaken = false;
                Monitor.Enter(_epColLock, ref lockTaken);
                _epCol.Add(token.endpoint);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_epColLock);
            }
        }



        #endregion
    }
}
