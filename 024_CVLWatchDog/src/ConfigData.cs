using System.Collections.Generic;

namespace CVLWatchDog
{
    /// <summary>
    /// Watchdog settings read from config.dat by ConfigManager. Times are in milliseconds.
    /// </summary>
    class ConfigData
    {
        public int MonitorInterval;
        public int StartDelay;
        public int AggStartupTimeout;
        public int AggConnectionTimeout;
        public List<WDProcess> WDProcessCol = new List<WDProcess>();

        public ConfigData()
        {
        }
    }
}
