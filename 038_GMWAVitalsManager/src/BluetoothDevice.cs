/*
 * Holds a Bluetooth device's display name and address as two strings.
 */
namespace GM_WAVitalsManager
{
    public struct BluetoothDevice
    {
        public string name;
        public string addr;
    }
}
