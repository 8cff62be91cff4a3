// Stand-in for the DICOM toolkit's client classes (Dicom.Network.Client: DcmClientBase, DvCEchoClient, CFindClient,
// CStoreClient, CStoreRequestInfo, DcmResponseCallback), only the members the DICOM module (006) calls. They run their
// exchange (associate, C-ECHO / C-FIND / C-STORE, release) over the stand-in's own framing (see Network.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Dicom.Data;

namespace Dicom.Network.Client
{
    public delegate void DcmResponseCallback(byte presentationID, ushort messageID, DcmStatus status);

    public class DcmClientBase : DcmNetworkBase
    {
        public DcmClientBase()
        {
            CalledAE = "ANY-SCP";
            CallingAE = "ANY-SCU";
            MaxPduSize = 32768;
            ErrorMessage = "No error";
        }

        public string CalledAE { get; set; }
        public string CallingAE { get; set; }
        public uint MaxPduSize { get; set; }
        public bool ClosedOnError { get; private set; }
        public string ErrorMessage { get; private set; }

        /// <summary>Blocks until the association has ended.</summary>
        public bool Wait() { return Done.WaitOne(); }
        /// <summary>Blocks until the association has ended; false when it did not within the time.</summary>
        public bool Wait(int timeout) { return Done.WaitOne(timeout); }

        public void Close()
        {
            ShutdownNetwork();
            Done.WaitOne(5000);
        }

        internal void Fail(string message)
        {
            ClosedOnError = true;
            ErrorMessage = message;
            Log.Error("{0}", message);
            ShutdownNetwork();
        }

        /// <summary>Proposes one presentation context per abstract syntax.</summary>
        internal void Associate(IEnumerable<DicomUID> abstractSyntaxes)
        {
            var a = new DcmAssociate { CalledAE = CalledAE, CallingAE = CallingAE, MaximumPduLength = MaxPduSize };
            foreach (var uid in abstractSyntaxes.Distinct())
            {
                byte pc = a.AddPresentationContext(uid);
                a.AddTransferSyntax(pc, DicomTransferSyntax.ExplicitVRLittleEndian);
                a.AddTransferSyntax(pc, DicomTransferSyntax.ImplicitVRLittleEndian);
            }
            SendAssociateRequest(a);
        }

        protected override void OnReceiveAssociateReject(DcmRejectResult result, DcmRejectSource source, DcmRejectReason reason)
        {
            Fail("Association rejected: " + result + ", " + source + ", " + reason);
        }

        protected override void OnReceiveAbort(DcmAbortSource source, DcmAbortReason reason)
        {
            Fail("Association aborted: " + source + ", " + reason);
        }

        protected override void OnNetworkError(Exception e) { Fail(e.Message); }
        protected override void OnDimseTimeout() { Fail("DIMSE timeout"); }
        protected override void OnReceiveReleaseRequest() { SendReleaseResponse(); ShutdownNetwork(); }
        protected override void OnReceiveReleaseResponse() { ShutdownNetwork(); }
    }

    /// <summary>Verification (C-ECHO) client.</summary>
    public class DvCEchoClient : DcmClientBase
    {
        public DcmResponseCallback OnCEchoResponse;

        protected override void OnConnected() { Associate(new[] { DicomUID.VerificationSOPClass }); }

        protected override void OnReceiveAssociateAccept(DcmAssociate association)
        {
            var pc = association.FindAccepted(DicomUID.VerificationSOPClass);
            if (pc == null) { SendReleaseRequest(); return; }
            SendDimse(new DimseMessage { PresentationID = pc.ID, Command = DimseMessage.CEchoRQ, MessageID = NextMessageID(), ClassUID = DicomUID.VerificationSOPClass });
        }

        internal override void OnReceiveDimse(DimseMessage m)
        {
            if (m.Command != (DimseMessage.CEchoRQ | DimseMessage.Response)) { base.OnReceiveDimse(m); return; }
            if (OnCEchoResponse != null) OnCEchoResponse(m.PresentationID, m.RespondedTo, m.Status);
            SendReleaseRequest();
        }
    }

    /// <summary>C-FIND client: sends the queued queries one after another.</summary>
    public class CFindClient : DcmClientBase
    {
        public delegate void CFindResponseDelegate(DcmDataset query, DcmDataset result);
        public delegate void CFindCompleteDelegate(DcmDataset query);

        public CFindClient() { FindQueries = new Queue<DcmDataset>(); }

        public DicomUID FindSopClassUID { get; set; }
        public Queue<DcmDataset> FindQueries { get; private set; }
        public CFindResponseDelegate OnCFindResponse;
        public CFindCompleteDelegate OnCFindComplete;
        /// <summary>Status of the last final C-FIND response.</summary>
        public DcmStatus currentStatus;

