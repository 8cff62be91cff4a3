/*
 * Groups one user's vitals by kind: SpO2, temperature, blood pressure and daily check, each in its
 * own array.
 */
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class VitalsRx_UserVitalsRec
    {
        /// <summary>
        /// Every array starts null, so a kind with no data may arrive as null rather than as an
        /// empty array.
        /// </summary>
        public int UserId { get; set; }
        public VitalsRx_SpO2Rec[] VitalsSpO2 { get; set; }
        public VitalsRx_TemperatureRec[] VitalsTemp { get; set; }
        public VitalsRx_NibpRec[] VitalsNibp { get; set; }
        public VitalsRx_DailyCheckRec[] VitalsDaily { get; set; }

        public VitalsRx_UserVitalsRec()
        {
            UserId = 0;
            VitalsSpO2 = null;
            VitalsTemp = null;
            VitalsNibp = null;
            VitalsDaily = null;
        }
    }
}
