using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using CSConfiguration;
using ISteth;
using MercuryAudio;
using MercuryDebugWindow;
using NAudio.CoreAudioApi;
using Newtonsoft.Json.Linq;
using RenviVex;
using ZalsaNex;

namespace ClearSteth
{
    /// <summary>
    /// The window's state and the parts of ClearSteth the other two files call: start, the audio link to
    /// the far side, the EC hub thread, the TURN list and the device lists.
    /// </summary>
    public partial class MainWindow : Window
    {
        const string APP_NAME = "ClearSteth";
        public static string NotConfiguredString = "Not Configured";
        private string _localizedStringsFile = ".\\LocalizedStrings.csv";
        string DefaultTURNServerRequest = "https://config.example/clearsteth/server_config.json";
        string TURNServerRequest = "";

        public MercuryAudio.MercuryAudio Audio;
        private DebugWindow DebugWin;
        private HighPerformanceTimer HighPerfTimer;
        private ClientConnection _clientConnection;
        private Thread _encounterConnectionThread;
        private Timer UtilityTimer;
        private uint UtilityTimerCounter = 0;
        private uint LastConnectButtonClick = 0;
        private double StartTime = 0;
        private int LastSequenceNumberReceived = -1;
        private int _languageId = 0;
        private bool _contentLoaded, ProgramInitDone, WindowIsClosing, ConnectStarted, RecordingEnabled, SomebodyPulledTheSteth;
        private bool _isManagedByShell, _SendingRecordingTCP, _isCylaroSelected, _inAddCylaroTab, RemoteAudioConnectionEstablished;
        private readonly object _cylaroSelectionLock = new object();
        private ListenType Listening = ListenType.NOT_LISTENING;
        private EncounterConnectConnectionStatus _EncounterConnectStatus = EncounterConnectConnectionStatus.NotConnected;
        private AudioConnectionType _activeAudioTransmission = AudioConnectionType.NotSelected;
        private ManualResetEvent ServerListWaitHandle = new ManualResetEvent(false);
        private HwndSource SourceWindow;
        private HwndSourceHook WindowHook;
        private short[] DisplayBuffer = new short[1600];
        internal bool? ClearStethYesNoRespResult;

        Action<string> DebugDelegate;
        Action<string, string> AlertWindowDelegate;
        Action<UInt16> SetLockLevelDelegate;
        Action CloseAlertWindowsDelegate;
        ShowAlertYesNoWindowDelegate AlertWindowYesNoDel;
        ErrorNotifRemoteDelegate ErrorNotifRemoteDel;
        SendClearStethErrorClearDelegate SendClearStethErrorClearDel;
        Action<MercuryAudio.MercuryAudio.AudioDeviceStatus> AudioOutputStatusDelegate;

        List<string> AudioInDeviceList = new List<string>();
        List<string> AudioOutDeviceList = new List<string>();
        List<string> AudioInDeviceInterfacesList;
        string DefaultMultimediaInputDev = "", DefaultMultimediaOutputDevice = "";
        string DefaultCommunicationsInputDev = "", DefaultCommunicationsOutputDevice = "";

        private readonly object _sendSyncRoot = new object();
        private readonly AutoResetEvent _deviceChangeEvent = new AutoResetEvent(false);
        private List<TURNServer> _sortedServerList = new List<TURNServer>();

        /// <summary>A relay from the TURN list, with its measured round trip (ms, -1 = no answer).</summary>
        private class TURNServer
        {
            public string name, ip, type;
            public int port;
            public double rtt = -1;
        }

        public MainWindow()
        {
            Initialize();
        }

