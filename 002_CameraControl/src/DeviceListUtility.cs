using System;
using System.Runtime.InteropServices;

namespace CameraControl
{
    /// <summary>
    /// Names of the Logitech cameras, read through the native LogitechCameraControl library (LCCApi).
    /// Where the library can't be loaded the list is empty.
    /// </summary>
    class DeviceListUtility
    {
        public DeviceListUtility()
        {
            try
            {
                LCCApi.Initialize();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GetDeviceList hands back count pointers to ANSI friendly names (the form LCCApi.SetDevice takes).
        /// </summary>
        public string[] getDeviceList()
        {
            try
            {
                IntPtr pList;
                int count;
                LCCApi.GetDeviceList(out pList, out count);

                string[] devices = new string[count];
                for (int i = 0; i < count; i++)
                {
                    devices[i] = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(pList, i * IntPtr.Size));
                }
                return devices;
            }
            catch (Exception)
            {
                return new string[0];
            }
        }
    }
}
