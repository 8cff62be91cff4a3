/*
 * Holds one time-stamped sample of a sleep session's SpO2 series, with oxygen value and pulse
 * rate, which stay zero or MinValue until set.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class VitalsRx_SleepSpO2Rec
    {
        public DateTime measureDateTime { get; set; }
        public int SpO2Value { get; set; }
        public int PulseRateValue {get; set;}

        public VitalsRx_SleepSpO2Rec()
        {
            measureDateTime = DateTime.MinValue;
            SpO2Value = 0;
            PulseRateValue = 0;
        }
    }
}
