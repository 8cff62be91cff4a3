/*
 * Captures mono 16-bit audio from a named input device through a native library and hands each
 * buffer to a caller-supplied callback. Start stops any running capture, finds the device's
 * position in the library's comma-separated device list, opens capture at SampleRate, then sets
 * the microphone level from a configuration value. The capture handle is shared by Start, Stop and
 * SetVolume, and Stop sets it to -1 after closing it. SetBufferSize should be called before Start,
 * since Start uses its value to size the native buffer.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PCPUSB {
    public class PCPUSB : ISteth.ISteth {
        private string[] Devices = null;
        private int BufferSizeInSamples;
        private ISteth.ReceiveAudioDelegate_IntPtr AudioInCallback;
        private int WaveInHandle;
        private bool StethRunning;
        private Action<string, string> _showAlertWindowMethod;
        private bool _LastAudioTransmissionTypeSelected = false;

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int StartWaveIn(int DeviceID, int Channels, int Bits, int Samples, int BufferSize, ISteth.ReceiveAudioDelegate_IntPtr Callback);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void StopWaveIn(int Handle);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int GetAudioInDevices(ref System.IntPtr Devices);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetMicrophoneVolume(int ID, UInt16 Level);

        public PCPUSB() : this((Action<string, string>) null) {
        }

        /// <summary>
        /// Sample rate in hertz, passed to StartWaveIn as its Samples argument; 8000 unless changed
        /// through SampleRate.
        /// </summary>
        private int _SampleRate = 8000;

        public PCPUSB(Action<string, string> showAlertWindowMethod) {
            _showAlertWindowMethod = showAlertWindowMethod;
        }

        public string GetDeviceNames() => "PCP-1";

        /// <summary>
        /// The native call fills ptr with a BSTR holding device names separated by commas.
        /// </summary>
        private string[] AudioInDevs() {
            IntPtr ptr = new IntPtr();
            GetAudioInDevices(ref ptr);

            string str = Marshal.PtrToStringBSTR(ptr);
            return str.Split(new char[] { ',' });
        }

        public int GetWaveInID() => WaveInHandle;

        public int SampleRate { get { return _SampleRate; } set { _SampleRate = value; } }

        /// <summary>
        /// Only stores the size in samples; Start turns it into bytes.
        /// </summary>
        public int SetBufferSize(int Size) {
            BufferSizeInSamples = Size;

            return BufferSizeInSamples;
        }

        public bool Start(string strAudioDevice, ISteth.ReceiveAudioDelegate_IntPtr Callback, ISteth.IOType Type, bool LastAudioTransmissionTypeSelected, int Index = 0) {
            Stop();
            // If no name matches, AudioInIndex stays 0 and the first device is used; for the list
            // "A,B,C" and "B", the index is 1.
            int AudioInIndex = 0;
            int count = 0;
            IntPtr ptr = new IntPtr();
            GetAudioInDevices(ref ptr);
            string sDevs = Marshal.PtrToStringBSTR(ptr);
            string[] splitDevs = sDevs.Split(new char[] { ',' });
            if (splitDevs != null && splitDevs.Length > 0) {
                foreach (string str in splitDevs) {
                    if (str == strAudioDevice) {
                        AudioInIndex = count;
                        break;
                    }
                    count++;
                }
            }

            // Holding the delegate in a field keeps it referenced while native code calls it back.
            AudioInCallback = Callback;
            try {
                // One channel of 16-bit samples takes two bytes each, so 1024 samples give a
                // 2048-byte buffer.
                WaveInHandle = StartWaveIn(AudioInIndex, 1, 16, SampleRate, BufferSizeInSamples * 2, AudioInCallback);
            }
            catch {
                Stop();
                return false;
            }

            SetVolume(CSConfiguration.CSConfig.StateFlags.LockLevel);

            StethRunning = true;
            return true;
        }

        public void Stop() {
            if (WaveInHandle != -1) {
                StopWaveIn(WaveInHandle);
                WaveInHandle = -1;
            }

            StethRunning = false;
        }

        public bool EQDialogAvailable() => true;

        public bool IsStethRunning() => this.StethRunning;

        public ISteth.EQState GetEQState() => ISteth.EQState.NotSupported;

        public void Write(byte[] AudioData) {
        }

        public void SetVolume(int Volume) {
            // The capture handle is passed as the ID of the microphone whose level is set.
            int WaveInHandle = GetWaveInID();
            SetMicrophoneVolume(WaveInHandle, (ushort)Volume);
        }
    }
}
