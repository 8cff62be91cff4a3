/*
 * Records who took the readings: a clinician Identifier, a time stamp, and enum tags for method,
 * mode, source, status and extended status.
 */
using System;
using static GM_WAVitalsManager.SpotCheckHelper;

namespace GM_WAVitalsManager
{
    class ClinicianData : VitalsData
    {
        public MelreFen.ClinicianExtStatus ExtStatus { get; set; }
        public string Identifier { get; set; }
        public MelreFen.ClinicianMethod Method { get; set; }
        public MelreFen.ClinicianMode Mode { get; set; }
        public MelreFen.ClinicianSource Source { get; set; }
        public MelreFen.DataStatus Status { get; set; }
        public DateTime STime { get; set; }
                
        /// <summary>
        /// Identifier starts as an empty string and Status as DATA_NOT_AVAIL, and STime starts at a
        /// fixed early date rather than default(DateTime).
        /// </summary>
        public ClinicianData()
        {
            this.ExtStatus = MelreFen.ClinicianExtStatus.CLINICIANEXTSTATUS_NONE;
            this.Identifier = "";
            this.Method = MelreFen.ClinicianMethod.CLINICIANMETHOD_UNKNOWN;
            this.Mode = MelreFen.ClinicianMode.CLINICIANMODE_UNKNOWN;
            this.Source = MelreFen.ClinicianSource.CLINICIANSOURCE_UNKNOWN;
            this.Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            this.STime = new DateTime(1900, 1, 1);
        }
    }
}
