/*
 * Wraps a COM data object with the same five methods as the other data wrappers plus seven
 * read-only properties. All members are extern and forwarded to the COM object, so nothing is
 * stored on the .NET side and each property read is its own call.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("BEB3499B-36C9-4978-951F-E66CEFF3F5AD"), TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None), ComImport]
    public class WATempDataClass : ITempData, WATempData
    {
        /// <summary>
        /// pParamSet is an optional VARIANT argument, so callers may leave it out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void Request([Optional, In, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [Optional, In, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// GetErrorData returns a WAErrorData interface pointer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        public virtual extern WAErrorData GetErrorData([In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        /// <summary>
        /// The getters use dispatch IDs 1 through 7 in declaration order.
        /// </summary>
        public virtual extern System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        public virtual extern TempExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        public virtual extern TempModule Source { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
        public virtual extern TempMode Mode { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
        public virtual extern TempMethod Method { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; }
        /// <summary>
        /// TEMPERATURE is a float whose type gives no unit; the enum properties use Temp-specific
        /// types, not those of the weight or SpO2 wrappers.
        /// </summary>
        public virtual extern float TEMPERATURE { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; }
    }
}
