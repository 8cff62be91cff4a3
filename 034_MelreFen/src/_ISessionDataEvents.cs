/*
 * Declares the dispatch-only outgoing interface that WASessionDataClass names as its event source,
 * plus the delegate that .NET handlers use for its DataArrival call.
 */
namespace MelreFen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Diagnostics.CodeAnalysis;

    [ComImport, Guid("620A5692-7B58-4D3C-9531-B09AEC4622F2"), TypeLibType(TypeLibTypeFlags.FDispatchable), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISessionDataEvents
    {
        /// <summary>
        /// The COM object invokes this method through DispId 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void DataArrival([MarshalAs(UnmanagedType.Interface)] WASessionData pData);
    }
    [ComVisible(false)]
    public delegate void _ISessionDataEvents_DataArrivalEventHandler([MarshalAs(UnmanagedType.Interface)] WASessionData pData);
}
