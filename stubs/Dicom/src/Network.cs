// Stand-in for the DICOM toolkit's networking core (Dicom.Network: DcmNetworkBase, DcmAssociate, DcmPresContext, DcmStatus,
// DcmSocket and the enums), only the members the DICOM module (006) calls. It does NOT speak the DICOM upper layer
// protocol: association, release and DIMSE messages travel as small frames of its own over TCP (or TLS), so it talks to
// peers built on this stand-in only. Hooks are protected virtual with empty bodies; times are in milliseconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dicom.Data;

// The tests play the archive, which sends N-EVENT-REPORTs (nothing in 006 does).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Dicom.Tests")]

namespace Dicom.Log
{
    /// <summary>Logger of the network classes (writes to the trace listeners).</summary>
    public class DcmLogger
    {
        readonly Func<string> _prefix;
        internal DcmLogger(Func<string> prefix) { _prefix = prefix; }
        public void Error(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine(_prefix() + ": " + string.Format(format, args));
        }
    }
}

namespace Dicom.Collections
{
    // Namespace imported by the module; nothing of it is used.
    internal static class NamespaceMarker { }
}

namespace Dicom.Network
{
    public enum DcmSocketType { TCP, TLS }
    public enum DcmState { Success, Warning, Failure, Pending, ReleaseRequest }
    public enum DcmPresContextResult { Accept = 1, RejectAbstractSyntaxNotSupported = 3 }
    public enum DcmRejectResult { Permanent = 1, Transient = 2 }
    public enum DcmRejectSource { ServiceUser = 1, ServiceProvider = 2 }
    public enum DcmRejectReason { NoReasonGiven = 1 }
    public enum DcmAbortSource { ServiceUser = 0, ServiceProvider = 2 }
    public enum DcmAbortReason { NotSpecified = 0 }

    public class DcmStatus
    {
        public readonly DcmState State;
        internal readonly ushort Code;
        readonly string _description;

        internal DcmStatus(ushort code, DcmState state, string description) { Code = code; State = state; _description = description; ErrorComment = string.Empty; }

        public static readonly DcmStatus Success = new DcmStatus(0x0000, DcmState.Success, "Success");
        public static readonly DcmStatus NoSuchObjectInstance = new DcmStatus(0x0112, DcmState.Failure, "No such object instance");
        internal static readonly DcmStatus Pending = new DcmStatus(0xFF00, DcmState.Pending, "Pending");
        internal static readonly DcmStatus ProcessingFailure = new DcmStatus(0x0110, DcmState.Failure, "Processing failure");
        internal static readonly DcmStatus SOPClassNotSupported = new DcmStatus(0x0122, DcmState.Failure, "SOP class not supported");

        internal static DcmStatus Lookup(ushort code, string comment)
        {
            DcmStatus s;
            if (code == 0x0000) s = Success;
            else if (code == 0xFF00 || code == 0xFF01) s = Pending;
            else if (code == 0x0112) s = NoSuchObjectInstance;
            else if (code == 0x0122) s = SOPClassNotSupported;
            else s = new DcmStatus(code, code >= 0xA000 || code < 0x0200 ? DcmState.Failure : DcmState.Warning, "Status 0x" + code.ToString("X4"));
            if (string.IsNullOrEmpty(comment)) return s;
            return new DcmStatus(s.Code, s.State, s._description) { ErrorComment = comment };
        }

        public string ErrorComment { get; internal set; }

        public override bool Equals(object obj) { var s = obj as DcmStatus; return s != null && s.Code == Code; }
        public override int GetHashCode() { return Code; }
        public static bool operator ==(DcmStatus a, DcmStatus b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(DcmStatus a, DcmStatus b) { return !(a == b); }
        public override string ToString()
        {
            return "[" + Code.ToString("X4") + ": " + _description + "]" + (string.IsNullOrEmpty(ErrorComment) ? "" : " " + ErrorComment);
        }
    }

    /// <summary>A plain TCP (or TLS) socket with timeouts.</summary>
    public class DcmSocket
    {
        TcpClient _tcp = new TcpClient();
        readonly DcmSocketType _type;
        DcmSocket(DcmSocketType type) { _type = type; }

        public static DcmSocket Create(DcmSocketType type) { return new DcmSocket(type); }

        public int ConnectTimeout { get; set; }
        public int ReceiveTimeout { get; set; }
        public int SendTimeout { get; set; }
        public bool Connected { get { return _tcp != null && _tcp.Connected; } }

