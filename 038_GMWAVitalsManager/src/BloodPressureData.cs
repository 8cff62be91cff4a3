/*
 * Carries one non-invasive blood pressure reading: systolic, diastolic, mean arterial pressure and
 * heart rate as integers, text grade and error fields, and enum tags for method, mode, source,
 * status, display units and whether MAP is shown.
 */
using System;
using static GM_WAVitalsManager.SpotCheckHelper;

namespace GM_WAVitalsManager
{
    class BloodPressureData : VitalsData
    {
        public int Diastolic { get; set; }
        public MelreFen.NIBPExtStatus ExtStatus { get; set; }
        public int HR { get; set; }
        /// <summary>
        /// Held alongside Systolic and Diastolic rather than computed from them, so whoever fills
        /// the record must set it.
        /// </summary>
        public int MAP { get; set; }
        public MelreFen.NIBPMethod Method { get; set; }
        public MelreFen.NIBPMode Mode { get; set; }
        public MelreFen.NIBPSource Source { get; set; }
        public MelreFen.DataStatus Status { get; set; }
        public DateTime STime { get; set; }
        public int Systolic { get; set; }
        public string NIBPGrade { get; set; }
        public string NIBPError { get; set; }
        public MelreFen.NIBPDisplayUnits DisplayUnits { get; set; }
        public MelreFen.NIBPMAPDisplay MAPDisplay { get; set; }

        /// <summary>
        /// The numbers start at zero and Status at DATA_NOT_AVAIL, and NIBPGrade and NIBPError
        /// start as empty strings rather than null.
        /// </summary>
        public BloodPressureData()
        {
            this.Diastolic = 0;
            this.ExtStatus = MelreFen.NIBPExtStatus.NIBPEXTSTATUS_NONE;
            this.HR = 0;
            this.MAP = 0;
            this.Method = MelreFen.NIBPMethod.NIBPMETHOD_UNKNOWN;
            this.Mode = MelreFen.NIBPMode.NIBPMODE_UNKNOWN;
            this.Source = MelreFen.NIBPSource.NIBPSOURCE_UNKNOWN;
            this.Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            this.STime = new DateTime(1900, 1, 1);
            this.Systolic = 0;
            this.NIBPGrade = String.Empty;
            this.NIBPError = String.Empty;
            // Pressures default to kilopascals, and MAP display stays off until a caller turns it
            // on.
            this.DisplayUnits = MelreFen.NIBPDisplayUnits.NIBP_KPA;
            this.MAPDisplay = MelreFen.NIBPMAPDisplay.NIBP_DISABLE;
        }
    }
}
