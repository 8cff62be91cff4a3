/*
 * Base for a TCP server that accepts IPv4 and IPv6 clients on one dual-mode listener. Each
 * connection can optionally be wrapped in TLS, Negotiate authentication, or both. Data is then
 * read asynchronously into that client's slice of one shared buffer. A pool of StateObjects,
 * created up front with maxClients entries, bounds the number of connected clients: each accepted
 * client takes one, and ReleaseClient returns it. Each AcceptClient first posts the next accept
 * and then runs the blocking handshakes, while a background thread closes connections whose
 * handshake has not finished within 30 seconds. Derived classes supply logging, the per-client
 * objects and the handling of received bytes.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using RenviVex;

namespace TeldaVik.TCP.Servers.Base
{
	public abstract class TCPServer
	{
		/// <summary>
		/// Listening socket; once Stop closes it, the pending accept and any later BeginAccept
		/// throw, and those exceptions are logged.
		/// </summary>
		private Socket _socketListener;
		private IPAddress _ip;
		private int _port;
		/// <summary>
		/// Loaded in Start, and only when EnableSSL is true.
		/// </summary>
		private X509Certificate2 _certificate = null;
        private int _maxClients;
        private int _clientBufferSize;

        /// <summary>
        /// One buffer shared by all clients; each StateObject reads into its own Offset and Count
        /// within Buffer.
        /// </summary>
        protected Utilities.BufferManager _bufferManager;
        /// <summary>
        /// Holds the StateObjects not in use, so its Count is the number of free client slots.
        /// </summary>
        private Utilities.Pool<StateObject> _socketPool;

		public virtual event LocalClientEventHandler ClientConnected;
		public virtual event LocalClientEventHandler ClientDisconnected;

		#region abstract fields

		/// <summary>
		/// Path and password of the server certificate; Start throws when EnableSSL is true and
		/// this is null.
		/// </summary>
		public virtual PFXFile CertificateFile { get; set; } = default(PFXFile);

		public virtual bool EnableSSL { get; set; } = false;

		/// <summary>
		/// When true, each connection must pass Negotiate authentication at the Identification
		/// impersonation level before it is taken.
		/// </summary>
		public virtual bool EnableNegotiate { get; set; } = false;

		#endregion

		#region abstract functions

		protected abstract void Log(RenviVex.LogMsgSource type, string message);

		/// <summary>
		/// Called on the read completion with the bytes just received. The client's next read is
		/// posted only after this returns, so each client's data arrives in order, one chunk at a
		/// time, and the next read overwrites the same region of buffer.
		/// </summary>
		internal abstract void ProcessClientData(StateObject so, byte[] buffer, int offset, int length);

		/// <summary>
		/// Creates the per-connection object; AcceptClient then fills in its socket, streams,
		/// identity and endpoint.
		/// </summary>
		protected abstract ILocalClient CreateLocalClient();

		#endregion

		/// <summary>
		/// Negative limits throw. A null or empty ip listens on every address, and an unparsable
		/// one falls back to loopback. The buffer and pool are sized here, so maxClients is fixed
		/// for the server's lifetime. The handshake monitor thread starts before Start is called.
		/// </summary>
		public TCPServer(string ip, int port, int maxClients, int clientBufferSize)
		{
			if(maxClients < 0 || clientBufferSize < 0)
			{
				throw new System.Exception("Invalid parameter value(s). 'maxClients' and 'clientBufferSize' must be >= 0");
			}
			_maxClients = maxClients;
            _clientBufferSize = clientBufferSize;

			try
			{
				if(string.IsNullOrEmpty(ip))
				{
					//'*' address allows IPv6 and IPv4 through
					_ip = IPAddress.IPv6Any;
				}
				else
				{
					_ip = IPAddress.Parse(ip);
				}
			}
			catch
			{
				Log(LogMsgSource.ERROR, "ctor() Failed to parse IP Address. Using 127.0.0.1");
				_ip = IPAddress.Parse("127.0.0.1");
			}
			_port = port;

            //buffer mgmt
            _bufferManager = new Utilities.BufferManager(clientBufferSize * _maxClients, clientBufferSize);
            // With maxClients 10 and clientBufferSize 4096, the BufferManager above gets 40,960
            // (10 × 4096) and 4096, and the pool is sized for ten objects.
            _socketPool = new Utilities.Pool<StateObject>(_maxClients);
            InitPool();

            nonAcceptedClientCol = new System.Collections.Generic.List<nonAcceptedClient>();
            System.Threading.Thread thrMonitor = new System.Threading.Thread(MonitorNonAcceptedClients);
            // Background thread, so the monitor's endless loop does not keep the process alive.
            thrMonitor.IsBackground = true;
            thrMonitor.Name = "TCPServer(): Non-Accepted Client Monitor";
            thrMonitor.Start();
		}

        /// <summary>
        /// Gives each pooled StateObject its read callback and its own Offset and Count once, so
        /// later clients reuse them without allocating.
        /// </summary>
        private void InitPool()
        {
            _bufferManager.InitBuffer();
            for (int i = 0; i < _maxClients; i++)
            {
                StateObject so = new StateObject();
                so.dataReceived = new AsyncCallback(ClientDataReceived);
                _bufferManager.SetBuffer(out so.Offset, out so.Count);
                _socketPool.Push(so);
            }
        }

        /// <summary>
        /// Returns null after logging if the file cannot be opened, e.g. with a wrong password.
        /// </summary>
        private X509Certificate2 GetCertificateFromFile(string certFileName, string certPassword)
		{
			X509Certificate2 _cert = null;
			try
			{
				_cert = new X509Certificate2(certFileName, certPassword);
                Log(LogMsgSource.INFO, "GetCertificateFromFile() - successfully opened the certificate");
			}
			catch(Exception ex)
			{
				Log(LogMsgSource.ERROR, "GetCertificateFromFile() threw exception:" + ex.Message);
			}
			return _cert;
		}

		/// <summary>
		/// Raises ClientConnected; a handler that throws makes AcceptClient release the client
		/// again.
		/// </summary>
		protected virtual void OnClientConnected(ILocalClient client)
		{
			Log(LogMsgSource.INFO, "OnClientConnected() - address:" + client.remoteEndPoint);
            if (ClientConnected != null)
            {
                ClientConnected(this, client);
            }
		}

		protected virtual void OnClientDisconnected(ILocalClient client)
		{
			Log(LogMsgSource.INFO, "OnClientDisconnected() - address:" + client.remoteEndPoint);
            if (ClientDisconnected != null)
            {
                ClientDisconnected(this, client);
            }
		}

		/// <summary>
		/// Loads the certificate if needed, binds, listens with a backlog of maxClients and posts
		/// the first accept. Any failure is logged rather than thrown, so the call itself does not
		/// tell the caller whether the server is listening.
		/// </summary>
		public void Start()
		{
			try
			{
				Log(LogMsgSource.INFO, "Start() - " + _ip + ":" + _port + ", EnableSSL:" + EnableSSL.ToString() + ", EnableNegotiate:" + EnableNegotiate.ToString());
				if(EnableSSL && CertificateFile==null)
				{
					throw new System.Exception("If EnableSSL is true, the CertificateFile must not be null");
				}
				if(EnableSSL)
				{
					_certificate = GetCertificateFromFile(CertificateFile.FilePath, CertificateFile.Password);
				}
				_socketListener = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
				//'_socketListener.DualMode' changed in .Net 4.0
				_socketListener.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
				_socketListener.Bind(new IPEndPoint(_ip, _port));
				_socketListener.Listen(_maxClients);
				WaitForClients();
				Log(LogMsgSource.INFO, "Start() - Started Listening...");
			}
			catch(System.Exception ex)
			{
				Log(LogMsgSource.ERROR, "Start() threw exception:" + ex.Message + ";" + ex.StackTrace);
			}
		}

		/// <summary>
		/// Only the listener is closed; connected clients keep their sockets until they disconnect
		/// or are released.
		/// </summary>
		public void Stop()
		{
			try
			{
				_socketListener.Close();
			}
			catch(System.Exception)
			{
			}
		}

		/// <summary>
		/// Posts one BeginAccept with AcceptClient as the callback; AcceptClient calls this again,
		/// which keeps the accept loop going.
		/// </summary>
		private void WaitForClients()
		{
			bool complete = false;
			IAsyncResult res = null;
			try
			{
				Log(LogMsgSource.INFO, "WaitForClients()");
				res = _socketListener.BeginAccept(new AsyncCallback(AcceptClient), _socketListener);
                if (res != null)
                {
                    // complete only records that the accept is waiting asynchronously, for the log
                    // line below.
                    if (!res.CompletedSynchronously)
                    {
                        complete = true;
                    }
                }
			}
			catch(System.Exception ex)
			{
				Log(LogMsgSource.ERROR, "WaitForClients() threw exception:" + ex.Message);
			}
			if(complete)
			{
				Log(LogMsgSource.INFO, "WaitForClients() - is waiting asynchronously! completed:" + res.IsCompleted.ToString());
			}
		}

        /// <summary>
        /// Sockets accepted but still in their handshake, with the time each was accepted; the
        /// monitor thread and AcceptClient share it under a lock on the list itself.
        /// </summary>
        System.Collections.Generic.List<nonAcceptedClient> nonAcceptedClientCol;
        struct nonAcceptedClient
        {
            public Socket client;
            public DateTime timestamp;
        }
        /// <summary>
        /// Once a second, closes and removes entries older than 30 seconds, ending a handshake in
        /// AcceptClient that has stalled that long. Entries are removed after the loop through
        /// delCol because a List cannot be changed while it is being enumerated.
        /// </summary>
        void MonitorNonAcceptedClients()
        {
            DateTime dtNow = DateTime.Now;
            System.Collections.Generic.List<nonAcceptedClient> delCol = new System.Collections.Generic.List<nonAcceptedClient>();
            int logCount = -1;
            while (true)
            {
                if (nonAcceptedClientCol.Count>0)
                {
                    // Logs only when the count changes, so a steady state does not produce a line
                    // every second.
                    if (nonAcceptedClientCol.Count != logCount)
                    {
                        logCount = nonAcceptedClientCol.Count;
                        Log(LogMsgSource.INFO, "MonitorNonAcceptedClients() - Count:" + nonAcceptedClientCol.Count);
                    }
                    lock (nonAcceptedClientCol)
                    {
                        foreach(nonAcceptedClient nac in nonAcceptedClientCol)
                        {
                            dtNow = DateTime.Now;
                            TimeSpan ts = dtNow.Subtract(nac.timestamp);
                            if (ts.TotalSeconds >= 30)
                            {
                                try
                                {
                                    delCol.Add(nac);
                                    Log(LogMsgSource.ERROR, "MonitorNonAcceptedClients() - Non-accepted client timed out:"+ nac.client.RemoteEndPoint);
                                    nac.client.Close();
                                }
                                catch
                                {
                                }
                            }
                        }
                        foreach(nonAcceptedClient nac in delCol)
                        {
                            nonAcceptedClientCol.Remove(nac);
                        }
                        delCol.Clear();
                    }
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

		/// <summary>
		/// Runs for each completed accept. It posts the next accept first, because the handshakes
		/// below are synchronous and would otherwise hold up other clients. A free pool slot is
		/// checked before any handshake, and without one the connection is closed at once. The
		/// socket is listed as non-accepted for the duration of the TLS and Negotiate steps and
		/// removed afterwards, whether they passed or not.
		/// </summary>
		private void AcceptClient(IAsyncResult ar)
		{
			Log(LogMsgSource.INFO, "AcceptClient() - Calling wait for clients early");
			WaitForClients();
			Socket acceptedClient = null;
			try
			{
				if(ar.CompletedSynchronously)
				{
					Log(LogMsgSource.INFO, "AcceptClient() - synchronously! completed:" + ar.IsCompleted.ToString());
				}
				else
				{
					Log(LogMsgSource.INFO, "AcceptClient() - asynchronously! completed:" + ar.IsCompleted.ToString());
				}
				acceptedClient = _socketListener.EndAccept(ar);
				Log(LogMsgSource.INFO, "AcceptClient() - EndAccept() returned for " + acceptedClient.RemoteEndPoint.ToString());
                if (_socketPool.Count > 0)
                {
                    Log(LogMsgSource.INFO, "AcceptClient() - There are available StateObjects in pool: " + _socketPool.Count);
                    nonAcceptedClient newNonaccepted = new nonAcceptedClient();
                    newNonaccepted.client = acceptedClient;
                    newNonaccepted.timestamp = DateTime.Now;
                    lock (nonAcceptedClientCol)
                    {
                        nonAcceptedClientCol.Add(newNonaccepted);
                    }

                    // Combined result of the TLS and Negotiate steps; it starts true, so a server
                    // with neither enabled takes the client directly.
                    var passedSSLAuth = true;

                    //wrap an SSL stream around the Socket data.
                    var sslStream = default(SslStream);
                    if (EnableSSL)
                    {
                        try
                        {
                            Log(LogMsgSource.INFO, "AcceptClient() - Creating SSL stream.");
                            sslStream = new SslStream(new NetworkStream(acceptedClient), false);

                            Log(LogMsgSource.INFO, "AcceptClient() - AuthenticatingAsServer()");
                            // No client certificate is requested and revocation is not checked;
                            // only TLS 1.0, 1.1 and 1.2 are offered.
                            sslStream.AuthenticateAsServer(_certificate, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                            Log(LogMsgSource.INFO, "AcceptClient() - AuthenticatingAsServer() returned. PROTOCOL:" + sslStream.SslProtocol);
                        }
                        catch (Exception ex)
                        {
                            Log(LogMsgSource.ERROR, "AcceptClient() - Failed to Authenticate as Server (SSLStream): " + ex.Message);
                            if (ex.InnerException != null)
                            {
                                Log(LogMsgSource.ERROR, "AcceptClient() - inner exception: " + ex.InnerException.Message);
                            }
                            if (sslStream != null)
                            {
                                sslStream.Close();
                                sslStream = null;
                            }
                            acceptedClient.Close();
                            passedSSLAuth = false;
                        }
                    }

                    //wrap a NegotiateStream around the Socket data..
                    var negotiateStream = default(NegotiateStream);
                    var remoteClientIdentity = default(System.Security.Principal.IIdentity);
                    if ((EnableNegotiate) && (passedSSLAuth))
                    {
                        // Reset so that only a successful Negotiate check below lets the client
                        // through.
                        passedSSLAuth = false;
                        try
                        {
                            Log(LogMsgSource.INFO, "AcceptClient() - Creating Negotiate stream.");
                            if (EnableSSL)
                            {
                                // With both enabled, Negotiate runs inside the TLS stream, so
                                // later reads through negotiateStream are still encrypted.
                                negotiateStream = new NegotiateStream(sslStream, false);
                            }
                            else
                            {
                                negotiateStream = new NegotiateStream(new NetworkStream(acceptedClient), false);
                            }

                            Log(LogMsgSource.INFO, "AcceptClient() - AuthenticatingAsServer()");
                            negotiateStream.AuthenticateAsServer();
                            Log(LogMsgSource.INFO, "AcceptClient() - AuthenticatingAsServer() returned");

                            // Requires an authenticated peer whose impersonation level is exactly
                            // Identification and whose identity is known; anything else is treated
                            // as a failure.
                            if ((negotiateStream.IsAuthenticated) && (negotiateStream.ImpersonationLevel == System.Security.Principal.TokenImpersonationLevel.Identification)
                                && (negotiateStream.RemoteIdentity != null))
                            {
                                Log(LogMsgSource.INFO, "AcceptClient() - NegotiateStream is authenticated");
                                remoteClientIdentity = negotiateStream.RemoteIdentity;
                                passedSSLAuth = true;
                            }
                            else
                            {
                                //Since we don't need to touch the client anymore, Close() will do here.
                                throw new System.Exception("IsAuthenticated is false.");
                            }
                        }
                        catch (System.Exception e)
                        {
                            Log(LogMsgSource.ERROR, "AcceptClient() - Failed to Authenticate as Server (NegotiateStream): " + e.Message);
                            if (e.InnerException != null)
                            {
                                Log(LogMsgSource.ERROR, "AcceptClient() - inner exception: " + e.InnerException.Message);
                            }
                            if (negotiateStream != null)
                            {
                                negotiateStream.Close();
                                negotiateStream = null;
                            }
                            if (sslStream != null)
                            {
                                sslStream.Close();
                                sslStream = null;
                            }
                            acceptedClient.Close();
                        }
                    }

                    // The handshakes are over either way, so the monitor must no longer time this
                    // socket out.
                    lock (nonAcceptedClientCol)
                    {
                        nonAcceptedClientCol.Remove(newNonaccepted);
                    }

                    //Finally, the client data and IIdentity can be set.
                    var so = default(StateObject);
                    try
                    {
                        // On failure, the streams and the socket were already closed above, so
                        // nothing more is done here.
                        if (passedSSLAuth)
                        {
                            // sslStream and negotiateStream stay null when their step is disabled;
                            // WaitForClientData picks the stream to read from by the same two
                            // flags.
                            so = _socketPool.Pop();
                            so.lClient = CreateLocalClient();
                            so.lClient.socket = acceptedClient;
                            so.lClient.stream = sslStream;
                            so.lClient.negStream = negotiateStream;
                            so.lClient.Identity = remoteClientIdentity;
                            so.lClient.remoteEndPoint = acceptedClient.RemoteEndPoint.ToString();
					
                            // The connected event fires before the first read is posted, so
                            // handlers see the client before any of its data is processed.
                            OnClientConnected(so.lClient);
                            WaitForClientData(so);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Log(LogMsgSource.ERROR, "AcceptClient() - Failed to add client: " + ex.Message);
                        if (so != null)
                        {
                            ReleaseClient(so);
                        }
                        if (negotiateStream != null)
                        {
                            negotiateStream.Close();
                            negotiateStream = null;
                        }
                        if (sslStream != null)
                        {
                            sslStream.Close();
                            sslStream = null;
                        }
                        acceptedClient.Close();
                    }
                }
                else
                {
                    Log(LogMsgSource.ERROR, "AcceptClient() MAX CLIENT LIMIT REACHED!!!");
                    acceptedClient.Close();
                }
			}
			catch(System.Exception ex)
			{
				Log(LogMsgSource.ERROR, "AcceptClient() threw exception:" + ex.Message + ";" + ex.StackTrace);
				try
				{
					if(acceptedClient != null)
					{
						acceptedClient.Close();
					}
				}
				catch
				{
				}
			}
		}

        /// <summary>
        /// Posts one asynchronous read into the client's buffer slice. Negotiate takes precedence
        /// because, with both steps enabled, its stream wraps the TLS stream; ClientDataReceived
        /// must choose the stream in the same order. If posting the read fails, the client is
        /// released.
        /// </summary>
        internal void WaitForClientData(StateObject so)
		{
			try
			{
                /// BeginRead/BeginReceive - 	Once established, the communication is bi-directional. 
                /// There is a dedicated buffer in both directions. Either side can send and receive the data parallelly. 
                /// They call it full duplex communication.
				
                if (EnableNegotiate)
                {
                    so.lClient.negStream.BeginRead(_bufferManager.Buffer, so.Offset, so.Count, so.dataReceived, so);
                }
                else if (EnableSSL)
                {
                    so.lClient.stream.BeginRead(_bufferManager.Buffer, so.Offset, so.Count, so.dataReceived, so);
                }
                else
                {
                    so.lClient.socket.BeginReceive(_bufferManager.Buffer, so.Offset, so.Count, SocketFlags.None, so.dataReceived, so);
                }
			}
			catch(Exception ex)
			{
				ReleaseClient(so);
				Log(LogMsgSource.ERROR, "WaitForClientData() threw exception:" + ex.Message + ";" + ex.StackTrace);
			}
		}

		/// <summary>
		/// Completes a read on the stream that WaitForClientData used, hands the bytes to
		/// ProcessClientData and posts the next read. A count of 0 means the peer closed the
		/// connection. Both that case and any exception release the client and its pool slot.
		/// </summary>
		internal void ClientDataReceived(IAsyncResult asyn)
		{
			StateObject so = (StateObject)asyn.AsyncState;
            ILocalClient lc = so.lClient;
			try
			{
				var bytesCount = 0;

                if (EnableNegotiate)
				{
                    bytesCount = lc.negStream.EndRead(asyn);
				}
				else if(EnableSSL)
				{
					bytesCount = lc.stream.EndRead(asyn);
				}
				else
				{
					bytesCount = lc.socket.EndReceive(asyn);
				}

				if(bytesCount > 0)
				{
                    ProcessClientData(so, _bufferManager.Buffer, so.Offset, bytesCount);

					//continue listening for this client's data                
					WaitForClientData(so);
				}
				else
				{
					ReleaseClient(so);
				}
			}
			catch(Exception ex)
			{
				ReleaseClient(so);
				Log(LogMsgSource.ERROR, "ClientDataReceived() threw exception:" + ex.Message + ";" + ex.StackTrace);
			}
		}

        /// <summary>
        /// Raises ClientDisconnected, disposes the client and returns the StateObject to the pool.
        /// The lock and the null check on lClient make a second call for the same object do
        /// nothing, so a slot cannot be pushed twice. A client whose socket is null is left in
        /// place.
        /// </summary>
        internal void ReleaseClient(StateObject so)
		{
            //The ClientDataReceived() method might be called twice when calling Dispose() from outside this server at the same time.
            lock (so) 
            {
                if (so.lClient != null)
                {
                    if (so.lClient.socket != null)
                    {
                        OnClientDisconnected(so.lClient);
                        so.lClient.Dispose();
                        so.lClient = null;

                        _socketPool.Push(so);
                    }
                }
            }
        }

        /// <summary>
        /// Pooled per-slot state: the current client, plus the read callback and buffer slice set
        /// once in InitPool.
        /// </summary>
        internal class StateObject
        {
            public ILocalClient lClient;
            #region Implements custom BufferManager
            public AsyncCallback dataReceived;
            public int Offset;
            public int Count;
            #endregion
        }
	}
}
