/*
 * Declares a dual COM interface that reports the card's hardware, firmware and driver versions and
 * its ID, each as a UInt32 out value beside an Int32 HRESULT.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Hdv62ProxyLib
{
    [ComImport()]
    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("4A857E85-A50F-46b6-967D-48BFE2E975FE")]
    public interface ICardInfo
    {
        [PreserveSig] 
        Int32 GetHardwareVersion(out UInt32 Version);
        [PreserveSig] 
        Int32 GetFirmwareVersion(out UInt32 Version);
        [PreserveSig]
        Int32 GetDriverVersion(out UInt32 Version);
        [PreserveSig] 
        Int32 GetCardID(out UInt32 ID);
    }
}
