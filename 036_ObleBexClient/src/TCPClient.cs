/*
 * Implements an abstract TCP client that connects to a server over plain TCP, over TLS, or over
 * TLS tunnelled through an HTTP CONNECT proxy, either blocking or with begin/end callbacks. Each
 * successful connect ends in WaitForData, which starts an asynchronous read; OnDataReceived starts
 * the next one after each read, so receiving is a chain of callbacks. Received bytes go into a
 * pending buffer, and each complete message it yields is passed to the subclass's
 * ProcessCapSureMsg. Proxy reply bytes are parsed separately until the tunnel is up. The isSSL
 * flag is shared by sending, reading and disconnecting and picks the SslStream or the raw socket,
 * so it is set only after authentication succeeds.
 */
namespace ObleBex.Client
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using ZalsaNex;
    using System.Security.Authentication;

    /// <summary>
    /// Event raise asynchronously to allow a GUI to handle updating its UI thread
    /// </summary>
    public delegate void AsyncConnectedEventHandler(object sender, AsyncConnectionResult cr);

    /// <summary>
    /// Result of TCPClient.ConnectAsync(...) method.
    /// Canceled:  Connection request was canceled by user (or attempt to reconnect to a new IP while already trying to connect)
    /// Success:   Connection established succesfully
    /// Fail:	   Connection failed.
    /// </summary>
    public enum AsyncConnectionResult
    {
        Canceled,
        Success,
        Fail
    }

    internal abstract class TCPClient
    {
        /// <summary>
        /// State object handed to each BeginRead or BeginReceive, so every read gets its own new
        /// buffer and the callback knows which socket to end the receive on.
        /// </summary>
        private class CSocketPacket
        {
            public System.Net.Sockets.Socket thisSocket;
            public byte[] dataBuffer = new byte[RCV_PACKET_SIZE];
        }
        /// <summary>
        /// One asynchronous read asks for at most 10,000 bytes, so a message may span several
        /// reads. That is why bytes pass through the pending buffer instead of going straight to
        /// ProcessCapSureMsg.
        /// </summary>
        const int RCV_PACKET_SIZE = 10*1000;
        const int MAX_MESSAGE_SIZE = 30*1000;
        System.Net.Sockets.Socket m_socket;
        private AsyncCallback pfnCallBack;
        private IAsyncResult asynResult;
        private SslStream _sslStream;
        private X509Certificate2 _certificate;
        private string CN;
        /// <summary>
        /// Becomes true only after AuthenticateAsClient succeeds. SendMessage, WaitForData,
        /// OnDataReceived and Disconnect read it to choose the SslStream over the raw socket.
        /// </summary>
        private bool isSSL { set; get; }
        /// <summary>
        /// While _usingProxy is true and _connectedToProxy is false, received bytes are treated as
        /// the proxy's HTTP reply. They are not treated as protocol messages.
        /// </summary>
        private bool _usingProxy;
        private bool _connectedToProxy;
        private PendingBuffer2 _pendingBuffer = new PendingBuffer2();
        /// <summary>
        /// Set on the receive callback thread once a full proxy reply has arrived.
        /// ConnectTo_HTTPProxy_SSL blocks on it while it waits.
        /// </summary>
        private ManualResetEvent _proxyResponseEvent = new ManualResetEvent(false);
        /// <summary>
        /// Collects the proxy reply across reads, because the header block can arrive split over
        /// several receives.
        /// </summary>
        private StringBuilder _proxyResponse = new StringBuilder();

        /// <summary>
        /// Fires when the TCP connection was dropped.
        /// </summary>
        public event EventHandler DroppedConnection;

        public event AsyncConnectedEventHandler ConnectedAsync;

        protected abstract void Log(string msg);

        /// <summary>
        /// Runs on the receive callback thread once per complete message. Setting bCloseConnection
        /// to true makes OnDataReceived disconnect without raising DroppedConnection.
        /// </summary>
        protected abstract void ProcessCapSureMsg(byte[] msg, ref bool bCloseConnection);

        /// <summary>
        /// Default Constructor
        /// </summary>
        protected TCPClient()
        {
        }

        /// <summary>
        /// Disconnects from the server and releases TCP connection.
        /// </summary>
        public virtual void Disconnect()
        {
            // The SslStream wraps a NetworkStream created with ownsSocket false, so closing it
            // does not close the socket. The socket is closed separately below. Both errors are
            // swallowed so that a half-closed connection still reaches the state reset.
            if (isSSL) {
                try {
                    _sslStream.Close();
                }
                catch {
                }
            }
            try {
                if (m_socket != null)
                    m_socket.Close();
            }
            catch {
            }
            isSSL = false;
            // Resets the pending buffer, so bytes left from this connection are not joined to data
            // from the next one.
            _pendingBuffer.Reset(null);
        }

        /// <summary>
        /// Sends a message to the server.
        /// </summary>
        /// <param name="msg">data to send</param>
        public virtual bool SendMessage(byte[] msg)
        {

            try {
                // The SSL path writes without checking Connected; a broken stream surfaces as an
                // exception, which is logged, and false is returned.
                if (isSSL) {
                    _sslStream.Write(msg);
                    return true;
                }
                else if (m_socket != null && m_socket.Connected) {
                    m_socket.Send(msg);
                    return true;
                }
            }
            catch (Exception ex) {
                this.Log("TCPClient.SendMessage() threw exception:" + ex.Message);
            }
            // Reached when a send threw, or when the plain socket is null or not connected.
            return false;
        }

        /// <summary>
        /// Indicates if TCP socket is connected.
        /// </summary>

        public virtual bool IsConnected
        {
            get
            {
                // Reflects only the raw socket's state as of its last operation, not whether the
                // TLS layer is up.
                return (m_socket != null && m_socket.Connected);
            }
        }

        /// <summary>
        /// For async connection.Instructs the client to cancel the connection request.
        /// </summary>
        public virtual void CancelAsyncConnect()
        {
            // Closing the socket makes a pending EndConnect throw ObjectDisposedException, which
            // the connect callbacks report as Canceled.
            this.Disconnect();
        }

        /// <summary>
        /// Raises event for connection was dropped
        /// </summary>
        /// <param name="e"></param>
        protected void OnDroppedConnection(EventArgs e)
        {
            // Cleared before the handlers run, so a handler that sends or reconnects does not go
            // through the old SslStream.
            this.isSSL = false;

            // The delegate is copied to a local so that a handler unsubscribing between the null
            // check and the call cannot cause a null invocation.
            EventHandler h = DroppedConnection;
            if (h != null) {
                h(this, e);
            }
        }

        protected void OnConnectedAsync(AsyncConnectionResult e)
        {
            AsyncConnectedEventHandler handler = ConnectedAsync;

            if (handler != null) {
                handler(this, e); // Notify about the result of async connect
            }
        }

        /// <summary>
        /// parses string for ip/server.
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        private System.Net.IPAddress GetIPAddress(string ip)
        {
            System.Net.IPAddress ipaddress = null;

            try {
                // Succeeds for a literal IPv4 or IPv6 address. A host name throws here, is logged,
                // and falls through to DNS.
                ipaddress = System.Net.IPAddress.Parse(ip); //try to get ip of server
            }
            catch (Exception ex) {
                this.Log("TCPClient.GetIPAddress() IPAddress.Parse failed:" + ex.Message);
            }

            if (ipaddress == null) {
                try {
                    // The first address DNS returns is used. If parsing and lookup both fail, null
                    // is returned and every caller logs and returns false.
                    System.Net.IPAddress[] addrs = System.Net.Dns.GetHostAddresses(ip); //try to get ip from DNS server
                    if (addrs != null && addrs.Length > 0) {
                        ipaddress = addrs[0];
                    }
                }
                catch (Exception ex) {
                    this.Log("TCPClient.GetIPAddress() Dns.GetHostAddresses failed:" + ex.Message);
                }
            }
            return ipaddress;
        }

        /// <summary>
        /// callback handler for: BeginConnect()
        /// </summary>
        /// <param name="ar"></param>
        private void BeginConnectCallback(System.IAsyncResult ar)
        {
            AsyncConnectionResult cr = AsyncConnectionResult.Fail;

            try {
                // Runs on a thread-pool thread. EndConnect rethrows any connect error, and reads
                // start only once it succeeds.
                m_socket.EndConnect(ar);
                this.WaitForData();
                cr = AsyncConnectionResult.Success;
            }
            catch (System.ObjectDisposedException ex) {
                this.Log("TCPClient.BeginConnectCallback() objectdisposedex:" + ex.Message);
                // The socket was closed during the connect, as CancelAsyncConnect does.
                cr = AsyncConnectionResult.Canceled;
            }
            catch (System.Exception ex) {
                this.Log("TCPClient.BeginConnectCallback() exception:" + ex.Message);
                cr = AsyncConnectionResult.Fail;
            }
            // Always reached, so the subclass is told exactly one result per async attempt.
            this.HandleAsyncConnect(cr);
        }
        /// <summary>
        /// callback handler for: BeginConnect() of SSL socket
        /// </summary>
        /// <param name="ar"></param>
        private void BeginConnect_SSL_Callback(System.IAsyncResult ar)
        {
            AsyncConnectionResult cr = AsyncConnectionResult.Fail;

            try {
                m_socket.EndConnect(ar);

                // The name passed as BeginConnect state by ConnectTo_SSL_Async becomes the TLS
                // target host, which is checked against the server certificate.
                string servername = (string)ar.AsyncState;
                this.CN = servername;
                //do the ssl negotiations
                _sslStream = new SslStream(new NetworkStream(m_socket, false), false
                    , new RemoteCertificateValidationCallback(this.ValidateServerCertificate), null);
                // The handshake blocks this callback thread. Certificate rejection by
                // ValidateServerCertificate surfaces as AuthenticationException, reported as Fail.
                _sslStream.AuthenticateAsClient(servername);
                // Set before WaitForData, so the first read goes through the SslStream and not the
                // raw socket under it.
                this.isSSL = true;

                //if we get this far, connection is up.
                this.WaitForData();
                cr = AsyncConnectionResult.Success;
            }
            catch (System.ObjectDisposedException ex) {
                this.Log("TCPClient.BeginConnect_SSL_Callback() objectdisposedex:" + ex.Message);
                cr = AsyncConnectionResult.Canceled;
            }
            catch (AuthenticationException ex) {
                this.Log("TCPClient.BeginConnect_SSL_Callback() - Authentication failed:" + ex.Message);
                cr = AsyncConnectionResult.Fail;
            }
            catch (System.Exception ex) {
                this.Log("TCPClient.BeginConnect_SSL_Callback() exception:" + ex.Message);
                cr = AsyncConnectionResult.Fail;
            }
            this.HandleAsyncConnect(cr);
        }

        /// <summary>
        /// connect to server, async
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        protected bool ConnectTo_Async(string ip, int port)
        {
            try {
                System.Net.IPAddress address = GetIPAddress(ip);
                if (address != null) {
                    System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(address, port);
                    m_socket = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream,
                        System.Net.Sockets.ProtocolType.Tcp);
                    // Returns right away. True only means the attempt started; the outcome arrives
                    // through BeginConnectCallback and HandleAsyncConnect.
                    m_socket.BeginConnect(remoteEP, BeginConnectCallback, null);
                    return true;
                }
                else
                    this.Log("TCPClient.ConnectTo_Async() - Failed to parse ip");
            }
            catch (Exception ex) {
                this.Log("TCPClient.ConnectTo_Async() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// connect to server, async
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        protected bool ConnectTo_SSL_Async(string ip, int port, string certAuthorityName)
        {
            try {
                System.Net.IPAddress address = GetIPAddress(ip);
                if (address != null) {
                    System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(address, port);
                    m_socket = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream,
                        System.Net.Sockets.ProtocolType.Tcp);
                    // certAuthorityName travels as the async state and is read back in
                    // BeginConnect_SSL_Callback.
                    m_socket.BeginConnect(remoteEP, BeginConnect_SSL_Callback, certAuthorityName);
                    return true;
                }
                else
                    this.Log("TCPClient.ConnectTo_SSL_Async() - Failed to parse ip");
            }
            catch (Exception ex) {
                this.Log("TCPClient.ConnectTo_SSL_Async() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// connect to server, non-async
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        protected bool ConnectTo(string ip, int port)
        {
            try {
                System.Net.IPAddress address = GetIPAddress(ip);
                if (address != null) {
                    System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(address, port);
                    m_socket = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream,
                        System.Net.Sockets.ProtocolType.Tcp);
                    //init our socket and connect
                    m_socket.Connect(remoteEP);
                    //if we get this far, connection is up.
                    this.WaitForData();
                    return true;
                }
                else
                    this.Log("TCPClient.ConnectTo() - Failed to parse ip");
            }
            catch (Exception ex) {
                this.Log("TCPClient.ConnectTo() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
            return false;
        }

        protected bool ConnectTo_SSL(string ip, int port, string serverName)
        {
            try {
                System.Net.IPAddress address = GetIPAddress(ip);
                if (address != null) {
                    System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(address, port);
                    m_socket = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream,
                        System.Net.Sockets.ProtocolType.Tcp);
                    //init our socket and connect
                    m_socket.Connect(remoteEP);

                    // Stored before the handshake so CN matches the name the certificate is
                    // checked against.
                    this.CN = serverName;

                    //do the ssl negotiations
                    _sslStream = new SslStream(new NetworkStream(m_socket, false), false
                        , new RemoteCertificateValidationCallback(this.ValidateServerCertificate), null);
                    // A failed handshake closes both the stream and the socket here and returns
                    // false, so isSSL stays false.
                    try {
                        _sslStream.AuthenticateAsClient(serverName);
                    }
                    catch (Exception) {
                        this.Log("TCPClient.ConnectTo_SSL() - Authentication failed");
                        this.CloseFailedSslConnection();
                        return false;
                    }

                    this.isSSL = true;

                    //if we get this far, connection is up.
                    this.WaitForData();
                    return true;
                }
                else
                    this.Log("TCPClient.ConnectTo_SSL() - Failed to parse ip");
            }
            catch (Exception ex) {
                this.Log("TCPClient.ConnectTo_SSL() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
            return false;
        }

        protected bool ConnectTo_HTTPProxy_SSL(string ip, int port, string ip_out, int port_out, string serverName_out)
        {
            // Set before connecting, so the first bytes received are routed to ProcessProxy_HTTP.
            _usingProxy = true;
            try {
                System.Net.IPAddress address = GetIPAddress(ip);
                if (address != null) {
                    System.Net.IPEndPoint remoteEP = new System.Net.IPEndPoint(address, port);
                    m_socket = new System.Net.Sockets.Socket(address.AddressFamily, System.Net.Sockets.SocketType.Stream,
                        System.Net.Sockets.ProtocolType.Tcp);
                    //init our socket and connect
                    m_socket.Connect(remoteEP);
                    _connectedToProxy = false;

                    // The event and the reply text are reset before CONNECT is sent, so a signal
                    // or text left from an earlier attempt cannot be taken for this reply.
                    _proxyResponseEvent.Reset();
                    _proxyResponse.Clear();
                    // For example, ip_out "host" and port_out 443 produce "CONNECT host:443
                    // HTTP/1.1", a Host header with the same value, and the blank line that ends
                    // the request.
                    string msg = string.Format("CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n\r\n", ip_out, port_out);
                    byte[] data = Encoding.UTF8.GetBytes(msg);
                    // isSSL is still false at this point, so the request goes out in plain text
                    // over the raw socket.
                    this.SendMessage(data);
                    // Starts a plain read whose callback parses the proxy reply and sets
                    // _proxyResponseEvent.
                    this.WaitForData();
                    // Blocks the caller for up to 15 × 1000 ms = 15 seconds.
                    if (!_proxyResponseEvent.WaitOne(15 * 1000)) {
                        this.Log("TCPClient.ConnectTo_HTTPProxy_SSL() Proxy server did not send response in a timely manner.");
                        try {
                            m_socket.Close();
                        }
                        catch {
                        }
                        _connectedToProxy = false;
                    }
                    // False after a timeout or after a full reply that did not start with
                    // "HTTP/1.1 200".
                    if (!_connectedToProxy) {
                        //close the socket we created for the proxy.
                        try {
                            m_socket.Close();
                        }
                        catch {
                        }
                        return false;
                    }

                    // The tunnel is now open, so TLS is negotiated end to end with the target
                    // name, not the proxy's.
                    this.CN = serverName_out;

                    //do the ssl negotiations
                    _sslStream = new SslStream(new NetworkStream(m_socket, false), false
                        , new RemoteCertificateValidationCallback(this.ValidateServerCertificate), null);

                    try {
                        // No read is pending on the socket during the handshake, because
                        // OnDataReceived returned without starting a new one once the proxy said
                        // 200.
                        _sslStream.AuthenticateAsClient(serverName_out);
                    }
                    catch (Exception) {
                        this.Log("TCPClient.ConnectTo_HTTPProxy_SSL() - Authentication failed");
                        this.CloseFailedSslConnection();
                        _usingProxy = false;
                        return false;
                    }

                    // Only now does the receive loop resume, reading through the SslStream.
                    this.isSSL = true;
                    this.WaitForData();
                    return true;
                }
                else
                    this.Log("TCPClient.ConnectTo_HTTPProxy_SSL() - Failed to parse ip");
            }
            catch (Exception ex) {
                this.Log("TCPClient.ConnectTo_HTTPProxy_SSL() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }
            _usingProxy = false;
            return false;
        }

        /// <summary>
        /// Closes the SslStream and the socket separately, because the stream does not own the
        /// socket. Each close is guarded so that one failure does not skip the other.
        /// </summary>
        private void CloseFailedSslConnection()
        {
            try {
                if (_sslStream != null)
                    _sslStream.Close();
            }
            catch {
            }
            try {
                if (m_socket != null)
                    m_socket.Close();
            }
            catch {
            }
        }

        private bool ValidateServerCertificate(object sender,X509Certificate cert,X509Chain chain
            ,SslPolicyErrors policyerrors)
        {
            //None                        = 0,
            //RemoteCertificateNotAvailable   = 0x00000001,
            //RemoteCertificateNameMismatch   = 0x00000002,
            //RemoteCertificateChainErrors    = 0x00000004
            bool isInvalid = false;
            // The switch matches the whole flags value. Only None, or RemoteCertificateChainErrors
            // on its own, is examined further; any other value, including a combination such as
            // NameMismatch with ChainErrors, falls to default and is rejected.
            switch (policyerrors) {
                case SslPolicyErrors.None:
                    isInvalid = false;
                    break;
                case SslPolicyErrors.RemoteCertificateChainErrors:
                    bool hasError = false;
                    // With chain errors reported, the certificate is accepted only if every chain
                    // status entry is NoError. For example, one entry of UntrustedRoot sets
                    // hasError and rejects it.
                    foreach (X509ChainStatus x509 in chain.ChainStatus) {
                        switch (x509.Status) {
                            case X509ChainStatusFlags.NoError:
                                break;
                            default:
                                hasError = true;
                                break;
                        }
                    }
                    isInvalid = hasError;
                    break;
                default:
                    isInvalid = true;
                    break;
            }
            return !isInvalid;
        }

        /// <summary>
        /// Wait for data from the server.
        /// </summary>
        private void WaitForData()
        {
            try {
                // The callback delegate is created once and reused for every read.
                if (pfnCallBack == null) {
                    pfnCallBack = new AsyncCallback(OnDataReceived);
                }

                // A new packet per read means each read fills a new 10,000-byte buffer.
                CSocketPacket theSocPkt = new TCPClient.CSocketPacket();
                theSocPkt.thisSocket = m_socket;
                // now start to listen for any data...
                if (isSSL) {
                    // isSSL is read at call time, so it must already be true before any read that
                    // should be decrypted.
                    asynResult = _sslStream.BeginRead(theSocPkt.dataBuffer, 0,
                    theSocPkt.dataBuffer.Length, pfnCallBack, theSocPkt);
                }
                else {
                    asynResult = m_socket.BeginReceive(theSocPkt.dataBuffer, 0,
                    theSocPkt.dataBuffer.Length, SocketFlags.None, pfnCallBack, theSocPkt);
                }
            }
            catch (ObjectDisposedException ex) {
                // Expected when the socket or stream was closed on purpose. It is only logged, and
                // no DroppedConnection is raised.
                this.Log("TCPClient.WaitForData() threw ObjectDisposedException:" + ex.StackTrace);
            }
            catch (Exception ex) {
                this.Log("TCPClient.WaitForData() threw exception:" + ex.Message + ";" + ex.StackTrace);
                this.Disconnect();
                this.OnDroppedConnection(new EventArgs());
            }
        }

        /// <summary>
        /// Handler for when data is recieved from the server.
        /// </summary>
        /// <param name="asyn"></param>
        private void OnDataReceived(System.IAsyncResult asyn)
        {
            // Set by the message handler or by a zero-byte read. It decides between reading again
            // and disconnecting.
            bool bCloseConnection = false;
            try {
                CSocketPacket theSockId = (CSocketPacket)asyn.AsyncState;
                int iRx = 0;
                // Uses the same isSSL test as WaitForData, so EndRead or EndReceive matches the
                // Begin call that started this read.
                if (isSSL) {
                    iRx = _sslStream.EndRead(asyn);
                }
                else {
                    iRx = theSockId.thisSocket.EndReceive(asyn);
                }

                // Only the bytes actually received are copied. For example, iRx = 120 copies 120
                // bytes out of the 10,000-byte buffer.
                if (iRx > 0) {
                    byte[] socketBuffer = new byte[iRx];
                    System.Buffer.BlockCopy(theSockId.dataBuffer, 0, socketBuffer, 0, iRx);
                    // Bytes are sent to the proxy parser only until the proxy accepts the tunnel.
                    if (_usingProxy && !_connectedToProxy) {
                        this.ProcessProxy_HTTP(socketBuffer, ref bCloseConnection);
                        // After a 200 reply the loop stops without starting another plain read, so
                        // ConnectTo_HTTPProxy_SSL can run the TLS handshake and then restart
                        // reading through the SslStream.
                        if (_connectedToProxy) {
                            return;
                        }
                    }
                    else {
                        this.ProcessSocketMessage(socketBuffer, ref bCloseConnection);
                    }
                }
                else {
                    // A zero-byte read means the peer closed the connection.
                    bCloseConnection = true;
                }

                // Reading is restarted only after the data has been processed, so at most one read
                // is pending at a time.
                if (!bCloseConnection) {
                    WaitForData();
                }
                else {
                    Disconnect();

                    // DroppedConnection is raised only when the peer closed the connection. A
                    // close requested by ProcessCapSureMsg disconnects quietly.
                    if (iRx == 0) {
                        OnDroppedConnection(new System.EventArgs());
                    }
                }
            }
            catch (ObjectDisposedException ex) {
                // Thrown when Disconnect closed the socket while a read was pending. It is treated
                // as intentional, so no event is raised.
                this.Log("TCPClient.OnDataReceived() threw ObjectDisposedException:" + ex.StackTrace);
            }
            catch (SocketException ex) {
                this.Log("TCPClient.OnDataReceived() threw SocketException:" + ex.Message);
                Disconnect();
                OnDroppedConnection(new System.EventArgs());
            }
            catch (Exception ex) {
                this.Log("TCPClient.OnDataReceived() threw Exception:" + ex.Message + ";" + ex.StackTrace);
                Disconnect();
                OnDroppedConnection(new System.EventArgs());
            }
        }

        private void ProcessSocketMessage(byte[] byMsg, ref bool bCloseConnection)
        {
            // Empty or null input is ignored.
            if (byMsg != null && byMsg.Length > 0) {
                this._pendingBuffer.Append(byMsg);
                // One read can complete zero, one or several messages, so the buffer is drained
                // until it reports no full message. Any remainder waits for the next read.
                while (_pendingBuffer.HasFullMessage()) {
                    byte[] msg = _pendingBuffer.GetMessage();
                    this.ProcessCapSureMsg(msg, ref bCloseConnection);
                }
            }
        }

        private void ProcessProxy_HTTP(byte[] data, ref bool bCloseConnection)
        {
            // The reply is decoded as UTF-8 text. A multi-byte character split across two reads
            // would be decoded piecewise.
            string sdata = Encoding.UTF8.GetString(data);
            _proxyResponse.Append(sdata);
            // The reply counts as finished only when the accumulated text ends with a blank line.
            // A reply whose headers and more data arrive in the same read would not match this
            // test.
            if (_proxyResponse.ToString().EndsWith("\r\n\r\n")) {// finished getting response
                // Only an exact "HTTP/1.1 200" prefix opens the tunnel. For example, "HTTP/1.1 200
                // Connection established" succeeds, while "HTTP/1.0 200" or "HTTP/1.1 407" leave
                // _connectedToProxy false.
                if (_proxyResponse.ToString().StartsWith("HTTP/1.1 200")) {//proxy connected
                    _connectedToProxy = true;
                }
                else {
                    _connectedToProxy = false;
                }
                // Wakes ConnectTo_HTTPProxy_SSL, which then reads _connectedToProxy. That is why
                // the flag is written before the event is set.
                _proxyResponseEvent.Set();
            }
        }

        /// <summary>
        /// Handles the result of an asynchronous connection attempt.
        /// </summary>
        /// <param name="cr"></param>
        protected abstract void HandleAsyncConnect(AsyncConnectionResult cr);
    }
}