        #region Hub messages
        private void eNcounterConnectThreadHandler()
        {
            while (!WindowIsClosing)
            {
                try
                {
                    if (!_clientConnection.IsConnected2EndPoint() && _clientConnection.Connect2EndPoint(ApplicationEndpoint.ClearSteth))
                    {
                        Logger.Instance.log(LogMsgSource.ClearSteth, "Connected to eNcounterConnection.");
                        SendConfig(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect);
                        UpdateAudioConnectionStatus();
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.log(LogMsgSource.ClearSteth, "eNcounterConnectThreadHandler() - " + e.Message);
                }
                Thread.Sleep(500);
            }
        }

        void SendGetLocalizedLangReq()
        {
            GetLocalizedLangReq msg = new GetLocalizedLangReq();
            msg.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect);
            _clientConnection.SendToRemote(msg.GetXml());
        }

        internal void ProcessLocalizedLangUpdateNotif(LocalizedLangUpdateNotif notif)
        {
            if (_languageId == (int)notif._language)
                return;
            _languageId = (int)notif._language;
            Audio.LanguageId = _languageId;
            ConfigData config = ConfigData.Instance;
            config.LanguageId = _languageId;
            config.WriteConfigFile();
        }

        /// <summary>The hub's connect button: Connect starts or ends sending, Disconnect ends it.</summary>
        internal void ProcessClearStethConnectionMsg(ClearStethConnectionMsg msg)
        {
            if (msg._action == ClearStethConnActionEnum.Connect)
                Dispatcher.BeginInvoke(new Action(Connect));
            else if (msg._action == ClearStethConnActionEnum.Disconnect && CSConfig.StateFlags.SendingAudioToRemote)
                new Thread(() => MercuryDisconnect()) { IsBackground = true }.Start();
        }

        internal void ProcessGetClearStethConfigReq(ApplicationEndpoint requester)
        {
            SendConfig(ApplicationEndpoint.ClearSteth, requester);
        }
        #endregion

