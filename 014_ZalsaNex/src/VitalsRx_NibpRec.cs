/*
 * Holds one blood pressure reading with its time, systolic and diastolic values and heart rate.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class VitalsRx_NibpRec
    {
        /// <summary>
        /// The default is DateTime.MinValue, which marks a record whose time was never set.
        /// </summary>
        public DateTime measureDateTime { get; set; }
        public int SystolicValue { get; set; }
        public int DiastolicValue { get; set; }
        public int HeartRate { get; set; }

        public VitalsRx_NibpRec()
        {
            measureDateTime = DateTime.MinValue;
            SystolicValue = 0;
            DiastolicValue = 0;
            HeartRate = 0;
        }
    }
}
