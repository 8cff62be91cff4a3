/*
 * Partial MainWindow code that handles window startup, reacts to call-state changes and
 * disconnects, and reports audio and alert state to a remote UI over _clientConnection instead of
 * showing local dialogs. Window_Loaded reads the config singleton first. It then hooks the window
 * procedure, registers for USB notifications and starts the config and device-monitor threads.
 * Call-state changes and disconnects tear down audio and reset the flags in CSConfig.StateFlags.
 * They then call UpdateAudioConnectionStatus, which chooses one of three indicator states from
 * AudioIsConnected and _EncounterConnectStatus. Selecting a stethoscope (Cylaro or RNK) creates
 * Audio.Steth, and changed settings are written back through ConfigData.Instance.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using ISteth;
using System.Windows.Interop;
using System.Windows.Controls;

using RenviVex;
using CSConfiguration;
using MercuryAudio;
using MercuryDebugWindow;

using ZalsaNex;
using GMLocalizationLib;
using System.Windows.Threading;
using CapSure2.Core;

namespace ClearSteth
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Header length in bytes. It is public static and not readonly, so any code can reassign
        /// it.
        /// </summary>
        public static int UDP_HEADER_SIZE = 12;
        private static bool WaitingForSequence1 = false;
        private static uint StartWaitForSequence1Tick = 0;
        /// <summary>
        /// Passed to GetDeviceNames to choose between the playback (Render) and recording (Capture)
        /// device lists. GetDefaultAudioDevices queries Capture first and then Render.
        /// </summary>
        public enum DevType { Render = 0, Capture = 1 };
        public static MainWindow MainWin = null;
        private static Action<MercuryAudio.MercuryAudio.AudioDeviceStatus> ReportAudioInputStatusDelegate = null;
        private static Action<MercuryAudio.MercuryAudio.AudioDeviceStatus> ReportAudioOutputStatusDelegate = null;
        private static ReceiveAudioDelegate_ByteArray TestReceiveAudioDel = null;
        protected static bool _connectionAttemptInProgress = false;

        /// <summary>
        /// OnCallStateChange stores this in _EncounterConnectStatus, and
        /// UpdateAudioConnectionStatus compares against it to choose the indicator text.
        /// </summary>
        public enum EncounterConnectConnectionStatus { NotConnected = 0, Connected = 1 };

        /// <summary>
        /// MercuryDisconnect sets Listening back to NOT_LISTENING after the stethoscope has been
        /// stopped.
        /// </summary>
        private enum ListenType { NOT_LISTENING = 0, LISTENING_TO_LOCAL, LISTENING_TO_REMOTE };

        // WAV file format values and identifiers
        private static byte[] RIFF_HEADER = { 0x52, 0x49, 0x46, 0x46 }; //ascii - RIFF
        private static byte[] FORMAT_WAVE = { 0x57, 0x41, 0x56, 0x45 }; //ascii - WAVE
        private static byte[] FORMAT_TAG = { 0x66, 0x6D, 0x74, 0x20 };  //ascii - "fmt "
        /// <summary>
        /// WAV stores the format code as two little-endian bytes, so PCM's code 1 is written low
        /// byte first.
        /// </summary>
        private static byte[] AUDIO_FORMAT = { 1, 0x00 };   // 1 for PCM
        private static byte[] SUBCHUNK_ID = { 0x64, 0x61, 0x74, 0x61 };  // ascii - data

        private delegate int GetSelectedAudioDeviceDelegate(ComboBox control);

        public delegate void ReceiveAudioDelegate_IntPtr(IntPtr Buffer, int Size);

        /// <summary>
        /// Mirrors the Win32 LARGE_INTEGER union. QuadPart overlaps LowPart at offset 0 and
        /// HighPart at offset 4, so one 64-bit value can be read as two 32-bit halves. On
        /// little-endian Windows, LowPart holds the low 32 bits.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 8)]
        private struct LARGE_INTEGER
        {
            [FieldOffset(0)]
            public long QuadPart;
            [FieldOffset(0)]
            public uint LowPart;
            [FieldOffset(4)]
            public int HighPart;
        }

        /// <summary>
        /// The _contentLoaded guard stops a repeat call from subscribing Closing and Loaded a
        /// second time. Without it, Window_Loaded's startup work would run once per subscription.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;

            Closing += Window_Closing;
            Loaded += Window_Loaded;
        }

        /// <summary>
        /// Removes entries from DebugWin.ErrorList once they are more than one second old. Age is
        /// measured with HighPerfTimer.Duration, from each entry's ErrorTime to a single TimeNow
        /// taken before the loop.
        /// </summary>
        private void CheckErrorList()
        {
            long TimeNow = HighPerfTimer.GetTime();
            double ErrorListDisplayTime;
            lock (DebugWin.ErrorList)
            {
                // Iterating over a ToList snapshot lets Remove run inside the loop without
                // breaking enumeration of the live list. The lock keeps out any other code that
                // locks on the same list while it is pruned.
                foreach (DebugWindow.ErrorListEntry EitemTmp in DebugWin.ErrorList.ToList())
                {
                    ErrorListDisplayTime = HighPerfTimer.Duration(EitemTmp.ErrorTime, TimeNow);
                    // Both listed error types just break, so they go through the same age check as
                    // every other type.
                    switch (EitemTmp.Error)
                    {
                        case DebugWindow.ErrorType.NoClientConnection:
                            break;
                        case DebugWindow.ErrorType.NoHeartBeat:
                            break;
                    }
                    // Example: an entry logged 1.5 s ago is removed, while one logged 0.4 s ago
                    // stays until a later call.
                    if (ErrorListDisplayTime > 1) //1 sec 
                    {
                        DebugWin.ErrorList.Remove(EitemTmp);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the new call state and tears audio down when the call is not connected. It then
        /// refreshes the indicator and sends two notifications: the call-active flag, and a
        /// ConnectButtonStateChange event with labels built here.
        /// </summary>
        public void OnCallStateChange(EncounterConnectConnectionStatus Status)
        {
            _EncounterConnectStatus = Status;

            if (Status != EncounterConnectConnectionStatus.Connected)
            {
                // Since our call is ending, if we were listening to local Steth, now stop.
                Logger.Instance.log(LogMsgSource.ClearSteth, "eNcounterConnect call terminated");

                // Teardown and the flag reset run before UpdateAudioConnectionStatus, so a
                // disconnect always reaches its ECNotConnectedToRemote/Disabled branch.
                TerminateAudioConnection();

                CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;


                // Reset here so the transmission type that UpdateAudioConnectionStatus sends is
                // NotSelected.
                _activeAudioTransmission = AudioConnectionType.NotSelected;
            }
            // Runs on both connect and disconnect. It depends on _EncounterConnectStatus having
            // been updated first.
            UpdateAudioConnectionStatus();

            bool CallActive = false;
            if (Status == EncounterConnectConnectionStatus.Connected)
                CallActive = true;

            _clientConnection.SendeNCounterConnectionCallStatusNotif(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect, CallActive);

            string LocalSteth = "";
            string ActiveCall = "";


            // This label comes from RemoteAudioConnectionEstablished, which is read after any
            // teardown above, and not from CSConfig.StateFlags.AudioIsConnected.
            if (RemoteAudioConnectionEstablished)
                LocalSteth = "RemoteAudioConnected";
            else
                LocalSteth = "RemoteAudioNotConnected";

            if (Status == EncounterConnectConnectionStatus.Connected)
                ActiveCall = "Enabled";
            else
                ActiveCall = "Disabled";

            // Sends a second ConnectButtonStateChange event, after the one
            // UpdateAudioConnectionStatus has already sent, using the labels computed here.
            _clientConnection.SendClearStethEventNotif(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect, ClearStethEventNotif.ClearStethEventCommand.ConnectButtonStateChange, LocalSteth, ActiveCall);
        }

        #region Idle monitoring
        /// <summary>
        /// Runs the full disconnect in order: optional disconnect message, UDP terminate message,
        /// audio teardown, stopping and dropping the stethoscope, then resetting the listening and
        /// connection flags and pushing the indicator.
        /// </summary>
        private void MercuryDisconnect(bool sendDisconnectMsg = true)
        {
            Logger.Instance.log(LogMsgSource.ClearSteth, "Entering MercuryDisconnect()");

            // sendDisconnectMsg defaults to true. Passing false skips only this message; the rest
            // of the teardown still runs.
            if (sendDisconnectMsg)
                _clientConnection.SendMercuryDisconnectMsg();

            SendUdpTerminateConnMsg(0);

            TerminateAudioConnection();

            CSConfig.StateFlags.SendingAudioToRemote = false;

            // The device is stopped before its reference is cleared. The null check lets a
            // repeated disconnect skip this step.
            if (Audio.Steth != null)
            {
                Audio.Steth.Stop();
                Audio.Steth = null;
            }

            // Blocks the calling thread for one second between stopping the stethoscope and
            // resetting the listening and connection flags.
            Thread.Sleep(1000);
            Listening = ListenType.NOT_LISTENING;

            CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
            UpdateAudioConnectionStatus();
        }

        #region Alert Window
        /// <summary>
        /// Sends the alert to the remote UI rather than opening a local window. It first clears the
        /// current remote error. When showAlert is true, it then sends line1 and line2 as a new
        /// error notification, each paired with "NoTrans" in its translation-key slot.
        /// </summary>
        public void ShowAlertWindow(bool show, bool showAlert, string line1 = "", string line2 = "")
        {
            _clientConnection.SendClearStethErrorClearToUINotif(); // We need to send before or after the msg below.

            if (showAlert)
            {
                _clientConnection.SendClearStethErrorNotif(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect, line1, "NoTrans", line2, "NoTrans", ZalsaNex.ErrorSource.Unknown);
            }
        }

        /// <summary>
        /// Sends a yes/no request to the remote UI and blocks while it waits. It checks
        /// ClearStethYesNoRespResult every 100 ms, for up to 200 checks (about 20 s). It returns
        /// true only if a reply arrived and was true; a timeout or a false reply both return false.
        /// </summary>
        public bool ShowAlertYesNoWindow(bool show, bool showAlert, string line1 = "", string line2 = "")
        {
            _clientConnection.SendClearStethErrorClearToUINotif();
            // Cleared before the request goes out, so a reply left over from an earlier prompt is
            // not read as this one's answer. The field has to be set elsewhere while this thread
            // sleeps.
            ClearStethYesNoRespResult = null;

            _clientConnection.SendClearStethYesNoReq(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect, line1, line2);

            int i;
            for(i = 0; i < 200; i++)//100 miliseconds x 200 = 20 sec
            {
                Thread.Sleep(100);
                if (ClearStethYesNoRespResult != null)
                    break;
            }

            bool connected = false;
            if (ClearStethYesNoRespResult != null && (bool)ClearStethYesNoRespResult == true)
                connected = true;

            return connected;
        }

        private void ShowModalAlertWindow(bool show, bool showAlert, string line1 = "", string line2 = "")
        {
        }

        /// <summary>
        /// Closing the alerts only clears the remote error display.
        /// </summary>
        private void CloseAlertWindows()
        {
            _clientConnection.SendClearStethErrorClearToUINotif();
        }
        #endregion Alert Window

        #endregion Idle monitoring
        #region Application Config
        private delegate void ConfigDataChangedDelegate();
        /// <summary>
        /// Copies the live CSConfig.StateFlags values, language and audio buffer sizes into the
        /// ConfigData singleton, then writes the file. It does nothing until ProgramInitDone is set
        /// or once WindowIsClosing is true, so partly initialised or shutting-down state is never
        /// written.
        /// </summary>
        private void UpdateClearStethConfig()
        {
            if (!ProgramInitDone || WindowIsClosing) 
                return;

            ConfigData ClearStethConfig = ConfigData.Instance;
            ClearStethConfig.StethType = (int)CSConfig.StateFlags.StethType;
            ClearStethConfig.IsLevelLocked = CSConfig.StateFlags.LevelLocked;
            ClearStethConfig.LockLevel = CSConfig.StateFlags.LockLevel;
            ClearStethConfig.LanguageId = _languageId;

            ClearStethConfig.SystemBufferSize = MercuryAudio.MercuryAudio.SYSTEM_BUFFER_SIZE_IN_SAMPLES;
            ClearStethConfig.OutputBufferSize = MercuryAudio.MercuryAudio.OUTPUT_BUFFER_SIZE_IN_SAMPLES;
            ClearStethConfig.ThinkLabsSteth = CSConfig.StateFlags.ThinklabsSteth;
            ClearStethConfig.sSOIPEqType = (int)CSConfig.StateFlags.EQType;

            ClearStethConfig.WriteConfigFile();

            return;
        }
        /// <summary>
        /// Writes back only the EQ type, and does not check ProgramInitDone or WindowIsClosing the
        /// way UpdateClearStethConfig does.
        /// </summary>
        private void ConfigDataChangedHandler()
        {
            ConfigData ClearStethConfig = ConfigData.Instance;
            ClearStethConfig.sSOIPEqType = (int)CSConfig.StateFlags.EQType;
            ClearStethConfig.WriteConfigFile();
        }
        #endregion Application Config

        // Main initialization routine of Clear Steth
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Do not remove this line. It is important to read up the config before starting other processes
            // Otherwise CSConfiguration.ConfigData.Instance will be null
            CSConfiguration.ConfigData ClearStethConfig = CSConfiguration.ConfigData.Instance;

            // A WPF window has no handle until it has been shown, so hooking WndProc into its
            // message loop has to happen here in Loaded.
            SourceWindow = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            WindowHook = new HwndSourceHook(WndProc);
            SourceWindow.AddHook(WindowHook);

            // GetWindow returns the window hosting this element, which is this window. USB
            // notifications are therefore registered on the same handle the hook above listens on.
            Window owner = System.Windows.Window.GetWindow(this);
            WindowInteropHelper wih = new WindowInteropHelper(owner);
            IntPtr hwnd = wih.Handle;
            UsbNotification.RegisterUsbDeviceNotification(hwnd);

            // ConfigThread is a foreground thread, so it keeps the process alive until it returns.
            // The device monitor below is a background thread and ends with the process.
            Thread ConfigThreadVar = new Thread(ConfigThread);
            ConfigThreadVar.Start();

            Thread monitorDevicesThread = new Thread(MonitorDevices);
            monitorDevicesThread.IsBackground = true;
            monitorDevicesThread.Start();
        }

        public void StopAudioOut()
        {
            Audio.StopAudioOut();
        }

        /// <summary>
        /// Logs the outer exception's message and stack trace, then the inner exception's. Nulls
        /// are replaced with empty strings first so each log line is built the same way. It only
        /// logs.
        /// </summary>
        private void CatchUnhandledExceptions(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = (Exception)args.ExceptionObject;
            string msg = ex.Message;
            string iMsg = "";
            string innerstacktrace = "";
            if (ex.InnerException != null)
            {
                iMsg = ex.InnerException.Message;
                innerstacktrace = ex.InnerException.StackTrace;
            }

            if(msg == null)
                msg = "";
            if(iMsg == null)
                iMsg = "";
            if(innerstacktrace == null)
                innerstacktrace = "";

            Logger.Instance.log(LogMsgSource.UnhandledExceptions, "UNHANDLED EXCEPTION:" + msg + "; " + ex.StackTrace);
            Logger.Instance.log(LogMsgSource.UnhandledExceptions, "UNHANDLED INNER EXCEPTION:" + iMsg + ";" + innerstacktrace);
        }

        /// <summary>
        /// Parses GetDeviceNames output: records separated by newlines, each made of
        /// comma-separated fields. In each record, any of fields 3 to 6 that contains "Yes" sets
        /// its matching ref output to field 1 with the first six characters removed. Outputs with
        /// no match keep the caller's values. A later match overwrites an earlier one.
        /// </summary>
        private static void GetDefaultAudioDevices(ref string DefaultMultimediaInputDev, ref string DefaultMultimediaOutputDevice,
            ref string DefaultCommunicationsInputDev, ref string DefaultCommunicationsOutputDevice)
        {
            string AudioDeviceNames = GetDeviceNames(DevType.Capture);

            if (AudioDeviceNames != "")
            {
                // Blank records, such as one after a trailing newline, are skipped below.
                string[] DeviceInfo = AudioDeviceNames.Split('\n');

                for (int i = 0; i < DeviceInfo.Length; i++)
                {
                    if (DeviceInfo[i] != "")
                    {
                        // Each record needs at least seven fields, because indexes 3 to 6 are
                        // read. Field 1 must be at least six characters long for Substring(6).
                        string[] DeviceParsed = DeviceInfo[i].Split(',');

                        // The order of elements in string are:
                        // Type -- Name -- ID -- Default MultiMedia Device -- Default Multimedia Communications Device -- Default Communications Device -- Default Communications Device
                        // Index 0 -----  1 -- 2 -- 3 -----------------------4-------------5--------------------------6--------------------7 -------7--------------------8-------------9
                        if (DeviceParsed[3].Contains("Yes"))
                            DefaultMultimediaOutputDevice = DeviceParsed[1].Substring(6);
                        if (DeviceParsed[4].Contains("Yes"))
                            DefaultMultimediaInputDev = DeviceParsed[1].Substring(6);
                        if (DeviceParsed[5].Contains("Yes"))
                            DefaultCommunicationsOutputDevice = DeviceParsed[1].Substring(6);
                        if (DeviceParsed[6].Contains("Yes"))
                            DefaultCommunicationsInputDev = DeviceParsed[1].Substring(6);
                    }
                }
            }

            // The render list is parsed the same way and into the same four outputs, so a render
            // match overwrites any capture match for the same output.
            AudioDeviceNames = GetDeviceNames(DevType.Render);
            if (AudioDeviceNames != "")
            {
                string[] DeviceInfo = AudioDeviceNames.Split('\n');

                for (int i = 0; i < DeviceInfo.Length; i++)
                {
                    if (DeviceInfo[i] != "")
                    {
                        string[] DeviceParsed = DeviceInfo[i].Split(',');

                        // The order of elements in string are:
                        // Type -- Name -- ID -- Default MultiMedia Device -- Default Multimedia Communications Device -- Default Communications Device -- Default Communications Device
                        // Index 0 -----  1 -- 2 -- 3 -----------------------4-------------5--------------------------6--------------------7 -------7--------------------8-------------9
                        if (DeviceParsed[3].Contains("Yes"))
                            DefaultMultimediaOutputDevice = DeviceParsed[1].Substring(6);
                        if (DeviceParsed[4].Contains("Yes"))
                            DefaultMultimediaInputDev = DeviceParsed[1].Substring(6);
                        if (DeviceParsed[5].Contains("Yes"))
                            DefaultCommunicationsOutputDevice = DeviceParsed[1].Substring(6);
                        if (DeviceParsed[6].Contains("Yes"))
                            DefaultCommunicationsInputDev = DeviceParsed[1].Substring(6);
                    }
                }
            }
        }

        // Sets the Steth type to Cylaro
        private bool ConfigureCylaro()
        {
            // The stethoscope type is changed only after AddCylaroTab succeeds, so on failure the
            // previous type stays.
            bool ConnectOk = AddCylaroTab();
            if (!ConnectOk)
            {
                return false;
            }

            CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO;
            return true;
        }

        // Sets the Steth type to RNK
        private bool ConfigureRNK(IOType IOType)
        {
            // Always returns true. The RNK stethoscope is created with the given IO type, and the
            // type flag is set to STETHTYPE_PCP_USB without any device check.
            Audio.Steth = ISteth.ISteth.CreateSteth(ISteth.ISteth.StethType.RNK, AlertWindowDelegate, ErrorNotifRemoteDel, AlertWindowYesNoDel, SendClearStethErrorClearDel, IOType);
            CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB;
            return true;
        }

        /// <summary>
        /// Fills the four default-device fields and then signals DoneEvent, so a thread waiting on
        /// the event can read the fields once it is set.
        /// </summary>
        private void GetAudioDeviceDefaults(ManualResetEvent DoneEvent)
        {
            GetDefaultAudioDevices(ref DefaultMultimediaInputDev, ref DefaultMultimediaOutputDevice, ref DefaultCommunicationsInputDev, ref DefaultCommunicationsOutputDevice);
            DoneEvent.Set();
        }

        /// <summary>
        /// Runs under _cylaroSelectionLock and returns true early if Cylaro is already selected or
        /// _inAddCylaroTab is set. Because the lock is reentrant on the same thread, that flag is
        /// what stops a nested call, such as one made from messages pumped while the MessageBox is
        /// open, from repeating the work. Otherwise it checks for the dongle, creates the
        /// stethoscope and checks pairing; a failed check clears the flags and returns false.
        /// </summary>
        public bool AddCylaroTab()
        {
            lock (_cylaroSelectionLock)
            {
                if (_isCylaroSelected == true)
                {
                    _inAddCylaroTab = false;
                    return true;
                }
                else if (_inAddCylaroTab == true)
                {
                    return true;
                }

                _inAddCylaroTab = true;
                // The dongle check runs before the stethoscope object is created. Its failure is
                // shown in a local MessageBox, unlike the remote notification used below.
                if (ISteth.Cylaro3200.IsDongleAvailable() == false)
                {
                    System.Windows.MessageBox.Show(GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Error-CouldntFindDongle"), "");
                    _inAddCylaroTab = false;
                    return false;
                }

                _isCylaroSelected = true;

                // Create Cylaro SDK immediately
                Audio.Steth = ISteth.ISteth.CreateSteth(ISteth.ISteth.StethType.Cylaro3200, AlertWindowDelegate, ErrorNotifRemoteDel, AlertWindowYesNoDel, SendClearStethErrorClearDel);

                List<string> names = new List<string>();
                // Only the bool result decides success. When it is false, the error goes out
                // through ErrorNotifRemoteDel, with each localized line followed by its key.
                bool DongleIsReady = ISteth.Cylaro3200.PairedSteths(ref names);
                if (DongleIsReady == false)
                {
                    if(ErrorNotifRemoteDel != null)
                        ErrorNotifRemoteDel(GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Error-NoCylaroDongle"), "cs-Error-NoCylaroDongle",
                            GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Error-CheckDongle"), "cs-Error-CheckDongle");

                    string EmailLine2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Error-NoCylaroDongle");

                    // Both flags are cleared so that a later call runs the whole sequence again.
                    _isCylaroSelected = false;
                    _inAddCylaroTab = false;
                    return false;

                }
                _inAddCylaroTab = false;

                return true;
            }
        }

        private bool IsAlertWindowOpen()
        {
            return true;
        }

        /// <summary>
        /// Sends the level to the remote UI.
        /// </summary>
        private void SetLockLevelSlider(ushort Level)
        {
            _clientConnection.SendSendLockLevelSettingsNotif(Level);
        }

        /// <summary>
        /// Chooses one of three indicator states. With audio connected:
        /// RemoteAudioConnected/Enabled, whatever the call state. With no audio and no call:
        /// ECNotConnectedToRemote/Disabled. With no audio but an active call:
        /// RemoteAudioNotConnected/Enabled. Each branch also sends the audio-established flag and
        /// _activeAudioTransmission as an int.
        /// </summary>
        private void UpdateAudioConnectionStatus() 
        {
            // Send update for remote audio indicator
            if (CSConfig.StateFlags.AudioIsConnected == CSConfig.AudioConnectionStatus.Connected)
            {
                _clientConnection.SendAudioConnectionEstabMsg(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect, true, (int)_activeAudioTransmission);
                _clientConnection.SendClearStethEventNotif(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect, 
                    ClearStethEventNotif.ClearStethEventCommand.ConnectButtonStateChange, "RemoteAudioConnected", "Enabled");
                Logger.Instance.log(LogMsgSource.ClearSteth, "UpdateAudioConnectionStatus() - RemoteAudioConnected, Enabled");
            }
            else if (this._EncounterConnectStatus == EncounterConnectConnectionStatus.NotConnected)
            {
                _clientConnection.SendAudioConnectionEstabMsg(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect, false, (int)_activeAudioTransmission);
                _clientConnection.SendClearStethEventNotif(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect,
                    ClearStethEventNotif.ClearStethEventCommand.ConnectButtonStateChange, "ECNotConnectedToRemote", "Disabled");
                Logger.Instance.log(LogMsgSource.ClearSteth, "UpdateAudioConnectionStatus() - ECNotConnectedToRemote, Disabled");
            }
            else
            {
                _clientConnection.SendAudioConnectionEstabMsg(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect, false, (int)_activeAudioTransmission);
                _clientConnection.SendClearStethEventNotif(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect,
                    ClearStethEventNotif.ClearStethEventCommand.ConnectButtonStateChange, "RemoteAudioNotConnected", "Enabled");
                Logger.Instance.log(LogMsgSource.ClearSteth, "UpdateAudioConnectionStatus() - RemoteAudioNotConnected, Enabled");
            }
        }

        /// <summary>
        /// Turns the device lists into comma-separated strings and sends them with the config
        /// values. Several arguments are fixed values ("", -1, false, 0, true) rather than config
        /// fields.
        /// </summary>
        private void SendConfig(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            // Send current ClearSteth Config to Mercury
            ConfigData ClearStethConfig = ConfigData.Instance;

            // Convert audio device list into a string
            string audioInDevList = "";
            // Puts a comma only between items: a, b, c become "a,b,c", and an empty list gives "".
            foreach (string item in AudioInDeviceList)
            {
                if (audioInDevList.Length > 0)
                    audioInDevList += ","; // append a ,
                audioInDevList += item;
            }

            string audioInInterfaceList = "";
            if (AudioInDeviceInterfacesList != null)
            {
                audioInInterfaceList = String.Join<string>(",", AudioInDeviceInterfacesList);
            }

            string audioOutDevList = "";
            foreach (string item in AudioOutDeviceList)
            {
                if (audioOutDevList.Length > 0)
                    audioOutDevList += ","; // append a ,
                audioOutDevList += item;
            }

            // Any exception from the send is caught and dropped, so the caller carries on with
            // nothing logged.
            try
            {
                _clientConnection.SendSetClearStethConfigNotif(sourceEndpoint, destinationEndpoint,
                    ClearStethConfig.AudioInDev, ClearStethConfig.AudioOutDev, 
                    ClearStethConfig.sSOIPEqType, audioInDevList, audioOutDevList, "",
                    -1, "", -1, "", -1, ClearStethConfig.BypassSTUNServer, ClearStethConfig.EnableP2P, ClearStethConfig.EnableUDPTurn,
                    ClearStethConfig.EnableTCPTurn, false, ClearStethConfig.OverrideLocalIP, ClearStethConfig.CustomLocalIP, false,
                    0, ClearStethConfig.AudioUDPPort, true, ClearStethConfig.IsLevelLocked, 
                    ClearStethConfig.LockLevel, ClearStethConfig.CurrentCylaroSteth, ClearStethConfig.UseProxy, ClearStethConfig.ProxyIP, ClearStethConfig.ProxyPort, 
                    ClearStethConfig.LanguageId);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
        }

        /// <summary>
        /// Sets DefeatRollover to false and OptionsToDefeat to "" before reading the registry, so
        /// every early exit leaves those defaults. The values are read from the nested keys under
        /// HKEY_LOCAL_MACHINE\Software opened below.
        /// </summary>
        private void GetRolloverOptionsFromRegistry(CSConfiguration.ConfigData ClearStethConfig)
        {
            ClearStethConfig.DefeatRollover = false;
            ClearStethConfig.OptionsToDefeat = "";

            QuickRegistry Registry = new QuickRegistry();

            // Get if we need to defeat rollover for lock levels
            if (Registry.OpenKey("HKEY_LOCAL_MACHINE", "Software", false))
            {
                if (Registry.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false))
                {
                    if (Registry.OpenKeyFromCurrentKey("Mercury", false))
                    {
                        // Both values are checked below for null and then for empty. If either is
                        // missing or empty, both settings are reset.
                        string DefeatRollover = (string)Registry.GetValue("DefeatRollover");
                        string ProductOptionContexts = (string)Registry.GetValue("OptionsToDefeat");

                        if (DefeatRollover == null || ProductOptionContexts == null)
                        {
                            ClearStethConfig.DefeatRollover = false;
                            ClearStethConfig.OptionsToDefeat = "";
                            return;
                        }

                        if (DefeatRollover == "" || ProductOptionContexts == "")
                        {
                            ClearStethConfig.DefeatRollover = false;
                            ClearStethConfig.OptionsToDefeat = "";
                            return;
                        }

                        // The comparison is case-sensitive, so "true" or "TRUE" gives false.
                        ClearStethConfig.DefeatRollover = DefeatRollover == "True" ? true : false;
                        ClearStethConfig.OptionsToDefeat = ProductOptionContexts;
                        return;
                    }
                    else
                    {
                        Registry.Close(true);
                        return;
                    }
                }
                else
                {
                    Registry.Close(true);
                }
            }
        }

        /// <summary>
        /// All four of these wrappers just forward to SendToRemoteUdp.
        /// </summary>
        private void SendToRemoteUdpA(byte[] SendBuffer)
        {
            SendToRemoteUdp(SendBuffer);
        }

        private void SendToRemoteUdpB(byte[] SendBuffer)
        {
            SendToRemoteUdp(SendBuffer);
        }

        private void SendToRemoteUdpC(byte[] SendBuffer)
        {
            SendToRemoteUdp(SendBuffer);
        }

        private void SendToRemoteUdpD(byte[] SendBuffer)
        {
            SendToRemoteUdp(SendBuffer);
        }
    }
}