        #region Audio link
        /// <summary>
        /// Starts sending when not sending (tries point-to-point, UDP relay, TCP relay as enabled in the
        /// config, then starts the scope), else disconnects.
        /// </summary>
        private void RemoteClickThread()
        {
            ConnectStarted = true;
            try
            {
                if (CSConfig.StateFlags.SendingAudioToRemote)
                {
                    MercuryDisconnect();
                    return;
                }
                ConfigData config = ConfigData.Instance;
                CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleSender;
                ServerListWaitHandle.WaitOne(10000);
                Audio.AudioBufferSequenceNumber = 0;

                bool connected = false, tried = false;
                AudioConnectionType[] types = { AudioConnectionType.P2P, AudioConnectionType.UDP, AudioConnectionType.TCP };
                bool[] enabled = { config.EnableP2P, config.EnableUDPTurn, config.EnableTCPTurn };
                for (int i = 0; i < types.Length && !connected; i++)
                {
                    if (!enabled[i])
                        continue;
                    tried = true;
                    _activeAudioTransmission = types[i];
                    connected = EstablishAudioLink(types[i], config);
                    if (!connected)
                        TerminateAudioConnection();
                }
                if (!connected)
                {
                    _activeAudioTransmission = AudioConnectionType.NotSelected;
                    CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
                    ShowAlertWindow(true, true, tried ?
                        GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-AudioConnError", "Error initiating Audio connection") :
                        GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-NoConnTypeSel", "Error - no connection type selected."), "");
                    return;
                }

                bool started = config.AudioInDev == "Cylaro" ?
                    Audio.StartAudioIn(config.AudioInDev, config.CurrentCylaroSteth) : CreateSteth(config.AudioInDev, IOType.Input);
                if (!started)
                {
                    MercuryDisconnect();
                    ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConnectFailure", "Connect failure."), "");
                    return;
                }
                Audio.Mute96K = false;
                Listening = ListenType.LISTENING_TO_LOCAL;
            }
            finally
            {
                ConnectStarted = false;
            }
        }

        /// <summary>
        /// One link attempt: builds the socket for the type (relay from the TURN list), sends the request
        /// through the hub and waits until the far side reports the link established.
        /// </summary>
        private bool EstablishAudioLink(AudioConnectionType type, ConfigData config)
        {
            string udpIP = "", tcpIP = "";
            int udpPort = 0, tcpPort = 0;
            if (type == AudioConnectionType.UDP || (type == AudioConnectionType.P2P && !config.BypassSTUNServer))
            {
                TURNServer s = GetPreferredTURNServer("udp");
                if (s == null)
                    return false;
                udpIP = s.ip;
                udpPort = s.port;
            }
            AudioConnectionUtils socket;
            if (type == AudioConnectionType.TCP)
            {
                TURNServer s = GetPreferredTURNServer("tcp");
                if (s == null)
                    return false;
                tcpIP = s.ip;
                tcpPort = s.port;
                socket = new TcpUtils(DebugDelegate, config.CustomLocalIP, DebugDelegate, udpIP, udpPort, tcpIP, tcpPort,
                    config.UseProxy, config.ProxyIP, config.ProxyPort, config.DefeatRollover, config.AudioUDPPort);
            }
            else
                socket = new UdpUtils(DebugDelegate, config.CustomLocalIP, DebugDelegate, udpIP, udpPort, tcpIP, tcpPort, config.DefeatRollover, config.AudioUDPPort);

            MercuryAudio.MercuryAudio._socketUtils = socket;
            Audio.SetSendAudioDelegate(SendToRemoteUdp);
            string pIP;
            int pPort;
            if (!socket.EstablishAudioConnection(ApplicationEndpoint.Collaborate_ClearSteth, ApplicationEndpoint.cCare_Lite,
                    b => _clientConnection.SendToRemote(b), type, config.BypassSTUNServer, out pIP, out pPort,
                    MercuryAudio.MercuryAudio.SYSTEM_BUFFER_SIZE_IN_SAMPLES * 2, config.AudioConnectTimeoutSeconds))
                return false;
            for (int i = 0; i < config.AudioConnectTimeoutSeconds * 10; i++)
            {
                if (socket.AudioIsConnected)
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        internal void ProcessAudioConnectionResp(AudioConnectionResp resp)
        {
            AudioConnectionUtils socket = MercuryAudio.MercuryAudio._socketUtils;
            if (socket == null)
                return;
            socket.AudioIsConnected = false;
            new Thread(() => socket.Respond2AudioConnResp(resp, err => Logger.Instance.log(LogMsgSource.ClearSteth, "Respond2AudioConnResp() - " + err)))
            { IsBackground = true, Name = "Respond2AudioConnResp" }.Start();
        }

        internal void ProcessAudioConnectionEstabMsg(AudioConnectionEstabMsg msg)
        {
            AudioConnectionUtils socket = MercuryAudio.MercuryAudio._socketUtils;
            if (msg._connectionEstablished && socket != null)
            {
                CSConfig.StateFlags.SendingAudioToRemote = true;
                Audio.InternalMute = false;
                socket.AudioIsConnected = true;
                RemoteAudioConnectionEstablished = true;
                CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.Connected;
                UpdateAudioConnectionStatus();
            }
            LastSequenceNumberReceived = -1;
        }

        /// <summary>The far side ended the link: local teardown only (no message back).</summary>
        internal void ProcessRemoteDisconnect()
        {
            TerminateAudioConnection();
            Listening = ListenType.NOT_LISTENING;
            CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
            UpdateAudioConnectionStatus();
        }

        private void TerminateAudioConnection()
        {
            Logger.Instance.log(LogMsgSource.ClearSteth, "Entering TerminateAudioConnection()");
            Audio.SetSendAudioDelegate(null);
            if (MercuryAudio.MercuryAudio._socketUtils != null)
            {
                MercuryAudio.MercuryAudio._socketUtils.DisconnectAudioConnection();
                MercuryAudio.MercuryAudio._socketUtils.CloseSocket();
                MercuryAudio.MercuryAudio._socketUtils = null;

                StopAudioOut();
                if (Audio.Steth != null)
                {
                    Audio.Steth.Stop();
                    Audio.Steth = null;
                }
            }
            CSConfig.StateFlags.SendingAudioToRemote = false;
            RemoteAudioConnectionEstablished = false;
        }

        void SendUdpTerminateConnMsg(int udpChannelType)
        {
            AudioTerminateConnMsg msg = new AudioTerminateConnMsg();
            msg.Init(ApplicationEndpoint.Collaborate_ClearSteth, ApplicationEndpoint.cCare_Lite, udpChannelType);
            _clientConnection.SendToRemote(msg.GetXml());
            CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
        }

        /// <summary>Queues an outgoing audio message for the audio socket once the far side's address is known.</summary>
        public void SendToRemoteUdp(byte[] byData)
        {
            lock (_sendSyncRoot)
            {
                AudioConnectionUtils socket = MercuryAudio.MercuryAudio._socketUtils;
                if (socket != null && socket._DestinationEndPoint != null)
                {
                    Audio.AudioSendQueue.Enqueue(byData);
                    if (DebugWin != null)
                        DebugWin.SetAudioSendQueueCount(Audio.AudioSendQueue.Count);
                }
            }
        }

        /// <summary>Every 100 ms: counts ticks, hands outgoing audio to the link, ages the error list.</summary>
        void UtilityTimerProc(object state)
        {
            UtilityTimerCounter++;
            try
            {
                while (Audio.OutgoingAudioQueue.Count > 0)
                    Audio.SendAudio();
                if (DebugWin != null && HighPerfTimer != null && (UtilityTimerCounter % 10) == 0)
                    CheckErrorList();
            }
            catch (Exception e)
            {
                Logger.Instance.log(LogMsgSource.ClearSteth, "UtilityTimerProc() - " + e.Message);
            }
        }

        private bool CreateSteth(string DeviceName, IOType Type)
        {
            ConfigureRNK(Type);
            return Audio.StartAudioIn(DeviceName, "");
        }

        /// <summary>Keeps the latest samples (16-bit) at the end of DisplayBuffer.</summary>
        private void DisplaySamples(byte[] Samples, int Length)
        {
            lock (DisplayBuffer)
            {
                int n = Math.Min(Length / 2, DisplayBuffer.Length);
                Array.Copy(DisplayBuffer, n, DisplayBuffer, 0, DisplayBuffer.Length - n);
                Buffer.BlockCopy(Samples, Length - n * 2, DisplayBuffer, (DisplayBuffer.Length - n) * 2, n * 2);
            }
        }
        #endregion

        #region TURN servers
        /// <summary>
        /// Reads the relay list (JSON "regions" of "servers" with name, ip, port, type) from
        /// TURNServerRequest, else from the copy kept in servers.dat, measures each relay's round trip
        /// and keeps those that answered, fastest first.
        /// </summary>
        void GetTURNServers()
        {
            ConfigData config = ConfigData.Instance;
            string filename = config.GetDir() + @"\servers.dat";
            string servers = "";
            try
            {
                if (CSConfig.StateFlags.TURNDiscovery)
                {
                    servers = GetTURNServerConfig(config);
                    if (servers != "")
                        File.WriteAllText(filename, servers);
                }
                if (servers == "" && File.Exists(filename))
                    servers = File.ReadAllText(filename);

                List<TURNServer> list = new List<TURNServer>();
                if (servers != "")
                {
                    foreach (JToken region in JObject.Parse(servers)["regions"])
                        foreach (JToken s in region["servers"])
                            list.Add(new TURNServer { name = (string)s["name"], ip = (string)s["ip"], port = (int)s["port"], type = (string)s["type"] });
                }
                int timeout = config.TURNServerEchoTimeout;
                using (CountdownEvent done = new CountdownEvent(list.Count + 1))
                {
                    Action<double, object> completed = (rtt, token) => { ((TURNServer)token).rtt = rtt; done.Signal(); };
                    foreach (TURNServer s in list)
                    {
                        if (s.type != null && s.type.ToLower() == "udp")
                            new TURNPrioritization.RTTClient_UDP(s.ip, s.port, s).BeginGetAverage(1, timeout, completed);
                        else if (config.UseProxy)
                            new TURNPrioritization.RTTClient_TCP(s.ip, s.port, config.ProxyIP, config.ProxyPort, s).BeginGetAverage(1, timeout, completed);
                        else
                            new TURNPrioritization.RTTClient_TCP(s.ip, s.port, s).BeginGetAverage(1, timeout, completed);
                    }
                    done.Signal();
                    done.Wait();
                }
                _sortedServerList = list.Where(s => s.rtt != -1).OrderBy(s => s.rtt).ToList();
                foreach (TURNServer s in _sortedServerList)
                    Logger.Instance.log(LogMsgSource.ClearSteth, "rtt " + s.name + " " + s.ip + " " + s.port + " " + s.rtt);
                CSConfig.StateFlags.GotTURNServers = _sortedServerList.Count > 0;
            }
            catch (Exception e)
            {
                Logger.Instance.log(LogMsgSource.ClearSteth, "GetTURNServers() - " + e.Message);
            }
            ServerListWaitHandle.Set();
        }

        private string GetTURNServerConfig(ConfigData config)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(TURNServerRequest);
                req.Timeout = 8000;
                req.Proxy = config.UseProxy ? new WebProxy("http://" + config.ProxyIP + ":" + config.ProxyPort) : null;
                using (WebResponse rsp = req.GetResponse())
                using (StreamReader reader = new StreamReader(rsp.GetResponseStream(), Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch (Exception e)
            {
                Logger.Instance.log(LogMsgSource.ClearSteth, "GetTURNServerConfig() - " + e.Message);
                return "";
            }
        }

        private TURNServer GetPreferredTURNServer(string type)
        {
            return _sortedServerList.FirstOrDefault(s => s.type != null && s.type.ToLower() == type);
        }

        string GetRecommendedIp()
        {
            string ip = "";
            try
            {
                foreach (IPAddress ipAddress in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ip = ipAddress.ToString();
                        break;
                    }
                }
            }
            catch
            {
                Logger.Instance.log(LogMsgSource.ClearSteth, "Couldn't get local IP address.");
            }
            return ip;
        }

        private bool ValidateIPOrHostAddr(String strAddr)
        {
            int iDots = 0;
            int iChars = 0;
            for (int i = 0; i < strAddr.Length; i++)
            {
                if (strAddr[i] == '.')
                    iDots++;
                if (Char.IsLetter(strAddr[i]))
                    iChars++;
            }
            // If we find letters, assume its a hostname, which needs one to three dots
            if (iChars > 0)
                return Uri.CheckHostName(strAddr) != UriHostNameType.Unknown && iDots >= 1 && iDots <= 3;

            IPAddress result;
            return IPAddress.TryParse(strAddr, out result);
        }
        #endregion

        #region Devices
        private void GetAudioInDevList()
        {
            List<string> list = new List<string>();
            try
            {
                string devs = MercuryAudio.MercuryAudio.GetAudioInDevs();
                if (!string.IsNullOrEmpty(devs))
                    list.AddRange(devs.Split(','));
                if (Cylaro3200.IsDongleAvailable())
                    list.Add("Cylaro");
            }
            catch (Exception e)
            {
                Logger.Instance.log(LogMsgSource.ClearSteth, "GetAudioInDevList() - " + e.Message);
            }
            AudioInDeviceList = list;
        }

        private void GetAudioOutDevList()
        {
            List<string> list = new List<string>();
            try
            {
                string devs = MercuryAudio.MercuryAudio.GetAudioOutDevs();
                if (!string.IsNullOrEmpty(devs))
                    list.AddRange(devs.Split(','));
            }
            catch (Exception e)
            {
                Logger.Instance.log(LogMsgSource.ClearSteth, "GetAudioOutDevList() - " + e.Message);
            }
            AudioOutDeviceList = list;
        }

        /// <summary>
        /// One line per active Windows audio endpoint of the type: "Type,Name: name,ID" then Yes/No for
        /// being the default multimedia output, multimedia input, communications output, communications input.
        /// </summary>
        private static string GetDeviceNames(DevType Type)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                using (MMDeviceEnumerator e = new MMDeviceEnumerator())
                {
                    string[] defaults = { DefaultDeviceId(e, DataFlow.Render, Role.Multimedia), DefaultDeviceId(e, DataFlow.Capture, Role.Multimedia),
                        DefaultDeviceId(e, DataFlow.Render, Role.Communications), DefaultDeviceId(e, DataFlow.Capture, Role.Communications) };
                    foreach (MMDevice d in e.EnumerateAudioEndPoints(Type == DevType.Render ? DataFlow.Render : DataFlow.Capture, DeviceState.Active))
                    {
                        sb.Append(Type).Append(",Name: ").Append(d.FriendlyName).Append(',').Append(d.ID);
                        foreach (string id in defaults)
                            sb.Append(id == d.ID ? ",Yes" : ",No");
                        sb.Append('\n');
                    }
                }
            }
            catch (Exception)
            {
            }
            return sb.ToString();
        }

        private static string DefaultDeviceId(MMDeviceEnumerator e, DataFlow flow, Role role)
        {
            try { return e.GetDefaultAudioEndpoint(flow, role).ID; }
            catch (Exception) { return ""; }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == UsbNotification.WM_DEVICECHANGE &&
                ((int)wParam == UsbNotification.DBT_DEVICEARRIVAL || (int)wParam == UsbNotification.DBT_DEVICEREMOVECOMPLETE))
                _deviceChangeEvent.Set();
            return IntPtr.Zero;
        }

