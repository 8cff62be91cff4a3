/*
 * Holds one weight reading as settable properties: MelreFen status, method, mode and source enums,
 * a stabilization flag, sample time, the weight in kilograms and pounds, display units and
 * manual-entry settings. The constructor sets values that read as no data: DATA_NOT_AVAIL status,
 * the fixed 1900-01-01 time, zero weights, and both flags off.
 */
using System;

namespace GM_WAVitalsManager
{
    class WeightData : VitalsData
    {
        public MelreFen.WeightExtStatus ExtStatus { get; set; }
        public MelreFen.WeightMethod Method { get; set; }
        public MelreFen.WeightMode Mode { get; set; }
        public MelreFen.WeightSource Source { get; set; }
        public bool Stabilization { get; set; }
        public MelreFen.DataStatus Status { get; set; }
        public DateTime STime { get; set; }
        /// <summary>
        /// Kilogram and pound values are stored side by side. Nothing here converts one into the
        /// other, so both have to be set.
        /// </summary>
        public float Weight_KG { get; set; }
        public float Weight_LB { get; set; }
        public MelreFen.WeightDisplayUnits DisplayUnits { get; set; }
        public bool Enabled { get; set; }
        public bool ManualWeight { get; set; }
        public float WeightDefault { get; set; }

        public WeightData()
        {
            ExtStatus = MelreFen.WeightExtStatus.WEIGHTEXTSTATUS_NONE;
            Method = MelreFen.WeightMethod.WEIGHTMETHOD_UNKNOWN;
            Mode = MelreFen.WeightMode.WEIGHTMODE_UNKNOWN;
            Source = MelreFen.WeightSource.WEIGHTSOURCE_UNKNOWN;
            Stabilization = false;
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900, 1, 1);
            Weight_KG = 0.0f;
            Weight_LB = 0.0f;
            DisplayUnits = MelreFen.WeightDisplayUnits.UNITS_LBS;
            Enabled = false;
            ManualWeight = false;
            WeightDefault = 0.0f;
        }
    };
}
