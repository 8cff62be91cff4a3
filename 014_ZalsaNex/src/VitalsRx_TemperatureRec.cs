/*
 * Holds one temperature reading in both Celsius and Fahrenheit. The class stores the two
 * separately and never derives one from the other.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class VitalsRx_TemperatureRec
    {
        public DateTime measureDateTime { get; set; }
        public float TempValue_C { get; set; }
        public float TempValue_F { get; set; }

        public VitalsRx_TemperatureRec()
        {
            measureDateTime = DateTime.MinValue;
            TempValue_C = 0;
            TempValue_F = 0;
        }
    }
}
