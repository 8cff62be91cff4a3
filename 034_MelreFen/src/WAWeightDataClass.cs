/*
 * Wraps a COM weight-data object with the five methods common to the data wrappers plus eight
 * read-only properties. All members are extern and forwarded, so the .NET instance stores nothing
 * and each read crosses into the COM object.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F35D8491-62DA-4B20-B11D-1F7348A452A8")]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WAWeightDataClass : IWeightData, WAWeightData
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Request([Optional, MarshalAs(UnmanagedType.Struct), In] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        /// <summary>
        /// commandID must be a WASDKCommandID, and pParams is an optional VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([Optional, MarshalAs(UnmanagedType.Struct), In] object pParams);
        /// <summary>
        /// The getters use dispatch IDs 1 through 8 in declaration order.
        /// </summary>
        public virtual extern System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        /// <summary>
        /// WEIGHT is an int, so it carries no fraction, and its type does not fix a unit.
        /// </summary>
        public virtual extern int WEIGHT { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        /// <summary>
        /// Stabilization is a bool that is read from the COM object on each call.
        /// </summary>
        public virtual extern bool Stabilization { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
        public virtual extern WeightExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
        public virtual extern WeightMode Mode { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; }
        public virtual extern WeightMethod Method { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; }
        /// <summary>
        /// Source is a WeightSource, whose named values jump from 1 to 10, so values 2 to 9 match
        /// no member.
        /// </summary>
        public virtual extern WeightSource Source { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; }
    }
}
