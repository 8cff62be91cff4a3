// Stand-in for the vendor's Bluetooth stethoscope SDK: the manager of the Bluetooth dongle and the
// scopes paired with it. No registry serves the SDK and there is no dongle here, so the one manager
// (BluetoothManager.Instance) starts with no antenna and no paired scope; set HasBluetoothAntenna and
// add Stethoscope objects to Paired to stand for a dongle with paired scopes.
using System.Collections.Generic;

namespace MMM.HealthCare.Scopes.Device
{
    public static class ConfigurationFactory
    {
        public static IBluetoothManager GetBluetoothManager()
        {
            return BluetoothManager.Instance;
        }
    }

    public interface IBluetoothManager
    {
        bool HasBluetoothAntenna { get; }
        IList<Stethoscope> GetPairedDevices();
        IList<Stethoscope> PairDevices();
        void UnPairDevice(Stethoscope scope);
    }

    public class BluetoothManager : IBluetoothManager
    {
        public static readonly BluetoothManager Instance = new BluetoothManager();

        public bool HasBluetoothAntenna { get; set; }
        public readonly List<Stethoscope> Paired = new List<Stethoscope>();

        public IList<Stethoscope> GetPairedDevices()
        {
            return new List<Stethoscope>(Paired);
        }

        public IList<Stethoscope> PairDevices()
        {
            if (!HasBluetoothAntenna)
                throw new System.InvalidOperationException("No Bluetooth antenna.");
            return GetPairedDevices();
        }

        public void UnPairDevice(Stethoscope scope)
        {
            Paired.Remove(scope);
        }
    }
}
