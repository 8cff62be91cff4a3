/*
 * Exposes functions from the native LogitechCameraControl library as static extern methods with
 * the cdecl calling convention. The rest of the program can use them to list devices, select one
 * by name, query which controls it supports, move pan, tilt and zoom, and read back positions. The
 * class keeps no state of its own. Each call goes straight to the native library, so any state
 * such as the selected device lives on the native side.
 */
using System;
using System.Runtime.InteropServices;

namespace CameraControlManager
{
    // imports the functions from the logitech camera control dll and exposes the c# public methods 
    // for use by the rest of the application to allow camera control
    public static class LCCApi
    {
        /// <summary>
        /// The two flags use separate bits, so they can be combined and tested with a bitwise AND.
        /// For example, 0x1 | 0x2 gives 3, which has both bits set.
        /// </summary>
        public const int SUPPORT_GET = 0x1;
        public const int SUPPORT_SET = 0x2;


        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Initialize();

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release();

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Disconnect();

        /// <summary>
        /// Both results come back through out parameters: an unmanaged pointer and an entry count.
        /// The caller has to read the entries from that pointer itself.
        /// </summary>
        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetDeviceList(out IntPtr pList, out int count);

        /// <summary>
        /// The name is passed as a null-terminated ANSI string, so characters outside the ANSI code
        /// page may not reach the native side intact.
        /// </summary>
        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetDevice([MarshalAs(UnmanagedType.LPStr)] string friendlyName);

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsDigitalController();


        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTiltSupport();

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTiltRelativeSupport();


        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetPanSupport();

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetPanRelativeSupport();


        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetZoomSupport();


        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetZoomRelativeSupport();

        /// <summary>
        /// The int is passed to the native side unchanged; no range check is made here.
        /// </summary>
        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Pan(int value);

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool PanRelative(int value);

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Tilt(int value);

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool TiltRelative(int value);

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Zoom(int value);

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ZoomRelative(int value);

        /// <summary>
        /// The position getters return the native int as is, with no conversion.
        /// </summary>
        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTilt();

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetPan();

        [DllImport("LogitechCameraControl", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetZoom();
    }
}
