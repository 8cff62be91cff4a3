using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using MMM.HealthCare.Scopes.Device;
using System.Runtime.InteropServices;
using RenviVex;
using GMLocalizationLib;

namespace ISteth
{
    /// <summary>
    /// Class for answering questions about, and accessing configured Steths
    /// </summary>
    /// <remarks></remarks>
    public class Cylaro3200 : ISteth
    {

        private Stethoscope TheSteth;
        private System.Timers.Timer CylaroTimer;

        private bool DataFound = false;

        private System.IO.Stream StethStream;
        private int BytesRead = 0;
        private byte[] InputBuffer;
        private readonly object TickLock = new object();

        private bool Running = false;
        private IOType IOType;

        private bool FirstCallToAudioCallback = true;
        private ReceiveAudioDelegate_ByteArray AudioInCallback;

        private IBluetoothManager _StethoscopeManager;
        private bool _LastAudioTransmissionTypeSelected;

        public IList<Stethoscope> PairedStethList { get; private set; }
        public string CurrentPin = "";


        private System.Threading.ManualResetEvent _NewBufferEvent { get { return m_eventNewBuffer; } }

        private Cylaro3200()
        {

        }
        public Cylaro3200(Action<string, string> showAlertWindowMethod, ErrorNotifRemoteDelegate ErrorNotifRemoteDel, ShowAlertYesNoWindowDelegate ShowAlertYesNoWindowDel,
                                SendClearStethErrorClearDelegate SendClearStethErrorClearDel, IOType InputOrOutput)
            : base(showAlertWindowMethod, ErrorNotifRemoteDel, ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, InputOrOutput)
        {

            // With 4000 samples per second and 1024 samples per buffer, one full buffer holds
            // about 256 ms of sound.
            _sampleRate = 4000;
            _useHalfBuffer = true;
            _bufferSizeInSamples = 1024;        // In Input Buffer, not tied to input, just a default

        }
        private void ShowAlertWindow(string line1, string line2 = "")
        {
            if (_showAlertWindowMethod != null)
            {
                _showAlertWindowMethod(line1, line2);
            }
        }
        public override string GetDeviceNames()
        {
            return "Cylaro";
        }
        #region Event Handlers

        private bool _inStethStartProcess = false;
        private void OnDisconnectedEvent(object sender, EventArgs e)
        {
            Logger.Instance.log(LogMsgSource.ISTETH, "Cylaro Disconnected.");
        }
        public void OnErrorEvent(object sender, MMM.HealthCare.Scopes.Device.ErrorEventArgs e)
        {
            Logger.Instance.log(LogMsgSource.ISTETH, "Cylaro Error: " + e.Message);
        }
        public void OnOutOfRangeErrorEvent(object sender, MMM.HealthCare.Scopes.Device.OutOfRangeEventArgs e)
        {
            string Result = "";

            if (e.IsOutOfRange == true)
            {
                Result = "Out of Range";
            }
            else
            {
                Result = "Back In Range";
            }
            Logger.Instance.log(LogMsgSource.ISTETH, "Cylaro OutOfRange Event - " + Result);
        }
        #endregion
        /// <summary>
        /// Start() performs all the functionality needed to get this setup to record and send audio data.
        /// </summary>
        /// <param name="strAudioDevice">The four-character PIN contained in the paired stethoscope's serial number.</param>
        /// <param name="Callback">Recording data function to call.</param>
        /// <param name="Index">Ignored; the index is looked up from the PIN.</param>
        /// <returns>Returns true if stethoscope properly connects and streams audio.</returns>
        /// <remarks></remarks>
        public override bool Start(string strAudioDevice, ReceiveAudioDelegate_ByteArray Callback, IOType Type, bool LastAudioTransmissionTypeSelected, int Index = -1)
        {
            // While this is set, Write drops audio so nothing is written to a scope that is still
            // being set up.
            _inStethStartProcess = true;
            Logger.Instance.log(LogMsgSource.ISTETH, "Entering Cylaro3200.Start()");
            CurrentPin = strAudioDevice;

            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }
            if (_StethoscopeManager == null || !_StethoscopeManager.HasBluetoothAntenna)
            {
                _inStethStartProcess = false;
                return false;
            }

