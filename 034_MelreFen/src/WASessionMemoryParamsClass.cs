/*
 * Wraps a COM parameter object. Set passes a WASDKParamID and a VARIANT value, and Get takes an ID
 * and returns a VARIANT; both calls are forwarded to the COM object.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("2180D2F0-D6A0-450B-BA2B-43A7C6A26E4F")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WASessionMemoryParamsClass : ISessionMemoryParams, WASessionMemoryParams
    {
        /// <summary>
        /// Set is dispatch ID 20 and Get is 0x15, which is 21.
        /// </summary>
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Set([In] WASDKParamID id, [MarshalAs(UnmanagedType.Struct), In] object newVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object Get([In] WASDKParamID id);
    }
}
