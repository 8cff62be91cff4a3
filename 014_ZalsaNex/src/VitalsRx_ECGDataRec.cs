/*
 * Plain data holder for one ECG measurement. It has scalar results plus two arrays, heart rates
 * and Int16 wave samples, and both arrays stay null until a caller assigns them.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class VitalsRx_ECGDataRec
    {
        public int HR { get; set; }
        public float ST { get; set; }
        public int QRS { get; set; }
        public int PVCs { get; set; }
        public int QTc { get; set; }
        public int QT { get; set; }
        /// <summary>
        /// ArrhythmiaResult, MeasureType and FilteringMode are raw ints, and this class maps none
        /// of them to named values.
        /// </summary>
        public int ArrhythmiaResult { get; set; }
        public int MeasureType { get; set; }
        public int FilteringMode { get; set; }
        public int[] HeartRates { get; set; }
        public Int16[] ECGWaveData { get; set; }

        public VitalsRx_ECGDataRec()
        {
            HR = 0;
            ST = 0;
            QRS = 0;
            PVCs = 0;
            QTc = 0;
            QT = 0;
            ArrhythmiaResult = 0;
            MeasureType = 0;
            FilteringMode = 0;
            HeartRates = null;
            ECGWaveData = null;
        }
    }
}