            // Stored before connecting so the settings are in place once audio starts.
            _LastAudioTransmissionTypeSelected = LastAudioTransmissionTypeSelected;
            IOType = Type;
            AudioInCallback = Callback;
            

            // The Index argument is ignored; the index always comes from matching the PIN against
            // the paired list.
            Index = FindSteth(CurrentPin);
            if (Index == -1)
            {
                _inStethStartProcess = false;
                return false;
            }

            // FindSteth and this call each read the paired list on their own, so the index is only
            // valid if pairing does not change in between.
            TheSteth = Cylaro_SelectSethoscopeFromUser(Index);
            if (TheSteth == null)
            {
                Logger.Instance.log(LogMsgSource.ERROR, "Couldn't get a Cylaro Steth object.");
                Running = false;
                _inStethStartProcess = false;
                return false;
            }

            TheSteth.Disconnected += new EventHandler(OnDisconnectedEvent);
            TheSteth.Error += new EventHandler<MMM.HealthCare.Scopes.Device.ErrorEventArgs>(OnErrorEvent);
            TheSteth.OutOfRange += new EventHandler<MMM.HealthCare.Scopes.Device.OutOfRangeEventArgs>(OnOutOfRangeErrorEvent);


            if (IOType == IOType.Input)
            {

                // An earlier timer from a previous Start is disposed so two timers never read the
                // same stream.
                if (CylaroTimer != null)
                {
                    CylaroTimer.Dispose();
                    CylaroTimer = null;
                }
                CylaroTimer = new System.Timers.Timer();
                // The lambda passes this instance so the tick handler reaches this object's stream
                // and buffer.
                CylaroTimer.Elapsed += (sender, e) => CylaroTimerProc(sender, e, this);
                CylaroTimer.Enabled = true;
                CylaroTimer.AutoReset = true;

                // Half-buffer mode polls twice as often, as each delivered buffer holds half as
                // many bytes.
                if (_useHalfBuffer)
                {
                    CylaroTimer.Interval = 50;
                }
                else
                {
                    CylaroTimer.Interval = 100;
                }

                // The timer is already enabled here; until the stream is available its ticks
                // return without reading.
                Running = ConnectToSteth();
                if (Running)
                {
                    // Raw samples are requested, not u-law, so the bytes go straight to the
                    // consumer as they arrive.
                    TheSteth.IsULawEncoded = false;
                    if (_afterEQ)
                    {
                        Logger.Instance.log(LogMsgSource.INFO, "Starting Cylaro for output after filter.");
                        TheSteth.StartAudioInput(AudioInputSwitch.AfterFilter);
                    }
                    else
                    {
                        Logger.Instance.log(LogMsgSource.INFO, "Starting Cylaro for output before filter.");
                        TheSteth.StartAudioInput(AudioInputSwitch.BeforeFilter);
                    }
                }
                else
                {
                    Logger.Instance.log(LogMsgSource.ERROR, "Cylaro Input - Couldn't connect to stethoscope.");
                }


            }
            else
            {
                Running = ConnectToSteth();
                if (Running)
                {
                    TheSteth.IsULawEncoded = false;
                    TheSteth.StartAudioOutput();
                }
                else
                {
                    Logger.Instance.log(LogMsgSource.ERROR, "Cylaro Output - Couldn't connect to stethoscope.");
                }

            }

            Logger.Instance.log(LogMsgSource.ISTETH, "Leaving Cylaro3200.Start()");

            _inStethStartProcess = false;

            return Running;
        }

