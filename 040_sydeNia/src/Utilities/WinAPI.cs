/*
 * Declares native Windows calls for showing a window, creating and finding a console, and getting
 * an assembly cache interface from fusion.dll.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace sydeNia.Utilities
{
    internal static class WinAPI
    {
        #region Windows API

        /// <summary>
        /// nCmdShow takes a Win32 SW_ value, and the result reports whether the window was visible
        /// before, not whether the call succeeded.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// SetLastError lets a failure be read through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool AllocConsole();

        /// <summary>
        /// Returns IntPtr.Zero when the process has no console.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetConsoleWindow();

        /// <summary>
        /// The HRESULT comes back as an IntPtr, and reserved must be 0.
        /// </summary>
        [DllImport("fusion.dll")]
        public static extern IntPtr CreateAssemblyCache(out IAssemblyCache ppAsmCache, int reserved);
        #endregion
    }
}
