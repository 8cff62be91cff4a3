// Stand-in for the vitals monitor connectivity SDK: the native ATL COM server whose interop is
// 034 MelreFen (WAConnectivityATL). No registry serves it and COM does not run here. The service
// (039) creates this class instead of the COM class when its "WAConnectivityType" setting names it.
// Connect announces the one monitor (VitalsMonitor.Instance) through DeviceArrival; Disconnect removes it,
// after which the monitor's objects answer as the SDK does when it is not initialised.
using MelreFen;

namespace WAConnSDK
{
    public class WAConnectivity : WAConnectivityATL
    {
        private readonly Devices _devices = new Devices();

        public void Connect(object varPathname)
        {
            VitalsMonitor.Instance.Connected = true;
            _devices.Raise(true);
        }

        public void Disconnect()
        {
            VitalsMonitor.Instance.Connected = false;
            _devices.Raise(false);
        }

        public WAConfigManager Configuration()
        {
            return null;
        }

        public WADevices GetDevices()
        {
            return _devices;
        }

        public bool IsConnected()
        {
            return VitalsMonitor.Instance.Connected;
        }
    }

    public class Devices : WADevices
    {
        public event _IDevicesEvents_DeviceArrivalEventHandler DeviceArrival;
        public event _IDevicesEvents_DeviceRemovalEventHandler DeviceRemoval;

        internal void Raise(bool arrival)
        {
            if (arrival && DeviceArrival != null) DeviceArrival(VitalsMonitor.Instance.DeviceGUID, VitalsMonitor.Instance);
            if (!arrival && DeviceRemoval != null) DeviceRemoval(VitalsMonitor.Instance.DeviceGUID);
        }

        public WADeviceData Item(int index)
        {
            return VitalsMonitor.Instance;
        }
    }
}
