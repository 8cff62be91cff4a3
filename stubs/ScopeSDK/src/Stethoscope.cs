// Stand-in for the vendor's Bluetooth stethoscope SDK: one paired scope. Connect fails unless the
// scope is in connect mode (InConnectMode). Its input stream is the bytes put in Input (the scope's
// sound as 16-bit samples); what is written to its output stream is kept in Output.
using System;
using System.IO;

namespace MMM.HealthCare.Scopes.Device
{
    public enum AudioInputSwitch
    {
        AfterFilter,
        BeforeFilter,
        StethOnly
    }

    public class ErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class OutOfRangeEventArgs : EventArgs
    {
        public bool IsOutOfRange { get; set; }
    }

    public class Stethoscope
    {
        public bool InConnectMode = true;
        public MemoryStream Input = new MemoryStream();
        public readonly MemoryStream Output = new MemoryStream();
        public AudioInputSwitch? InputSwitch;

        public Stethoscope(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsULawEncoded { get; set; }

        public event EventHandler Disconnected;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<OutOfRangeEventArgs> OutOfRange;

        public void Connect()
        {
            if (!InConnectMode)
                throw new IOException("Stethoscope did not answer.");
            IsConnected = true;
        }

        public void Disconnect()
        {
            IsConnected = false;
            if (Disconnected != null) Disconnected(this, EventArgs.Empty);
        }

        public void StartAudioInput(AudioInputSwitch inputSwitch)
        {
            InputSwitch = inputSwitch;
        }

        public void StopAudioInput()
        {
            InputSwitch = null;
        }

        public void StartAudioOutput()
        {
        }

        public Stream AudioInputStream
        {
            get
            {
                if (InputSwitch == null)
                    throw new InvalidOperationException("Audio input not started.");
                return Input;
            }
        }

        public Stream AudioOutputStream
        {
            get { return IsConnected ? Output : null; }
        }
    }
}
