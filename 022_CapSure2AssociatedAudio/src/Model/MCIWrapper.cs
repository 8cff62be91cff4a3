/*
 * Base for the MCI player and recorder; it wraps winmm's ANSI mciSendString and mciGetErrorString.
 * Each SendMCICommand overload funnels into the one taking a reply string and a window handle.
 * Where a caller passes neither, it fills in a discarded reply and a zero handle, which names no
 * callback window.
 */
using System;
using System.Text;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace CapSure2.AssociatedAudio.Model
{
    public abstract class MCIWrapper
    {
        [DllImport("winmm.dll", EntryPoint = "mciSendStringA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        protected static extern int mciSendString(
           string lpstrCommand,
           StringBuilder lpstrReturnString,
           int uReturnLength,
           int hwndCallback
        );

        [DllImport("winmm.dll", EntryPoint = "mciGetErrorStringA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool mciGetErrorString(
            int fdwError,
            StringBuilder lpszErrorText,
            int cchErrorText
        );
        
        private string error = string.Empty;
        
        private static string GetErrorText(int value)
        {
            // A buffer of 128 characters is passed to mciGetErrorString, which writes the message
            // for the given code into it.
            StringBuilder errorText = new StringBuilder(128);
            mciGetErrorString(value, errorText, errorText.Capacity);

            return errorText.ToString();
        }

        public string Error
        {
            get
            {
                return error;
            }
        }


        protected bool SendMCICommand(string command, out string retunrString, IntPtr handle)
        {
            StringBuilder returnString = new StringBuilder(128);

            int errorValue = mciSendString(command, returnString, returnString.Capacity, handle.ToInt32());
            retunrString = returnString.ToString();
            // Error is refreshed on every call, success included, so it describes only the most
            // recent command.
            error = GetErrorText(errorValue);

            // A nonzero code shows a message box with the decoded text and makes the method return
            // false; zero returns true.
            if (errorValue != 0)
            {
                System.Windows.MessageBox.Show("MCI error:\n" + error);
            }
                
            return errorValue == 0;
        }

        protected bool SendMCICommand(string command, IntPtr handle)
        {
            string r;
            return SendMCICommand(command, out r, handle);
        }

        protected bool SendMCICommand(string command, out string retunrString)
        {
            return SendMCICommand(command, out retunrString, IntPtr.Zero);
        }

        protected bool SendMCICommand(string command)
        {
            string returnString;
            return SendMCICommand(command, out returnString);
        }

    }
}
