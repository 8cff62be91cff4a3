/*
 * Holds a glucose level as a double, with its units and result as free text and an Enabled flag
 * that starts false.
 */
using System;

namespace GM_WAVitalsManager
{
    class GlucoseData : VitalsData
    {
        public double GlucoseLevel { get; set; }
        public string GlucoseUnits { get; set; }
        public string GlucoseResults { get; set; }
        public bool Enabled { get; set; }

        public GlucoseData()
        {
            this.GlucoseLevel = 0.0;
            this.GlucoseUnits = String.Empty;
            this.GlucoseResults = String.Empty;
            this.Enabled = false;
        }
    }
}
