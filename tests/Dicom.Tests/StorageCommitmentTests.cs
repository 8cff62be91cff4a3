using System;
using System.Collections.Generic;
using System.Threading;
using CapSure2.Core.Log;
using CapSure2.Dicom.DicomLib.StorageCommitment;
using Dicom.Data;
using Dicom.Network;
using Xunit;

namespace Dicom.Tests
{
    // Job: the storage-commitment listener (port 104, as the console starts it) answers the archive's N-EVENT-REPORTs.
    public class StorageCommitmentTests
    {
        class ListLogger : ILogger
        {
            public readonly List<string> Lines = new List<string>();
            public void Debug(string message) { }
            public void Info(string message) { lock (Lines) Lines.Add(message); }
            public void Error(string message) { lock (Lines) Lines.Add(message); }
            public void Error(string message, Exception exception) { }
            public void Fatal(string message, Exception exception) { }
        }

        /// <summary>The archive: reports all committed, one failed reference, and no dataset; collects the answers.</summary>
        class Archive : DcmNetworkBase
        {
            public readonly List<DcmStatus> Answers = new List<DcmStatus>();
            public readonly CountdownEvent Pending = new CountdownEvent(3);
            public readonly DicomUID Failed = DicomUID.Generate();

            protected override void OnConnected()
            {
                var a = new DcmAssociate { CallingAE = "PACS", CalledAE = "CaltaVex" };
                a.AddTransferSyntax(a.AddPresentationContext(DicomUID.StorageCommitmentPushModelSOPClass), DicomTransferSyntax.ImplicitVRLittleEndian);
                SendAssociateRequest(a);
            }

            protected override void OnReceiveAssociateAccept(DcmAssociate association)
            {
                byte pc = association.GetPresentationContextIDs()[0];
                Report(pc, 1, References(DicomTags.ReferencedSOPSequence, DicomUID.Generate()));
                Report(pc, 2, References(DicomTags.FailedSOPSequence, Failed));
                Report(pc, 1, null);
            }

            static DcmDataset References(DicomTag tag, DicomUID instance)
            {
                var ds = new DcmDataset();
                ds.AddReferenceSequenceItem(tag, DicomUID.SecondaryCaptureImageStorage, instance);
                return ds;
            }

            void Report(byte pc, ushort eventType, DcmDataset dataset)
            {
                SendDimse(new DimseMessage { PresentationID = pc, Command = DimseMessage.NEventReportRQ, MessageID = NextMessageID(), ClassUID = DicomUID.StorageCommitmentPushModelSOPClass, InstanceUID = DicomUID.StorageCommitmentPushModelSOPInstance, TypeID = eventType, Dataset = dataset });
            }

            protected override void OnReceiveNEventReportResponse(byte presentationID, ushort messageIdRespondedTo, DicomUID affectedClass, DicomUID affectedInstance, ushort eventTypeID, DcmDataset dataset, DcmStatus status)
            {
                Answers.Add(status);
                Pending.Signal();
            }
        }

        [Fact]
        public void EachEventReportIsAnsweredWithItsStatus()
        {
            var logger = new ListLogger();
            var service = new StorageCommitmentService { Logger = logger };
            service.Start(new string[0]);
            var archive = new Archive();
            archive.Connect("127.0.0.1", 104, DcmSocketType.TCP);
            try
            {
                Assert.True(archive.Pending.Wait(10000));
                Assert.Equal(new[] { DcmStatus.Success, DcmStatus.NoSuchObjectInstance, DcmStatus.Success }, archive.Answers);
                Assert.Contains("Store Commit Fails, because of these instances " + archive.Failed.UID + ", ", logger.Lines);
            }
            finally { archive.ShutdownNetwork(); service.Stop(); }
        }

        [Fact]
        public void StoppedServiceCanBeStartedAgainOnItsPort()
        {
            var service = new StorageCommitmentService { Logger = new ListLogger() };
            service.Start(new string[0]);
            service.Stop();
            service.Start(new string[0]);
            service.Stop();
        }
    }
}
