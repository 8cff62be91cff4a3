// Stand-in for 32feet.NET's InTheHand.Net.Bluetooth.BluetoothRadio (library not served here), written from
// its callers in 038 GM_WAVitalsManager: only PrimaryRadio, which they test for null. This machine has no
// Bluetooth radio, so it is always null ("Bluetooth Not Available").
namespace InTheHand.Net.Bluetooth
{
    public sealed class BluetoothRadio
    {
        private BluetoothRadio()
        {
        }

        /// <summary>The first Bluetooth radio of the machine, or null when there is none (always, here).</summary>
        public static BluetoothRadio PrimaryRadio
        {
            get { return null; }
        }
    }
}
