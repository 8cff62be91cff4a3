/*
 * Holds a device's id, address, hardware and software revisions, and battery level.
 */
namespace GM_WAVitalsManager
{
    public struct DeviceInfo
    {
        public string devID;
        public string devAddr;
        public string hwRev;
        public string swRev;
        public int batteryLevel;
    }
}
