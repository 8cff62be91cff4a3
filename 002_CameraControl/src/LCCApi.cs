/*
 * Exposes native camera-control functions to managed code through P/Invoke, each bound with the
 * cdecl calling convention.
 */
using System;
using System.Runtime.InteropServices;
namespace CameraControl
{
    public static class LCCApi
    {
        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Initialize();

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release();

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetDeviceList(out IntPtr pList, out int count);
    }
}