        public void Connect(string host, int port)
        {
            _tcp.ReceiveTimeout = ReceiveTimeout;
            _tcp.SendTimeout = SendTimeout;
            DcmNetworkBase.ConnectTcp(_tcp, host, port, ConnectTimeout);
        }

        public void Close() { _tcp.Close(); }
    }

    public class DcmPresContext
    {
        internal readonly byte ID;
        internal readonly List<DicomTransferSyntax> Transfers = new List<DicomTransferSyntax>();
        internal DcmPresContextResult? Result;
        internal DicomTransferSyntax AcceptedTransfer;

        internal DcmPresContext(byte id, DicomUID abstractSyntax) { ID = id; AbstractSyntax = abstractSyntax; }

        public DicomUID AbstractSyntax { get; private set; }
        public bool HasTransfer(DicomTransferSyntax ts) { return Transfers.Any(t => t.UID == ts.UID); }
        public void SetResult(DcmPresContextResult result) { SetResult(result, null); }
        public void SetResult(DcmPresContextResult result, DicomTransferSyntax ts) { Result = result; AcceptedTransfer = ts; }
        internal bool Accepted { get { return Result == DcmPresContextResult.Accept; } }
    }

    public class DcmAssociate
    {
        readonly List<DcmPresContext> _contexts = new List<DcmPresContext>();

        public DcmAssociate() { CalledAE = CallingAE = string.Empty; MaximumPduLength = 16384; }

        public string CalledAE { get; set; }
        public string CallingAE { get; set; }
        public uint MaximumPduLength { get; set; }

        public byte AddPresentationContext(DicomUID abstractSyntax)
        {
            byte id = (byte)(_contexts.Count * 2 + 1);
            _contexts.Add(new DcmPresContext(id, abstractSyntax));
            return id;
        }

        public void AddTransferSyntax(byte pcid, DicomTransferSyntax ts)
        {
            var pc = _contexts.FirstOrDefault(c => c.ID == pcid);
            if (pc != null && !pc.HasTransfer(ts)) pc.Transfers.Add(ts);
        }

        public IList<byte> GetPresentationContextIDs() { return _contexts.Select(c => c.ID).ToList(); }
        public IList<DcmPresContext> GetPresentationContexts() { return _contexts; }

        internal DcmPresContext FindAccepted(DicomUID abstractSyntax)
        {
            return _contexts.FirstOrDefault(c => c.Accepted && c.AbstractSyntax == abstractSyntax);
        }

        internal void Write(BinaryWriter w)
        {
            w.Write(CallingAE ?? ""); w.Write(CalledAE ?? ""); w.Write(MaximumPduLength);
            w.Write(_contexts.Count);
            foreach (var c in _contexts)
            {
                w.Write(c.ID); w.Write(c.AbstractSyntax.UID); w.Write((byte)(c.Result ?? 0));
                w.Write(c.AcceptedTransfer == null ? "" : c.AcceptedTransfer.ToString());
                w.Write(c.Transfers.Count);
                foreach (var t in c.Transfers) w.Write(t.ToString());
            }
        }

        internal static DcmAssociate Read(BinaryReader r)
        {
            var a = new DcmAssociate { CallingAE = r.ReadString(), CalledAE = r.ReadString(), MaximumPduLength = r.ReadUInt32() };
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                var c = new DcmPresContext(r.ReadByte(), DicomUID.Lookup(r.ReadString()));
                byte result = r.ReadByte();
                if (result != 0) c.Result = (DcmPresContextResult)result;
                string acc = r.ReadString();
                if (acc != "") c.AcceptedTransfer = DicomTransferSyntax.Lookup(acc);
                int m = r.ReadInt32();
                for (int j = 0; j < m; j++) c.Transfers.Add(DicomTransferSyntax.Lookup(r.ReadString()));
                a._contexts.Add(c);
            }
            return a;
        }
    }

    public class DcmDimseProgress
    {
        public int BytesTransfered { get; internal set; }
    }

    /// <summary>One DIMSE message of the stand-in's own framing.</summary>
    internal class DimseMessage
    {
        internal const ushort CStoreRQ = 0x0001, CFindRQ = 0x0020, CEchoRQ = 0x0030, NEventReportRQ = 0x0100,
            NSetRQ = 0x0120, NActionRQ = 0x0130, NCreateRQ = 0x0140, Response = 0x8000;
        internal byte PresentationID;
        internal ushort Command, MessageID, RespondedTo, TypeID;
        internal DicomUID ClassUID = new DicomUID(""), InstanceUID = new DicomUID("");
        internal DcmStatus Status;
        internal DcmDataset Dataset;
    }

