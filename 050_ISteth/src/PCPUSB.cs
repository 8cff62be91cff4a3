/*
 * Captures mono 16-bit audio from a USB input device through the native GMAudioLib library and
 * hands each filled buffer to the caller's byte-array callback. Start resolves the device name to
 * a numeric ID, opens capture with LocalCallback as the native callback, reads the device
 * description into _deviceLongName, and only then applies the configured volume and marks the
 * device running. LocalCallback copies each native buffer into a new managed array before
 * forwarding it. The consumer callback and its native wrapper are held in static fields, so all
 * instances share them. Stop closes the handle and resets the state that Start sets.
 */
using System;
using System.Runtime.InteropServices;

namespace ISteth
{
    public class PCPUSB : ISteth
    {
        // Generic dll routines
        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int StartWaveIn(int DeviceID, int Channels, int Bits, int Samples, int BufferSize, ReceiveAudioDelegate_IntPtr Callback);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void StopWaveIn(int Handle);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetAudioInDevices(ref System.IntPtr Devices);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetMicrophoneVolume(int ID, ushort Level);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetAudioInDeviceName([MarshalAs(UnmanagedType.LPWStr)] string DeviceGUID, ref System.IntPtr bstrName);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetAudioInDeviceDescription([MarshalAs(UnmanagedType.LPWStr)] string DeviceName, ref System.IntPtr Description);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetAudioInDeviceID([MarshalAs(UnmanagedType.LPWStr)] string DeviceName, ref int deviceID);

        /// <summary>
        /// Native capture handle; -1 means no capture is open, and Stop, SetVolume and GetWaveInID
        /// all test for that value.
        /// </summary>
        int _waveInHandle = -1;

        // Callbacks

        static ReceiveAudioDelegate_ByteArray AudioInCallback = null;
        static ReceiveAudioDelegate_IntPtr LocalCallbackDel = null;	// Make sure callbacks are not GC'ed
        /// <summary>
        /// Kept in a static field so the delegate handed to StartWaveIn by Test stays reachable
        /// while native code may call it.
        /// </summary>
        static ReceiveAudioDelegate_IntPtr TestCallbackDel = new ReceiveAudioDelegate_IntPtr(TestCallback);

        bool _stethRunning = false;

        /// <summary>
        /// Description of the device read in Start; stays empty when Start fails before that step.
        /// </summary>
        public string _deviceLongName = "";

        private PCPUSB() { }

        public PCPUSB(Action<string, string> showAlertWindowMethod, ErrorNotifRemoteDelegate ErrorNotifRemoteDel, ShowAlertYesNoWindowDelegate ShowAlertYesNoWindowDel, SendClearStethErrorClearDelegate SendClearStethErrorClearDel, IOType InputOrOutput)
            : base(showAlertWindowMethod, ErrorNotifRemoteDel, ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, InputOrOutput)
        {
            // With a full buffer, 1024 samples at 16 bits each open native buffers of 2048 bytes.
            _sampleRate = 8000;
            _useHalfBuffer = false;
            _bufferSizeInSamples = 1024;
        }

        public override string GetDeviceNames()
        {
            return "PCP-1";
        }

        private String[] AudioInDevs()
        {
            System.IntPtr DevRef = new System.IntPtr();
            GetAudioInDevices(ref DevRef);
            string _AudioInDevs = Marshal.PtrToStringBSTR(DevRef);

            return _AudioInDevs.Split(',');
        }

        public int GetWaveInID()
        {
            return _waveInHandle;
        }

        public override bool Start(string strAudioDevice, ReceiveAudioDelegate_ByteArray Callback, IOType Type, bool LastAudioTransmissionTypeSelected, int Index = 0)
        {
            // Any capture already open is closed first, so a repeated Start never leaves an
            // earlier handle running.
            Stop();
            _deviceLongName = "";

            AudioInCallback = Callback;
            // A new wrapper delegate is stored in a static field before it is passed to native
            // code, so it cannot be collected while capture runs.
            LocalCallbackDel = new ReceiveAudioDelegate_IntPtr(LocalCallback);

            int id = 0;

            // The device name must resolve to an ID; otherwise nothing is opened.
            if (GetSelectedAudioInIndex(strAudioDevice, out id) == false)
            {
                return false;
            }

            AudioInCallback = Callback;

            try
            {
                // Buffer size is in bytes: two bytes per 16-bit sample, so 1024 samples give 2048
                // bytes, or 1024 bytes in the half-buffer case.
                if (_useHalfBuffer)
                    _waveInHandle = StartWaveIn(id, 1, 16, SampleRate, (BufferSizeInSamples * 2) / 2, LocalCallbackDel);
                else
                    _waveInHandle = StartWaveIn(id, 1, 16, SampleRate, BufferSizeInSamples * 2, LocalCallbackDel);
            }
            catch
            {
                Stop();
                return false;
            }

            // -1 from StartWaveIn means the device could not be opened.
            if (_waveInHandle == -1)
            {
                return false;
            }

            System.IntPtr DevRef = new System.IntPtr();
            IntPtr ret = GetAudioInDeviceDescription(strAudioDevice, ref DevRef);
            // Capture is closed again when this returns false, and _stethRunning stays false
            // until the description is read.
            if (DevRef == System.IntPtr.Zero)
            {
                Stop();
                return false;
            }

            _deviceLongName = Marshal.PtrToStringBSTR(DevRef);

            // Runs after _waveInHandle is assigned, because SetVolume does nothing while the
            // handle is -1.
            SetVolume(CSConfiguration.CSConfig.StateFlags.LockLevel);

            _stethRunning = true;

            return true;
        }

