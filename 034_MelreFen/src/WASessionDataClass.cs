/*
 * Wraps a COM session-data object that also raises events. ComSourceInterfaces names
 * _ISessionDataEvents as its outgoing interface, and the DataArrival event reaches .NET handlers
 * through _ISessionDataEvents_Event. All members are extern, so each call and each subscription is
 * forwarded to the COM object, and nothing is stored on the .NET side.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The source-interface string is a null-separated list that ends with a double null.
    /// </summary>
    [ComSourceInterfaces("MelreFen._ISessionDataEvents\0\0"), Guid("AF348526-B789-4F56-B6A4-FC5DC007F272"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden), ComImport]
    public class WASessionDataClass : ISessionData, WASessionData, _ISessionDataEvents_Event
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// GetCount uses dispatch ID 13, outside the 0x15 to 0x19 range that the other methods use.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetCount();
        public virtual extern event _ISessionDataEvents_DataArrivalEventHandler DataArrival;
    }
}
