/*
 * Declares a dual COM interface through which managed code reaches low-level card controls: raw
 * and I2C register access, digital I/O pins and their interrupt, trigger input and output
 * settings, the video source, and EDID status flags and ROM contents. Every method returns its
 * native HRESULT as an Int32, and the read methods hand their result back through an out
 * parameter.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Hdv62ProxyLib
{
    /// <summary>
    /// ComImport with this Guid binds the declaration to the native interface, and
    /// SuppressUnmanagedCodeSecurity skips the per-call stack walk for unmanaged-code permission.
    /// </summary>
    [ComImport()]
    [Guid("CA47C4A4-DF2D-4b3f-A2D8-3F66D2D455E1")]
    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdvance
    {
        /// <summary>
        /// PreserveSig keeps the HRESULT as the return value instead of turning failures into
        /// exceptions, so callers must check it. The declaration order fixes each method's vtable
        /// slot after the dual-interface base methods, so inserting or reordering members misroutes
        /// calls.
        /// </summary>
        [PreserveSig] 
        Int32 WriteRegister([In] UInt32 RegNum, [In] UInt32 RegValue );
        [PreserveSig] 
        Int32 ReadRegister([In] UInt32 RegNum, out UInt32 RegValue);
        [PreserveSig] 
        Int32 I2C_WriteRegister([In] UInt32 DevAddr, 
                                [In] UInt32 RegAddr, 
                                [In] UInt32 RegValue);
        [PreserveSig]
        Int32 I2C_ReadRegister([In] UInt32 DevAddr,
                               [In] UInt32 RegAddr,
                               out UInt32 RegValue);
        [PreserveSig]
        Int32 DIO_WritePins([In] UInt32 StartPin, 
                            [In] UInt32 StopPin, 
                            [In] UInt32 Value);
        [PreserveSig]
        Int32 DIO_ReadPins([In] UInt32 StartPin, 
                           [In] UInt32 StopPin, 
                           out UInt32 Value);
        [PreserveSig]
        Int32 DIO_ReadDOs([In] UInt32 StartPin,
                          [In] UInt32 StopPin, 
                          out UInt32 Value);
        [PreserveSig]
        Int32 DIO_EnableInterrupt();
        [PreserveSig]
        Int32 DIO_DisableInterrupt();
        [PreserveSig]
        Int32 TriggerIn_WriteMode([In] UInt32 Value);
        [PreserveSig]
        Int32 TriggerIn_ReadMode(out UInt32 Value);
        [PreserveSig]
        Int32 TriggerIn_WritePolarity([In] UInt32 Value);
        [PreserveSig]
        Int32 TriggerIn_ReadPolarity(out UInt32 Value);
        [PreserveSig]
        Int32 TriggerIn_SoftwareTrigger();

        [PreserveSig]
        Int32 TriggerOut_OnePulseOut();
        [PreserveSig]
        Int32 TriggerOut_WritePolarity([In] UInt32 Value);
        [PreserveSig]
        Int32 TriggerOut_ReadPolarity(out UInt32 Value);
        [PreserveSig]
        Int32 TriggerOut_WritePulseWidth([In] UInt32 Value);
        [PreserveSig]
        Int32 TriggerOut_ReadPulseWidth(out UInt32 Value);

        [PreserveSig]
        Int32 ReadVideoSource(out UInt32 Value);

        [PreserveSig]
        Int32 EDID_WriteReadyStatus([In] UInt32 Value);
        [PreserveSig]
        Int32 EDID_ReadReadyStatus(out UInt32 Value);
        [PreserveSig]
        Int32 EDID_WriteAccessPermission([In] UInt32 Value);
        [PreserveSig]
        Int32 EDID_ReadAccessPermission(out UInt32 Value);
        [PreserveSig]
        Int32 EDID_WriteWriteProtection([In] UInt32 Value);
        [PreserveSig]
        Int32 EDID_ReadWriteProtection(out UInt32 Value);
        /// <summary>
        /// The ROM is reached one Offset and Value pair per call, so a full write or read takes one
        /// call per offset.
        /// </summary>
        [PreserveSig]
        Int32 EDID_WriteRom([In] UInt32 Offset, [In] UInt32 Value);
        [PreserveSig]
        Int32 EDID_ReadRom([In] UInt32 Offset, out UInt32 Value);
    }
}