    public class DcmNetworkBase
    {
        const byte AssociateRQ = 1, AssociateAC = 2, AssociateRJ = 3, ReleaseRQ = 4, ReleaseRP = 5, Abort = 6, Dimse = 7;

        TcpClient _tcp;
        Stream _stream;
        volatile bool _closed = true;
        bool _released;
        ushort _messageId;
        readonly object _sendLock = new object();
        internal readonly ManualResetEvent Done = new ManualResetEvent(true);

        public DcmNetworkBase()
        {
            ConnectTimeout = 10000;
            SocketTimeout = 30000;
            DimseTimeout = 180000;
            LogID = GetType().Name;
            Log = new Dicom.Log.DcmLogger(() => LogID);
        }

        public int ConnectTimeout { get; set; }
        public int DimseTimeout { get; set; }
        public int SocketTimeout { get; set; }
        /// <summary>Upper send rate in KB/s; 0 = no throttle.</summary>
        public int ThrottleSpeed { get; set; }
        public bool IsClosed { get { return _closed; } }
        public Dicom.Log.DcmLogger Log { get; private set; }
        public string LogID { get; set; }
        public bool UseFileBuffer { get; set; }

        internal static void ConnectTcp(TcpClient tcp, string host, int port, int timeout)
        {
            var ar = tcp.BeginConnect(host, port, null, null);
            if (!ar.AsyncWaitHandle.WaitOne(timeout > 0 ? timeout : Timeout.Infinite))
            {
                tcp.Close();
                throw new TimeoutException("Connection to " + host + ":" + port + " timed out");
            }
            tcp.EndConnect(ar);
        }

        /// <summary>Connects on a worker thread, then calls OnConnected and handles what the peer sends until the connection ends.</summary>
        public void Connect(string host, int port, DcmSocketType type)
        {
            _closed = false;
            _released = false;
            Done.Reset();
            var t = new Thread(() =>
            {
                try
                {
                    _tcp = new TcpClient();
                    ConnectTcp(_tcp, host, port, ConnectTimeout);
                    Stream s = _tcp.GetStream();
                    if (type == DcmSocketType.TLS)
                    {
                        var ssl = new SslStream(s, false);
                        ssl.AuthenticateAsClient(host);
                        s = ssl;
                    }
                    _stream = s;
                    OnConnected();
                    ReadLoop();
                }
                catch (Exception e)
                {
                    if (!_closed) OnNetworkError(e);
                }
                Finish();
            }) { IsBackground = true, Name = LogID };
            t.Start();
        }

        /// <summary>Serves a connection accepted by DcmServer.</summary>
        internal void InitializeService(TcpClient tcp)
        {
            _tcp = tcp;
            _stream = tcp.GetStream();
            _closed = false;
            Done.Reset();
            new Thread(() =>
            {
                try { OnInitializeNetwork(); ReadLoop(); }
                catch (Exception e) { if (!_closed) OnNetworkError(e); }
                Finish();
            }) { IsBackground = true, Name = LogID }.Start();
        }

        void Finish()
        {
            ShutdownNetwork();
            try { OnConnectionClosed(); } catch (Exception e) { Log.Error("{0}", e.Message); }
            Done.Set();
        }

        void ReadLoop()
        {
            var r = new BinaryReader(_stream);
            while (!_closed)
            {
                byte[] frame;
                try
                {
                    _tcp.ReceiveTimeout = DimseTimeout;
                    int len = r.ReadInt32();
                    frame = r.ReadBytes(len);
                    if (frame.Length < len) throw new EndOfStreamException();
                }
                catch (EndOfStreamException)
                {
                    if (!_closed && !_released) OnNetworkError(new IOException("Connection closed by peer"));
                    return;
                }
                catch (IOException e)
                {
                    if (_closed) return;
                    var se = e.InnerException as SocketException;
                    if (se != null && (se.SocketErrorCode == SocketError.TimedOut || se.SocketErrorCode == SocketError.WouldBlock)) { OnDimseTimeout(); ShutdownNetwork(); return; }
                    throw;
                }
                Dispatch(frame);
            }
        }