        /// <summary>
        /// After each USB change: reads the device lists again, tells the hub which list changed, and
        /// ends sending when the configured scope is gone.
        /// </summary>
        private void MonitorDevices()
        {
            while (!WindowIsClosing)
            {
                if (!_deviceChangeEvent.WaitOne(1000))
                    continue;
                List<string> oldIn = AudioInDeviceList, oldOut = AudioOutDeviceList;
                GetAudioInDevList();
                GetAudioOutDevList();
                if (!oldIn.SequenceEqual(AudioInDeviceList))
                    _clientConnection.SendClearStethEventNotif(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect,
                        ClearStethEventNotif.ClearStethEventCommand.InputDeviceListChange, string.Join(",", AudioInDeviceList), "");
                if (!oldOut.SequenceEqual(AudioOutDeviceList))
                    _clientConnection.SendClearStethEventNotif(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect,
                        ClearStethEventNotif.ClearStethEventCommand.OutputDeviceListChange, string.Join(",", AudioOutDeviceList), "");

                ConfigData config = ConfigData.Instance;
                SomebodyPulledTheSteth = !AudioInDeviceList.Contains(config.AudioInDev);
                if (SomebodyPulledTheSteth && CSConfig.StateFlags.SendingAudioToRemote)
                    MercuryDisconnect();
            }
        }
        #endregion

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            UpdateClearStethConfig();
            WindowIsClosing = true;
            if (UtilityTimer != null)
                UtilityTimer.Dispose();
            if (CSConfig.StateFlags.SendingAudioToRemote)
                _clientConnection.SendMercuryDisconnectMsg();
            TerminateAudioConnection();
            Audio.TerminateAudioInQueueThread();
            if (!SomebodyPulledTheSteth)
            {
                Audio.StopAudioIn();
                StopAudioOut();
            }
            _clientConnection.CloseSocket();
            _encounterConnectionThread.Join();
            if (DebugWin != null)
                DebugWin.Close();
        }
    }
}
