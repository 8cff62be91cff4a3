/*
 * Wraps a COM configuration object for weight settings. Read and Execute forward to the COM
 * object, and four read-only properties expose its settings, with each read being its own call.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FHidden), Guid("DBE1BD2C-5B41-4FDD-9432-FCE867E63B5F"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class WAWeightConfigClass : IWeightConfig, WAWeightConfig
    {
        [DispId(0x15)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Read([In, MarshalAs(UnmanagedType.Struct), Optional] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [MarshalAs(UnmanagedType.Struct), Optional, In] object pParams);
        public virtual extern bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern bool ManualWeight { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        /// <summary>
        /// Per WeightDisplayUnits, DisplayUnits is 0 for pounds and 1 for kilograms.
        /// </summary>
        public virtual extern WeightDisplayUnits DisplayUnits { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        /// <summary>
        /// WeightDefault is an int whose unit is not given by its type.
        /// </summary>
        public virtual extern int WeightDefault { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
    }
}
