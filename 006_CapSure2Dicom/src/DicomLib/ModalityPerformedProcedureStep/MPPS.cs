/*
 * Sends one Modality Performed Procedure Step message to a remote DICOM peer and then closes the
 * association. DoMPPS builds an MPPSClient, gives it the caller's dataset and opens a TLS or TCP
 * connection. From there the client's overridden network callbacks move control forward: the
 * connection opens an association request, and acceptance sends N-CREATE when the status is
 * IN_PROGRESS and N-SET otherwise. A response or a rejection then triggers a release, and the
 * release response shuts the network down. Settings and the dataset are stored on the client
 * before Connect because those callbacks read them later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dicom;
using Dicom.Network;
using Dicom.Codec;
using Dicom.Data;
using CapSure2.Core.Log;

namespace CapSure2.Dicom.DicomLib.ModalityPerformedProcedureStep
{
    public class MPPS
    {
        /// <summary>
        /// Exceptions raised while configuring or connecting are logged by message and not
        /// rethrown, so the caller gets no failure signal. A null dicomPanelViewModel means plain
        /// TCP.
        /// </summary>
        static public void DoMPPS(string host, int port, string callingAET,
                string calledAET, DicomUID affectedInstance,
                MPPSStatus mppsStatus, DcmDataset mppsDataset, ILogger logger, DicomPanelViewModel dicomPanelViewModel)
        {
            MPPSClient client = new MPPSClient(logger, affectedInstance, mppsStatus, mppsDataset);
            try
            {
                // AE titles are read in OnConnected, so they must be set before Connect.
                client.CalledAE = calledAET;
                client.CallingAE = callingAET;
                client.SerializedPresentationContexts = false;
                client.PreferredTransferSyntax = null;

                // Replaces the empty dataset made by the constructor; OnReceiveAssociateAccept
                // sends this Dataset as the N-CREATE or N-SET body.
                client.Dataset = mppsDataset;

                if (dicomPanelViewModel != null)
                {
                    if (dicomPanelViewModel.UseTLS)
                    {
                        // TLS is chosen only when a view model is given and its UseTLS flag is
                        // true.
                        client.Connect(host, port, DcmSocketType.TLS); //UseTLS
                    }
                    else
                    {
                        client.Connect(host, port, DcmSocketType.TCP);
                    }
                }
                else
                {
                    client.Connect(host, port, DcmSocketType.TCP);

                }
               
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
            }
        }

    }

    /// <summary>
    /// Client side of one MPPS exchange, driven by DcmNetworkBase callbacks in the order connect,
    /// associate, request, response, release.
    /// </summary>
    class MPPSClient : DcmNetworkBase
    {
        ILogger logger;
        /// <summary>
        /// Fixes the PDU limit at 4096 bytes and starts with an empty Dataset, which DoMPPS
        /// replaces.
        /// </summary>
        public MPPSClient(ILogger log, DicomUID affectedInstance, MPPSStatus status, DcmDataset mppsDataset) : base()
        {
            //MPPS packets are normally small.
            MaxPduSize = 4096;

            logger = log;
            Dataset = new DcmDataset();
            MPPSDataset = mppsDataset;
            AffectedInstance = affectedInstance;
            Status = status;
        
        }

        /// <summary>
        /// Instance UID of the performed procedure step, sent as the affected instance of the
        /// N-CREATE or N-SET.
        /// </summary>
        public DicomUID AffectedInstance { get; set; }

        public String CalledAE { get; set; }

        public String CallingAE { get; set; }

        public DcmDataset Dataset { get; set; }

        public ushort EventTypeId { get; set; }

        public List<DcmItemSequenceItem> FailedItems { get; set; }

        public uint MaxPduSize { get; set; }

        public DcmDataset MPPSDataset { get; set; }

        public DicomTransferSyntax PreferredTransferSyntax { get; set; }

        public DcmCodecParameters PreferredTransferSyntaxParams { get; set; }

        public bool SerializedPresentationContexts { get; set; }

        /// <summary>
        /// Selects the message: IN_PROGRESS creates the step, and any other value updates it.
        /// </summary>
        public MPPSStatus Status { get; set; }
      
        /// <summary>
        /// Handles networking connect operations for MPPS PPS.
        /// </summary>
        protected override void OnConnected()
        {
            DcmAssociate association = new DcmAssociate();
            // Proposes a single presentation context for the MPPS SOP class, with implicit VR
            // little endian as its only transfer syntax.
            byte presID = association.AddPresentationContext(DicomUID.ModalityPerformedProcedureStepSOPClass);
            association.AddTransferSyntax(presID, DicomTransferSyntax.ImplicitVRLittleEndian);
 
            association.CallingAE = CallingAE;
            association.CalledAE = CalledAE;
            association.MaximumPduLength = MaxPduSize;

            SendAssociateRequest(association);
        }

        /// <summary>
        /// Handles receipt associate accept operations for MPPS PPS.
        /// </summary>
        protected override void OnReceiveAssociateAccept(DcmAssociate association)
        {
            ushort messageID  = NextMessageID();

            //Only need 1 presentation context for MPPS 
            byte presID = association.GetPresentationContextIDs().ElementAt(0);


            association.AddTransferSyntax(presID, DicomTransferSyntax.ImplicitVRLittleEndian);

            if (Status == MPPSStatus.IN_PROGRESS)
            {
                // Now we have a presentation context, we can do an N-Create request to indicate the beginning of the MPPS.
                SendNCreateRequest(presID, messageID, DicomUID.ModalityPerformedProcedureStepSOPClass, AffectedInstance, Dataset);
            }
            else
            {
                // Any status other than IN_PROGRESS goes out as N-SET on the same SOP class and
                // instance, using the same Dataset.
                SendNSetRequest(presID, messageID, DicomUID.ModalityPerformedProcedureStepSOPClass, AffectedInstance, Dataset);
            }

        }

        /// <summary>
        /// Handles receipt of Dicom failure codes for MPPS PPS.
        /// </summary>

        protected override void OnReceiveAssociateReject(DcmRejectResult result, DcmRejectSource source, DcmRejectReason reason)
        {
            string error = "Associate Reject: result = " + result.ToString() + ", source = " + source.ToString()
            + ", reason = " + reason.ToString();

            logger.Error(error);
            // Follows the rejection with a release request instead of calling ShutdownNetwork
            // directly.
            SendReleaseRequest();
        }

        /// <summary>
        /// Handles receipt of N-Create responses for MPPS PPS.
        /// </summary>
        protected override void OnReceiveNCreateResponse(byte presentationID, ushort messageIdRespondedTo, DicomUID affectedClass, DicomUID affectedInstance, DcmDataset dataset, DcmStatus status)
        {
            // Now that we have the N-Create response, we can shutdown the association.
            SendReleaseRequest();
        }


        /// <summary>
        /// The release is requested whatever status the peer returned; the response status and
        /// dataset are not inspected.
        /// </summary>
        protected override void OnReceiveNSetResponse(byte presentationID, ushort messageIdRespondedTo, DicomUID affectedClass, DicomUID affectedInstance, DcmDataset dataset, DcmStatus status)
        {
            // Now that we have the N-Set response, we can shutdown the association.
            SendReleaseRequest();
        }

        protected override void OnReceiveReleaseRequest()
        {
            SendReleaseResponse();
        }

        protected override void OnReceiveReleaseResponse()
        {
            // Last step of the exchange: the release response ends the network session.
            ShutdownNetwork();
        }
    }
}
