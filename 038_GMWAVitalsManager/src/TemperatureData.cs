/*
 * Holds one temperature reading as settable properties: MelreFen status, method, mode and source
 * enums, sample time, the value in kelvin, Fahrenheit and Celsius, and a result-status string. The
 * three unit fields are stored separately and nothing here converts between them.
 */
using System;

namespace GM_WAVitalsManager
{
    class TemperatureData : VitalsData
    {
        public MelreFen.TempExtStatus ExtStatus { get; set; }
        public MelreFen.TempMethod Method { get; set; }
        public MelreFen.TempMode Mode { get; set; }
        public MelreFen.TempModule Source { get; set; }
        public MelreFen.DataStatus Status { get; set; }
        public DateTime STime { get; set; }
        public float Temperature_K { get; set; }
        public float Temperature_F { get; set; }
        public float Temperature_C { get; set; }
        public string TempResultStatus { get; set; }

        /// <summary>
        /// Mode starts at the concrete ADULT_AXIL value rather than an unknown one, and
        /// TempResultStatus starts empty rather than null.
        /// </summary>
        public TemperatureData()
        {
            ExtStatus = MelreFen.TempExtStatus.TEMPEXTSTATUS_NONE;
            Method = MelreFen.TempMethod.TEMPMETHOD_UNKNOWN;
            Mode = MelreFen.TempMode.ADULT_AXIL;
            Source = MelreFen.TempModule.TEMPMOD_UNKNOWN;
            Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            STime = new DateTime(1900, 1, 1);
            Temperature_K = 0.0f;
            Temperature_F = 0.0f;
            Temperature_C = 0.0f;
            TempResultStatus = string.Empty;
        }
    };
}