        void Dispatch(byte[] frame)
        {
            var r = new BinaryReader(new MemoryStream(frame), Encoding.UTF8);
            switch (r.ReadByte())
            {
                case AssociateRQ: OnReceiveAssociateRequest(DcmAssociate.Read(r)); break;
                case AssociateAC: OnReceiveAssociateAccept(DcmAssociate.Read(r)); break;
                case AssociateRJ: OnReceiveAssociateReject((DcmRejectResult)r.ReadByte(), (DcmRejectSource)r.ReadByte(), (DcmRejectReason)r.ReadByte()); break;
                case ReleaseRQ: OnReceiveReleaseRequest(); break;
                case ReleaseRP: _released = true; OnReceiveReleaseResponse(); break;
                case Abort: OnReceiveAbort((DcmAbortSource)r.ReadByte(), (DcmAbortReason)r.ReadByte()); ShutdownNetwork(); break;
                case Dimse:
                    var m = new DimseMessage
                    {
                        PresentationID = r.ReadByte(), Command = r.ReadUInt16(), MessageID = r.ReadUInt16(), RespondedTo = r.ReadUInt16(),
                        ClassUID = DicomUID.Lookup(r.ReadString()), InstanceUID = DicomUID.Lookup(r.ReadString()), TypeID = r.ReadUInt16()
                    };
                    ushort code = r.ReadUInt16();
                    string comment = r.ReadString();
                    m.Status = DcmStatus.Lookup(code, comment);
                    int n = r.ReadInt32();
                    if (n >= 0) m.Dataset = DicomCodec.Decode(r.ReadBytes(n));
                    OnReceiveDimse(m);
                    break;
            }
        }

        /// <summary>Hands N-service messages to the hooks; C-service messages go to the stand-in's own clients/services.</summary>
        internal virtual void OnReceiveDimse(DimseMessage m)
        {
            switch (m.Command)
            {
                case DimseMessage.NCreateRQ | DimseMessage.Response:
                    OnReceiveNCreateResponse(m.PresentationID, m.RespondedTo, m.ClassUID, m.InstanceUID, m.Dataset, m.Status); break;
                case DimseMessage.NSetRQ | DimseMessage.Response:
                    OnReceiveNSetResponse(m.PresentationID, m.RespondedTo, m.ClassUID, m.InstanceUID, m.Dataset, m.Status); break;
                case DimseMessage.NActionRQ | DimseMessage.Response:
                    OnReceiveNActionResponse(m.PresentationID, m.RespondedTo, m.ClassUID, m.InstanceUID, m.TypeID, m.Dataset, m.Status); break;
                case DimseMessage.NEventReportRQ:
                    OnReceiveNEventReportRequest(m.PresentationID, m.MessageID, m.ClassUID, m.InstanceUID, m.TypeID, m.Dataset); break;
                case DimseMessage.NEventReportRQ | DimseMessage.Response:
                    OnReceiveNEventReportResponse(m.PresentationID, m.RespondedTo, m.ClassUID, m.InstanceUID, m.TypeID, m.Dataset, m.Status); break;
            }
        }

        void SendFrame(byte type, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms, Encoding.UTF8);
            w.Write(0); w.Write(type);
            body?.Invoke(w);
            w.Flush();
            byte[] frame = ms.ToArray();
            BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
            lock (_sendLock)
            {
                if (_stream == null) throw new IOException("Not connected");
                int chunk = ThrottleSpeed > 0 ? ThrottleSpeed * 1024 / 10 : frame.Length;
                for (int off = 0; off < frame.Length; off += chunk)
                {
                    _stream.Write(frame, off, Math.Min(chunk, frame.Length - off));
                    if (ThrottleSpeed > 0) Thread.Sleep(100);
                }
                _stream.Flush();
            }
        }

        internal int SendDimse(DimseMessage m)
        {
            byte[] data = m.Dataset == null ? null : DicomCodec.Encode(m.Dataset);
            SendFrame(Dimse, w =>
            {
                w.Write(m.PresentationID); w.Write(m.Command); w.Write(m.MessageID); w.Write(m.RespondedTo);
                w.Write(m.ClassUID == null ? "" : m.ClassUID.UID); w.Write(m.InstanceUID == null ? "" : m.InstanceUID.UID);
                w.Write(m.TypeID);
                w.Write((m.Status ?? DcmStatus.Success).Code); w.Write((m.Status ?? DcmStatus.Success).ErrorComment ?? "");
                if (data == null) w.Write(-1); else { w.Write(data.Length); w.Write(data); }
            });
            return data == null ? 0 : data.Length;
        }

