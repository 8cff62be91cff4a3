/*
 * Wraps a COM data object that exposes the shared Request, Properties, GetParams, Execute and
 * GetErrorData calls plus eight read-only properties. Every member is extern, so each property
 * read is a separate call into the COM object. Two reads in a row cross into it twice, and nothing
 * is cached on the .NET side.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("AB12D65E-80B5-4C35-9FB2-A54D984B762D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WASpO2DataClass : ISpO2Data, WASpO2Data
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void Request([Optional, In, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        /// <summary>
        /// Execute takes a WASDKCommandID and an optional VARIANT argument.
        /// </summary>
        [DispId(0x18), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        [DispId(0x19), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([Optional, MarshalAs(UnmanagedType.Struct), In] object pParams);
        /// <summary>
        /// The getters take dispatch IDs 1 through 8 in declaration order, below the methods' 21 to
        /// 25.
        /// </summary>
        public virtual extern System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        /// <summary>
        /// Sat and HR come back as plain int with no unit in the type; Status, ExtStatus, Source,
        /// Mode and Method are enums to compare against their members.
        /// </summary>
        public virtual extern int Sat { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        public virtual extern int HR { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
        public virtual extern SpO2ExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
        public virtual extern SpO2Module Source { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; }
        public virtual extern SpO2Mode Mode { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; }
        public virtual extern SpO2Method Method { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; }
    }
}
