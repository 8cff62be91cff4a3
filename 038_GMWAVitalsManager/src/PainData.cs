/*
 * Holds a pain score as an integer PainIndex, with enum tags for method, mode, source, status and
 * extended status, a time stamp and an Enabled flag.
 */
using System;

namespace GM_WAVitalsManager
{     
    class PainData : VitalsData
    {
        public MelreFen.PainExtStatus ExtStatus { get; set; }
        public int PainIndex { get; set; }
        public MelreFen.PainMethod Method  { get; set; }
        public MelreFen.PainMode Mode { get; set; }
        public MelreFen.PainSource Source { get; set; }
        public MelreFen.DataStatus Status { get; set; }
        public DateTime STime { get; set; }
        public bool Enabled { get; set; }


        /// <summary>
        /// PainIndex starts at zero, so a zero score cannot be told apart from an unset one unless
        /// Status is checked as well.
        /// </summary>
        public PainData()
        {
            this.ExtStatus = MelreFen.PainExtStatus.PAINEXTSTATUS_NONE;
            this.PainIndex = 0;
            this.Method = MelreFen.PainMethod.PAINMETHOD_UNKNOWN;
            this.Mode = MelreFen.PainMode.PAINMODE_UNKNOWN;
            this.Source = MelreFen.PainSource.PAINSOURCE_UNKNOWN;
            this.Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            this.STime = new DateTime(1900, 1, 1);
            this.Enabled = false;
        }
    }
}
