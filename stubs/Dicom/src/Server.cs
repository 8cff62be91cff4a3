// Stand-in for the DICOM toolkit's server classes (Dicom.Network.Server: DcmServiceBase, DcmServer<T>), only the members
// the DICOM module (006) calls. DcmServer<T> listens on its ports (until Stop) and gives each connection a new T, built by T's
// public constructor with as many parameters as the owner handed the server (006's storage-commitment SCP has no
// parameterless one: it takes its logger).
// Speaks the stand-in's own framing (see Network.cs), not DICOM.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Dicom.Network.Server
{
    public class DcmServiceBase : DcmNetworkBase
    {
        public DcmServiceBase() { }

        /// <summary>Answers a C-ECHO on an accepted context with Success.</summary>
        internal override void OnReceiveDimse(DimseMessage m)
        {
            if (m.Command == DimseMessage.CEchoRQ)
                SendDimse(new DimseMessage { PresentationID = m.PresentationID, Command = DimseMessage.CEchoRQ | DimseMessage.Response, RespondedTo = m.MessageID, ClassUID = m.ClassUID, Status = DcmStatus.Success });
            else
                base.OnReceiveDimse(m);
        }

        protected override void OnReceiveReleaseRequest() { SendReleaseResponse(); }
    }

    public class DcmServer<T> where T : DcmServiceBase
    {
        readonly List<TcpListener> _listeners = new List<TcpListener>();
        readonly object[] _serviceArgs;

        /// <summary>serviceArgs are handed to the constructor of each connection's T.</summary>
        public DcmServer(params object[] serviceArgs) { _serviceArgs = serviceArgs; }

        public void AddPort(int port, DcmSocketType type)
        {
            _listeners.Add(new TcpListener(IPAddress.Any, port));
        }

        public void Start()
        {
            foreach (var l in _listeners)
            {
                l.Start();
                var listener = l;
                new Thread(() => Accept(listener)) { IsBackground = true, Name = typeof(T).Name }.Start();
            }
        }

        /// <summary>Stops listening on all ports; connections already accepted run on.</summary>
        public void Stop()
        {
            foreach (var l in _listeners)
                l.Stop();
        }

        void Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Create().InitializeService(tcp);
            }
        }

        T Create()
        {
            var ctor = typeof(T).GetConstructors().First(c => c.GetParameters().Length == _serviceArgs.Length);
            return (T)ctor.Invoke(_serviceArgs);
        }
    }
}