        public ushort NextMessageID() { return ++_messageId; }

        public void SendAssociateRequest(DcmAssociate associate) { SendFrame(AssociateRQ, associate.Write); }
        public void SendAssociateAccept(DcmAssociate associate) { SendFrame(AssociateAC, associate.Write); }
        public void SendReleaseRequest() { SendFrame(ReleaseRQ, null); }
        public void SendReleaseResponse() { _released = true; SendFrame(ReleaseRP, null); }

        public void SendNCreateRequest(byte presentationID, ushort messageID, DicomUID affectedClass, DicomUID affectedInstance, DcmDataset dataset)
        {
            SendDimse(new DimseMessage { PresentationID = presentationID, Command = DimseMessage.NCreateRQ, MessageID = messageID, ClassUID = affectedClass, InstanceUID = affectedInstance, Dataset = dataset });
        }

        public void SendNSetRequest(byte presentationID, ushort messageID, DicomUID requestedClass, DicomUID requestedInstance, DcmDataset dataset)
        {
            SendDimse(new DimseMessage { PresentationID = presentationID, Command = DimseMessage.NSetRQ, MessageID = messageID, ClassUID = requestedClass, InstanceUID = requestedInstance, Dataset = dataset });
        }

        public void SendNActionRequest(byte presentationID, ushort messageID, DicomUID requestedClass, DicomUID requestedInstance, ushort actionTypeID, DcmDataset dataset)
        {
            SendDimse(new DimseMessage { PresentationID = presentationID, Command = DimseMessage.NActionRQ, MessageID = messageID, ClassUID = requestedClass, InstanceUID = requestedInstance, TypeID = actionTypeID, Dataset = dataset });
        }

        public void SendNEventReportResponse(byte presentationID, ushort messageIdRespondedTo, DicomUID affectedClass, DicomUID affectedInstance, ushort eventTypeID, DcmDataset dataset, DcmStatus status)
        {
            SendDimse(new DimseMessage { PresentationID = presentationID, Command = DimseMessage.NEventReportRQ | DimseMessage.Response, RespondedTo = messageIdRespondedTo, ClassUID = affectedClass, InstanceUID = affectedInstance, TypeID = eventTypeID, Dataset = dataset, Status = status });
        }

        /// <summary>Closes the connection; the worker thread then ends.</summary>
        public void ShutdownNetwork()
        {
            _closed = true;
            try { if (_stream != null) _stream.Close(); } catch (Exception) { }
            try { if (_tcp != null) _tcp.Close(); } catch (Exception) { }
        }

        protected virtual void OnConnected() { }
        protected virtual void OnInitializeNetwork() { }
        protected virtual void OnConnectionClosed() { }
        protected virtual void OnNetworkError(Exception e) { }
        protected virtual void OnDimseTimeout() { }
        protected virtual void OnReceiveAbort(DcmAbortSource source, DcmAbortReason reason) { }
        protected virtual void OnReceiveAssociateRequest(DcmAssociate association) { }
        protected virtual void OnReceiveAssociateAccept(DcmAssociate association) { }
        protected virtual void OnReceiveAssociateReject(DcmRejectResult result, DcmRejectSource source, DcmRejectReason reason) { }
        protected virtual void OnReceiveReleaseRequest() { }
        protected virtual void OnReceiveReleaseResponse() { }
        protected virtual void OnReceiveNCreateResponse(byte presentationID, ushort messageIdRespondedTo, DicomUID affectedClass, DicomUID affectedInstance, DcmDataset dataset, DcmStatus status) { }
        protected virtual void OnReceiveNSetResponse(byte presentationID, ushort messageIdRespondedTo, DicomUID affectedClass, DicomUID affectedInstance, DcmDataset dataset, DcmStatus status) { }
        protected virtual void OnReceiveNActionResponse(byte presentationID, ushort messageIdRespondedTo, DicomUID requestedClass, DicomUID requestedInstance, ushort actionTypeID, DcmDataset dataset, DcmStatus status) { }
        protected virtual void OnReceiveNEventReportRequest(byte presentationID, ushort messageID, DicomUID affectedClass, DicomUID affectedInstance, ushort eventTypeID, DcmDataset dataset) { }
        protected virtual void OnReceiveNEventReportResponse(byte presentationID, ushort messageIdRespondedTo, DicomUID affectedClass, DicomUID affectedInstance, ushort eventTypeID, DcmDataset dataset, DcmStatus status) { }
    }
}
