/*
 * Holds the latest pulse-oximetry state as settable properties: MelreFen status and source enums,
 * sample time, heart rate, saturation, perfusion index, a lead-off flag and an optional waveform.
 * The constructor fills in values that read as "no data yet", so a fresh instance can be shown
 * before any reading arrives.
 */
using System;

namespace GM_WAVitalsManager
{
    class SpO2Data : VitalsData
    {
        public MelreFen.SpO2ExtStatus ExtStatus { get; set; }
        public MelreFen.SpO2Method Method { get; set; }
        public MelreFen.SpO2Mode Mode { get; set; }
        public MelreFen.SpO2Module Source { get; set; }
        public MelreFen.DataStatus Status { get; set; }
        public DateTime STime { get; set; }
        public int HR { get; set; }
        public int Sat { get; set; }
        public bool LeadOff { get; set; }
        public Wave[] SpO2Wave { get; set; }
        /// <summary>
        /// Kept apart from SpO2Wave; nothing here keeps it equal to the array's length, so whoever
        /// sets one has to set the other.
        /// </summary>
        public int WaveArrayLength { get; set; }
        public double BloodPerfusionIndex { get; set; }
        public bool Enabled { get; set; }
        public MelreFen.SpO2Module InstalledModule { get; set; }
        /// <summary>
        /// Enabled and InstalledModule are not assigned, so they start as false and the enum's zero
        /// value.
        /// </summary>
        public SpO2Data()
        {
            ExtStatus = MelreFen.SpO2ExtStatus.SPO2EXTSTATUS_NONE;
            Method = MelreFen.SpO2Method.SPO2METHOD_UNKNOWN;
            Mode = MelreFen.SpO2Mode.SPO2MODE_UNKNOWN;
            Source = MelreFen.SpO2Module.SPO2SOURCE_UNKNOWN;
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900, 1, 1);
            HR = 0;
            Sat = 0;
            BloodPerfusionIndex = 0.0;
            WaveArrayLength = 0;
            LeadOff = true;
            SpO2Wave = null;
        }
    }
}
