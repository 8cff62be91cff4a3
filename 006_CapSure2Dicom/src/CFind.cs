using System.Collections.Generic;
using CapSure2.Core.Log;
using Dicom.Data;
using Dicom.Network;
using Dicom.Network.Client;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Modality worklist C-FIND: sends the request's dataset to the worklist SCP and returns the
    /// matches in plain fields.
    /// </summary>
    public static class CFind
    {
        public static List<WorklistQueryDataset> DoMWLQuery(string host, int port, string callingAET, string calledAET, WorklistQueryRequest request, ILogger logger)
        {
            List<WorklistQueryDataset> results = new List<WorklistQueryDataset>();
            CFindClient client = new CFindClient();
            client.CallingAE = callingAET;
            client.CalledAE = calledAET;
            client.FindSopClassUID = DicomUID.ModalityWorklistInformationModelFIND;
            client.FindQueries.Enqueue(request.Dataset);
            client.OnCFindResponse = (query, result) =>
            {
                WorklistQueryResponse r = new WorklistQueryResponse(result);
                DcmItemSequence sps = result.GetSQ(DicomTags.ScheduledProcedureStepSequence);
                DcmDataset step = (sps != null && sps.SequenceItems.Count > 0) ? sps.SequenceItems[0].Dataset : null;
                lock (results)
                {
                    results.Add(new WorklistQueryDataset
                    {
                        PatientsName = r.PatientsName,
                        PatientID = r.PatientID,
                        AccessionNumber = r.AccessionNumber,
                        IssuerOfPatientID = string.Empty,
                        Modality = r.Modality,
                        PatientsBirthDate = r.PatientsBirthDate,
                        PatientsSex = r.PatientsSex,
                        ScheduledStationAET = (step != null ? step.GetValueString(DicomTags.ScheduledStationAETitle) : null) ?? string.Empty,
                        ScheduledPerformingPhysiciansName = (step != null ? step.GetValueString(DicomTags.ScheduledPerformingPhysiciansName) : null) ?? string.Empty,
                        RequestedProcedureDescription = r.RequestedProcedureDescription,
                        StudyInstanceUid = r.StudyInstanceUID,
                        RequestedProcedureId = r.RequestedProcedureID
                    });
                }
            };
            try
            {
                client.Connect(host, port, DcmSocketType.TCP);
                client.Wait();
                if (client.ErrorMessage != "No error")
                    logger.Info("MWL query finished with status: " + client.ErrorMessage);
            }
            catch (System.Exception ex)
            {
                logger.Error("MWL query failed: " + ex.Message);
            }
            return results;
        }
    }
}
