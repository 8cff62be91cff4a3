/*
 * Holds an ECG capture: an array of CHSDK_WAVE samples with its DataLength, a heart rate, a
 * lead-off flag and a text result.
 */
using System;
using static GM_WAVitalsManager.SpotCheckHelper;

namespace GM_WAVitalsManager
{    
    class EcgData : VitalsData
    {
        public bool LeadOff { get; set; }
        public CHSDK_WAVE[] EcgWave { get; set; }
        public int DataLength { get; set; }
        public int HR { get; set; }
        public string EcgResult { get; set; }

        public EcgData()
        {
            this.LeadOff = false;
            this.DataLength = 0;
            this.HR = 0;
            this.EcgResult = String.Empty;
            // EcgWave starts null, not as an empty array, so readers must check it before
            // indexing.
            this.EcgWave = null;
        }
    }
}
