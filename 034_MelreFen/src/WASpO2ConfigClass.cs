/*
 * Wraps a COM configuration object with Read and Execute plus two read-only properties. All
 * members are extern and forwarded to the COM object, so the .NET instance holds no copy of the
 * settings.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F5DF9EA2-BC07-4681-8994-285BE3CA753C")]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComImport]
    public class WASpO2ConfigClass : ISpO2Config, WASpO2Config
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void Read([Optional, MarshalAs(UnmanagedType.Struct), In] object pParamSet);
        [DispId(0x16)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [MarshalAs(UnmanagedType.Struct), Optional, In] object pParams);
        /// <summary>
        /// The property getters use dispatch IDs 1 and 2, separate from the methods' 0x15 and 0x16.
        /// </summary>
        public virtual extern bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern SpO2Module InstalledModule { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
    }
}
