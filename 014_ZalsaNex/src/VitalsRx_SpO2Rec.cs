/*
 * Holds one SpO2 spot reading: measurement time, oxygen value, pulse rate and PI, which default to
 * MinValue and zeros.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class VitalsRx_SpO2Rec
    {
        public DateTime measureDateTime { get; set; }
        public int SpO2Value { get; set; }
        public int PulseRate { get; set; }
        public float PI { get; set; }

        public VitalsRx_SpO2Rec()
        {
            measureDateTime = DateTime.MinValue;
            SpO2Value = 0;
            PulseRate = 0;
            PI = 0;
        }
    }
}
