/*
 * Pairs a firmware Version string with a Description, both starting empty.
 */
using System;

namespace GM_WAVitalsManager
{
    class FirmwareData : VitalsData
    {
        public string Description { get; set; }
        public string Version { get; set; }

        public FirmwareData()
        {
            this.Description = "";
            this.Version = "";
        }
    }
}
