/*
 * Holds one daily check result: measurement time, heart rate, SpO2, PI and an optional nested ECG
 * record, all defaulting to MinValue, zero or null.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class VitalsRx_DailyCheckRec
    {
        public DateTime measureDateTime { get; set; }
        public int HeartRate { get; set; }
        public int SpO2 { get; set; }
        public float PI { get; set; }
        /// <summary>
        /// The constructor creates no ECG record, so readers must check for null before use.
        /// </summary>
        public VitalsRx_ECGDataRec ECGData { get; set; }

        public VitalsRx_DailyCheckRec()
        {
            measureDateTime = DateTime.MinValue;
            HeartRate = 0;
            SpO2 = 0;
            PI = 0;
            ECGData = null;
        }

    }
}
