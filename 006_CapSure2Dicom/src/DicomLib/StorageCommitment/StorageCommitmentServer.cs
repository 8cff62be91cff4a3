/*
 * A DICOM storage commitment SCP that handles one association at a time. During association it
 * accepts Storage Commitment Push Model contexts in implicit or explicit little endian and then
 * sends the accept. For each N-EVENT-REPORT, it logs the referenced instance UIDs and records the
 * event type. When the event type is 2, it also logs the failed instance UIDs, keeps them in
 * FailedItems and answers with NoSuchObjectInstance; other event types are answered with Success.
 * The logger passed to a constructor is used for every report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CapSure2.Core.Log;
using Dicom.Data;
using Dicom.Network;
using Dicom.Network.Server;

namespace CapSure2.Dicom.DicomLib.StorageCommitment
{
    public class StorageCommitmentServer : DcmServiceBase
    {
        #region Private Attributes
        private CapSure2.Core.Log.ILogger logger;
        #endregion

        public String CallingAE { get; set; }

        public String CalledAE { get; set; }

        public List<DcmItemSequenceItem> FailedItems { get; set; }

        public DcmDataset Dataset { get; set; }


        public StorageCommitmentServer(CapSure2.Core.Log.ILogger log)
		{
			LogID = "Storage Commitment SCP";

			/* Constructors below are not using IP values because they can change, but the AE is still the same */
			this.CallingAE = "VISTA_STORAGE";
			// Default AE titles used when none are given; the second constructor takes both from
			// its caller.
			this.CalledAE = "CaltaVex";

			UseFileBuffer = false; // must be false for network connections!
            logger = log;
		}

        public StorageCommitmentServer(CapSure2.Core.Log.ILogger log, String callingAE, String calledAE)
        {
            LogID = "Storage Commitment SCP";

            /* Constructors below are not using IP values because they can change, but the AE is still the same */
            this.CallingAE = callingAE; 
            this.CalledAE = calledAE;
            // This constructor leaves UseFileBuffer at its base value, unlike the one above.
            logger = log;
        }

        protected override void OnInitializeNetwork()
        {
            base.OnInitializeNetwork();
        }

        protected override void OnReceiveReleaseRequest()
        {
            base.OnReceiveReleaseRequest();
        }

        protected override void OnConnectionClosed()
        {
            base.OnConnectionClosed();
        }

        protected override void OnReceiveAssociateRequest(DcmAssociate association)
        {
            // Each offered context is checked, and only storage commitment contexts get a result
            // here. The associate accept is sent afterwards in every case.
            foreach (var pc in association.GetPresentationContexts())
            {
                HandleStorageCommitmentAssociationRequest(pc);
            }

            SendAssociateAccept(association);
        }

        private static bool HandleEchoAssociationRequest(DcmPresContext pc)
        {
            if (pc.AbstractSyntax == DicomUID.VerificationSOPClass)
            {
                AcceptStandardTransferSyntaxes(pc);
                return true;
            }
            else
            {
                return false;
            }
        }

        private static bool HandleStorageCommitmentAssociationRequest(DcmPresContext pc)
        {
            if (pc.AbstractSyntax == DicomUID.StorageCommitmentPushModelSOPClass)
            {
                AcceptStandardTransferSyntaxes(pc);
                return true;
            }
            else
            {
                return false;
            }
        }

        private static void AcceptStandardTransferSyntaxes(DcmPresContext pc)
        {
            // Implicit VR little endian is preferred over explicit. A context that offers neither
            // but offers explicit big endian is rejected, and one that offers none of the three
            // gets no result here.
            if (pc.HasTransfer(DicomTransferSyntax.ImplicitVRLittleEndian))
            {
                pc.SetResult(DcmPresContextResult.Accept, DicomTransferSyntax.ImplicitVRLittleEndian);
            }
            else if (pc.HasTransfer(DicomTransferSyntax.ExplicitVRLittleEndian))
            {
                pc.SetResult(DcmPresContextResult.Accept, DicomTransferSyntax.ExplicitVRLittleEndian);
            }
            else if (pc.HasTransfer(DicomTransferSyntax.ExplicitVRBigEndian))
            {
                pc.SetResult(DcmPresContextResult.RejectAbstractSyntaxNotSupported);
            }
        }

        /// <summary>
        /// Handle Event Reports
        /// </summary>
        /// <param name="presentationID">Presentation Context ID</param>
        /// <param name="messageID">Message ID</param>
        /// <param name="affectedClass">Affected SOP Class UID</param>
        /// <param name="affectedInstance">Affected SOP Instance UID</param>
        /// <param name="dataset">Command Dataset</param>
        protected override void OnReceiveNEventReportRequest(byte presentationID, ushort messageID, DicomUID affectedClass, 
                DicomUID affectedInstance, ushort eventTypeID, DcmDataset dataset)
        {
            bool blnSendDatasetResponse = false;

            // Save variables for later comparison in the process.
            EventTypeId = eventTypeID;

            // A null dataset or a missing Referenced SOP Sequence leaves the logged list empty.
            // Otherwise each UID is followed by ", ", so UIDs 1.2.3 and 1.2.4 give "1.2.3, 1.2.4,
            // ".
            DcmItemSequence sequence = (dataset != null) ? dataset.GetSQ(DicomTags.ReferencedSOPSequence) : null;
            string item = "";
            int itemsCount = 0;
            DcmStatus status = DcmStatus.Success;
            if (sequence != null)
            {
                List<DcmItemSequenceItem> referencedItems = sequence.SequenceItems.ToList();
                itemsCount = referencedItems.Count;
                for (int i = 0; i < itemsCount; i++)
                {
                    item += (referencedItems.ElementAt(i)).Dataset.GetValueString(DicomTags.ReferencedSOPInstanceUID) + ", ";
                }
            }
            // In DICOM storage commitment, event type 1 reports that every instance was committed
            // and 2 that some failed; here any value other than 2 is treated as success.
            if (eventTypeID == 2)
            {

                DcmItemSequence sequence1 = (dataset != null) ? dataset.GetSQ(DicomTags.FailedSOPSequence) : null;
                List<DcmItemSequenceItem> failedList  = (sequence1 != null) ? sequence1.SequenceItems.ToList() : new List<DcmItemSequenceItem>();
                itemsCount = failedList.Count;
                String failedItem = "";
                for (int i = 0; i < itemsCount; i++)
                {
                    // If the first failed item's instance UID equals the Secondary Capture Image
                    // Storage class UID, the loop stops and no response is sent to the peer at
                    // all.
                    if (i == 0 && DicomUID.SecondaryCaptureImageStorage.UID.ToString().Equals(failedList.ElementAt(i).Dataset.GetValueString(DicomTags.ReferencedSOPInstanceUID)))
                    {
                        blnSendDatasetResponse = true;
                        break;
                    }
                    failedItem += (failedList.ElementAt(i)).Dataset.GetValueString(DicomTags.ReferencedSOPInstanceUID) + ", ";
                    // FailedItems is replaced only when at least one failed item is appended, so
                    // an empty or missing Failed SOP Sequence keeps the previous list.
                    FailedItems = failedList;
                }
                logger.Error("Store Commit Fails, because of these instances " + failedItem);
                logger.Info("Store commit successfully with " + item);
                status = DcmStatus.NoSuchObjectInstance;
               

            }
            else
            {
               status = DcmStatus.Success;
                logger.Info("Store commit successfully " + item);
                logger.Info("Store Commit Successes");
            }
            // The response returns the request's own dataset along with the chosen status and
            // event type.
            if (!blnSendDatasetResponse) 
                SendNEventReportResponse(presentationID, messageID, affectedClass, affectedInstance, eventTypeID, dataset, status);
        }

        public UInt16 EventTypeId { get; set; }
    }
}
