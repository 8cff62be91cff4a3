/*
 * Holds a height reading in both millimetres (int) and inches (float), with enum tags for method,
 * mode, source, status and display units, a default height, and flags for enabled and manual
 * entry.
 */
using System;

namespace GM_WAVitalsManager
{    
    class HeightData : VitalsData
    {
        public MelreFen.HeightExtStatus ExtStatus { get; set; }
        /// <summary>
        /// Height_mm and Height_in are separate auto-properties, and nothing here converts one to
        /// the other, so setting one leaves the other unchanged.
        /// </summary>
        public int Height_mm { get; set; }
        public float Height_in { get; set; }
        public MelreFen.HeightMethod Method { get; set; }
        public MelreFen.HeightMode Mode { get; set; }
        public MelreFen.HeightSource Source { get; set; }
        public MelreFen.DataStatus Status { get; set; }
        public DateTime STime { get; set; }
        public MelreFen.HeightDisplayUnits DisplayUnits { get; set; }
        public bool Enabled { get; set; }
        public int HeightDefault { get; set; }
        public bool ManualHeight { get; set; }

        /// <summary>
        /// Every tag starts at unknown or none, Status at DATA_NOT_AVAIL, and display units at
        /// centimetres.
        /// </summary>
        public HeightData()
        {
            this.ExtStatus = MelreFen.HeightExtStatus.HEIGHTEXTSTATUS_NONE;
            this.Height_mm = 0;
            this.Height_in = 0;
            this.Method = MelreFen.HeightMethod.HEIGHTMETHOD_UNKNOWN;
            this.Mode = MelreFen.HeightMode.HEIGHTMODE_UNKNOWN;
            this.Source = MelreFen.HeightSource.HEIGHTSOURCE_UNKNOWN;
            this.Status = MelreFen.DataStatus.DATA_NOT_AVAIL;
            this.STime = new DateTime(1900, 1, 1);
            this.DisplayUnits = MelreFen.HeightDisplayUnits.UNITS_CENTIMETRES;
            this.Enabled = false;
            this.HeightDefault = 0;
            this.ManualHeight = false;
        }
    }
}
