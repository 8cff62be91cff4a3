/*
 * Wraps a COM class: constructing it creates the COM object registered under the Guid, and every
 * extern call is forwarded to that object, which holds all state.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("07729662-4C72-4681-B4E5-43E75CA2E127")]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComImport]
    public class WARespConfigClass : IRespConfig, WARespConfig
    {
        [DispId(0x15)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        /// <summary>
        /// pParams is an optional VARIANT argument, so callers may leave it out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }
}
