namespace CapSure2.Dicom
{
    /// <summary>
    /// One modality worklist match as returned by CFind.DoMWLQuery, in plain fields.
    /// </summary>
    public class WorklistQueryDataset
    {
        public string PatientsName { get; set; }
        public string PatientID { get; set; }
        public string AccessionNumber { get; set; }
        public string IssuerOfPatientID { get; set; }
        public Modalities Modality { get; set; }
        public string PatientsBirthDate { get; set; }
        public string PatientsSex { get; set; }
        public string ScheduledStationAET { get; set; }
        public string ScheduledPerformingPhysiciansName { get; set; }
        public string RequestedProcedureDescription { get; set; }
        public string StudyInstanceUid { get; set; }
        public string RequestedProcedureId { get; set; }
    }
}
