/*
 * Summarises one sleep session: total time, time and count of low-oxygen periods, lowest and
 * average oxygen values, and the per-sample SpO2 series.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class VitalsRx_SleepRec
    {
        public DateTime measureDateTime { get; set; }
        public int TotalTime { get; set; }
        public int TotalTimeLowO2 { get; set; }
        public int TotalNumberLowO2 { get; set; }
        public int LowestO2Value { get; set; }
        public int AverageO2Value { get; set; }
        /// <summary>
        /// The constructor allocates no array, so callers must handle null as well as an empty
        /// series.
        /// </summary>
        public VitalsRx_SleepSpO2Rec[] SleepSpO2Data { get; set; }

        public VitalsRx_SleepRec()
        {
            measureDateTime = DateTime.MinValue;
            TotalTime = 0;
            TotalTimeLowO2 = 0;
            TotalNumberLowO2 = 0;
            LowestO2Value = 0;
            AverageO2Value = 0;
            SleepSpO2Data = null;
        }
    }
}
