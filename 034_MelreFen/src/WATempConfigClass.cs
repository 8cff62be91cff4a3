/*
 * Wraps a COM configuration object that exposes only Read and Execute, both forwarded to the COM
 * object. Unlike the other config wrappers here, it has no readable properties.
 */
namespace MelreFen
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [Guid("919D0008-6DF2-420B-864F-A1D37F402E8A")]
    [ComImport]
    public class WATempConfigClass : ITempConfig, WATempConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void Read([Optional, MarshalAs(UnmanagedType.Struct), In] object pParamSet);
        /// <summary>
        /// commandID takes a WASDKCommandID value, which runs from 3 to 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [Optional, MarshalAs(UnmanagedType.Struct), In] object pParams);
    }
}
