/*
 * Binds three Cdecl exports of the native DSCrossBar library, which is loaded the first time any
 * of them is called.
 */
using System.Runtime.InteropServices;

namespace sydeNia.Utilities
{
    // Used to see if the correct camera type is connected
    public static class CBApi
    {
        [DllImport("DSCrossBar", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Initialize();


        [DllImport("DSCrossBar", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release();


        /// <summary>
        /// Both strings are marshalled as null-terminated ANSI text, and the bool result uses the
        /// default 4-byte Win32 BOOL marshalling.
        /// </summary>
        [DllImport("DSCrossBar", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool DoSVideoIn([MarshalAs(UnmanagedType.LPStr)] string vid, [MarshalAs(UnmanagedType.LPStr)] string pid);
    }
}
