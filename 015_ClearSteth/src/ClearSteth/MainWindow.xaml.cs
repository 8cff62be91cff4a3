/*
 * Starts up and runs the main window of a stethoscope audio application. Initialize copies the
 * shared ConfigData singleton into CSConfig.StateFlags and builds the MercuryAudio engine. It
 * wires the engine's callbacks to alert windows, logging and a ClientConnection, then starts
 * background work: a TURN server lookup, the encounter connection thread and a 100 ms utility
 * timer. Connect and EnableSteth then act on that shared state. Connect checks the input device,
 * role, link status and licence before starting RemoteClickThread, and EnableSteth starts or stops
 * local monitoring through Audio. Connect uses ConnectStarted and UtilityTimerCounter to stop a
 * second attempt from running over the first.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Win32;


using System.Linq;
using System.IO.Packaging;


using CSConfiguration;
using RenviVex;
using GMLocalizationLib;
using MercuryAudio;
using MercuryDebugWindow;
using ISteth;
using ZalsaNex;
using ObleBex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace ClearSteth
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {

        #region Init and Infrastructure Methods

        /// <summary>
        /// Builds all runtime state in a fixed order. Logging and the unhandled exception handler
        /// come first so later failures are recorded. The window is created next, then the config
        /// is applied before Audio is built, because Audio reads SYSTEM_BUFFER_SIZE_IN_SAMPLES. The
        /// client connection must exist before the delegates that point at its methods. InitBuffers
        /// runs near the end because it writes into Audio.EmptyBuffer.
        /// </summary>
        private void Initialize()
        {
            // The version comes from the entry assembly, which is the launched executable.
            CSConfig.StateFlags.VersionNumber = Assembly.GetEntryAssembly().GetName().Version;
            ConfigData config = ConfigData.Instance;

            config.ProjectName = APP_NAME;
            // The change handler is attached before ReadConfigFile, so changes made by the read
            // reach ConfigDataChangedHandler.
            config.ChangeDelegate = ConfigDataChangedHandler;
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The process-wide handler is registered before InitializeComponent, so a crash while
            // building the window still reaches CatchUnhandledExceptions.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(CatchUnhandledExceptions);
            DebugDelegate = x => RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, x);
            AlertWindowDelegate = (Msg1, Msg2) => ShowAlertWindow(true, true, Msg1, Msg2);
            AlertWindowYesNoDel = new ShowAlertYesNoWindowDelegate(ShowAlertYesNoWindow);
            SetLockLevelDelegate = Level => SetLockLevelSlider(Level);
            CloseAlertWindowsDelegate = () => CloseAlertWindows();
            _activeAudioTransmission = AudioConnectionType.NotSelected;
            MainWin = this;

            RenviVex.Logger.Instance.SetProjectName(APP_NAME, "");
            RenviVex.Logger.LogIntervalInSeconds = 1;
            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog,
                "STARTING CLEARSTETH -------------------------------");
            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "ClearSteth Version - " + CSConfig.StateFlags.VersionNumber.ToString());

            // This is a substring match on the whole command line, so any argument containing
            // "Receiver" switches the role. It is set before the window loads.
            if (App.CommandLine.Contains("Receiver"))
            {
                CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleReceiver;
            }

            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // The inner exception's message is logged when there is one, since XAML load
                // errors are often wrapped. A bare throw then rethrows with the original stack.
                string Temp_err = (e.InnerException ?? e).Message;
                RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog | LogMsgSource.IssueLog, "ERROR: InitializeComponent() failed - " + Temp_err);
                throw;
            }

            CSConfig.StateFlags._clearStethRcvrType = CSConfig.ClearStethRcvrEnum.ClearSteth;

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Completed ImitializeComponent()");
            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Starting Read from Config File");

            // When there is no config file, none of the validation or defaulting below runs.
            // Instead, a new file is written that records the current EQ type.
            if (config.DoesConfigFileExist())
            {
                config.ReadConfigFile();
                RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Finished Read from Config File");
                RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Setting configuration properties.");


                //Common network settings
                if (config.ProxyIP != "")
                {
                    ValidateIPOrHostAddr(config.ProxyIP);
                }

                // An empty device name is replaced with NotConfiguredString. EnableSteth later
                // looks for that marker to ask the user to configure an input.
                if (config.AudioInDev == "") config.AudioInDev = MainWindow.NotConfiguredString;
                if (config.AudioOutDev == "") config.AudioOutDev = MainWindow.NotConfiguredString;
                RecordingEnabled = config.RecordingEnabled;

                //Receiver Section

                if (config.CustomLocalIP != "")
                {
                    ValidateIPOrHostAddr(config.CustomLocalIP);
                }

                try
                {
                    // The integer from config is cast to the enum. Any exception is swallowed,
                    // which leaves StethType at its previous value.
                    CSConfig.StateFlags.StethType = (CSConfig.SourceStethoscopeType)config.StethType;
                }
                catch
                {
                }


                CSConfig.StateFlags.EQActive = config.Eq2Enabled;
                CSConfig.StateFlags.LimiterValue = config.Eq2Limiter;
                // A limiter below 120 is treated as unset. For example, 100 becomes 240, while 120
                // or 200 are kept.
                if (CSConfig.StateFlags.LimiterValue < 120) CSConfig.StateFlags.LimiterValue = 240;
                CSConfig.StateFlags.LevelLocked = config.IsLevelLocked;
                CSConfig.StateFlags.LockLevel = config.LockLevel;

                _languageId = config.LanguageId;


                CSConfig.StateFlags.EQActive = config.Eq2Enabled;
                CSConfig.StateFlags.ThinklabsSteth = config.ThinkLabsSteth;

                CSConfig.StateFlags.ResamplerBufs = config.ResamplerBufs;
                // ResamplerBufs has a floor of 8. A stored 4 becomes 8, and 16 stays 16.
                if (CSConfig.StateFlags.ResamplerBufs < 8) CSConfig.StateFlags.ResamplerBufs = 8;

                //Encounter connect
                CSConfig.StateFlags.TURNDiscovery = config.TURNDiscovery;
                TURNServerRequest = config.TURNServerRequest;
                // A null or empty request falls back to the default, which is also written back
                // into config so it persists.
                if (TURNServerRequest == null || TURNServerRequest == "")
                {
                    TURNServerRequest = DefaultTURNServerRequest;
                    config.TURNServerRequest = DefaultTURNServerRequest;
                }

                //Timers
                if (config.AudioConnectTimeoutSeconds < 1)
                    config.AudioConnectTimeoutSeconds = 7;

                // Values under 1000 are replaced with the library default. For example, 500 is
                // reset and 1500 is kept.
                if (config.ReceiverStartTimeouts < 1000)
                    config.ReceiverStartTimeouts = ConfigData.RECEIVERSTARTTIMEOUTDEFAULT;

                // Only exactly 0 is defaulted to 1000. A negative value is left as it is.
                if (config.TURNServerEchoTimeout == 0)
                    config.TURNServerEchoTimeout = 1000;


                // This static size must be set before InitBuffers, which zeroes twice this many
                // samples of Audio.EmptyBuffer.
                MercuryAudio.MercuryAudio.SYSTEM_BUFFER_SIZE_IN_SAMPLES = config.SystemBufferSize;

                RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Finished setting configuration properties.");
            }
            else
            {
                config = ConfigData.Instance;
                config.sSOIPEqType = (int)CSConfig.StateFlags.EQType;
                config.WriteConfigFile();
            }

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Initializing Audio.");
            Audio = new MercuryAudio.MercuryAudio();

            // The Audio delegates are registered before any audio is started, so early errors and
            // lock-level changes already reach the window.
            ReportAudioOutputStatusDelegate = AudioOutputStatusDelegate;

            Audio.SetDebugDelegate(DebugDelegate);
            Audio.SetAlertWindowDelegate(AlertWindowDelegate);
            Audio.SetCloseAlertWindowsDelegate(CloseAlertWindowsDelegate);
            Audio.SetSetLockLevelDelegate(SetLockLevelDelegate);
            Audio.SetSendAudioDelegate(null);

            Audio.LanguageId = _languageId;

            //Get TURN Servers. Async operation.
            ServerListWaitHandle.Reset();
            // The handle is reset before the lookup thread starts, so a wait on it cannot pass on
            // a signal left from before. The thread is marked background, so it does not keep the
            // process alive.
            Thread t = new Thread(GetTURNServers) { IsBackground = true };
            t.Start();

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Setting up localization.");
            // A failed load of the strings file is logged but not fatal. GetLocalizedString calls
            // fall back to the English default passed with each key.
            if (GMLocalization.Instance.PopulateFromCSVFile(_localizedStringsFile))
            {
                RenviVex.Logger.Instance.log(LogMsgSource.DebugLog, "read localized strings file");
            }
            else
            {
                RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog | LogMsgSource.IssueLog, "ERROR: unable to read localized strings file");
            }

            // A timer failure is shown to the user in the chosen language, and initialization
            // carries on.
            try
            {
                HighPerfTimer = new HighPerformanceTimer();
            }
            catch (Exception ex)
            {
                string S = "Couldn't create HighPerformanceTimer";
                S = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-TimerError", S);
                ShowAlertWindow(true, true, S + " - " + ex.Message, "");
            }

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Getting Recommended IP's");
            // This replaces the CustomLocalIP value read and validated from config with the
            // address GetRecommendedIp chooses.
            config.CustomLocalIP = GetRecommendedIp();

            CSConfig.StateFlags.SendingAudioToRemote = false;
            Listening = ListenType.NOT_LISTENING;

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Initializing ClientConnection");
            // An empty address is only logged. The ClientConnection is still built with it.
            if (config._ECIpAddr == "")
            {
                RenviVex.Logger.Instance.log(LogMsgSource.DebugLog, "eNcounterConnection IP address is not configured.");
            }
            _clientConnection = new ClientConnection(this, "EncounterConnection", config._ECIpAddr, config._ECPort);

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Setting up delegates.");
            // Audio error and error-clear notifications are routed to the client connection, so
            // problems in the engine are reported to the remote side.
            MercuryAudio.MercuryAudio.AudioNotifRemoteDelegate AudioNotifRemoteDel = _clientConnection.SendClearStethErrorNotif;
            Audio.SetAudioNotifRemoteDelegate(AudioNotifRemoteDel);
            Audio.SetAlertWindowDelegate(AlertWindowDelegate);
            Audio.SetShowAlertYesNoWindowDelegate(AlertWindowYesNoDel);
            ErrorNotifRemoteDel = _clientConnection.SendClearStethErrorNotif;
            Audio.SetErrorNotifRemoteDelegate(ErrorNotifRemoteDel);
            SendClearStethErrorClearDel = _clientConnection.SendClearStethErrorClearToRemoteNotif;
            Audio.SetSendClearStethErrorClearDelegate(SendClearStethErrorClearDel);

            // The device lists are read on this thread here. ConfigThread reads them again on
            // worker threads.
            GetAudioInDevList();
            GetAudioOutDevList();

            // This thread is not marked background, so while its handler runs it keeps the process
            // alive after the window closes.
            _encounterConnectionThread = new Thread(eNcounterConnectThreadHandler);
            _encounterConnectionThread.Name = "Encounter Connect Thread Handler";
            _encounterConnectionThread.Start();

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Initializing Audio Callbacks");


            // -1 means no sequence number has arrived yet. StartTime is the timer reading that
            // elapsed time is measured from.
            LastSequenceNumberReceived = -1;
            StartTime = (double)HighPerfTimer.GetTime();

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Starting Audio Timers");

            UtilityTimer = new Timer(UtilityTimerProc);
            // A due time of 0 fires UtilityTimerProc at once, and it then repeats every 100 ms on
            // a thread-pool thread.
            UtilityTimer.Change(0, 100);

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Getting Command Line Args");
            string[] Arguments = Environment.GetCommandLineArgs();

            CSConfig.StateFlags.RemoteEQActive = true;
            CSConfig.StateFlags.RemoteEQType = CSConfig.sSOIP_TYPES.eEQTypePrivateLabel;

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Sending CheckLicense request.");
            LicensingHelper.Instance.CheckLicense(_clientConnection);

            // Encryption setup comes after the first licence request has been sent on the client
            // connection.
            Audio.SetUpEncryption();

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Sending CheckLicense request.");
            LicensingHelper.Instance.PerformAction_if_or_when_Licensed(
                () =>
                {
                    return;
                }
            );
            LicensingHelper.Instance.PerformAction_if_or_when_UnLicensed(
                () =>
                {
                    return;
                }
            );
            LicensingHelper.Instance.CheckLicense(_clientConnection);

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Sterting Debug window.");
            DebugWin = new DebugWindow();
            DebugWin.Visible = false;

            string LocalIP = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Servers-Port-Label", "Version:");
            LocalIP = LocalIP + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString();

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Requesting language ID");
            SendGetLocalizedLangReq();

            // Clears the display buffer and the silence buffer now that Audio and its buffer size
            // exist.
            InitBuffers();
            GetRolloverOptionsFromRegistry(config);

            // Test hook. It marks Audio as having received audio and forwards the whole byte array
            // to the remote endpoint. Any exception from the send is discarded.
            TestReceiveAudioDel = (byte[] Array, int Len) =>
            {
                {
                    try
                    {
                        Console.WriteLine("Started Audio Out OK.");
                        Audio.ReceivedAudio = true;
                        _clientConnection.SendClearStethAudioMsg(ApplicationEndpoint.Collaborate_ClearSteth, ApplicationEndpoint.cCare_Lite, Array, 8000);
                    }
                    catch (Exception)
                    {
                    }
                }
            };

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Initialization Complete");
        }

        /// <summary>
        /// Zeroes all of DisplayBuffer and the first 2 × SYSTEM_BUFFER_SIZE_IN_SAMPLES entries of
        /// Audio.EmptyBuffer. For example, a size of 512 clears 1024 entries, so EmptyBuffer must
        /// hold at least that many.
        /// </summary>
        private void InitBuffers()
        {
            int BoundX = DisplayBuffer.Length;
            for (int C1 = 0; C1 < BoundX; C1++)
            {
                DisplayBuffer[C1] = 0;
            }
            int SYSTEM_BUFFER_SIZE_IN_SAMPLES = MercuryAudio.MercuryAudio.SYSTEM_BUFFER_SIZE_IN_SAMPLES;
            int DoubleBufferSize = SYSTEM_BUFFER_SIZE_IN_SAMPLES * 2;
            for (int C1 = 0; C1 < DoubleBufferSize; C1++)
            {
                Audio.EmptyBuffer[C1] = 0;
            }
        }

        /// <summary>
        /// Refreshes the input list, output list and device defaults in parallel on three threads,
        /// then sets ProgramInitDone. WaitHandle.WaitAll with several handles is not supported on
        /// an STA thread, so this must run on a worker thread, not the UI thread.
        /// </summary>
        private void ConfigThread()
        {
            ConfigData config = ConfigData.Instance;

            ManualResetEvent[] DoneEvents = new ManualResetEvent[3];

            //this is so it's just an arrow.
            Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(
                        delegate ()
                        {
                            Cursor = Cursors.Arrow;
                        }
                    ));

            // Each worker gets its own event and sets it when done. The index in DoneEvents is
            // fixed before the thread starts, so the lambda captures the right event.
            DoneEvents[0] = new ManualResetEvent(false);
            Thread InDeviceListThread = new Thread(delegate() 
            { 
                AudioInDeviceListThread(DoneEvents[0]); 
            });
            InDeviceListThread.Start();
            
            DoneEvents[1] = new ManualResetEvent(false);
            Thread OutDeviceListThread = new Thread(delegate() 
            { 
                AudioOutDeviceListThread(DoneEvents[1]); 
            });
            OutDeviceListThread.Start();

            DoneEvents[2] = new ManualResetEvent(false);
            Thread DefaultsThread = new Thread(delegate() 
            { 
                GetAudioDeviceDefaults(DoneEvents[2]); 
            });
            DefaultsThread.Start();

            // Blocks until all three events are set. If any worker throws before calling Set, this
            // waits forever.
            WaitHandle.WaitAll(DoneEvents);

            ProgramInitDone = true;
        }

        /// <summary>
        /// Worker body for ConfigThread. The event is set only after GetAudioInDevList returns
        /// normally.
        /// </summary>
        private void AudioInDeviceListThread(ManualResetEvent DoneEvent)
        {
            GetAudioInDevList();
            DoneEvent.Set();
        }

        /// <summary>
        /// Worker body for ConfigThread. The event is set only after GetAudioOutDevList returns
        /// normally.
        /// </summary>
        private void AudioOutDeviceListThread(ManualResetEvent DoneEvent)
        {
            GetAudioOutDevList();
            DoneEvent.Set();
        }

        #endregion Init and Infrastructure Methods

        /// <summary>
        /// Starts a remote audio connection, or disconnects when in the receiver role. The attempt
        /// stops with an alert when the input is missing or untested, when there is no encounter
        /// connection, or when the app is unlicensed. The real connection work runs on
        /// RemoteClickThread.
        /// </summary>
        private void Connect()
        {
            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Entering Connect()");
            RenviVex.Logger.Instance.log(LogMsgSource.DebugLog, "   _activeAudioTransmission is " + _activeAudioTransmission.ToString());

            ConfigData config = ConfigData.Instance;
            // Repeat-click guard measured in utility timer counts. With LastConnectButtonClick at
            // 50, a counter of 65 gives 15 and aborts, while 70 gives 20 and proceeds. A value of
            // 0 never blocks.
            if ((LastConnectButtonClick > 0) && ((UtilityTimerCounter - LastConnectButtonClick) < 20))
            {
                RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Click aborted with prejudice.");
                ConnectStarted = false;
                return;              
            }

            // FarSideOutputType is cleared even when the call then returns because a connect is
            // already in progress.
            Audio.FarSideOutputType = "";

            if (ConnectStarted)
            {
                RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "Already connecting - return.");
                return;
            }

            //check steth availability.
            if ((CSConfig.StateFlags.Role != CSConfig.MercuryRole.RoleReceiver)
                && (!CSConfig.StateFlags.SendingAudioToRemote))
            {
                // An exact "Cylaro" selects the Bluetooth stethoscope test. Any other name is
                // tested with CheckConfiguredSteth.
                if (config.AudioInDev == "Cylaro")
                {
                    bool CylaroStethFound = Audio.TestCylaroSteth(config.CurrentCylaroSteth);
                    // The loop body always returns, so it runs at most once and acts as an if.
                    while (!CylaroStethFound)
                    {
                        string S = "Cylaro Stethoscope does not seem to be paired or selected";
                        S = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-LittStethNotPaired", S);
                        ShowAlertWindow(true, true, S, "");
                        // Waits up to 100 × 50 ms, about 5 seconds, for the alert to close. Each
                        // pass pumps the dispatcher at Background priority so the alert can draw
                        // and take input while this method blocks.
                        for (int x = 0; x < 100; x++)
                        {
                            if (!IsAlertWindowOpen()) break;
                            Thread.Sleep(50);
                            System.Windows.Application.Current.Dispatcher.Invoke(
                                System.Windows.Threading.DispatcherPriority.Background,
                                new ThreadStart(delegate { }));
                        }

                        CloseAlertWindows();
                        ConnectStarted = false;
                        return;
                    }                    
                }
                else if (!CheckConfiguredSteth(config.AudioInDev))
                {
                    RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog | LogMsgSource.IssueLog, "Connect() - Can't find steth " + config.AudioInDev);

                    String Line1 = "The configured stethoscope is not plugged in.";
                    String Line2 = "Please plug it in to the appropriate USB port or select a different stethoscope.";
                    Line1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConfiguredStethNotPresent", Line1);
                    Line2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-PlugInSteth", Line2);

                    ShowAlertWindow(true, true, Line1, Line2);
                    ConnectStarted = false;
                    return;
                }
            }

            RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog, "btnRemote_Click() - _clearStethRcvrType -s " + CSConfig.StateFlags._clearStethRcvrType.ToString());

            //Get custom local IP
            config.CustomLocalIP = GetRecommendedIp();

            // In the receiver role, Connect acts as a disconnect. It sends the disconnect message,
            // marks audio as not connected, refreshes the status and stops.
            if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleReceiver)
            {

                Audio.Mute96K = true;

                _clientConnection.SendMercuryDisconnectMsg();
                CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
                UpdateAudioConnectionStatus();
                ConnectStarted = false;
                return;
            }

            // Mutes the high-rate path while audio is already going to the remote side, unless a
            // TCP recording is being sent.
            if (!_SendingRecordingTCP && (CSConfig.StateFlags.SendingAudioToRemote))
            {
                Audio.Mute96K = true;
            }

            //if a second connect happens within my threshold, I don't want to run through again and mangle things.
            LastConnectButtonClick = UtilityTimerCounter;

            // The config update is skipped while SomebodyPulledTheSteth is set.
            if (!SomebodyPulledTheSteth)
            {
                UpdateClearStethConfig();
            }

            if (_EncounterConnectStatus == EncounterConnectConnectionStatus.Connected)
            {
                // StethType comes from the input name: "Cylaro" gives CYLARO, and any other
                // non-empty name gives AUSCULTATE. An empty input reaches the alert only in the
                // sender role.
                if (config.AudioInDev != "" || CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                {
                    if (config.AudioInDev != "")
                    {
                        if (config.AudioInDev == "Cylaro")
                        {
                            CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO;
                        }
                        else
                        {
                            CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB;
                        }
                    }
                    else
                    {
                        ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConfigAudioInput", "Please configure audio input."), "");
                        ConnectStarted = false;
                        return;
                    }
                }
                // A sender asks the far side what kind of receiver it has before the click thread
                // starts.
                if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                {
                    _clientConnection.SendQueryClearStethRcvrReq();
                }
                if ((config.AudioInDev != "") || (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleReceiver))
                {
                    if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleReceiver)
                    {
                        _clientConnection.SendMercuryDisconnectMsg();
                        CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
                        UpdateAudioConnectionStatus();
                        return;
                    }
                    // The connection work runs on a background thread so the UI thread is not
                    // blocked. ConnectStarted is left set on this path.
                    if (LicensingHelper.Instance.IsLicensed())
                    {
                        Thread ClickThread = null;
                        ClickThread = new Thread(RemoteClickThread);
                        ClickThread.Name = "RemoteClickThread";
                        ClickThread.IsBackground = true;
                        ClickThread.Start();
                    }
                    else
                    {
                        ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-NotLicensed", "ClearSteth is not licensed for sending."), "");
                        ConnectStarted = false;
                        return;
                    }
                }
            }
            else
            {
                // With no encounter connection, a shell-managed instance tells the user to connect
                // from the shell and asks the remote side to close this window. A standalone
                // licensed instance asks the user to make a call first. An unlicensed instance
                // shows nothing.
                if (_isManagedByShell)
                {
                    string S1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-Collaborate1", "Use Collaborate to make");
                    string S2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-Collaborate2", "a connection.");
                    ShowAlertWindow(true, true, S1, S2);

                    AlterWindowReq CloseDBReq = new AlterWindowReq();
                    CloseDBReq.Init(ApplicationEndpoint.ClearSteth_config, ApplicationEndpoint.Collaborate, AlterWindowCmdEnum.AlterWindowClose);
                    byte[] XML = CloseDBReq.GetXml();
                    _clientConnection.SendToRemote(XML);
                }
                else if (LicensingHelper.Instance.IsLicensed())
                {
                    string S1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-MakeCall", "Make a call before connecting.");
                    ShowAlertWindow(true, true, S1, "");
                }
                ConnectStarted = false;
            }
        }

        /// <summary>
        /// Toggles local listening based on Audio._audioOutEnabled. It does nothing for a Cylaro
        /// stethoscope type or the receiver role.
        /// </summary>
        private void EnableSteth()
        {
            RenviVex.Logger.Instance.log(LogMsgSource.DebugLog, "Entering EnableSteth()");
            RenviVex.Logger.Instance.log(LogMsgSource.DebugLog, "   _activeAudioTransmission is " + _activeAudioTransmission.ToString());

            ConfigData config = ConfigData.Instance;

            if (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO)
            {
                RenviVex.Logger.Instance.log(LogMsgSource.DebugLog, "EnableSteth() exiting due to CSConfiguration.CSConfig.StateFlags.StethType == SourceStethoscopeType.STETHTYPE_CYLARO");
                return;
            }
            if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleReceiver)
            {
                RenviVex.Logger.Instance.log(LogMsgSource.DebugLog, "EnableSteth() exiting due to CSConfiguration.CSConfig.StateFlags.Role == MercuryRole.RoleReceiver");
                return;
            }

            //turn on audio.
            if (!Audio._audioOutEnabled)
            {
                // The high-rate path is unmuted before the device checks, so an early return below
                // leaves it unmuted.
                Audio.Mute96K = false;

                bool retcode = false;

                // Catches both an empty config value, replaced with the marker during Initialize,
                // and the marker stored directly.
                if (config.AudioInDev.Contains(MainWindow.NotConfiguredString))
                {
                    string S = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConfigAudioInput", "Please configure audio input.");
                    ShowAlertWindow(true, true, S, "");
                    return;
                }
                // Any name containing "Cylaro" takes this path, which is broader than the exact
                // match used in Connect.
                if (config.AudioInDev.Contains("Cylaro"))
                {
                    // FindSteth returns -1 when the configured Cylaro unit is not found. The alert
                    // then explains this and nothing is started.
                    int index = Cylaro3200.FindSteth(config.CurrentCylaroSteth);

                    if (index == -1)
                    {
                        String S = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-CylaroNotAvail", "The selected Cylaro stethoscope is unavailable.");
                        MainWindow.MainWin.ShowAlertWindow(true, true, S, "");
                        return;
                    }
                    AddCylaroTab();
                    retcode = Audio.StartAudioIn(config.AudioInDev, config.CurrentCylaroSteth);

                    // The display callback is attached after input starts, so incoming samples are
                    // drawn by DisplaySamples.
                    MercuryAudio.MercuryAudio.SendDisplayBufferDelegate SendDisplayBufferDel = new MercuryAudio.MercuryAudio.SendDisplayBufferDelegate(DisplaySamples);
                    Audio.SetSendDisplayBufferDelegate(SendDisplayBufferDel);
                }
                else
                {
                    if (!CheckConfiguredSteth(config.AudioInDev))
                    {
                        RenviVex.Logger.Instance.log(LogMsgSource.TelnetLog | LogMsgSource.IssueLog, "EnableSteth() - Can't find steth " + config.AudioInDev);
                        
                        string Line1 = "The configured stethoscope is not plugged in.";
                        string Line2 = "Please plug it in to the appropriate USB port or select a different stethoscope.";
                        Line1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConfiguredStethNotPresent", Line1);
                        Line2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-PlugInSteth", Line2);

                        ShowAlertWindow(true, true, Line1, Line2);
                        return;
                    }

                    // A false result from CreateSteth is only logged, without an alert to the
                    // user.
                    retcode = CreateSteth(config.AudioInDev, IOType.Input);
                    if (!retcode)
                    {
                        RenviVex.Logger.Instance.log(LogMsgSource.DebugLog, "ERROR - Couldn't create Steth.");
                        ConnectStarted = false;
                        return;
                    }

                    // Mute96K stays on while the output starts and the microphone level is
                    // applied, and is turned off once both are done.
                    Audio.Mute96K = true;

                    int OutputDevIdx = 0;
                    if (!Audio.GetSelectedAudioOutIndex(config.AudioOutDev, ref OutputDevIdx))
                    {
                        RenviVex.Logger.Instance.log(LogMsgSource.DebugLog, "ERROR - Couldn't get the index of the output device");
                        ConnectStarted = false;
                        return;
                    }

                    Audio.StartAudioOut(CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB, OutputDevIdx);
                    // The input volume is set to the locked level kept in StateFlags.
                    Audio.SetMicrophoneVolume(CSConfig.StateFlags.LockLevel);

                    Audio.Mute96K = false;

                    MercuryAudio.MercuryAudio.SendDisplayBufferDelegate SendDisplayBufferDel = new MercuryAudio.MercuryAudio.SendDisplayBufferDelegate(DisplaySamples);
                    Audio.SetSendDisplayBufferDelegate(SendDisplayBufferDel);
                }

                // On the Cylaro path retcode comes from StartAudioIn. On the other path a false
                // value has already returned above.
                if(!retcode)
                {
                    return;
                }

                int AudioOutDevIdx = 0;

                // A missing output device stops the start only for the PCP_USB type. Other types
                // go on without a valid index.
                bool OkToRock = Audio.GetSelectedAudioOutIndex(config.AudioOutDev, ref AudioOutDevIdx);

                if (!OkToRock && CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB)
                {
                    string S = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-AudioOutNotSel", "Audio output device is not selected.");
                    MainWindow.MainWin.ShowAlertWindow(true, true, S, "");
                    return;
                }

                // Blocks the calling thread for one second before marking the state as listening.
                System.Threading.Thread.Sleep(1000);

                // Listening, the output flag and the Standalone role are set together, and the
                // remote side is told that local audio is now live.
                Listening = ListenType.LISTENING_TO_LOCAL;
                Audio._audioOutEnabled = true;
                CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleStandalone;
                
                _clientConnection.SendAudioConnectionEstabMsg(
                    ApplicationEndpoint.Collaborate_ClearSteth,
                    ApplicationEndpoint.cCare_Lite,
                    true, 
                    (int)_activeAudioTransmission);
            }
            else //turn off audio
            {
                // Muting comes first, then the input is stopped before the Steth reference is
                // dropped, so the device is not left running without an owner.
                Audio.Mute96K = true;

                if (Audio.Steth != null)
                {
                    Audio.Steth.Stop();
                }

                StopAudioOut();

                Audio.Steth = null;

                Listening = ListenType.NOT_LISTENING;

                // Both enable flags are cleared and the role returns to None, so the next call
                // takes the turn-on branch again.
                Audio._audioInEnabled = false;
                Audio._audioOutEnabled = false;
                CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
                                
                _clientConnection.SendAudioConnectionEstabMsg(
                    ApplicationEndpoint.Collaborate_ClearSteth,
                    ApplicationEndpoint.cCare_Lite,
                    false, 
                    (int)_activeAudioTransmission);
            }
        }

        /// <summary>
        /// Used for every input other than Cylaro. Returns whatever Audio.TestRNKSteth reports
        /// for the named device.
        /// </summary>
        private bool CheckConfiguredSteth(string ConfiguredInDev)
        {
            bool StethFound = Audio.TestRNKSteth(ConfiguredInDev);
            return StethFound;
        }
    }
}