        /// <summary>
        /// Connects to TheSteth, asking the user whether to retry on each failure. Returns false
        /// only when the user declines or no yes/no window is available.
        /// </summary>
        private bool ConnectToSteth()
        {
            bool RetryConnection;
            do
            {
                // Any earlier error shown at the remote side is cleared before each attempt.
                if (_SendClearStethErrorClearDel != null)
                {
                    _SendClearStethErrorClearDel();
                }

                bool ConnectFailed = false;
                try
                {
                    TheSteth.Connect();
                }
                catch (System.Exception ex)
                {
                    Logger.Instance.log(LogMsgSource.ERROR, "Exception connecting to Cylaro stethoscope - " + ex.Message);
                    ConnectFailed = true;
                }

                // A thrown exception counts as failure only if the scope is still not connected
                // afterwards.
                if (ConnectFailed && !TheSteth.IsConnected)
                {
                    if (_ErrorNotifRemoteDel != null)
                    {
                        _ErrorNotifRemoteDel(GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-ConnectToSteth", "Could not connect to stethoscope."), "cs-error-ConnectToSteth",
                                                GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-StethInConnectMode", "Stethoscope may not be in Connect mode."), "cs-error-StethIConnectMode");
                    }
                    RetryConnection = false;
                    if (_ShowAlertYesNoWindowDel != null)
                    {
                        RetryConnection = _ShowAlertYesNoWindowDel(true, true,
                                                                    GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-ConnectToSteth", "Could not connect to stethoscope."),
                                                                    GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-StethInConnectMode", "Put Stethoscope in Connect mode. Try connection again?"));
                    }
                    if (RetryConnection)
                    {
                        // Loops back to clear errors and try Connect again.
                        continue;
                    }
                    if (_ErrorNotifRemoteDel != null)
                    {
                        _ErrorNotifRemoteDel(GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-ConnectToSteth", "Could not connect to stethoscope."), "cs-error-ConnectToSteth", "", "");
                    }
                    // Input polling is halted so the tick handler does not read from a scope that
                    // never connected.
                    if (CylaroTimer != null)
                    {
                        CylaroTimer.Enabled = false;
                    }
                    Running = false;
                    return false;
                }
                // Reached on success, or when Connect threw yet the scope reports itself
                // connected.
                break;
            }
            while (true);
            Running = true;
            return true;
        }
        /// <summary>
        /// Stop() closes out all resources needed to gracefully shut down the stethoscope
        /// </summary>
        /// <remarks></remarks>
        public override void Stop()
        {
            // Audio and the connection are only shut down while connected; the timer and stream
            // are reset in every case.
            if (TheSteth != null && TheSteth.IsConnected)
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
            Running = false;
            // The manager is dropped, so the next Start, Pair or UnPair fetches a fresh one.
            _StethoscopeManager = null;
            // Clearing the stream makes the next tick after a restart fetch the stream of the new
            // connection.
            StethStream = null;
            if (CylaroTimer != null)
            {
                CylaroTimer.Stop();
                CylaroTimer = null;
            }
        }
        /// <summary>
        /// Cylaro_SelectSethoscopeFromUser() returns the paired stethoscope at the given index.
        /// </summary>
        /// <returns>Returns the paired stethoscope, or null if no Bluetooth antenna is available.</returns>
        /// <remarks></remarks>
        private Stethoscope Cylaro_SelectSethoscopeFromUser(int Index = 0)
        {
            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }
            if (_StethoscopeManager == null || !_StethoscopeManager.HasBluetoothAntenna)
            {
                if (_ErrorNotifRemoteDel != null)
                {
                    _ErrorNotifRemoteDel(GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-NoBluetooth", "Could not find the Bluetooth antenna."), "cs-error-NoBluetooth",
                                            GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-FixBluetooth", "Please make sure the USB dongle is plugged in and Bluetooth is enabled."), "cs-error-FixBluetooth");
                }
                ShowAlertWindow(GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-NoBluetooth", "Could not find the Bluetooth antenna."),
                                    GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-FixBluetooth", "Please make sure the USB dongle is plugged in and Bluetooth is enabled."));
                return null;
            }

            IList<Stethoscope> AllSteths = _StethoscopeManager.GetPairedDevices();
            Stethoscope TheSteth = null;

            TheSteth = AllSteths[Index];


            return TheSteth;
        }
        /// <summary>
        /// Runs on each timer tick, which may be on a thread-pool thread; it pulls what the scope
        /// has and hands on complete buffers.
        /// </summary>
        public void CylaroTimerProc(object sender, System.Timers.ElapsedEventArgs e, Cylaro3200 This)
        {
            // A tick that finds the previous one still running (a slow read or callback) is
            // skipped, so ticks never share the stream, the buffer and the count at once.
            if (!Monitor.TryEnter(TickLock))
            {
                return;
            }
            try
            {
                // The stream is fetched lazily on the first tick after connecting; if the scope is not
                // ready yet, this tick is skipped and the next one tries again.
                if (StethStream == null)
                {
                    try
                    {
                        StethStream = TheSteth.AudioInputStream;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // The buffer is sized once, together with the stream, from the sample count at
                    // that moment; two bytes per sample.
                    InputBuffer = new byte[BufferSizeInSamples * 2];
                }
                if (_useHalfBuffer)
                {
                    try
                    {
                        int Actual = 0;
                        // Only the first 1024 bytes are filled in half-buffer mode; each tick tops up
                        // from BytesRead, so a buffer may take several ticks to fill. With the default
                        // 1024-sample buffer that is half of the 2048-byte array.
                        Actual = StethStream.Read(InputBuffer, BytesRead, 1024 - BytesRead);
                        BytesRead += Actual;
                    }
                    catch (Exception e2)
                    {
                        System.Console.WriteLine("Cylaro stream Read() failed.");
                    }

                    // A buffer goes out only once exactly 1024 bytes have gathered; a short read just
                    // waits for the next tick.
                    if (BytesRead == 1024)
                    {
                        // DataFound latches: once any nonzero byte has been seen, the scan is skipped
                        // for every later buffer.
                        if (!DataFound)
                        {
                            for (int x = 0; x < BufferSizeInSamples * 2; x++)
                            {
                                if (InputBuffer[x] != 0)
                                {
                                    DataFound = true;
                                    break;
                                }
                            }
                        }
                        // Until real sound arrives, an all-zero buffer is still delivered so the
                        // consumer keeps getting buffers at a steady rate.
                        if (!DataFound)
                        {
                            for (int x = 0; x < InputBuffer.Length; x++)
                            {
                                InputBuffer[x] = 0;
                            }
                            // Fake out that we got data, since this steth just returns zero's
                            BytesRead = InputBuffer.Length;
                        }

                        // The upper half is cleared so the callback, which is always given the full
                        // array length, never sees stale bytes past the 1024 just read.
                        for (int i = 1024; i < 2048; i++)
                        {
                            InputBuffer[i] = 0;
                        }

                        // Exceptions from the consumer are swallowed so a faulty callback cannot stop
                        // the timer from delivering later buffers.
                        try
                        {
                            if (AudioInCallback != null)
                                AudioInCallback(InputBuffer, InputBuffer.Length);

                            if (_FireAudioDevEvent != null)
                                _FireAudioDevEvent();

                        }
                        catch (Exception)
                        { }

                        // The event is signalled after the callback has run, so a waiter sees the
                        // buffer already handed over.
                        if (_NewBufferEvent != null)
                        {
                            _NewBufferEvent.Set();
                        }

                        // Reset only after delivery; the next tick starts filling from offset zero
                        // again.
                        BytesRead = 0;
                    }
                }
                else
                {   // Full
                    try
                    {
                        int Actual = 0;
                        // Full mode asks for whatever is still missing from BufferSizeInSamples * 2
                        // bytes, two bytes per sample, e.g. 2048 bytes for 1024 samples.
                        Actual = StethStream.Read(InputBuffer, BytesRead, BufferSizeInSamples * 2 - BytesRead);
                        BytesRead += Actual;
                    }
                    catch (Exception e2)
                    {
                        System.Console.WriteLine("Cylaro stream Read() failed.");
                    }

                    if (BytesRead >= BufferSizeInSamples * 2)
                    {
                        if (!DataFound)
                        {
                            for (int x = 0; x < BufferSizeInSamples * 2; x++)
                            {
                                if (InputBuffer[x] != 0)
                                {
                                    DataFound = true;
                                    break;
                                }
                            }
                        }
                        if (!DataFound)
                        {
                            for (int x = 0; x < InputBuffer.Length; x++)
                            {
                                InputBuffer[x] = 0;
                            }
                            // Fake out that we got data, since this steth just returns zero's
                            BytesRead = InputBuffer.Length;
                        }

                        try
                        {
                            if (AudioInCallback != null)
                                AudioInCallback(InputBuffer, InputBuffer.Length);

                            if (_FireAudioDevEvent != null)
                                _FireAudioDevEvent();

                        }
                        catch (Exception)
                        { }

                        if (_NewBufferEvent != null)
                        {
                            _NewBufferEvent.Set();
                        }
                        BytesRead = 0;
                    }
                }
            }
            finally
            {
                Monitor.Exit(TickLock);
            }
        }
        /// <summary>
        /// This steth doesn't use EQ settings from a dialog, so returns false.
        /// </summary>
        /// <returns>Returns false.</returns>
        /// <remarks></remarks>
        public override bool EQDialogAvailable()
        {
            return false;
        }
        /// <summary>
        /// True if stethoscope is streaming audio from the stethoscope
        /// </summary>
        /// <returns>The status of the private Running variable</returns>
        /// <remarks></remarks>
        public override bool IsStethRunning()
        {
            return Running;
        }
        /// <summary>
        /// This steth doesn't use EQ settings from a dialog, so returns Not Enabled.
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public override EQState GetEQState()
        {
            return EQState.NotEnabled;
        }
        /// <summary>
        /// Writes audio data to the stethoscope's output stream.
        /// </summary>
        /// <param name="AudioData"></param>
        /// <remarks></remarks>
        public override void Write(byte[] AudioData)
        {
            // Audio arriving during Start is dropped rather than queued.
            if (_inStethStartProcess)
                return;
            try
            {
                // Write errors are swallowed; playback goes on with the next buffer.
                if (Running && TheSteth.AudioOutputStream != null)
                {
                    try
                    {
                        TheSteth.AudioOutputStream.Write(AudioData, 0, AudioData.Length);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        #region Pairing/Unpairing Atthode
        /// <summary>
        /// Attempts to pair the stethoscope MAC address with the BlueTooth adapter.
        /// </summary>
        /// <returns>True if the steth could be paired sucessfully</returns>
        /// <remarks></remarks>
        public bool Pair()
        {
            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }
            if (_StethoscopeManager == null || !_StethoscopeManager.HasBluetoothAntenna)
            {
                return false;
            }

            try
            {
                Logger.Instance.log(LogMsgSource.ISTETH, "About to Pair()");
                // The returned list becomes PairedStethList, which UnPair indexes into.
                PairedStethList = _StethoscopeManager.PairDevices();
                Logger.Instance.log(LogMsgSource.ISTETH, "Pair() returned OK.");
                // The alert window is called directly here, so this needs a non-null alert method.
                _showAlertWindowMethod(GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-CylaroPaired", "Cylaro Stethoscope successfully paired."), "");
                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.log(LogMsgSource.ISTETH, "Pair() threw.");
                _showAlertWindowMethod(GMLocalization.Instance.GetLocalizedString(_languageId, "cs-error-CylaroNotPaired", "ERROR: Cylaro Stethoscope could not be paired."), "");
            }
            return false;
        }
        /// <summary>
        /// Unpairs the stethoscope 
        /// </summary>
        /// <param name="index">Index into the PairedStethList object passed into this function</param>
        /// <returns>True if pairing operation succeeded</returns>
        /// <remarks></remarks>
        public bool UnPair(int index)
        {
            if (_StethoscopeManager == null)
            {
                _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            }
            if (_StethoscopeManager == null || !_StethoscopeManager.HasBluetoothAntenna)
            {
                return false;
            }

            try
            {
                // An index out of range throws and ends in the catch, returning false.
                Stethoscope StethScope = PairedStethList[index];
                if (StethScope != null)
                {
                    _StethoscopeManager.UnPairDevice(StethScope);
                    // The list is refreshed after unpairing so later indexes match the manager's
                    // current list.
                    PairedStethList = _StethoscopeManager.GetPairedDevices();
                }
                return true;
            }
            catch (Exception e)
            {
            }
            return false;
        }
        /// <summary>
        /// Tests paired steths to find the one whose serial number contains the passed in pin.
        /// </summary>
        /// <param name="Pin">Four characters contained in the steth's serial number.</param>
        /// <returns>Returns the index into the paired Steths.  -1 if none is found.</returns>
        /// <remarks></remarks>
        public static int FindSteth(string Pin)
        {
            // Only a four-character PIN is looked up; anything else returns -1 before Bluetooth is
            // touched.
            if (Pin == "")
                return -1;

            if (Pin.Length != 4)
                return -1;

            IBluetoothManager _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            if (_StethoscopeManager == null || !_StethoscopeManager.HasBluetoothAntenna)
            {
                return -1;
            }

            IList<Stethoscope> PairedStethList = _StethoscopeManager.GetPairedDevices();
            for (int i = 0; i < PairedStethList.Count; i++)
            {
                // First match wins: if two serial numbers contain the same four characters, the
                // lower index is returned.
                if (PairedStethList[i].SerialNumber.Contains(Pin))
                {
                    return i;
                }
            }
            _StethoscopeManager = null;
            return -1;

        }
        /// <summary>
        /// Creates a list of steths which are currently paired.
        /// </summary>
        /// <remarks></remarks>
        public static bool PairedSteths(ref List<string> Steths)
        {
            IBluetoothManager _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            if (_StethoscopeManager == null || !_StethoscopeManager.HasBluetoothAntenna)
            {
                return false;
            }
            IList<Stethoscope> PairedStethList = _StethoscopeManager.GetPairedDevices();
            for (int i = 0; i < PairedStethList.Count; i++)
            {
                // Each entry is the last four characters of the serial number, the form FindSteth
                // expects as a PIN. Entries are appended, so earlier contents of Steths stay.
                Steths.Add(PairedStethList[i].SerialNumber.Substring(PairedStethList[i].SerialNumber.Length - 4, 4));
            }
            return true;
        }
        #endregion

        public override void SetVolume(int Volume)
        {
            return;
        }
        public override string ToString()
        {
            return "Cylaro 3200";
        }

        public override StethOutputType GetStethOutputType(IOType Type)
        {
            return StethOutputType.CylaroSteth;
        }
        public static bool IsDongleAvailable()
        {
            IBluetoothManager _StethoscopeManager = ConfigurationFactory.GetBluetoothManager();
            if (_StethoscopeManager == null)
            {
                return false;
            }
            if (_StethoscopeManager.HasBluetoothAntenna == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only if the dongle is present and a paired scope matches the PIN.
        /// </summary>
        public static bool Test(string Pin)
        {
            bool Result = IsDongleAvailable();
            if (Result == false)
            {
                return false;
            }
            int FIndex = FindSteth(Pin);
            if (FIndex == -1)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Chooses whether Start takes audio after or before the scope's filter; it must be set
        /// before Start to take effect.
        /// </summary>
        private bool _afterEQ = false;
        public void SetAfterEQ(bool On)
        {
            _afterEQ = On;
        }
        public override bool MatchDeviceName(string DeviceName)
        {
            return false;
        }
    }

    /// <summary>
    /// Combined mode: as an Output end it plays through a PCPUSB device, otherwise it listens on a
    /// Cylaro 3200. Every ISteth call is handed to that one inner device.
    /// </summary>
    public class CylaroToPCPUSB : ISteth
    {
        private ISteth AggregatedSteth;
        private System.Timers.Timer CylaroTimer;

        private bool DataFound = false;

        private System.IO.Stream StethStream;
        private int BytesRead = 0;
        private byte[] InputBuffer;
        private int BufferSizeInSamples;

        private bool Running = false;
        private IOType IOType;

        private bool FirstCallToAudioCallback = true;
        private static ReceiveAudioDelegate_IntPtr AudioInCallback;

        private IBluetoothManager _StethoscopeManager;
        private bool _LastAudioTransmissionTypeSelected;

        public IList<Stethoscope> PairedStethList { get; private set; }
        public string CurrentPin = "";


        private CylaroToPCPUSB()
        {

        }
        public CylaroToPCPUSB(Action<string, string> showAlertWindowMethod, ErrorNotifRemoteDelegate ErrorNotifRemoteDel, ShowAlertYesNoWindowDelegate ShowAlertYesNoWindowDel,
                                SendClearStethErrorClearDelegate SendClearStethErrorClearDel, IOType SenderOrReceiver)
            : base(showAlertWindowMethod, ErrorNotifRemoteDel, ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, SenderOrReceiver)
        {
            // The inner device is chosen once, here, from the direction given; it never changes
            // later.
            if (SenderOrReceiver == IOType.Output)
                AggregatedSteth = new PCPUSB(   showAlertWindowMethod, ErrorNotifRemoteDel,
                                                ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, SenderOrReceiver);
            else
                AggregatedSteth = new Cylaro3200(showAlertWindowMethod, ErrorNotifRemoteDel, ShowAlertYesNoWindowDel, SendClearStethErrorClearDel, SenderOrReceiver);

            // The same rate and buffer defaults are set on both this object and the inner device
            // so the two agree.
            AggregatedSteth.SampleRate = _sampleRate = 4000;
            AggregatedSteth.UseHalfBuffer = _useHalfBuffer = true;
            AggregatedSteth.BufferSizeInSamples = _bufferSizeInSamples = 1024;        // In Input Buffer, not tied to input, just a default
            // Passes on the audio event as it stands now; SetFireAudioDevEvent forwards later
            // changes too.
            AggregatedSteth.SetFireAudioDevEvent(_FireAudioDevEvent);

        }
        private void ShowAlertWindow(string line1, string line2 = "")
        {
            if (_showAlertWindowMethod != null)
            {
                _showAlertWindowMethod(line1, line2);
            }
        }
        public override string GetDeviceNames()
        {
            return "Cylaro";
        }
        /// <summary>
        /// Starts the aggregated stethoscope.
        /// </summary>
        /// <param name="strAudioDevice">The four-character PIN contained in the paired stethoscope's serial number.</param>
        /// <param name="Callback">Recording data function to call.</param>
        /// <param name="Index">Passed on to the aggregated stethoscope.</param>
        /// <returns>Returns true if stethoscope properly connects and streams audio.</returns>
        /// <remarks></remarks>
        public override bool Start(string strAudioDevice, ReceiveAudioDelegate_ByteArray Callback, IOType Type, bool LastAudioTransmissionTypeSelected, int Index = -1)
        {
            return AggregatedSteth.Start(strAudioDevice, Callback, Type, LastAudioTransmissionTypeSelected, Index);
        }
        /// <summary>
        /// Stop() closes out all resources needed to gracefully shut down the stethoscope
        /// </summary>
        /// <remarks></remarks>
        public override void Stop()
        {
            AggregatedSteth.Stop();
        }
        /// <summary>
        /// Returns whether the aggregated stethoscope uses EQ settings from a dialog.
        /// </summary>
        /// <returns>The aggregated stethoscope's answer.</returns>
        /// <remarks></remarks>
        public override bool EQDialogAvailable()
        {
            return AggregatedSteth.EQDialogAvailable();
        }
        /// <summary>
        /// True if stethoscope is streaming audio from the stethoscope
        /// </summary>
        /// <returns>The running state of the aggregated stethoscope</returns>
        /// <remarks></remarks>
        public override bool IsStethRunning()
        {
            return AggregatedSteth.IsStethRunning();
        }
        /// <summary>
        /// This steth doesn't use EQ settings from a dialog, so returns Not Enabled.
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        public override EQState GetEQState()
        {
            return EQState.NotEnabled;
        }
        /// <summary>
        /// Passes audio data on to the aggregated stethoscope.
        /// </summary>
        /// <param name="AudioData"></param>
        /// <remarks></remarks>
        public override void Write(byte[] AudioData)
        {
            AggregatedSteth.Write(AudioData);
        }
        /// <summary>
        /// Attempts to pair the stethoscope MAC address with the BlueTooth adapter.
        /// </summary>
        /// <returns>True if the steth could be paired sucessfully</returns>
        /// <remarks></remarks>
        public bool Pair()
        {
            // Pairing exists only on the Cylaro side; with a PCPUSB inner device this returns
            // false.
            if(AggregatedSteth.ToString() == "Cylaro 3200")
                return ((Cylaro3200)AggregatedSteth).Pair();
            return false;
        }
        /// <summary>
        /// Unpairs the stethoscope 
        /// </summary>
        /// <param name="index">Index into the PairedStethList object passed into this function</param>
        /// <returns>True if pairing operation succeeded</returns>
        /// <remarks></remarks>
        public bool UnPair(int index)
        {
            if (AggregatedSteth.ToString() == "Cylaro 3200")
                return ((Cylaro3200)AggregatedSteth).UnPair(index);
            return false;
        }
        /// <summary>
        /// Tests paired steths to find the one whose serial number contains the passed in pin.
        /// </summary>
        /// <param name="Pin">Four characters contained in the steth's serial number.</param>
        /// <returns>Returns the index into the paired Steths.  -1 if none is found.</returns>
        /// <remarks></remarks>
        public int FindSteth(string Pin)
        {
            // Checked by the inner device's ToString text, so this depends on
            // Cylaro3200.ToString returning exactly "Cylaro 3200".
            if (AggregatedSteth.ToString() == "Cylaro 3200")
                return Cylaro3200.FindSteth(Pin);
            return -1;
        }
        /// <summary>
        /// Creates a list of steths which are currently paired.
        /// </summary>
        /// <remarks></remarks>
        public bool PairedSteths(ref List<string> Steths)
        {
            if (AggregatedSteth.ToString() == "Cylaro 3200")
                return Cylaro3200.PairedSteths(ref Steths);
            return false;
        }
        public override void SetVolume(int Volume)
        {
            // Volume applies only to the PCPUSB side; for a Cylaro inner device it does nothing.
            if (AggregatedSteth.ToString() == "PCPUSB")
                ((PCPUSB)AggregatedSteth).SetVolume(Volume);
        }
        public override string ToString()
        {
            return "CylaroToPCPUSB";
        }
        public override void SetEventObject(System.Threading.ManualResetEvent NewBufferEvent)
        {
            AggregatedSteth.SetEventObject(NewBufferEvent);
            base.SetEventObject(NewBufferEvent);
        }

        /// <summary>
        /// The answer depends on the direction asked, not on which inner device was built.
        /// </summary>
        public override StethOutputType GetStethOutputType(IOType Type)
        {
            if (Type == IOType.Input)
                return StethOutputType.CylaroSteth;
            return StethOutputType.RNKSteth;
        }
        /// <summary>
        /// Stored here and forwarded so both objects raise the same event.
        /// </summary>
        public override void SetFireAudioDevEvent(Action FireAudioDevEvent)
        {
            _FireAudioDevEvent = FireAudioDevEvent;
            AggregatedSteth.SetFireAudioDevEvent(FireAudioDevEvent);
        }
        /// <summary>
        /// The cast assumes a Cylaro inner device, which only exists when built for input.
        /// </summary>
        public void SetAfterEQ(bool On)
        {
            ((Cylaro3200)AggregatedSteth).SetAfterEQ(On);
        }
        public override bool MatchDeviceName(string DeviceName)
        {
            return false;
        }

    }
}
