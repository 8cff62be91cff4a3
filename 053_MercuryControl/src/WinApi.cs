using System;
using System.Runtime.InteropServices;

namespace MercuryControl
{
    /// <summary>
    /// Window rectangle in screen coordinates, as user32 GetWindowRect fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// The user32 calls that place this window beside the "eNcounter Connect" window.
    /// </summary>
    public static class WinApi
    {
        public const uint SWP_NOSIZE = 0x0001;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// Bounds of the primary screen.
        /// </summary>
        public static System.Drawing.Rectangle GetScreenSize()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds;
        }
    }
}
