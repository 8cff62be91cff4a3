/*
 * Declares a dual COM interface for event notification: EnableEvent registers a wait handle for an
 * event ID and returns a cookie, which DisableEvent and GetEventData take back to name that
 * registration.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Hdv62ProxyLib
{
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [Guid("1816EA9C-89D1-4951-8571-501EEA9689C8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INotify
    {
        [PreserveSig]
        Int32 EnableEvent([In] UInt32 EventID,
                          [In] SafeWaitHandle EventHandle,
                          out IntPtr Cookie);
        [PreserveSig]
        Int32 DisableEvent([In] UInt32 EventID,
                           [In] IntPtr Cookie);
        /// <summary>
        /// The caller owns Buf, which must stay valid for BufLen during the call, and DataSize
        /// reports how much was filled.
        /// </summary>
        [PreserveSig]
        Int32 GetEventData([In] UInt32 EventID, [In] IntPtr Cookie,
                           [In] UInt32 BufLen, [In] IntPtr Buf,
                           out UInt32 DataSize);
    }
}
