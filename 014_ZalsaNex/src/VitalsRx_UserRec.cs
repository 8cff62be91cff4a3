/*
 * Holds one user's identity, birth date, pacemaker flag and flags for which measurement kinds are
 * available, and the constructor gives every property a fixed starting value.
 */
using System;

namespace ZalsaNex
{
    public class VitalsRx_UserRec
    {
        public int userId { get; set; }
        public string name { get; set; }
        public int gender { get; set; }
        public DateTime dob { get; set; }
        public bool pacemaker { get; set; }

        public bool SpO2Available { get; set; }
        public bool TemperatureAvailable { get; set; }
        public bool NibpAvailable { get; set; }
        public bool VitalsAvailable { get; set; }
        public bool SleepAvailable { get; set; }

        public VitalsRx_UserRec()
        {
            this.userId = 0;
            this.name = "";
            // Gender starts at 99 rather than 0, so a fresh record differs from one whose gender
            // was set to 0.
            this.gender = 99;
            this.dob = DateTime.MinValue;
            this.pacemaker = false;
            // Every availability flag starts false until set.
            this.SpO2Available = false;
            this.TemperatureAvailable = false;
            this.NibpAvailable = false;
            this.VitalsAvailable = false;
            this.SleepAvailable = false;

        }
    }
}
