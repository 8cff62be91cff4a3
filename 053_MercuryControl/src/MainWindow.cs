/*
 * Builds the main window and runs its whole startup sequence. The constructor wires the audio
 * engine to logging, alert and lock-level delegates, then loads the saved configuration into the
 * window's controls and the shared CSConfig.StateFlags. When no configuration file exists it
 * writes one from the defaults instead. It then starts the background work: a TURN server lookup,
 * the encounter-connection thread, a 100 ms utility timer, a steth-file delete and a native
 * device-notification callback. The fields declared here hold state that the other methods of this
 * partial class read and change, such as buffers, sequence tracking, recording toggles, thread
 * handles and lock objects. Because the constructor sets controls, InitializeComponent has to run
 * before any of them is touched, and ProgramInitDone becomes true only once every other step has
 * finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Media;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Shapes;

using System.Xml.Serialization;

using System.Windows.Threading;

using System.Diagnostics;


using Newtonsoft.Json;
using System.Configuration;
using CSConfiguration;
using MercuryAudio;
using ObleBex;

namespace MercuryControl
{
    public partial class MainWindow : Window
    {
 
        /// <summary>
        /// Used as the project name for both the configuration data and the logger, so both are set
        /// up under the same name.
        /// </summary>
        const string APP_NAME = "ClearSteth";

        /// <summary>
        /// Sets the capacity of _pendingBuffer, which is created with this value below.
        /// </summary>
        const int RCV_PACKET_SIZE = 18000;   // get way more than we have every poll

        public long LastBufferTimeIn = 0;
        public long LastBufferTimeOut = 0;

        bool ReceivingAudioData = false;
        /// <summary>
        /// Assigned in the constructor to a delegate wrapping Audio.DecodedAudioCallback. The field
        /// holds that delegate for the life of the window.
        /// </summary>
        private ISteth.ReceiveAudioDelegate_ByteArray AudioInCallback = null;
        /// <summary>
        /// Created in the constructor and started with a zero due time and a 100 ms period.
        /// </summary>
        System.Threading.Timer UtilityTimer = null;
        /// <summary>
        /// Created in the constructor inside a try block. Its GetTime() result becomes StartTime.
        /// </summary>
        public HighPerformanceTimer HighPerfTimer = null;
        public bool AudioInInitialized = false;

        int RedundantBuffersReceived = 0;
        /// <summary>
        /// -1 means no sequence number has been seen yet. The constructor sets it to -1 again
        /// before the timers start.
        /// </summary>
        long LastSequenceNumberReceived = -1;
        int BufferStatusQueueSize = 4000;
        Queue<bool> BufferStatusQueue = new Queue<bool>();


        /// <summary>
        /// The constructor writes zero into every one of its 1600 elements.
        /// </summary>
        public short[] DisplayBuffer = new short[1600];

        bool _SendingRecordingTCP = false;

#region Constants
        const string OUTPUT_PATH = "c:\\junk\\MsgOutput.csv";
        /// <summary>
        /// Relative image resource paths that are passed to SetImage. Most controls have an on, an
        /// off and a disabled variant.
        /// </summary>
        const string STETH_ON = "component/Images/newage_steth_on.png";
        const string STETH_OFF = "component/Images/newage_steth_off.png";
        const string STETH_DISABLED = "component/Images/newage_steth_disabled.png";

        const string MUTE_ON = "component/Images/newage_mute_on.png";
        const string MUTE_OFF = "component/Images/newage_mute_off.png";
        const string MUTE_DISABLED = "component/Images/newage_mute_disabled.png";

        const string EQ_ON = "component/Images/newage_equalizer_on.png";
        const string EQ_OFF = "component/Images/newage_equalizer_off.png";
        const string EQ_DISABLED = "component/Images/newage_equalizer_disabled.png";

        const string PAIR_ENABLED = "component/Images/newage_pairing_enabled.png";
        const string PAIR_DISABLED = "component/Images/newage_pairing_disabled.png";

        /// <summary>
        /// The spaces in these file names are written as %20, so each string is a valid relative
        /// URI.
        /// </summary>
        const string LOCALREC_RECORDING = "component/Images/Clear-Steth%20Local%20Record%20On.png";
        const string LOCALREC_NOTRECORDING = "component/Images/Clear-Steth%20Local%20Record%20Off.png";
        const string REMOTEREC_RECORDING = "component/Images/Clear-Steth%20Remote%20Record%20On.png";
        const string REMOTEREC_NOTRECORDING = "component/Images/Clear-Steth%20Remote%20Record%20Off.png";

        const string AUDIO_CONNECTED = "component/Images/newage_connect_on.png";
        const string EC_NOT_CONNECTED = "component/Images/newage_connect_disabled.png";
        const string AUDIO_NOT_CONNECTED = "component/Images/newage_connect_off.png";

        /// <summary>
        /// This value is the Windows device-broadcast type for device interfaces.
        /// </summary>
        const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        /// <summary>
        /// Together with CHANNELS this gives 16-bit mono audio, so each frame is 2 × 1 = 2 bytes.
        /// </summary>
        const int BYTES_PER_SAMPLE = 2;
        const int CHANNELS = 1;

        private bool EncounterConnectConnected = false;

        private EncounterConnectConnectionStatus _EncounterConnectStatus = EncounterConnectConnectionStatus.NotConnected;

        #endregion

  

        bool _isManagedByShell = false;

        /// <summary>
        /// Lock object that serializes work on received data.
        /// </summary>
        private object receiveSyncRoot = new object();
        private double StartTime = 0;

        /// <summary>
        /// Holds incoming bytes until they can be processed. Its capacity is RCV_PACKET_SIZE, which
        /// is 18000 bytes.
        /// </summary>
        private ZalsaNex.PendingBuffer _pendingBuffer = new ZalsaNex.PendingBuffer(RCV_PACKET_SIZE);

        #region connections and threads
        /// <summary>
        /// This is the local IP address being used to connect to those elements
        /// that were determined by the EstablishTCPConnection and  Respond2TcpConnRequestThreadHandler
        /// methods ("Estbalish TCP connecction" and "Respond to TCP Connection Request").
        /// </summary>
        /** local IP that is actually being used to connect to remote host.  Is determined by 
         * "Estbalish TCP connecction" & "Respond to TCP Connection Request" threads. */

        private string _localIP = "";

        /// <summary>
        /// These reference the three different threads that manage connection states.
        /// </summary>
        private Thread _establishConnThread = null;    /**< "Estbalish TCP Connection" thread. */
        private Thread _respond2UdpConnReqThread = null;    /**< "Respond to UDP Connection Request" thread. */
        private Thread _respond2UdpConnRespThread = null;    /**< "Respond to UDP Connection Request" thread. */
        private bool _exitUdpMsgRcvThread = false; /**< Flag to flag exiting the UdpMsgRcvThreadHandler. */

        /// <summary>
        /// Whether or not a recording is currently in process.
        /// </summary>
        /**< Whether or not a recording is currently in process. */
        private bool _RecordingAudio = false;

        #endregion
        // an instance of the class (VM) for browser dynamic link library - for EC
        ClientConnection _clientConnection = null;

        //Flag for exiting the app
        bool _applicationExiting = false;
        bool _starteNcounterConnect = false;
        private Thread _encounterConnectionThread = null;

        /// <summary>
        /// Starts as NOT_LISTENING. The constructor sets it again and, at the same time, writes the
        /// localized "Not Listening." label.
        /// </summary>
        MainWindow.ListenType Listening = ListenType.NOT_LISTENING;
        /// <summary>
        /// This is a bit mapped value indicating the scope of the "remote" stethoscope activity.
        /// </summary>

        public ZalsaNex.EndpointStartStopStatus _farSideMercuryState = ZalsaNex.EndpointStartStopStatus.Unknown;
        public bool _farSideMercuryIsRunning = false;

        /// <summary>
        /// Lock object that serializes the processing of incoming audio.
        /// </summary>
        private object ProcessIncomingAudioLock = new object();

        private uint UtilityTimerCounter = 0;


        private System.IO.BinaryWriter SendFileBinWriter = null;
        private System.IO.FileStream SendFileFS = null;

        private int TotalBytesReceived = 0;
        private string SavedAudioFileName = "";

        /// <summary>
        /// This controls the showing and closing of the alert window.
        /// </summary>
        public AlertWindowController _alertWindowController = null;


        public bool clickLocker = false;

        #region delay alert window

        // the alert window delayed by its parameters.
        private object[] _delayAlertWindow_params = null;

        // the flag to be shown after a certain amount of time
        private bool _delayAlertWindow = false;

        #endregion delay alert window

        private bool _isLoaded = false;

        /// <summary>
        /// Whether the app is writing a local record wav file.
        /// </summary>
        private bool _localRecord_Toggle = false;

        /// <summary>
        /// Whether the app is writing a remote record wav file.
        /// </summary>
        private bool _remoteRecord_Toggle = false;

        /// Whether the app should write a remote record wav file.
        bool RecordingEnabled = false;

        /// <summary>
        /// Each flag is set only if ISteth.dll is found in the folder of the running executable.
        /// The startup alert appears only when both flags are still false.
        /// </summary>
        bool PcpUSBDllFound = false;
        bool CylaroDllFound = false;

        uint LastConnectButtonClick = 0;
        bool WindowIsClosing = false;
        long LastIncomingBufferTick = 0;
        ZalsaNex.AudioConnectionType _activeAudioTransmission = ZalsaNex.AudioConnectionType.NotSelected;
        bool SomebodyPulledTheSteth = false;

        private System.Windows.Interop.HwndSource SourceWindow = null;
        private System.Windows.Interop.HwndSourceHook WindowHook = null;

        /// <summary>
        /// Becomes true as the very last step of the constructor, so it is false during every
        /// earlier startup step.
        /// </summary>
        bool ProgramInitDone = false;

        bool _limiterChanged = false;

        /// <summary>
        /// Read from the configuration file and then used as the selected item of cbCylaroPin.
        /// </summary>
        private string CurrentCylaroSteth = "";

        // sets whether a thread is currently attempting to establish an Audio Transmission
        bool TryingToEstablishAudioConnection = false;

        bool _isCylaroSelected = false;
        /// <summary>
        /// Lock object for _isCylaroSelected.
        /// </summary>
        object _cylaroSelectionLock = new object();

        /// <summary>
        /// Created at the start of the constructor, before its debug, alert and lock-level
        /// delegates are attached.
        /// </summary>
        public MercuryAudio.MercuryAudio Audio;

        #region delegates
        /// <summary>
        /// The constructor builds these delegates. DebugDelegate writes to the logger,
        /// AlertWindowDelegate opens the alert window with both flags set, and SetLockLevelDelegate
        /// forwards to SetLockLevelSlider.
        /// </summary>
        Action<string> DebugDelegate;
        Action<string, string> AlertWindowDelegate;
        Action<byte[]> SendAudioDelegate;
        Action<UInt16> SetLockLevelDelegate;
        #endregion

        #region Config File Info
        /// <summary>
        /// The shared configuration singleton.
        /// </summary>
        CSConfiguration.CSConfig Config = CSConfiguration.CSConfig.Instance;
        #endregion

        #region Language
        /// <summary>
        /// Stays 0 unless the configuration file supplies a value. It is passed to every localized
        /// string lookup and to the alert controller.
        /// </summary>
        int _languageId = 0;
        /// <summary>
        /// A relative path, so the file is looked up in the process's current working directory.
        /// </summary>
        private string _localizedStringsFile = ".\\LocalizedStrings.csv";
        #endregion

        Version version;

        MercuryDebugWindow.DebugWindow DebugWin = null;

        #region Audio
        /// <summary>
        /// Win32 high-resolution performance counter functions.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool QueryPerformanceFrequency(out long lpFrequency);
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);
        #endregion Audio

        /// <summary>
        /// Starts unsignaled and is reset again just before the GetTURNServers thread starts, so
        /// anyone waiting on it blocks until it is set.
        /// </summary>
        private ManualResetEvent ServerListWaitHandle = new ManualResetEvent(false);

        #region Audio-In-Out Devs
        /// <summary>
        /// Native calls that write a pointer to a device list into the IntPtr passed by reference.
        /// </summary>
        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetAudioInDevices(ref IntPtr Devices);

        [DllImport("GMAudioLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetAudioOutDevices(ref IntPtr Devices);
        #endregion Audio-In-Out Devs

        string OtherSideVersion = "";
        
        SortedServerList _sortedServerList = new SortedServerList();

        /// <summary>
        /// The received servers from the remote Mercury.
        /// </summary>
        SortedServerList _otherSideServerList = null;

        Server BestUDPTURNServer = null;
        Server BestTCPTURNServer = null;

        /// <summary>
        /// Used when the configuration holds no TURN server request URL. In that case it is also
        /// written back into the configuration data.
        /// </summary>
        string DefaultTURNServerRequest = "https://config.example/clearsteth/server_config.json";
        string TURNServerRequest;

        bool WaitingForRemoteTURNList = false;

        #region Dev Events Handlers
        /// <summary>
        /// Brings the given window handle to the foreground. The constructor calls it after a short
        /// pause.
        /// </summary>
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// Hands a managed callback to native code. The callback delegate is kept in
        /// _devNotifyDelegate.
        /// </summary>
        [DllImport("DevHelp.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void RegisterDevNotify(DevNotifyDelegate Del);

        #endregion Dev EventsHandlers

        byte[] receiveBuffer = new byte[8208];
        bool InRecThread = false;
        /// <summary>
        /// Holds the delegate passed to RegisterDevNotify so it stays reachable and cannot be
        /// garbage collected while native code may still call it.
        /// </summary>
        private DevNotifyDelegate _devNotifyDelegate = null;


        private System.Threading.Thread _udpMsgRcvThread = null;

        #region Constructor MainWindow to initialize app

        /// <summary>
        /// Constructor for the main class.
        /// </summary>
        public MainWindow()
        {
            // The version of the entry assembly, which is written to the log at startup.
            version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;

            #region Config file

            // ProjectName and ChangeDelegate are set on the singleton before ReadConfigFile runs
            // further down. From then on, change notifications go to ConfigDataChangedHandler.
            CSConfiguration.ConfigData configData = CSConfiguration.ConfigData.Instance;

            configData.ProjectName = APP_NAME;
            configData.ChangeDelegate = new CSConfiguration.ConfigData.ConfigDataChangedDelegate(ConfigDataChangedHandler);
            #endregion Config file

            #region catching unhandled exceptions

            // Subscribes to unhandled exceptions raised on any thread in the application domain,
            // not only on the UI thread.
            AppDomain CurrentDomain = AppDomain.CurrentDomain;

            // Add the event handler for handling non-UI thread exceptions to the event. 
            CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CatchUnhandledExceptions);
            #endregion catching unhandled exceptions

            #region Delegates
            DebugDelegate = (string x) => { RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ThisApp, x); };
            AlertWindowDelegate = (string Msg1, string Msg2) => { ShowAlertWindow(true, true, Msg1, Msg2); };
            SetLockLevelDelegate = (UInt16 Level) => { SetLockLevelSlider( Level ); };

            // The send-audio delegate is null here, which matches _activeAudioTransmission being
            // NotSelected until a transmission is set up.
            Audio = new MercuryAudio.MercuryAudio();
            Audio.SetDebugDelegate( DebugDelegate );
            Audio.SetAlertWindowDelegate( AlertWindowDelegate );
            Audio.SetSetLockLevelDelegate( SetLockLevelDelegate );
            Audio.SetSendAudioDelegate( null );
            _activeAudioTransmission = ZalsaNex.AudioConnectionType.NotSelected;

            // Writes zero into the first 2 × SYSTEM_BUFFER_SIZE_IN_SAMPLES entries of EmptyBuffer,
            // so that buffer must have at least that many entries.
            for (int i = 0; i < MercuryAudio.MercuryAudio.SYSTEM_BUFFER_SIZE_IN_SAMPLES * 2; i++) Audio.EmptyBuffer[i] = 0;
            #endregion Delegates

            // Publishes this instance through MainWin.
            MainWin = this;

            #region Logger Set Up
            RenviVex.Logger.Instance.SetProjectName( APP_NAME, "" );
            // Sets the logger's interval to 1 second before the first startup messages are
            // written.
            RenviVex.Logger.LogIntervalInSeconds = 1;
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ThisApp, "STARTING CLEARSTETH -------------------------------");
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ThisApp, "ClearSteth Version - " + version.ToString());

            CleanOutputFile();
            #endregion

            // Creates the XAML controls. Every control assignment below depends on this call
            // having run first.
            InitializeComponent();
            // The receiver type defaults to ClearSteth. The IsCVL setting in the configuration
            // file can change it to Enhanced.
            CSConfiguration.CSConfig.StateFlags._clearStethRcvrType = CSConfiguration.CSConfig.ClearStethRcvrEnum.ClearSteth;
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ThisApp, "Completed ImitializeComponent()");

            // Pauses the UI thread for 250 ms, then brings this window's handle to the foreground.
            System.Threading.Thread.Sleep(250);
            SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            #region Who am I
            CSConfiguration.CSConfig.StateFlags.Role = CSConfiguration.CSConfig.MercuryRole.RoleNone;
            #endregion Who am I

            for (int i = 0; i < DisplayBuffer.Length; i++) DisplayBuffer[i] = 0;

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Starting Read from Config File" );
            if ( configData.DoesConfigFileExist() )
            {
                bool result = configData.ReadConfigFile();
                // The flag is true when ProxyIP is empty or when ValidateIPOrHostAddr returns
                // true. In either case the text box shows ProxyIP. For example, an empty ProxyIP
                // gives true and shows "". A ProxyIP that makes the validator return false leaves
                // the box empty.
                bool bIpAddrInValid = false;

                // Setting proxy ip value. Ipv6 isn't currently supported, but I left the function 
                // that looks for it in this if statement so if we end up with ipv6 in the future
                // we shouldn't have to change this code
                if (configData.ProxyIP == "")
                    bIpAddrInValid = true;
                else
                    bIpAddrInValid = ValidateIPOrHostAddr( configData.ProxyIP );

                if (bIpAddrInValid)
                    txtProxyIP.Text =  configData.ProxyIP;
                else
                    txtProxyIP.Text = "";

                cbUseProxy.IsChecked = configData.UseProxy;
                txtProxyPort.Text = configData.ProxyPort.ToString();

                cbAudioInput.Text = configData.AudioInDev;
                cbAudioOutput.Text = configData.AudioOutDev;
                RecordingEnabled = configData.RecordingEnabled;
                EnableP2P_CheckBox.IsChecked = configData.EnableP2P;
                BypassSTUN_CheckBox.IsChecked = configData.BypassSTUNServer;
                EnableUDPTurn_CheckBox.IsChecked = configData.EnableUDPTurn;
                EnableTCPTurn_CheckBox.IsChecked = configData.EnableTCPTurn;

                // Uses the same rule as the proxy address: an empty CustomLocalIP, or one that
                // ValidateIPOrHostAddr accepts, is copied into txtOverrideLocalIp. Any other value
                // clears the box.
                if (configData.CustomLocalIP == "")
                    bIpAddrInValid = true;
                else
                    bIpAddrInValid = ValidateIPOrHostAddr( configData.CustomLocalIP );

                if (bIpAddrInValid)
                    txtOverrideLocalIp.Text = configData.CustomLocalIP;
                else
                    txtOverrideLocalIp.Text = "";

                txtAudioUDPPort.Text = configData.AudioUDPPort.ToString();
              
                cbOverrideLocalIp.IsChecked = configData.OverrideLocalIP;

                // Casts the stored integer to the stethoscope type enum. Any exception from this
                // assignment is swallowed, and StethType keeps its previous value.
                try
                {
                    CSConfiguration.CSConfig.StateFlags.StethType = (CSConfiguration.CSConfig.SourceStethoscopeType)configData.StethType;
                }
                catch
                {
                }
                // gets around an initial failing of the program to disable the bypass stun checkbox
                // for p2p connection types only
                SetStateOnBypassSTUN_CheckBox();


                // Set escription values
                CSConfiguration.CSConfig.StateFlags.EQActive = configData.Eq2Enabled;
                // The stored type is (int)sSOIP_TYPES: 3 maps to Extended and 1 to Bell. Every other
                // value, including 0, falls back to Diaphragm (2).
                if (configData.sSOIPEqType == 3)
                    CSConfiguration.CSConfig.StateFlags.EQType = CSConfiguration.CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE;
                else if (configData.sSOIPEqType == 1)
                    CSConfiguration.CSConfig.StateFlags.EQType = CSConfiguration.CSConfig.sSOIP_TYPES.SSOIP_BELL;
                else
                    CSConfiguration.CSConfig.StateFlags.EQType = CSConfiguration.CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;

                // Any limiter value below 120 is replaced with 240. For example, 100 becomes 240,
                // while 120 and 200 are kept.
                CSConfiguration.CSConfig.StateFlags.LimiterValue = configData.Eq2Limiter;
                if ( CSConfiguration.CSConfig.StateFlags.LimiterValue < 120 )
                    CSConfiguration.CSConfig.StateFlags.LimiterValue = 240;

                // An Enhanced receiver type also turns RemoteEQActive on later in the constructor.
                if (configData.IsCVL)
                {
                    CSConfiguration.CSConfig.StateFlags._clearStethRcvrType = CSConfiguration.CSConfig.ClearStethRcvrEnum.Enhanced;
                }

                CSConfiguration.CSConfig.StateFlags.LevelLocked = configData.IsLevelLocked;
                CSConfiguration.CSConfig.StateFlags.LockLevel = configData.LockLevel;

                CurrentCylaroSteth = configData.CurrentCylaroSteth;
                _languageId = configData.LanguageId;

                cbEqualizer.IsChecked = configData.Eq2Enabled;

                CSConfiguration.CSConfig.StateFlags.ThinklabsSteth = configData.ThinkLabsSteth;
                ThinklabsButton.IsChecked = ( configData.ThinkLabsSteth );

                // Sets a minimum of 8 resampler buffers. For example, a stored 5 becomes 8 and a
                // stored 12 stays 12.
                CSConfiguration.CSConfig.StateFlags.ResamplerBufs = configData.ResamplerBufs;
                if (CSConfiguration.CSConfig.StateFlags.ResamplerBufs < 8)
                    CSConfiguration.CSConfig.StateFlags.ResamplerBufs = 8;

                CSConfiguration.CSConfig.StateFlags.TURNDiscovery = configData.TURNDiscovery;
                TURNServerRequest = configData.TURNServerRequest;
                // A null or empty URL is replaced with the default, both in the field and in the
                // in-memory configuration data.
                if ((TURNServerRequest == null) || (TURNServerRequest == ""))
                {
                    TURNServerRequest = DefaultTURNServerRequest;
                    configData.TURNServerRequest = DefaultTURNServerRequest;
                }

            }
            else
            {
                // No configuration file exists, so one is written from the singleton's current
                // values. The controls and StateFlags keep the values they already had.
                configData = CSConfiguration.ConfigData.Instance;
                configData.WriteConfigFile();
            }

            // The handle is reset before the TURN lookup thread starts. The thread is marked as
            // background, so it does not keep the process alive when the app exits.
            ServerListWaitHandle.Reset();
            new Thread(GetTURNServers) { IsBackground = true }.Start();
            // Loads the localization table from the CSV file. A failure is only logged, and
            // SetControlLocalization still runs afterwards.
            if (GMLocalizationLib.GMLocalization.Instance.PopulateFromCSVFile(_localizedStringsFile) == true)
            {
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.External, "read localized strings file");
            }
            else
            {
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.Error, "ERROR: unable to read localized strings file");
            }
            SetControlLocalization();

            // Built with the window's dispatcher and the language id that was current at this
            // point.
            _alertWindowController = new AlertWindowController( this.Dispatcher, _languageId );

            // If the timer cannot be created, the reason is shown in a localized alert and startup
            // continues.
            try
            {
                HighPerfTimer = new HighPerformanceTimer();
            }
            catch (Exception ex)
            {
                String errorMsg = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-TimerError", "Couldn't create HighPerformanceTimer");
                ShowAlertWindow( true, true, errorMsg + " - " + ex.Message, "" );
            }






            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Starting read from Registry" );



            // When recording is enabled, both record icons are hidden and the remote icon is set
            // to its not-recording image.
            if (RecordingEnabled == true)
            {
                imgRecord.Visibility = Visibility.Hidden;
                imgRemoteRecord.Visibility = Visibility.Hidden;
                SetImage(imgRemoteRecord, REMOTEREC_NOTRECORDING);
            }

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Populating Audio Combos" );

            // Check to see if dlls found so we can post error if they aren't
            string cur_dir = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            cur_dir += @"\ISteth.dll";
            if (File.Exists(cur_dir))
                CylaroDllFound = true;

            cur_dir = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            cur_dir += @"\ISteth.dll";

            if (File.Exists(cur_dir))
                PcpUSBDllFound = true;


            if (PcpUSBDllFound == false && CylaroDllFound == false)
            {
                // All dlls were not found
                ShowAlertWindow( true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString( _languageId, "cs-AlertWin-LibsNotFound", "No Stethoscope libraries found." ), "" );
            }

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "going to call the populate Audio in  Combo method" );
            PopulateAudioInCombo();
          
            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "going to call the populate Audio out Combo method" );
            PopulateAudioOutCombo();

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Getting Recommended IP's" );

            // The recommended IP is always shown in the label. The IP actually used is replaced by
            // CustomLocalIP when OverrideLocalIP is set.
            _localIP = GetRecommendedIp();
            lblRecommendedIp.Content = _localIP;

            if (configData.OverrideLocalIP == true)
            {
                _localIP = configData.CustomLocalIP;
            }

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Initializing UDP" );

            // Resets the noise display to its idle look, marks that no audio is being sent, and
            // shows the not-listening label.
            SetBackgroundToResource( gNoiseBackground, "grayFlat" );
            SetGridVisibility( gNoiseGridLines, Visibility.Hidden );
            CSConfiguration.CSConfig.StateFlags.SendingAudioToRemote = false;
            Listening = ListenType.NOT_LISTENING;
            SetLabel( ListenLabel, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString( _languageId, "cs-NotListening-Label", "Not Listening." ) );

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Initializing ClientConnection" );

            // An empty address is only logged. The ClientConnection is still built with that
            // address and port.
            if (configData._ECIpAddr == "")
            {
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.External, "eNcounterConnection IP address is not configured.");
            }
            _clientConnection = new ClientConnection( this, "EncounterConnection", configData._ECIpAddr, configData._ECPort );

            // This thread is not marked as background, so the process keeps running while it runs.
            // The name makes it easy to identify in a debugger.
            _encounterConnectionThread = new Thread(new ThreadStart(this.eNcounterConnectThreadHandler));
            _encounterConnectionThread.Name = "Encounter Connect Thread Handler";
            _encounterConnectionThread.Start();

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Initializing Audio Callbacks" );

            // The delegate is stored in a field so that it stays referenced after the constructor
            // returns.
            AudioInCallback = new ISteth.ReceiveAudioDelegate_ByteArray( Audio.DecodedAudioCallback );

            QualityImage.Visibility = Visibility.Hidden;

            // Resets sequence tracking and records the high-performance timer's current time as
            // the start time.
            LastSequenceNumberReceived = -1;
            StartTime = HighPerfTimer.GetTime();

            #region Process Timers

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Starting Audio Timers" );
            
            // Created without a schedule. Change(0, 100) then fires the first callback at once and
            // every 100 ms after that, on thread-pool threads.
            UtilityTimer = new System.Threading.Timer(UtilityTimerProc);
            UtilityTimer.Change(0, 100);
     
            #endregion Process Timers

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Deleting Steth file" );
            // DeleteStethFile runs on its own thread, so startup does not wait for it.
            Thread temp = new Thread( DeleteStethFile );
            temp.Start();

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Getting Command Line Args" );
            string[] arguments = Environment.GetCommandLineArgs();
            // Element 0 is the program path. Exactly one extra argument equal to HIDECONFIG, in
            // any letter case, hides the additional settings grid.
            if (arguments.Length == 2)
            {
                if (arguments[1].ToUpper() == "HIDECONFIG")
                {
                    gAdditionalSettings.Visibility = Visibility.Hidden;
                }
            }

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Initializing NoiseShape" );

            // Initialize Control Images
            if (configData.AudioOutDev == "Cylaro")
            {
                cbCylaroPin.IsEnabled = true;
                SetImage(imgEQ, PAIR_ENABLED);
            }
            else
            {
                RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Initializing Equalizer controls" );
                SetupEqualizer();
            }

            // Sets the slider to LockLevel, which comes from the configuration file or from the
            // default StateFlags value.
            SetLockLevelSlider(CSConfiguration.CSConfig.StateFlags.LockLevel);


            cbCylaroPin.SelectedItem = CurrentCylaroSteth;


                // An Enhanced receiver turns on the remote equalizer. The remote equalizer type is
                // set to Diaphragm in every case.
                if (CSConfiguration.CSConfig.StateFlags._clearStethRcvrType == CSConfiguration.CSConfig.ClearStethRcvrEnum.Enhanced)
                CSConfiguration.CSConfig.StateFlags.RemoteEQActive = true;

            CSConfiguration.CSConfig.StateFlags.RemoteEQType = CSConfiguration.CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;

         SetIcons();

            // The same block runs again after SetIcons(), so these icons end up hidden even if
            // SetIcons changed them.
            if (RecordingEnabled == true)
            {
                imgRecord.Visibility = Visibility.Hidden;
                imgRemoteRecord.Visibility = Visibility.Hidden;
                SetImage(imgRemoteRecord, REMOTEREC_NOTRECORDING);
            }

            RenviVex.Logger.Instance.log( RenviVex.LogMsgSource.ThisApp, "Sending CheckLicense request." );
            // The receive-only grid is hidden through a callback that LicensingHelper runs either
            // at once, if already licensed, or when licensing succeeds.
            LicensingHelper.Instance.CheckLicense( _clientConnection );

            LicensingHelper.Instance.PerformAction_if_or_when_Licensed(
                    () =>
                    {
                        SetGridVisibility(gReceiveOnlyMode, Visibility.Hidden);
                    }
                );

            // Sets up the audio engine's encryption before device notifications are registered.
            this.Audio.SetUpEncryption();

            // The debug window is created hidden.
            DebugWin = new MercuryDebugWindow.DebugWindow();
            DebugWin.Visible = false;

            // The delegate is stored in a field before it is handed to native code.
            DevNotifyDelegate TempDel = _devNotifyDelegate = new DevNotifyDelegate( NotifyCallbackFunc );
            RegisterDevNotify( TempDel );


            string lblVersionText = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString( _languageId, "cs-Servers-Port-Label", "Version:" );
            // Appends the executing assembly's version to the localized prefix.
            lblVersionText += " " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            SetLabel( lblVersion, lblVersionText );

            SendGetLocalizedLangReq();

            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ThisApp, "Initialization Complete");

            // Marks initialization as finished.
            ProgramInitDone = true;
        
        }

        #endregion Constructor MainWindow to initialize app

    }   // class MainWindow: Window
}   // namespace MercuryControl