        byte _pcid;
        DcmDataset _current;

        protected override void OnConnected() { Associate(new[] { FindSopClassUID }); }

        protected override void OnReceiveAssociateAccept(DcmAssociate association)
        {
            var pc = association.FindAccepted(FindSopClassUID);
            if (pc == null) { currentStatus = DcmStatus.SOPClassNotSupported; SendReleaseRequest(); return; }
            _pcid = pc.ID;
            SendNext();
        }

        void SendNext()
        {
            if (FindQueries.Count == 0) { SendReleaseRequest(); return; }
            _current = FindQueries.Dequeue();
            SendDimse(new DimseMessage { PresentationID = _pcid, Command = DimseMessage.CFindRQ, MessageID = NextMessageID(), ClassUID = FindSopClassUID, Dataset = _current });
        }

        internal override void OnReceiveDimse(DimseMessage m)
        {
            if (m.Command != (DimseMessage.CFindRQ | DimseMessage.Response)) { base.OnReceiveDimse(m); return; }
            if (m.Status.State == DcmState.Pending)
            {
                if (OnCFindResponse != null) OnCFindResponse(_current, m.Dataset);
                return;
            }
            currentStatus = m.Status;
            if (OnCFindComplete != null) OnCFindComplete(_current);
            SendNext();
        }
    }

    /// <summary>One file to send with C-STORE; its SOP class/instance UIDs are read from the file when it is created.</summary>
    public class CStoreRequestInfo
    {
        public CStoreRequestInfo(string fileName, bool userState)
        {
            FileName = fileName;
            Status = DcmStatus.ProcessingFailure;
            try
            {
                var ff = new DicomFileFormat();
                ff.Load(fileName, DicomReadOptions.Default);
                SOPClassUID = ff.Dataset.GetUID(DicomTags.SOPClassUID);
                SOPInstanceUID = ff.Dataset.GetUID(DicomTags.SOPInstanceUID);
            }
            catch (Exception) { }
        }

        public string FileName { get; private set; }
        public DicomUID SOPClassUID { get; private set; }
        public DicomUID SOPInstanceUID { get; private set; }
        public DcmStatus Status { get; internal set; }
    }

    /// <summary>C-STORE client: sends the added files one after another.</summary>
    public class CStoreClient : DcmClientBase
    {
        public delegate void CStoreResponseDelegate(CStoreClient client, CStoreRequestInfo info);
        public delegate void CStoreProgressDelegate(CStoreClient client, CStoreRequestInfo info, DcmDimseProgress progress);

        readonly Queue<CStoreRequestInfo> _files = new Queue<CStoreRequestInfo>();
        DcmAssociate _association;
        CStoreRequestInfo _current;

        public bool DisableFileStreaming { get; set; }
        public bool SerializedPresentationContexts { get; set; }
        public DicomTransferSyntax PreferredTransferSyntax { get; set; }
        public CStoreResponseDelegate OnCStoreResponseReceived;
        public CStoreProgressDelegate OnCStoreRequestProgress;

        public void AddFile(CStoreRequestInfo info) { _files.Enqueue(info); }

        protected override void OnConnected()
        {
            Associate(_files.Where(f => f.SOPClassUID != null).Select(f => f.SOPClassUID));
        }

        protected override void OnReceiveAssociateAccept(DcmAssociate association)
        {
            _association = association;
            SendNext();
        }

        void SendNext()
        {
            while (_files.Count > 0)
            {
                _current = _files.Dequeue();
                var pc = _current.SOPClassUID == null ? null : _association.FindAccepted(_current.SOPClassUID);
                if (pc == null)
                {
                    _current.Status = DcmStatus.SOPClassNotSupported;
                    if (OnCStoreResponseReceived != null) OnCStoreResponseReceived(this, _current);
                    continue;
                }
                var ff = new DicomFileFormat();
                ff.Load(_current.FileName, DicomReadOptions.Default);
                int bytes = SendDimse(new DimseMessage { PresentationID = pc.ID, Command = DimseMessage.CStoreRQ, MessageID = NextMessageID(), ClassUID = _current.SOPClassUID, InstanceUID = _current.SOPInstanceUID, Dataset = ff.Dataset });
                if (OnCStoreRequestProgress != null) OnCStoreRequestProgress(this, _current, new DcmDimseProgress { BytesTransfered = bytes });
                return;
            }
            SendReleaseRequest();
        }

        internal override void OnReceiveDimse(DimseMessage m)
        {
            if (m.Command != (DimseMessage.CStoreRQ | DimseMessage.Response)) { base.OnReceiveDimse(m); return; }
            _current.Status = m.Status;
            if (OnCStoreResponseReceived != null) OnCStoreResponseReceived(this, _current);
            SendNext();
        }
    }
}
