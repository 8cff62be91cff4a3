/*
 * Holds the values kept in the configuration file: key, machine id, last server access time in
 * ticks, and a flag marking that time as invalid.
 */
using System;

namespace EvmeVik
{
    internal class ConfigData
    {
        DateTime INVALID_DT = new DateTime(1970, 1, 1);

        private string _privLicenseKey;
        private string _privMachineId;
        public long _ticksLastServerAccess;
        public bool _invalidDT;

        public string _licenseKey
        {
            get { return _privLicenseKey; }
            set
            {
                // Null becomes an empty string, so readers never see null even when the file lacks
                // the tag.
                var str = value != null ? value : "";
                _privLicenseKey = str;
            }
        }

        public string _machineId
        {
            get { return _privMachineId; }
            set
            {
                var str = value != null ? value : "";
                _privMachineId = str;
            }
        }

        public ConfigData()
        {
            _licenseKey = "";
            _machineId = "";
            _ticksLastServerAccess = INVALID_DT.Ticks;
            _invalidDT = false;
        }
    }
}
