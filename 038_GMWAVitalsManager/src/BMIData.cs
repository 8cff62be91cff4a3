/*
 * Holds one body mass index record: the index value, the height and weight it goes with, and enum
 * tags for method, mode, source, status, extended status and display units, all as plain settable
 * properties on a VitalsData subclass.
 */
using System;
using static GM_WAVitalsManager.SpotCheckHelper;

namespace GM_WAVitalsManager
{    
    class BMIData : VitalsData
    {
        public MelreFen.BMIExtStatus ExtStatus { get; set; }
        /// <summary>
        /// Stored as given; nothing in this class derives it from HEIGHT and WEIGHT, so a caller
        /// that changes either of them must set this too.
        /// </summary>
        public float BodyMassIndex { get; set; }
        public int HEIGHT { get; set; }
        public int WEIGHT { get; set; }
        public MelreFen.BMIMethod Method { get; set; }
        public MelreFen.BMIMode Mode { get; set; }
        public MelreFen.BMISource Source { get; set; }
        public MelreFen.DataStatus Status { get; set; }
        public DateTime STime { get; set; }
        public bool Enabled { get; set; }
        public MelreFen.HeightDisplayUnits HDisplayUnits { get; set; }
        public MelreFen.WeightDisplayUnits WDisplayUnits { get; set; }

        /// <summary>
        /// Every tag starts at its unknown or none member and Status at DATA_NOT_AVAIL, so a record
        /// that was never filled reads as having no data.
        /// </summary>
        public BMIData()
        {
            this.ExtStatus = MelreFen.BMIExtStatus.BMIEXTSTATUS_NONE;
            this.BodyMassIndex = 0;
            this.HEIGHT = 0;
            this.WEIGHT = 0;
            this.Method = MelreFen.BMIMethod.BMIMETHOD_UNKNOWN;
            this.Mode = MelreFen.BMIMode.BMIMODE_UNKNOWN;
            this.Source = MelreFen.BMISource.BMISOURCE_UNKNOWN;
            this.Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            this.STime = new DateTime(1900, 1, 1);
            this.Enabled = false;
            // Height shows in centimetres while weight defaults to pounds, because the two unit
            // settings are separate.
            this.HDisplayUnits = MelreFen.HeightDisplayUnits.UNITS_CENTIMETRES;
            this.WDisplayUnits = MelreFen.WeightDisplayUnits.UNITS_LBS;
        }
    }    
}
