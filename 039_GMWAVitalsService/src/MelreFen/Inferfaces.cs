/*
 * Declares the callback signatures for device arrival and removal, marshaling the device ID as a
 * BSTR and the arriving device as a COM interface.
 */
using System.Runtime.InteropServices;

namespace MelreFen
{
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen._IDevicesEvents_DeviceArrivalEventHandler")]
    public delegate void _IDevicesEvents_DeviceArrivalEventHandler([MarshalAs(UnmanagedType.BStr)] string bszDeviceID, [MarshalAs(UnmanagedType.Interface)] WADeviceData pDevice);

    /// <summary>
    /// Removal passes only the ID string, the same key that arrival supplies alongside the device.
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen._IDevicesEvents_DeviceRemovalEventHandler")]
    public delegate void _IDevicesEvents_DeviceRemovalEventHandler([MarshalAs(UnmanagedType.BStr)] string bszDeviceID);
}
