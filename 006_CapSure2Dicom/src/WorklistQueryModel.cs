/*
 * Builds one shared template for a DICOM modality worklist query, holding empty patient, study and
 * requested-procedure attributes plus nested requested-procedure and scheduled-step sequences. The
 * static constructor fills the template once, and NewDataset hands each caller a clone of it, so
 * callers fill in their own match values on the clone instead of the shared object.
 */
using Dicom.Data;

namespace CapSure2.Dicom
{
    internal static class WorklistQueryModel
    {
        /// <summary>
        /// The shared template, created and filled only by the static constructor and read
        /// afterwards only by NewDataset.
        /// </summary>
        private static DcmDataset _dataset;

        /// <summary>
        /// Runs once, before the class is first used. Attributes are added without values because,
        /// in a DICOM query, an empty attribute asks the responder to return that field for every
        /// match.
        /// </summary>
        static WorklistQueryModel()
        {
            _dataset = new DcmDataset();

            // patient persists
            _dataset.AddElement(DicomTags.AccessionNumber);
            _dataset.AddElement(DicomTags.ReferringPhysiciansName);
            _dataset.AddElement(DicomTags.PatientsName);
            _dataset.AddElement(DicomTags.PatientID);
            _dataset.AddElement(DicomTags.OtherPatientIDs);
            _dataset.AddElement(DicomTags.PatientsBirthDate);
            _dataset.AddElement(DicomTags.PatientsSex);
            _dataset.AddElement(DicomTags.PatientsWeight);
            _dataset.AddElement(DicomTags.MedicalAlerts);
            _dataset.AddElement(DicomTags.Allergies);
            _dataset.AddElement(DicomTags.PregnancyStatus);

            _dataset.AddElement(DicomTags.StudyInstanceUID);
            _dataset.AddElement(DicomTags.RequestingPhysician);
            _dataset.AddElement(DicomTags.RequestingService);
            _dataset.AddElement(DicomTags.RequestedProcedureDescription);

            _dataset.AddElement(DicomTags.AdmissionID);
            _dataset.AddElement(DicomTags.SpecialNeeds);
            _dataset.AddElement(DicomTags.CurrentPatientLocation);
            _dataset.AddElement(DicomTags.PatientState);

            // requested procedure code sequence
            var code = new DcmItemSequenceItem();
            {
                // The requested procedure code item asks for the code value, its coding scheme and
                // its readable meaning.
                code.Dataset.AddElement(DicomTags.CodeValue);
                code.Dataset.AddElement(DicomTags.CodingSchemeDesignator);
                code.Dataset.AddElement(DicomTags.CodeMeaning);
            }
            // Wraps the single code item in its sequence, which goes at the top level of the
            // query.
            var rpcs = new DcmItemSequence(DicomTags.RequestedProcedureCodeSequence);
            rpcs.AddSequenceItem(code);
            _dataset.AddItem(rpcs);

            // scheduled procedure step sequence
            var step = new DcmItemSequenceItem();
            {
                step.Dataset.AddElement(DicomTags.Modality);
                step.Dataset.AddElement(DicomTags.RequestedContrastAgent);
                step.Dataset.AddElement(DicomTags.ScheduledStationAETitle);
                step.Dataset.AddElement(DicomTags.ScheduledProcedureStepStartDate);
                step.Dataset.AddElement(DicomTags.ScheduledProcedureStepStartTime);
                step.Dataset.AddElement(DicomTags.ScheduledPerformingPhysiciansName);
                step.Dataset.AddElement(DicomTags.ScheduledProcedureStepDescription);
                step.Dataset.AddElement(DicomTags.ScheduledProcedureStepID);
                step.Dataset.AddElement(DicomTags.ScheduledStationName);
                step.Dataset.AddElement(DicomTags.ScheduledProcedureStepLocation);
                step.Dataset.AddElement(DicomTags.PreMedication);
                step.Dataset.AddElement(DicomTags.ScheduledProcedureStepStatus);
            }

            // scheduled protocol code sequence
            var particle = new DcmItemSequenceItem();
            // The scheduled protocol code sequence holds one empty item and nests inside the step
            // item, not at the top level.
            var ppcs = new DcmItemSequence(DicomTags.ScheduledProtocolCodeSequence);
            ppcs.AddSequenceItem(particle);
            step.Dataset.AddItem(ppcs);

            // The step item is wrapped only after its protocol sequence has been attached, so the
            // sequence placed in the template already carries that nested protocol sequence.
            var spss = new DcmItemSequence(DicomTags.ScheduledProcedureStepSequence);
            spss.AddSequenceItem(step);
            _dataset.AddItem(spss);

            _dataset.AddElement(DicomTags.RequestedProcedureID);
            _dataset.AddElement(DicomTags.RequestedProcedurePriority);
            _dataset.AddElement(DicomTags.PatientTransportArrangements);
            _dataset.AddElement(DicomTags.PlacerOrderNumberImagingServiceRequest);
            _dataset.AddElement(DicomTags.FillerOrderNumberImagingServiceRequest);
            _dataset.AddElement(DicomTags.ConfidentialityConstraintOnPatientDataDescription);
        }

        /// <summary>
        /// Calls Dump on the shared template, then returns the result of Clone so callers work on
        /// that instead of the shared instance.
        /// </summary>
        public static DcmDataset NewDataset()
        {
            _dataset.Dump();
            return _dataset.Clone();
        }
    }
}