        /// <summary>
        /// Called by the native library with a buffer pointer and a byte count.
        /// </summary>
        private void LocalCallback(IntPtr Buf, int Len)
        {
            if (_useHalfBuffer)
            {
                // The array is twice Len long, but only the first Len bytes are filled from the
                // native buffer, and the full doubled length is passed on; for Len 1024 the
                // consumer gets 2048 bytes whose last 1024 are zero.
                byte[] _Buf = new byte[Len * 2];
                Marshal.Copy(Buf, _Buf, 0, Len);
                try
                {
                    // Exceptions from the consumer are caught and discarded, so none reaches back
                    // into the native caller.
                    if (AudioInCallback != null) AudioInCallback(_Buf, _Buf.Length);
                }
                catch (Exception) { };

            }
            else
            {
                byte[] _Buf = new byte[Len];
                Marshal.Copy(Buf, _Buf, 0, Len);
                try
                {
                    if (AudioInCallback != null) AudioInCallback(_Buf, Len);
                }
                catch (Exception) { };

            }

        }

        public override void Stop()
        {
            // A second call finds the handle at -1 and only clears the running flag.
            if (_waveInHandle != -1)
            {
                StopWaveIn(_waveInHandle);
                _waveInHandle = -1;
            }
            _stethRunning = false;
        }

        public override bool EQDialogAvailable()
        {
            return true;
        }

        public override bool IsStethRunning()
        {
            return _stethRunning;
        }

        public override EQState GetEQState()
        {
            return EQState.NotEnabled;
        }

        /// <summary>
        /// Capture-only device: data to play is ignored.
        /// </summary>
        public override void Write(byte[] AudioData)
        {
            return;
        }

        public override void SetVolume(int Volume)
        {
            int id = GetWaveInID();
            if (id != -1)
            {
                // The capture handle is passed as the ID of the device whose microphone level is
                // set.
                SetMicrophoneVolume(id, (ushort)Volume);
            }
        }

        public override string ToString()
        {
            return "PCPUSB";
        }

        public int WaveInHandle
        {
            get
            {
                return _waveInHandle;
            }
        }

        public override StethOutputType GetStethOutputType(IOType Type)
        {
            return StethOutputType.RNKSteth;
        }

        public static bool Test(string DeviceName)
        {
            // An empty name is rejected before any native call.
            if (DeviceName == "") return false;

            int handle = -1;
            int id = 0;
            if (GetSelectedAudioInIndex(DeviceName, out id) == false)
            {
                return false;
            }

            try
            {
                // Opens capture at 8000 Hz with a 4096-byte buffer and a no-op callback, and
                // closes it again at once; success only shows the device can be opened.
                handle = StartWaveIn(id, 1, 16, 8000, 4096, TestCallbackDel);
            }
            catch
            {
                return false;
            }

            if (handle == -1)
            {
                return false;
            }
            StopWaveIn(handle);
            handle = -1;

            return true;
        }

        private static void TestCallback(IntPtr data, int size)
        {
            return;
        }

        public override bool MatchDeviceName(string DeviceName)
        {

            System.IntPtr DevRef = new System.IntPtr();
            GetAudioInDeviceDescription(_deviceLongName, ref DevRef);
            string _AudioDescription = Marshal.PtrToStringBSTR(DevRef);

            System.IntPtr DevRefL = new System.IntPtr();
            GetAudioInDeviceDescription(DeviceName, ref DevRefL);
            string _AudioDescriptionL = Marshal.PtrToStringBSTR(DevRef);


            // An empty _deviceLongName matches any name, since every string contains the empty
            // string.
            if (DeviceName.Contains(_deviceLongName)) return true;

            return false;
        }

        private static bool GetSelectedAudioInIndex(string ConfiguredOutDev, out int deviceID)
        {
            // The ID starts at -2 and keeps that value unless the native lookup writes one.
            deviceID = -2;
            IntPtr retval = GetAudioInDeviceID(ConfiguredOutDev, ref deviceID);

            // The native call signals success with a null pointer; any other return means the name
            // was not found.
            if (retval == System.IntPtr.Zero)
                return true;

            return false;
        }
    }
}
