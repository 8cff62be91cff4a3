/*
 * Abstract client that opens a TCP connection, optionally through an HTTP proxy tunnel, then adds
 * TLS and Negotiate authentication and hands each received chunk to the derived class. Connect
 * does the whole setup synchronously. BeginConnect starts only the socket connect, and
 * BeginConnectCallback finishes the same steps on a completion thread and reports an
 * AsyncConnectionResult. After setup, WaitForData and OnDataReceived keep a read pending on the
 * outermost layer (negotiate stream, else SSL stream, else socket) and re-arm after each chunk.
 * SendMessage picks the layer the same way, so the streams created during setup decide where bytes
 * go. Disconnect tears down every layer, resets proxy state and signals the proxy event; it runs
 * before each connect and on failure or remote close.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;
using RenviVex;

using TeldaVik.TCP.Clients;

namespace TeldaVik.TCP.Clients.Base
{
    public abstract class TCPClient
    {
        /// <summary>
        /// Signalled by the receive path when the proxy answers, on success or rejection, and by
        /// Disconnect, so a connect waiting on the CONNECT reply can move on.
        /// </summary>
        private ManualResetEvent _proxyResponseEvent = new ManualResetEvent(false);
        /// <summary>
        /// Collects the text of a rejected proxy reply for the error log; Disconnect replaces it
        /// with a fresh builder.
        /// </summary>
        private StringBuilder _proxyResponse = new StringBuilder();
        private Socket _socket;
        private SslStream _stream;
        private NegotiateStream _negStream;

        /// <summary>
        /// Single receive buffer shared by every read; OnDataReceived copies the bytes out before
        /// it starts the next read, because that read reuses this buffer.
        /// </summary>
        private byte[] _buffer = new byte[_clientBufferSize];
        private const int _clientBufferSize = 20000;

        private IAsyncResult asynResult;
        /// <summary>
        /// True only after the proxy answers the CONNECT with an HTTP 200 header; set on the
        /// receive thread and read by the connecting thread after its event wait.
        /// </summary>
        private bool _connectedToProxy;

        protected abstract void Log(LogMsgSource type, string msg);
        /// <summary>
        /// Receives each chunk as it was read from the wire, up to 20000 bytes, with no message
        /// framing; it runs on the read-completion thread, and an exception here drops the
        /// connection.
        /// </summary>
        protected abstract void ProcessSocketMessage(byte[] byMsg);

        #region Public Methods

        public virtual bool EnableSSL { get; set; }
        public virtual bool IgnoreCertificate { get; set; }
        /// <summary>
        /// When set, the socket connects to this proxy, and a CONNECT tunnel to the real host is
        /// opened before TLS or authentication.
        /// </summary>
        public virtual HTTPProxy Proxy { get; set; }


        /// <summary>
        /// When set, a NegotiateStream is layered on top, over TLS if that is enabled, and all
        /// reads and writes go through it.
        /// </summary>
        public virtual bool EnableADAuthentication { get; set; }
        /// <summary>
        /// Copied onto each new socket as its send timeout in milliseconds; the default of 0 means
        /// no timeout.
        /// </summary>
        public virtual int SendTimeout { get; set; }

        /// <summary>
        /// Returns true only when every enabled layer is set up and reading has started; on any
        /// failure it logs, tears the connection down and returns false.
        /// </summary>
        public virtual bool Connect(string ip, int port)
        {
            // Clears any earlier connection; this also leaves the proxy event set, which is why
            // the event is reset before the CONNECT below.
            Disconnect();

            try
            {

                bool usingProxy = (Proxy != null);
                Log(LogMsgSource.InternalMsg, "Connect() - ip:" + ip + ", port:" + port + ", ssl:" + EnableSSL.ToString() + ", proxy:" + usingProxy.ToString() + ", adAuth:" + EnableADAuthentication.ToString());

                // use the remoteEP to set which connect
                IPEndPoint remoteEP = null;
                AddressFamily socketFamily;

                // Accepts a literal address or a host name; even with a proxy the target must
                // resolve here, although only the proxy address is used to connect.
                IPAddress ip_address = GetIPAddress(ip);
                if (ip_address == null)
                {
                    Log(LogMsgSource.Error, "Connect() - Failed to parse remote server ip");
                    return false;
                }

                remoteEP = new IPEndPoint(ip_address, port);
                // The socket's address family follows the address actually dialled, so an IPv6
                // target or proxy gives an IPv6 socket.
                socketFamily = ip_address.AddressFamily;
                IPAddress proxy_address = null;
                if (Proxy != null)
                {
                    proxy_address = GetIPAddress(Proxy.IP);
                    if (proxy_address == null)
                    {
                        Log(LogMsgSource.Error, "Connect() - Failed to parse proxy ip");
                        return false;
                    }

                    // With a proxy, the TCP connection goes to the proxy, and the target host and
                    // port are named only in the CONNECT request.
                    remoteEP = new IPEndPoint(proxy_address, Proxy.Port);
                    socketFamily = proxy_address.AddressFamily;
                }

                _socket = new Socket(socketFamily, SocketType.Stream, ProtocolType.Tcp);
                _socket.SendTimeout = SendTimeout;

                _socket.Connect(remoteEP);
                
                Log(LogMsgSource.InternalMsg, "Connect() - socket is connected");

                if (Proxy == null)
                {
                    if (EnableSSL)
                    {
                        // The NetworkStream does not own the socket, so closing the streams leaves
                        // the socket for Disconnect to close.
                        _stream = new SslStream(new NetworkStream(_socket, false), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
                        // The host string passed in is the name the certificate is matched
                        // against; revocation checking is off, and ValidateServerCertificate
                        // decides acceptance.
                        _stream.AuthenticateAsClient(ip, null, System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12, false);

                        Log(LogMsgSource.InternalMsg, "Connect() - ssl stream is authenticated");
                    }

                    if (EnableADAuthentication)
                    {
                        // With TLS on, the NegotiateStream wraps the SSL stream, so authentication
                        // and later traffic run inside the TLS channel.
                        if (EnableSSL)
                            _negStream = new NegotiateStream(_stream, false);
                        else
                            _negStream = new NegotiateStream(new NetworkStream(_socket, false), false);

                        // The parameterless overload authenticates with the process's default
                        // credentials.
                        _negStream.AuthenticateAsClient();

                        // Only an impersonation level of exactly Identification is accepted;
                        // anything else is thrown as an authentication failure, which the catch
                        // below logs before teardown.
                        if (!_negStream.IsAuthenticated || _negStream.ImpersonationLevel != TokenImpersonationLevel.Identification)
                            throw new System.Security.Authentication.AuthenticationException("NegotiateStream.IsAuthenticated is false");

                        Log(LogMsgSource.InternalMsg, "Connect() - negotiate stream is authenticated");
                    }

                    // The receive loop starts only after all layers exist, so WaitForData picks
                    // the outermost stream.
                    WaitForData();

                    // Raised on the caller's thread before true is returned.
                    OnOpenedConnection(new EventArgs());

                    return true;
                }

                // connecting through proxy
                _connectedToProxy = false;
                _proxyResponseEvent.Reset();
                // For host h and port 443 the request line is CONNECT h:443 HTTP/1.1, followed by
                // a Host h:443 header and a blank line.
                string connectString = string.Format("CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n\r\n", ip, port);
                byte[] connectData = Encoding.UTF8.GetBytes(connectString);

                Log(LogMsgSource.InternalMsg, "Connect() - sending proxy connect message");

                // No streams exist yet, so SendMessage writes the request straight to the socket.
                SendMessage(connectData);
                // In this state WaitForData peeks instead of consuming, so OnDataReceived can
                // later remove just the proxy's header and leave any tunnelled bytes in the
                // socket.
                WaitForData();

                // Waits up to 15 seconds for the receive path to signal; after a timeout or a
                // rejected reply, execution skips the success block and falls through to
                // Disconnect and false.
                if (_proxyResponseEvent.WaitOne(15000) == false)
                {
                    Log(LogMsgSource.Error, "Connect() Proxy server did not send response in a timely manner.");
                    _connectedToProxy = false;
                }

                if (_connectedToProxy)
                {
                    Log(LogMsgSource.InternalMsg, "Connect() - Connected to the proxy");

                    // TLS is negotiated with the target host through the established tunnel, not
                    // with the proxy.
                    if (EnableSSL)
                    {
                        _stream = new SslStream(new NetworkStream(_socket, false), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
                        _stream.AuthenticateAsClient(ip, null, System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12, false);

                        Log(LogMsgSource.InternalMsg, "Connect() - ssl stream is authenticated");
                    }

                    if (EnableADAuthentication)
                    {
                        if (EnableSSL)
                            _negStream = new NegotiateStream(_stream, false);
                        else
                            _negStream = new NegotiateStream(new NetworkStream(_socket, false), false);

                        _negStream.AuthenticateAsClient();

                        if (!_negStream.IsAuthenticated || _negStream.ImpersonationLevel != TokenImpersonationLevel.Identification)
                            throw new System.Security.Authentication.AuthenticationException("NegotiateStream.IsAuthenticated is false");

                        Log(LogMsgSource.InternalMsg, "Connect() - negotiate stream is authenticated");
                    }

                    // Starts a fresh read, because the read that handled the proxy reply did not
                    // re-arm itself.
                    WaitForData();

                    OnOpenedConnection(new EventArgs());


                    return true;
                }   // _connectedToProxy
            }

            // catch ssl error
            catch (System.Security.Authentication.AuthenticationException authEx)
            {
                Log(LogMsgSource.Error, "Connect() - Authentication failed:" + authEx.Message);
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.InternalMsg, "Connect() threw exception:" + ex.Message + ";" + ex.StackTrace);
            }

            // Reached by every failure path, including a proxy timeout or rejection that threw no
            // exception.
            Disconnect();
            return false;
        }



        /// <summary>
        /// Starts a non-blocking connect; true only means the attempt began, and the outcome
        /// reaches callback once, from BeginConnectCallback.
        /// </summary>
        public virtual bool BeginConnect(string ip, int port, AsyncConnectedCallback callback)
        {
            Disconnect();

            try
            {
                bool usingProxy = (Proxy != null);
                Log(LogMsgSource.InternalMsg, "BeginConnect() - ip:" + ip + ", port:" + port + ", ssl:" + EnableSSL.ToString() + ", proxy:" + usingProxy.ToString() + ", adAuth:" + EnableADAuthentication.ToString());

                // use the remoteEP to set which connect
                IPEndPoint remoteEP = null;
                AddressFamily socketFamily;

                // Name resolution still happens synchronously here, before the asynchronous part
                // begins.
                IPAddress ip_address = GetIPAddress(ip);
                if (ip_address == null)
                {
                    Log(LogMsgSource.Error, "BeginConnect() - Failed to parse remote server ip");
                    return false;
                }

                remoteEP = new IPEndPoint(ip_address, port);
                socketFamily = ip_address.AddressFamily;
                IPAddress proxy_address = null;
                if (Proxy != null)
                {
                    proxy_address = GetIPAddress(Proxy.IP);
                    if (proxy_address == null)
                    {
                        Log(LogMsgSource.Error, "BeginConnect() - Failed to parse proxy ip");
                        return false;
                    }

                    remoteEP = new IPEndPoint(proxy_address, Proxy.Port);
                    socketFamily = proxy_address.AddressFamily;
                }


                // Carries the callback and target details to BeginConnectCallback as the async
                // state.
                AsyncPassthrough asyncPassthrough = new AsyncPassthrough();
                asyncPassthrough.callback = callback;
                if (Proxy != null)
                {
                    asyncPassthrough.RemoteServerIP = ip;
                    asyncPassthrough.RemoteServerPort = port;
                }
                // The target name is needed later for the CONNECT line and for TLS certificate
                // matching; it stays unset when neither is used.
                if (EnableSSL)
                {
                    asyncPassthrough.RemoteServerIP = ip;
                }
                _socket = new Socket(socketFamily, SocketType.Stream, ProtocolType.Tcp);
                _socket.SendTimeout = SendTimeout;
                // Errors from the connect itself surface in BeginConnectCallback, not here.
                _socket.BeginConnect(remoteEP, new AsyncCallback(BeginConnectCallback), asyncPassthrough);

                return true;
            }
            catch(Exception ex)
            {
                Log(LogMsgSource.Error, "BeginConnect() threw exception:" + ex.Message + ";" + ex.StackTrace);            
            }

            Disconnect();
            return false;
        }

        /// <summary>
        /// Can be called repeatedly, including on a read-completion thread while another thread
        /// waits inside Connect.
        /// </summary>
        public virtual void Disconnect()
        {
            // Each close sits in an empty catch, so a null or already closed layer, as on the very
            // first call, does not stop the rest of the reset; outer layers close first.
            if (EnableADAuthentication)
            {
                try
                {
                    _negStream.Close();
                }
                catch { }
            }

            if (EnableSSL)
            {
                try
                {
                    _stream.Close();
                }
                catch { }
            }

            try
            {
                _socket.Close();
            }
            catch { }

            // reset all relevant flags/fields
            _stream = null;
            _negStream = null;
            _connectedToProxy = false;
            _proxyResponse = new StringBuilder();

            // if this disconnect is being called as some aspect of connect then set the proxy response event
            // so the connect can wrap up
            if (_proxyResponseEvent != null)
                _proxyResponseEvent.Set();
        }


        /// <summary>
        /// Writes the whole buffer through the outermost active layer; it returns false after
        /// logging any failure.
        /// </summary>
        public virtual bool SendMessage(byte[] msg)
        {
            try
            {
                if (EnableADAuthentication && _negStream != null)
                {
                    _negStream.Write(msg, 0, msg.Length);
                    return true;
                }

                if (EnableSSL && _stream != null)
                {
                    _stream.Write(msg);
                    return true;
                }

                // Socket.Send may accept fewer bytes than asked, so the loop resumes from the
                // running offset until msg.Length bytes are out; an empty array makes one
                // zero-length send and exits.
                int totalsent = 0;
                do
                {
                    totalsent += _socket.Send(msg, totalsent, msg.Length - totalsent, SocketFlags.None);
                } while (totalsent < msg.Length);

                return true;
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.Error, "SendMessage() threw exception:" + ex.Message);
            }

            return false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// True only when the socket is connected and every enabled layer is complete: the tunnel
        /// if a proxy is set, an authenticated SSL stream if TLS is on, and an authenticated
        /// negotiate stream if AD authentication is on. Any exception reads as false.
        /// </summary>
        public virtual bool IsConnected
        {
            get
            {
                try
                {
                    if (_socket != null)
                    {
                        if (_socket.Connected)
                        {
                            if (Proxy == null || (Proxy != null && _connectedToProxy))
                            {
                                if (!EnableSSL || (EnableSSL && _stream != null && _stream.IsAuthenticated))
                                {
                                    if (!EnableADAuthentication || (EnableADAuthentication && _negStream != null && _negStream.IsAuthenticated))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }

                return false;
            }
        }
        #endregion

        #region Events
        public event EventHandler DroppedConnection;
        /// <summary>
        /// The handler is copied to a local, so an unsubscribe on another thread between the null
        /// check and the call cannot lead to a null call.
        /// </summary>
        protected void OnDroppedConnection(EventArgs e)
        {
            EventHandler handler = DroppedConnection;

            if (handler != null)
                handler(this, e);
        }

        public event EventHandler OpenedConnection;
        protected virtual void OnOpenedConnection(EventArgs e)
        {
            EventHandler handler = OpenedConnection;

            if (handler != null)
                handler(this, e);
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// Tries the string as a literal address, then as a host name, taking the first DNS result;
        /// returns null when both fail or DNS returns nothing.
        /// </summary>
        private IPAddress GetIPAddress(string ip)
        {
            IPAddress ip_address = null;
            try
            {
                ip_address = IPAddress.Parse(ip);
            }
            catch (Exception )
            {
                ip_address = null;
            }

            if (ip_address == null)
            {
                try
                {
                    var temp = Dns.GetHostAddresses(ip);

                    if (temp != null && temp.Length > 0)
                        ip_address = temp[0];
                }
                catch (Exception )
                {
                    ip_address = null;
                }
            }

            return ip_address;

        }

        /// <summary>
        /// Repeats Connect's proxy, TLS and negotiate steps on the completion thread; this thread
        /// blocks up to 15 seconds on the proxy reply while another thread reads it.
        /// </summary>
        private void BeginConnectCallback(IAsyncResult ar)
        {
            AsyncConnectionResult cr = AsyncConnectionResult.Fail;
            AsyncPassthrough pt = null;

            try
            {
                pt =(AsyncPassthrough) ar.AsyncState;

                // Throws if the connect failed; an ObjectDisposedException here means Disconnect
                // closed the socket in the meantime, and it is reported as Canceled.
                _socket.EndConnect(ar);
            
                Log(LogMsgSource.InternalMsg, "BeginConnectCallback() - socket is connected");

                if (Proxy == null)
                {
                    if (EnableSSL)
                    {
                        _stream = new SslStream(new NetworkStream(_socket, false), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
                        _stream.AuthenticateAsClient(pt.RemoteServerIP, null, System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12, false);

                        Log(LogMsgSource.InternalMsg, "BeginConnectCallback() - ssl stream is authenticated");
                    }

                    if (EnableADAuthentication)
                    {
                        if (EnableSSL)
                            _negStream = new NegotiateStream(_stream, false);
                        else
                            _negStream = new NegotiateStream(new NetworkStream(_socket, false), false);

                        _negStream.AuthenticateAsClient();

                        if (!_negStream.IsAuthenticated || _negStream.ImpersonationLevel != TokenImpersonationLevel.Identification)
                            throw new System.Security.Authentication.AuthenticationException("NegotiateStream.IsAuthenticated is false");

                        Log(LogMsgSource.InternalMsg, "BeginConnectCallback() - negotiate stream is authenticated");
                    }

                    WaitForData();

                    cr = AsyncConnectionResult.Success;
                }
                else
                {
                    // connecting through proxy
                    _connectedToProxy = false;
                    _proxyResponseEvent.Reset();
                    string connectString = string.Format("CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n\r\n", pt.RemoteServerIP, pt.RemoteServerPort);
                    byte[] connectData = Encoding.UTF8.GetBytes(connectString);

                    Log(LogMsgSource.InternalMsg, "Connect() - sending proxy connect message");

                    SendMessage(connectData);
                    WaitForData();

                    if (_proxyResponseEvent.WaitOne(15000) == false)
                    {
                        Log(LogMsgSource.Error, "BeginConnectCallback() Proxy server did not send response in a timely manner.");
                        _connectedToProxy = false;
                    }

                    if (_connectedToProxy)
                    {
                        Log(LogMsgSource.InternalMsg, "Connect() - Connected to the proxy");

                        if (EnableSSL)
                        {
                            _stream = new SslStream(new NetworkStream(_socket, false), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
                            _stream.AuthenticateAsClient(pt.RemoteServerIP, null, System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls12, false);

                            Log(LogMsgSource.InternalMsg, "Connect() - ssl stream is authenticated");
                        }

                        if (EnableADAuthentication)
                        {
                            if (EnableSSL)
                                _negStream = new NegotiateStream(_stream, false);
                            else
                                _negStream = new NegotiateStream(new NetworkStream(_socket, false), false);

                            _negStream.AuthenticateAsClient();

                            if (!_negStream.IsAuthenticated || _negStream.ImpersonationLevel != TokenImpersonationLevel.Identification)
                                throw new System.Security.Authentication.AuthenticationException("NegotiateStream.IsAuthenticated is false");

                            Log(LogMsgSource.InternalMsg, "Connect() - negotiate stream is authenticated");
                        }

                        WaitForData();

                        cr = AsyncConnectionResult.Success;
                    }else
                    {
                        cr = AsyncConnectionResult.Fail;
                    }
                }
            }

            catch (ObjectDisposedException ode)
            {
                Log(LogMsgSource.Error, "BeginConnectCallback() objectdisposedex:" + ode.Message);
                cr = AsyncConnectionResult.Canceled;
            }

            catch (System.Security.Authentication.AuthenticationException authEx)
            {
                Log(LogMsgSource.Error, "BeginConnectCallback() - Authentication failed:" + authEx.Message);
                cr = AsyncConnectionResult.Fail;
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.Error, "BeginConnectCallback() exception:" + ex.Message);
                cr = AsyncConnectionResult.Fail;
            }

            // On failure everything is torn down before the caller is told; on success
            // OpenedConnection fires before the callback.
            if (cr != AsyncConnectionResult.Success)
            {
                Disconnect();
            }
            else
            {
                OnOpenedConnection(new EventArgs());
            }

            // pt is null only if reading the async state failed, and then no callback is made.
            if (pt != null)
                pt.callback(cr);
        }

        /// <summary>
        /// Accepts the certificate when there are no policy errors or IgnoreCertificate is set;
        /// errors are logged only when they will cause rejection.
        /// </summary>
        private bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (!IgnoreCertificate && sslPolicyErrors != SslPolicyErrors.None)
            {
                Log(LogMsgSource.Error, "ValidateServerCertificate() - Certificate error:" + sslPolicyErrors.ToString());
            }

            // Chain details are logged only when chain errors are the sole problem; combined
            // flags, such as a name mismatch plus chain errors, skip this loop.
            if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                foreach (System.Security.Cryptography.X509Certificates.X509ChainStatus cs in chain.ChainStatus)
                {
                    Log(LogMsgSource.InternalMsg, "ValidateServerCertificate() Chain - status:" + cs.Status.ToString() + ", info:" + cs.StatusInformation);
                }
            }

            return IgnoreCertificate || (sslPolicyErrors == SslPolicyErrors.None);
        }

        /// <summary>
        /// Starts one asynchronous read into _buffer on the outermost active layer, in the same
        /// order SendMessage uses; OnDataReceived completes it and calls back here to keep reading.
        /// </summary>
        private void WaitForData()
        {
            try
            {
                if (EnableADAuthentication && _negStream != null)
                {
                    asynResult = _negStream.BeginRead(_buffer, 0, _buffer.Length, new AsyncCallback(OnDataReceived), null);
                    return;
                }
                else if (EnableSSL && _stream != null)
                {
                    asynResult = _stream.BeginRead(_buffer, 0, _buffer.Length, new AsyncCallback(OnDataReceived), null);
                    return;
                }
                else if (Proxy != null && !_connectedToProxy)
                {
                    // While the proxy reply is awaited the data is only peeked, so it stays queued
                    // in the socket until OnDataReceived knows how long the HTTP header is.
                    asynResult = _socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.Peek, new AsyncCallback(OnDataReceived), null);
                    return;
                }

                asynResult = _socket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, new AsyncCallback(OnDataReceived), null);
            }
            catch (ObjectDisposedException ex)
            {
                Log(LogMsgSource.Error, "WaitForData() threw ObjectDisposedException:"  + ex.StackTrace);
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.Error, "WaitForData() threw exception:" + ex.Message + ";" + ex.StackTrace);
                Disconnect();

                OnDroppedConnection(new EventArgs());
            }
        }


        /// <summary>
        /// Completes the pending read using the same layer choice WaitForData made.
        /// </summary>
        private void OnDataReceived(IAsyncResult asyn)
        {
            try
            {
                int iRx = 0;

                if (EnableADAuthentication && _negStream != null)
                    iRx = _negStream.EndRead(asyn);
                else if (EnableSSL && _stream != null)
                    iRx = _stream.EndRead(asyn);
                else
                    iRx = _socket.EndReceive(asyn);

                // Zero bytes means the remote side closed, which is treated as a dropped
                // connection.
                if (iRx > 0)
                {
                    byte[] payload = new byte[iRx];
                    Buffer.BlockCopy(_buffer, 0, payload, 0, iRx);

                    if (Proxy != null && !_connectedToProxy)
                    {
                        int len;
                        // len becomes the header length up to and including its blank line, or
                        // stays 0 if the peeked data does not yet hold one.
                        ProcessProxy_HTTP(payload, out len);

                        // Not connected covers both an incomplete header, which is peeked again,
                        // and a rejection, where ProcessProxy_HTTP has already signalled the
                        // waiter.
                        if (!_connectedToProxy)
                        {
                            WaitForData();
                            return;
                        }

                        // read rest of the payload
                        int offset = 0;
                        int recv;

                        // Consumes exactly the peeked header bytes, reusing payload as scratch
                        // space; anything the proxy sent after the header stays in the socket for
                        // TLS or the protocol.
                        while (offset < len && (recv = _socket.Receive(payload, offset, len - offset, SocketFlags.None)) > 0)
                        {
                            offset += recv;
                        }

                        // Wakes the connecting thread only after the header has been removed from
                        // the socket.
                        _proxyResponseEvent.Set();
                    }
                    else
                    {
                        // process payload
                        ProcessSocketMessage(payload);

                        // Re-arms only after processing, so chunks reach ProcessSocketMessage one
                        // at a time and in order.
                        WaitForData();
                    }
                }
                else
                {
                    Disconnect();

                    OnDroppedConnection(new EventArgs());
                }
            }

            catch (ObjectDisposedException ex)
            {
                Log(LogMsgSource.Error, "OnDataReceived() threw ObjectDisposedException:"  + ex.StackTrace);
            }
            catch (SocketException soex)
            {
                Log(LogMsgSource.Error, "OnDataReceived() threw SocketException:" + soex.Message);

                Disconnect();
                OnDroppedConnection(new EventArgs());
            }
            
            catch (Exception ex)
            {
                Log(LogMsgSource.Error, "OnDataReceived() threw Exception:" + ex.Message + ";" + ex.StackTrace);

                Disconnect();

                OnDroppedConnection(new EventArgs());
            }
        }

        /// <summary>
        /// Decodes the peeked bytes as UTF-8 and, once a full header ending in a blank line is
        /// present, counts it as success if the text starts with HTTP/ and contains " 200"
        /// anywhere.
        /// </summary>
        private void ProcessProxy_HTTP(byte[] data, out int lengthOfResponse)
        {
            lengthOfResponse = 0;

            var s = Encoding.UTF8.GetString(data);

            if (s.Contains("\r\n\r\n"))
            {
                int index = s.IndexOf("\r\n\r\n");
                // Example: "HTTP/1.1 200 Connection established" followed by CRLF CRLF has the
                // blank line at index 35, so 39 bytes are consumed.
                lengthOfResponse = index + 4;

                if (s.StartsWith("HTTP/") && s.Contains(" 200"))
                {
                    _connectedToProxy = true;
                }
                else
                {
                    // The rejection text is kept and the waiter is signalled at once, so Connect
                    // fails without waiting for the timeout.
                    _proxyResponse.Append(s);
                    Log(LogMsgSource.Error, "ProcessProxy_HTTP() - Failed. Response: " + _proxyResponse.ToString());
                    _connectedToProxy = false;
                    _proxyResponseEvent.Set();
                }
            }
        }


        #endregion

        #region Private Typedefs
        /// <summary>
        /// State object passed through the socket's async connect to BeginConnectCallback.
        /// </summary>
        private class AsyncPassthrough
        {
            public AsyncConnectedCallback callback { get; set; }
            public string RemoteServerIP { get; set; }
            public int RemoteServerPort { get; set; }
        }
        #endregion

    }
}
