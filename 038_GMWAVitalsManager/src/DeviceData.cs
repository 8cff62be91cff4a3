/*
 * Describes the measuring device: model name and number, serial number, a GUID string, a run time
 * count and a DateTime, all starting empty, at zero or at the same early date the other records
 * use.
 */
using System;

namespace GM_WAVitalsManager
{
    class DeviceData : VitalsData
    {        
        public DateTime DT { get; set; }
        public string DeviceGUID { get; set; }
        public string ModelName { get; set; }
        public string ModelNumber { get; set; }
        public int RunTime { get; set; }
        public string SerialNumber { get; set; }
        
        public DeviceData()
        {
            this.DT = new DateTime(1900, 1, 1);
            this.DeviceGUID = "";
            this.ModelName = "";
            this.ModelNumber = "";
            this.RunTime = 0;
            this.SerialNumber = "";
        }
    }
}
