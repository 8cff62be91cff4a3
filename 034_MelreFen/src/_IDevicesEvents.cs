/*
 * Declares a dispatch-only event interface with DeviceArrival and DeviceRemoval, plus two
 * delegates of matching shape that .NET handlers use for those events. Strings cross as BSTR.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("AE591D1A-76A2-41A1-B0EA-D53CADC1C936")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IDevicesEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void DeviceArrival([MarshalAs(UnmanagedType.BStr)] string bszDeviceID, [MarshalAs(UnmanagedType.Interface)] WADeviceData pDevice);
        /// <summary>
        /// Removal passes only the device ID, not a WADeviceData object.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void DeviceRemoval([MarshalAs(UnmanagedType.BStr)] string bszDeviceID);
    }

    /// <summary>
    /// ComVisible false keeps these delegates out of what COM sees.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IDevicesEvents_DeviceArrivalEventHandler([MarshalAs(UnmanagedType.BStr)] string bszDeviceID, [MarshalAs(UnmanagedType.Interface)] WADeviceData pDevice);
    [ComVisible(false)]
    public delegate void _IDevicesEvents_DeviceRemovalEventHandler([MarshalAs(UnmanagedType.BStr)] string bszDeviceID);
}
