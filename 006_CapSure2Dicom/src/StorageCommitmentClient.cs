using System;
using System.Collections.Generic;
using System.Linq;
using Dicom;
using Dicom.Codec;

using Dicom.Data;
using Dicom.Network;
using Dicom.Network.Client;
using CapSure2.Core.Connection;
using CapSure2.Core.Log;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Sends one Storage Commitment N-ACTION with Dataset as its attribute list, then handles any
    /// N-EVENT-REPORT the archive sends on this association. Dataset must be filled before
    /// connecting.
    /// </summary>
    public class StorageCommitmentClient : DcmClientBase
    {
        private DcmCodecParameters _preferredSyntaxParams;
        private bool _disableFileStream;
        private bool _serialPresContexts;
        private int _linger;
        private bool _offerExplicit;
        ILogger logger;

        public StorageCommitmentCallback OnStorageCommitmentConnected;
        public StorageCommitmentCallback OnStorageCommitmentComplete;
        public StorageCommitmentCallback OnStorageCommitmentClosed;
        public global::Dicom.Network.Client.DcmResponseCallback OnStoreCommitResponse;

        private DicomTransferSyntax _preferredTransferSyntax = DicomTransferSyntax.ImplicitVRLittleEndian;

        private Dictionary<DicomUID, List<DicomTransferSyntax>> _presContextMap
            = new Dictionary<DicomUID, List<DicomTransferSyntax>>();

        private object _lock = new object();

        /// <summary>
        /// MaxPduSize follows the upload speed setting: 0 gives 4096 bytes, 1 gives 8192, and any
        /// other value, negative included, gives 32768. DicomPanelViewModel.Instance must be
        /// non-null here.
        /// </summary>
        public StorageCommitmentClient(ILogger log):base()
        {
            if (DicomPanelViewModel.Instance.UploadSpeed == 0)
            {
                MaxPduSize = 4096;
            }
            else if (DicomPanelViewModel.Instance.UploadSpeed == 1)
            {
                MaxPduSize = 8192;
            }
            else
            {
                MaxPduSize = 32768;
            }

            logger = log;
            Dataset = new DcmDataset();
            FailedItems = new List<DcmItemSequenceItem>();
        }

        public DicomTransferSyntax PreferredTransferSyntax
        {
            get { return _preferredTransferSyntax; }
            set { _preferredTransferSyntax = value; }
        }

        public DcmCodecParameters PreferredTransferSyntaxParams
        {
            get { return _preferredSyntaxParams; }
            set { _preferredSyntaxParams = value; }
        }

        public bool SerializedPresentationContexts
        {
            get { return _serialPresContexts; }
            set { _serialPresContexts = value; }
        }

        public bool DisableFileStreaming
        {
            get { return _disableFileStream; }
            set { _disableFileStream = value; }
        }

        public bool OfferExplicitSyntax
        {
            get { return _offerExplicit; }
            set { _offerExplicit = value; }
        }

        /// <summary>
        /// Gets or sets the Event Type ID  of the Storage Commitment
        /// Request.
        /// </summary>
        public ushort EventTypeId { get; set; }

        /// <summary>
        /// If there are FailedItems, they are the items that remains when the
        /// Storage Commitment is rejected.
        /// </summary>
        public List<DcmItemSequenceItem> FailedItems { get; set; }


        /// <summary>
        /// Gets or sets the Time in Milliseconds the connection should live after
        /// the last request has been completed.
        /// </summary>
        public int Linger
        {
            get { return _linger; }
            set { _linger = value; }
        }


        /// <summary>
        /// Gets or sets the Attribute List of the Action Request.
        /// </summary>
        public DcmDataset Dataset { get; set; }

        
        /// <summary>
        /// Does nothing once closed. When wait is set it calls Wait instead of closing at once.
        /// </summary>
        public void Cancel(bool wait)
        {
            if (!IsClosed)
            {
                if (wait)
                    Wait();
                else
                    Close();
            }
        }


        #region Network abstract methods

        protected override void OnConnected()
        {
            DcmAssociate association = new DcmAssociate();

            byte presID = association.AddPresentationContext(DicomUID.StorageCommitmentPushModelSOPClass);
            // Only implicit VR can be used for Storage Commitment

            association.AddTransferSyntax(presID, DicomTransferSyntax.ImplicitVRLittleEndian);



            association.CallingAE = CallingAE;
            association.CalledAE = CalledAE;
            association.MaximumPduLength = MaxPduSize;

            SendAssociateRequest(association);
        }

        protected override void OnConnectionClosed()
        {
            if (OnStorageCommitmentClosed != null)
            {
                // Exceptions from the callback are logged and swallowed, so
                // base.OnConnectionClosed still runs.
                try
                {
                    OnStorageCommitmentClosed.Invoke(this);
                }
                catch (Exception e)
                {
                    Log.Error("Unhandled exception in user Storage Commitment Closed Callback: {0}",
                        e.Message);
                }
            }
            base.OnConnectionClosed();
        }

        protected override void OnReceiveAssociateAccept(DcmAssociate association)
        {
            ushort messageID = NextMessageID();
            // Action type 1 is the storage commitment request action defined by DICOM.
            ushort actionTypeID = 1;

            // Only need a presentation context for Storage Commitment
            // and there is only one. So no need to iterate it.
            byte presID = association.GetPresentationContextIDs().ElementAt(0);
            
            association.AddTransferSyntax(presID, DicomTransferSyntax.ImplicitVRLittleEndian);
            association.AddTransferSyntax(presID, DicomTransferSyntax.ExplicitVRLittleEndian);

            // Now we have a presentation context, we can do an N-Action request to request Storage Commitment.
            SendNActionRequest(presID, messageID, DicomUID.StorageCommitmentPushModelSOPClass, DicomUID.StorageCommitmentPushModelSOPInstance, actionTypeID, Dataset);
        }

        protected override void OnReceiveReleaseResponse()
        {
            ShutdownNetwork();
        }

        protected override void OnReceiveAssociateReject(DcmRejectResult result, DcmRejectSource source, DcmRejectReason reason)
        {
            
            string error = "Associate Reject: result = " + result.ToString() + ", source = " + source.ToString()
                + ", reason = " + reason.ToString();

            logger.Error(error);

            base.OnReceiveAssociateReject(result, source, reason);
            
        }

        /// <summary>
        /// Method triggered when the Device replies to the DcmActionRequest
        /// message sent by the client.
        /// </summary>
        protected override void OnReceiveNActionResponse(byte presentationID, ushort messageIdRespondedTo, DicomUID affectedClass, DicomUID affectedInstance, ushort actionTypeID, DcmDataset dataset, DcmStatus status)
        {
            // Only a failed N-ACTION status shuts the network down here; a successful status
            // leaves the connection open for the N-EVENT-REPORT.
            if (status.State != DcmState.Success)
            {
                ShutdownNetwork();
            }
            
        }

        /// <summary>
        /// Method triggered when the Device sends a DcmEventReport message to
        /// the client.  We must return a response back to the AE initiating the report.
        /// </summary>
        protected override void OnReceiveNEventReportRequest(byte presentationID,
                                                             ushort messageID,
                                                             DicomUID affectedClass,
                                                             DicomUID affectedInstance,
                                                             ushort eventTypeID,
                                                             DcmDataset dataset)
        {
            // Set only when the first failed item's ReferencedSOPInstanceUID equals the Secondary
            // Capture Image Storage SOP class UID. Such a report is then neither logged nor
            // answered with an N-EVENT-REPORT response.
            bool from_APEX = false;

            //Set the event type sent from the device
            EventTypeId = eventTypeID;

            DcmItemSequence referencedSOPSequency = dataset.GetSQ(DicomTags.ReferencedSOPSequence);

            // Built as a comma-separated list with a trailing separator, so two committed
            // instances give "uid1, uid2, ". It stays empty when the report has no Referenced SOP
            // Sequence.
            string list = "";
            int count = 0;

            DcmStatus eventStatus = DcmStatus.Success;

            //Append up all RefedSOPSequence for the Store Commit Success List
            if (referencedSOPSequency != null)
            {
                List<DcmItemSequenceItem> referenceItems = referencedSOPSequency.SequenceItems.ToList();
                count = referenceItems.Count();
                for (int i = 0; i < count; i++)
                {
                    list += referenceItems.ElementAt<DcmItemSequenceItem>(i).Dataset.
                       GetValueString(DicomTags.ReferencedSOPInstanceUID) + ", ";
                }
            }

            // If the type is 2, then there are failure list
            if (eventTypeID == 2)
            {
                // Event type 2 carries a Failed SOP Sequence. Any other event type takes the
                // success branch.
                DcmItemSequence failedItemSequence = dataset.GetSQ(DicomTags.FailedSOPSequence);
                List<DcmItemSequenceItem> FailureItems = failedItemSequence.SequenceItems.ToList();
                count = FailureItems.Count();
                string list_fail = "";
                for (int i = 0; i < count; i++)
                {

                    // A match ends the loop at once, so no failed items are listed and FailedItems
                    // keeps its previous value.
                    if (i == 0 && FailureItems.ElementAt<DcmItemSequenceItem>(i).Dataset.
                        GetValueString(DicomTags.ReferencedSOPInstanceUID).Equals(DicomUID.SecondaryCaptureImageStorage.UID.ToString()))
                    {
                        from_APEX = true;
                        break;
                    }
                    else
                    {
                        list_fail += FailureItems.ElementAt<DcmItemSequenceItem>(i).Dataset.
                                            GetValueString(DicomTags.ReferencedSOPInstanceUID) + ", ";

                        // FailedItems receives the whole failure list, not just the items appended
                        // so far. With an empty failure list it keeps its previous value,
                        // initially an empty list.
                        FailedItems = FailureItems;
                    }
                }
                if (!from_APEX)
                {
                    logger.Error("Store Commit Fails, because of these instances " + list_fail);
                    logger.Info("Store commit successfully with " + list);
                }
                // Type 2 always answers NoSuchObjectInstance, including after a Secondary Capture
                // match, and the callback receives this status too.
                eventStatus = DcmStatus.NoSuchObjectInstance;
            }
            else
            {
                // No reason to check UID, If the MPPS and Storage was done in the same
                // session, then the UID will not match. If MPPS was done in another session
                // then the UID will match.
                eventStatus = DcmStatus.Success;
                logger.Info("Store commit successfully " + list);
            }


            if (!from_APEX)
            {
                // Send an N-Event-Report response to say we have successfully receieved a commitment result
                SendNEventReportResponse(presentationID, messageID, affectedClass, affectedInstance, eventTypeID, dataset, eventStatus);
            }

            // The callback runs for every report, unanswered ones included, and before the release
            // request.
            if (OnStoreCommitResponse != null)
                OnStoreCommitResponse(presentationID, messageID, eventStatus);

            // Now that we have received a result, close the connection

            SendReleaseRequest();
        }

        /// <summary>
        /// Called when the peer answers an N-EVENT-REPORT. The callback gets the peer's status,
        /// then the association is released.
        /// </summary>
        protected override void OnReceiveNEventReportResponse(byte presentationID, 
                                                              ushort messageIdRespondedTo, 
                                                              DicomUID affectedClass, 
                                                              DicomUID affectedInstance, 
                                                              ushort eventTypeID,
                                                              DcmDataset dataset,
                                                              DcmStatus status)
        {
            if (OnStoreCommitResponse != null)
                OnStoreCommitResponse(presentationID, messageIdRespondedTo, status);
            SendReleaseRequest();
        }

        /// <summary>
        /// Hanldes send and receive of release operations for Storage Commitment
        /// </summary>

        protected override void OnReceiveReleaseRequest()
        {
            SendReleaseResponse();
        }

        protected override void OnDimseTimeout()
        {
            base.OnDimseTimeout();
        }

        protected override void OnNetworkError(Exception e)
        {
            base.OnNetworkError(e);
        }

        protected override void OnReceiveAbort(DcmAbortSource source, DcmAbortReason reason)
        {
            base.OnReceiveAbort(source, reason);
        }
        #endregion

        #region Private Members

        internal void Reassociate()
        {
           SendReleaseRequest(); 
        }

        #endregion
    }
}
