/*
 * Win32 imports to show or hide a window, create a console for the process, and get the console
 * window's handle.
 */
using System;
using System.Runtime.InteropServices;

namespace EnterpriseEmailAdapter.Utilities
{
    internal static class WinAPI
    {
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetConsoleWindow();
    }
}
