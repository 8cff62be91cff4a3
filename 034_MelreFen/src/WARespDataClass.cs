/*
 * Wraps a COM data object: constructing it creates the object registered under the Guid, and each
 * extern member is forwarded through its interfaces, so no state lives on the .NET side. The
 * methods use dispatch IDs 0x15 through 0x19, which is 21 to 25.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0F52E35F-0219-4B5C-AC26-1D423268AE6B")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WARespDataClass : IRespData, WARespData
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();
        /// <summary>
        /// Returns the parameter set chosen by id as an ISDKParams interface pointer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x17)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [DispId(0x18)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// Takes an optional VARIANT and returns a WAErrorData interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }
}
