/*
 * Groups the sleep records of one user id, and the array stays null until assigned.
 */
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZalsaNex
{
    public class VitalsRx_UserSleepRec
    {
        public int UserId { get; set; }
        public VitalsRx_SleepRec[] VitalsSleep { get; set; }

        public VitalsRx_UserSleepRec()
        {
            UserId = 0;
            VitalsSleep = null;
        }
    }
}
