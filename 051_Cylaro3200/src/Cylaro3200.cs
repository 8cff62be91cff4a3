/*
 * Wraps a Bluetooth stethoscope behind the ISteth interface, either streaming its audio in or
 * writing audio out to it. Start finds a paired device whose serial number contains the given
 * string and connects to it, asking the user whether to retry on failure. In input mode it also
 * starts a 100 ms timer. Each tick reads from the device stream into a buffer, and once
 * BufferSizeInSamples * 2 bytes have built up, copies the block to unmanaged memory, passes it to
 * the callback and signals an optional event. SetBufferSize must be called before the first tick,
 * because that is when the buffer is sized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

using MMM.HealthCare.Scopes.Device;
using RenviVex;
using System.Runtime.InteropServices;

namespace Cylaro3200
{
    public class Cylaro3200 : ISteth.ISteth
    {
        /// <summary>
        /// Tick period; each tick attempts one read from the stream.
        /// </summary>
        private const double CylaroTimerIntervalMs = 100.0;
        private Stethoscope TheSteth = null;
        private System.Timers.Timer CylaroTimer = null;
        /// <summary>
        /// Until a full block containing a non-zero byte arrives, blocks are forwarded as zeros;
        /// Stop does not reset this flag.
        /// </summary>
        private bool DataFound = false;
        /// <summary>
        /// Fetched on the first tick; Stop clears it, so the next tick fetches it again and
        /// reallocates the buffer.
        /// </summary>
        private System.IO.Stream StethStream = null;
        /// <summary>
        /// Bytes gathered in InputBuffer across ticks; each read appends at this offset.
        /// </summary>
        private int BytesRead = 0;
        /// <summary>
        /// Two bytes per sample. It is sized only when the stream is fetched, so a later
        /// SetBufferSize call takes effect after the next Stop.
        /// </summary>
        private byte[] InputBuffer;
        /// <summary>
        /// Guards a tick against overlapping with a still-running previous tick.
        /// </summary>
        private readonly object TickLock = new object();
        private int BufferSizeInSamples;
        /// <summary>
        /// Only stored and returned; nothing here passes it to the device.
        /// </summary>
        private int _SampleRate = 4000;
        /// <summary>
        /// Cached list of paired devices, refreshed by Start, Pair and UnPair and filled on demand
        /// by FindSteth and PairedSteths while it is null.
        /// </summary>
        public IList<Stethoscope> PairedStethList { get; private set; }

        /// <summary>
        /// Set only by ConnectToSteth and Stop; IsStethRunning and Write read it.
        /// </summary>
        private bool Running;
        private ISteth.IOType IOType;
        private bool FirstCallToAudioCallback = false;

        private ISteth.ReceiveAudioDelegate_IntPtr AudioInCallback = null;
        private IBluetoothManager _StethoscopeManager = null;
        private Action<string, string> _showAlertWindowMethod = null;

        private bool _LastAudioTransmissionTypeSelected = false;
        /// <summary>
        /// Signalled after each delivered block; null means nothing is signalled.
        /// </summary>
        private System.Threading.ManualResetEvent _NewBufferEvent;


        /// <summary>
        /// Native message-box import; the prompts in this class use the Windows Forms MessageBox
        /// instead.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int MessageBoxW(
            int hWnd,
            string text,
            string caption,
            uint type);

        /// <summary>
        /// With no alert callback, ShowAlertWindow does nothing.
        /// </summary>
        public Cylaro3200()
            : this(null)
        {
        }

        /// <summary>
        /// Identifier passed to Start, matched as a substring of device serial numbers.
        /// </summary>
        public string CurrentPin = "";

        /// <summary>
        /// The Bluetooth manager and the paired list are obtained later, on first use.
        /// </summary>
        public Cylaro3200(Action<string, string> showAlertWindowMethod)
        {
            _showAlertWindowMethod = showAlertWindowMethod;
            _StethoscopeManager = null;
            PairedStethList = null;
        }

        private void ShowAlertWindow(string line1, string line2 = "")
        {
            if (_showAlertWindowMethod != null)
            { _showAlertWindowMethod(line1, line2); }
        }

        public string GetDeviceNames()
        {
            return "Cylaro 3200";
        }

        public int SampleRate
        {
            get { return _SampleRate; }
            set { _SampleRate = value; }
        }

        /// <summary>
        /// Stores the size without checking it and returns it as given.
        /// </summary>
        public int SetBufferSize(int Size)
        {
            this.BufferSizeInSamples = Size;
            return this.BufferSizeInSamples;
        }

        /// <summary>
        /// Returns Running, which ConnectToSteth sets in both modes, so a successful output
        /// connection also returns true.
        /// </summary>
        public bool Start(  string strAudioDevice,
                            ISteth.ReceiveAudioDelegate_IntPtr Callback,
                            ISteth.IOType Type,
                            bool LastAudioTransmissionTypeSelected,
                            int Index = -1 )
        {
            CurrentPin = strAudioDevice;
            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }

            _LastAudioTransmissionTypeSelected = LastAudioTransmissionTypeSelected;

            this.IOType = Type;
            AudioInCallback = Callback;

            // Any Index passed by the caller is overwritten by the search result.
            Index = FindSteth(CurrentPin);
            if (Index == -1)
            { return false; }

            TheSteth = Cylaro_SelectSethoscopeFromUser(Index);
            if (TheSteth == null)
            {
                Logger.Instance.log(LogMsgSource.ISteth, "Couldn't get a Cylaro Steth object.");
                Running = false;
                return false;
            }

            // The timer is armed before connecting; if the connection is abandoned, ConnectToSteth
            // disables it.
            if (IOType == ISteth.IOType.input)
            {
                // The old timer is disposed first so two timers never read the same stream.
                if (CylaroTimer != null)
                {
                    CylaroTimer.Dispose();
                    CylaroTimer = null;
                }
                CylaroTimer = new System.Timers.Timer();
                CylaroTimer.Elapsed += new ElapsedEventHandler((sender, e) => CylaroTimerProc(sender, e, this));
                CylaroTimer.Interval = CylaroTimerIntervalMs;
                CylaroTimer.Enabled = true;
                CylaroTimer.AutoReset = true;

                Running = ConnectToSteth();
                if (Running)
                {
                    // Turns off μ-law encoding so the stream carries unencoded samples.
                    TheSteth.IsULawEncoded = false;
                    TheSteth.StartAudioInput(AudioInputSwitch.StethOnly);
                }
                else
                {
                    Logger.Instance.log(LogMsgSource.ISteth, "Cylaro Input - Couldn't connect to stethoscope.");
                }
            }
            else
            {
                bool bSuccess = ConnectToSteth();
                if (bSuccess)
                {
                    TheSteth.IsULawEncoded = false;
                    TheSteth.StartAudioOutput();
                }
                else
                {
                    Logger.Instance.log(LogMsgSource.ISteth, "Cylaro Output - Couldn't connect to stethoscope.");
                }
            }

            // Refreshed even when the connection failed.
            PairedStethList = _StethoscopeManager.GetPairedDevices();

            return Running;
        }

        /// <summary>
        /// Loops until Connect succeeds or the user answers No. Only the No answer reaches the code
        /// after the loop.
        /// </summary>
        private bool ConnectToSteth()
        {
            DialogResult result;

            do
            {
                try
                {
                    TheSteth.Connect();
                    Running = true;
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.log(LogMsgSource.ISteth, "Exception connecting to Cylaro stethoscope - " + ex.Message);
                }

                // An exception from Connect still counts as success if the device reports that it
                // is connected.
                if (TheSteth.IsConnected)
                {
                    Running = true;
                    return true;
                }

                result = MessageBox.Show("Couldn't connect to Stethoscope - Stethoscope may not be in Connect mode. Try again?", "Error", MessageBoxButtons.YesNo);
            }
            while (result != DialogResult.No);

            if (CylaroTimer != null)
            {
                CylaroTimer.Enabled = false;
            }
            Running = false;
            return false;
        }

        /// <summary>
        /// Calls StopAudioInput whenever the device is connected, in either mode. It then drops the
        /// manager, stream and timer, so the next Start fetches them again.
        /// </summary>
        public void Stop()
        {
            if (TheSteth != null)
            {
                if (TheSteth.IsConnected)
                {
                    if (TheSteth != null)
                    {
                        TheSteth.StopAudioInput();
                    }

                    if (TheSteth != null)
                    {
                        TheSteth.Disconnect();
                    }
                }

                TheSteth = null;
            }

            Running = false;
            _StethoscopeManager = null;
            StethStream = null;

            if (CylaroTimer != null)
            {
                CylaroTimer.Stop();
                CylaroTimer = null;
            }
        }

        /// <summary>
        /// The index comes from FindSteth's scan of a fresh GetPairedDevices list, and it is
        /// applied here to another fresh list.
        /// </summary>
        private Stethoscope Cylaro_SelectSethoscopeFromUser(int Index = 0)
        {
            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }

            // Returning null makes Start log the failure and return false.
            if (!_StethoscopeManager.HasBluetoothAntenna)
            {
                MessageBox.Show("Could not find the Bluetooth antenna. Please make sure the USB dongle is plugged in and Bluetooth is enabled.");
                return null;
            }

            IList<Stethoscope> pairedScopes = _StethoscopeManager.GetPairedDevices();

            Stethoscope selectedScope = null;

            selectedScope = pairedScopes[Index];

            return selectedScope;
        }

        /// <summary>
        /// The This argument is not used; the body works on this instance's fields.
        /// </summary>
        public void CylaroTimerProc(object sender, ElapsedEventArgs e, Cylaro3200 This)
        {
            // A tick that finds the previous one still running (a slow read or callback) is
            // skipped, so ticks never share the stream, the buffer and the count at once.
            if (!System.Threading.Monitor.TryEnter(TickLock))
            {
                return;
            }
            try
            {
                // Get the stream
                if (StethStream == null)
                {
                    try
                    {
                        // If fetching the stream throws, the tick ends and a later tick retries;
                        // the finally block still releases the lock.
                        StethStream = TheSteth.AudioInputStream;
                    }
                    catch (System.Exception)
                    {
                        return;
                    }
                    // For example, 512 samples gives a 1024-byte buffer.
                    InputBuffer = new byte[BufferSizeInSamples * 2];
                }

                try
                {
                    // Asks only for the space left. With 1024 bytes total and 600 held, it
                    // requests at most 424. A read that throws leaves BytesRead unchanged.
                    BytesRead += StethStream.Read(InputBuffer, BytesRead, (BufferSizeInSamples * 2) - BytesRead);
                }
                catch (System.Exception)
                {
                    Console.WriteLine("Cylaro stream Read() failed.");
                }

                // Partial reads wait for later ticks; the callback only ever sees full blocks.
                if (BytesRead >= BufferSizeInSamples * 2)
                {
                    int i;

                    //--------------------------------------------------------------------------------
                    // Pass silence until the first block holding non-zero data is received.
                    //--------------------------------------------------------------------------------
                    if (!DataFound)
                    {
                        // Stops at the first non-zero byte; one is enough to start passing real
                        // data.
                        for (i = 0; i < BufferSizeInSamples * 2; i++)
                        {
                            if (InputBuffer[i] != 0)
                            {
                                DataFound = true;
                                break;
                            }
                        }
                    }

                    // Zeroes the whole block, so the callback receives full-length silence.
                    if (!DataFound)
                    {
                        for (i = 0; i < InputBuffer.Length; i++)
                        {
                            this.InputBuffer[i] = (byte)0;
                        }
                        BytesRead = InputBuffer.Length;
                    }

                    //------------------------------------------------------------------------
                    // Pass the data to R4.
                    //------------------------------------------------------------------------
                    IntPtr UnsafeBufferPtr = Marshal.AllocHGlobal(InputBuffer.Length);
                    // The unmanaged copy is freed right after the callback returns, so the
                    // callback must copy any data it keeps.
                    Marshal.Copy(InputBuffer, 0, UnsafeBufferPtr, InputBuffer.Length);
                    AudioInCallback(UnsafeBufferPtr, InputBuffer.Length);

                    if (FirstCallToAudioCallback == false)
                    {
                        FirstCallToAudioCallback = true;
                    }

                    // Signalled after the callback, so waiters resume once the block has been
                    // consumed.
                    if (_NewBufferEvent != null)
                    { _NewBufferEvent.Set(); }

                    Marshal.FreeHGlobal(UnsafeBufferPtr);

                    // Starts filling the next block from offset zero.
                    BytesRead = 0;
                } // end if (BytesRead >= BufferSizeInSamples * 2)
            }
            finally
            {
                System.Threading.Monitor.Exit(TickLock);
            }
        }

        /// <summary>
        /// No equalizer dialog is offered, and the equalizer always reports off.
        /// </summary>
        public bool EQDialogAvailable()
        {
            return false;
        }

        public bool IsStethRunning()
        {
            return Running;
        }

        public ISteth.EQState GetEQState()
        {
            ISteth.EQState EQState = ISteth.EQState.EQ_OFF;
            return EQState;
        }

        /// <summary>
        /// Writes only while Running. Write exceptions are discarded, so a failed write is silent.
        /// </summary>
        public void Write(byte[] AudioData)
        {
            if (Running == true)
            {
                if (TheSteth.AudioOutputStream != null)
                {
                    try
                    {
                        TheSteth.AudioOutputStream.Write(AudioData, 0, AudioData.Length);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the cached list with the result of pairing; any exception returns false.
        /// </summary>
        public bool Pair()
        {
            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }

            try
            {
                PairedStethList = _StethoscopeManager.PairDevices();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Indexes the cached list. A null list or a bad index throws inside the try and returns
        /// false. A null entry returns true with nothing changed.
        /// </summary>
        public bool UnPair(int index)
        {
            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }

            try
            {
                Stethoscope scope = PairedStethList[index];
                if (scope != null)
                {
                    _StethoscopeManager.UnPairDevice(scope);
                    PairedStethList = _StethoscopeManager.GetPairedDevices();
                }
                return true;
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>
        /// Returns the first device whose serial number contains Pin, indexed in a fresh list
        /// rather than the cache. An empty Pin matches the first device.
        /// </summary>
        public int FindSteth(string Pin)
        {
            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }

            if (_StethoscopeManager == null)
            { return -1; }

            if (PairedStethList == null)
            {
                PairedStethList = _StethoscopeManager.GetPairedDevices();
            }

            IList<Stethoscope> pairedScopes = _StethoscopeManager.GetPairedDevices();
            for (int i = 0; i < pairedScopes.Count; i++)
            {
                if (pairedScopes[i].SerialNumber.Contains(Pin))
                { return i; }
            }
            return -1;
        }

        /// <summary>
        /// Appends the last four characters of each cached serial number to the caller's list
        /// without clearing it first. Returns false if there is no manager or no antenna.
        /// </summary>
        public bool PairedSteths(ref List<string> Steths)
        {
            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }

            if ((_StethoscopeManager == null) || !_StethoscopeManager.HasBluetoothAntenna)
            { return false; }

            if (PairedStethList == null)
            {
                PairedStethList = _StethoscopeManager.GetPairedDevices();
            }

            for (int i = 0; i < PairedStethList.Count; i++)
            {
                Steths.Add(PairedStethList[i].SerialNumber.Substring(
                    PairedStethList[i].SerialNumber.Length - 4, 4));
            }
            return true;
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void SetVolume(int Volume)
        {
            return;     // Volume is set on the steth only
        }

        /// <summary>
        /// Can be set at any time; the next delivered block uses it, and null disables signalling.
        /// </summary>
        public void SetEventObject(System.Threading.ManualResetEvent NewBufferEvent)
        {
            _NewBufferEvent = NewBufferEvent;
        }
    }
}
