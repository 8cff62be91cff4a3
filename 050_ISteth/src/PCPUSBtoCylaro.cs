/*
 * Presents one device object that forwards every audio call to a single wrapped device, chosen by
 * the direction given at construction: PCPUSB for input, Cylaro3200 for output. The constructor
 * sets one sample rate, buffer mode and buffer size on both this object and the wrapped device, so
 * both report the same settings. GetStethOutputType and MatchDeviceName answer on their own
 * instead of asking the wrapped device.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ISteth
{
    /// <summary>
    /// Combined device. For input it wraps a PCPUSB that records sound, and for output an
    /// Cylaro3200 used for listening. Every call goes to that one wrapped device.
    /// </summary>
    public class PCPUSBtoCylaro : ISteth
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

        // Aggregated stethoscopes

        ISteth AggregatedSteth;

        private PCPUSBtoCylaro() { }

        public PCPUSBtoCylaro(Action<string, string> showAlertWindowMethod, ErrorNotifRemoteDelegate ErrorNotifRemoteDel, ShowAlertYesNoWindowDelegate ShowAlertYesNoWindowDel, SendClearStethErrorClearDelegate SendClearStethErrorClearDel, IOType InputOrOutput)
            : base(showAlertWindowMethod, ErrorNotifRemoteDel, ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, InputOrOutput)
        {

            // Only the direction decides which device is wrapped; the two kinds are never both
            // created.
            if (InputOrOutput == IOType.Input)
            {
                AggregatedSteth = new PCPUSB(showAlertWindowMethod, ErrorNotifRemoteDel, ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, InputOrOutput);
            }
            else
            {
                AggregatedSteth = new Cylaro3200(showAlertWindowMethod, ErrorNotifRemoteDel, ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, InputOrOutput);
            }

            // These assignments run after the wrapped object's constructor, so they take the place
            // of its defaults; PCPUSB would otherwise start at 8000 Hz with a full buffer.
            AggregatedSteth.SampleRate = _sampleRate = 4000;
            AggregatedSteth.UseHalfBuffer = _useHalfBuffer = true;
            AggregatedSteth.BufferSizeInSamples = _bufferSizeInSamples = 1024;
        }

        public override string GetDeviceNames()
        {
            return AggregatedSteth.GetDeviceNames();
        }

        public int GetWaveInID()
        {
            // The wrapped device is identified by its ToString text; any device that does not
            // report PCPUSB gives -1.
            if (AggregatedSteth.ToString() == "PCPUSB")
            {
                return ((PCPUSB)AggregatedSteth).WaveInHandle;
            }
            return -1;
        }

        public override bool Start(string strAudioDevice, ReceiveAudioDelegate_ByteArray Callback, IOType Type, bool LastAudioTransmissionTypeSelected, int Index = 0)
        {
            // The wrapped device keeps its own running state and handle; this object stores none.
            return AggregatedSteth.Start(strAudioDevice, Callback, Type, LastAudioTransmissionTypeSelected, Index);
        }

        /// <summary>
        /// Goes to the Cylaro3200 static method, so it works whichever device is wrapped.
        /// </summary>
        public int FindSteth(string Pin)
        {
            return Cylaro3200.FindSteth(Pin);
        }

        public override void Stop()
        {
            AggregatedSteth.Stop();
        }

        public override bool EQDialogAvailable()
        {
            return AggregatedSteth.EQDialogAvailable();
        }

        public override bool IsStethRunning()
        {
            return AggregatedSteth.IsStethRunning();
        }

        public override EQState GetEQState()
        {
            return AggregatedSteth.GetEQState();
        }

        public override void Write(byte[] AudioData)
        {
            // For input, the wrapped PCPUSB discards the data.
            AggregatedSteth.Write(AudioData);
        }

        public override void SetVolume(int Volume)
        {

            AggregatedSteth.SetVolume(Volume);
        }

        public override string ToString()
        {
            return "PCPUSBtoCylaro";
        }

        public override StethOutputType GetStethOutputType(IOType Type)
        {
            // Answered from the argument alone, whichever device is wrapped.
            if (Type == IOType.Input)
            {
                return StethOutputType.RNKSteth;
            }
            return StethOutputType.CylaroSteth;
        }

        public override bool MatchDeviceName(string DeviceName)
        {
            // There is not device, it is a mix of Input and Output.
            return false;
        }
    }

}
