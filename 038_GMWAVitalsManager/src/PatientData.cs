/*
 * Identifies the patient the readings belong to through an Identifier string, tagged like
 * ClinicianData with method, mode, source, status, extended status and a time stamp.
 */
using System;

namespace GM_WAVitalsManager
{
    class PatientData : VitalsData
    {
        public MelreFen.PatientExtStatus ExtStatus { get; set; }
        public string Identifier { get; set; }
        public MelreFen.PatientMethod Method { get; set; }
        public MelreFen.PatientMode Mode { get; set; }
        public MelreFen.PatientSource Source { get; set; }
        public MelreFen.DataStatus Status { get; set; }
        public DateTime STime { get; set; }

        /// <summary>
        /// Identifier starts empty and Status at DATA_NOT_AVAIL, so a record with no patient set
        /// reads as not available.
        /// </summary>
        public PatientData()
        {
            this.ExtStatus = MelreFen.PatientExtStatus.PATIENTEXTSTATUS_NONE;
            this.Identifier = "";
            this.Method = MelreFen.PatientMethod.PATIENTMETHOD_UNKNOWN;
            this.Mode = MelreFen.PatientMode.PATIENTMODE_UNKNOWN;
            this.Source = MelreFen.PatientSource.PATIENTSOURCE_UNKNOWN;
            this.Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            this.STime = new DateTime(1900, 1, 1);
        }
    }
}
