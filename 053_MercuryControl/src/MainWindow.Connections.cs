/*
 * Handles requests and notifications that arrive over _clientConnection from the PCConnect
 * endpoint, and sets up the audio link to the far side. The Process* handlers update
 * CSConfig.StateFlags, the persisted ConfigData singleton or the window, and some send XML replies
 * back on the same connection. GetClearStethVersionReq and GetClearStethVersionResp form a
 * handshake: interim replies with the waiting flag go out until ServerListWaitHandle is signalled,
 * then a final reply carries the version and the TURN server list, which the receiving side stores
 * in _otherSideServerList. MainEstablishAudioConnection uses that remote list with
 * _sortedServerList to pick a TURN server, and moves through transports until a connection comes
 * up or none is left. eNcounterConnectThreadHandler retries the control connection and, once it is
 * up, asks for the window to be shown and sends the EQ settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Windows.Media;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Shell;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Runtime;
using ObleBex;
using CSConfiguration;
using MercuryAudio;
using ISteth;
using ZalsaNex;
using RenviVex;
using GMLocalizationLib;
using Microsoft.Win32;

namespace MercuryControl
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    //----------------------------------------------------------------------
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Copies the far side's EQ type, limiter value and EQ enable flag into the Remote* fields
        /// of CSConfig.StateFlags, then calls SendEQSetting. A null notification does nothing.
        /// </summary>
        public void ProcessSetClearStethSettingsReq(SetClearStethSettingsReq notif)
        {
            if (notif != null)
            {
                switch (notif._eqSetting)
                {
                    case ClearStethEqEnum.Bell:
                        CSConfig.StateFlags.RemoteEQType = CSConfig.sSOIP_TYPES.SSOIP_BELL;
                        break;
                    case ClearStethEqEnum.Diaphragm:
                        CSConfig.StateFlags.RemoteEQType = CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;
                        break;
                    case ClearStethEqEnum.Extended:
                        CSConfig.StateFlags.RemoteEQType = CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE;
                        break;
                    // An EQ value other than Bell, Diaphragm or Extended keeps the previous
                    // RemoteEQType, but the limiter and enable flag below are still overwritten.
                    default:
                        break;
                }
                CSConfig.StateFlags.RemoteLimiterValue = notif._limiterValue;
                CSConfig.StateFlags.RemoteEQActive = notif._enableEq;

                // Runs only after all three remote fields hold this request's values.
                SendEQSetting();
            }
        }

        /// <summary>
        /// Only the Visible state is acted on; any other visibility state is ignored.
        /// </summary>
        public void ProcessSetApplicationVisibility(SetApplicationVisibilityReq req)
        {
            if (req._visibilityState == ApplicationVisibilityState.Visible)
            {
                // Queued on the window's dispatcher because the window properties belong to the UI
                // thread. WindowState.Normal restores a minimized window. Setting Topmost to true
                // and then false raises the window above others without pinning it there, and
                // Activate gives it focus.
                this.Dispatcher.BeginInvoke(new Action(() => { WindowState = WindowState.Normal; Topmost = true; Topmost = false; Activate(); }));
            }
        }

        /// <summary>
        /// The language id is stored as an int, so the enum is cast before comparing. When the
        /// language is unchanged, the method returns early and neither relocalizes the controls nor
        /// rewrites the config file.
        /// </summary>
        public void ProcessLocalizedLangUpdateNotif(LocalizedLangUpdateNotif notif)
        {
            if (_languageId == (int)notif._language)
            {
                return;
            }
            _languageId = (int)notif._language;
            // Set Control Localization Data
            SetControlLocalization();
            // Store the user selected language
            ConfigData configData = ConfigData.Instance;
            // Persisted so the chosen language is written to the config file now, not only kept in
            // memory.
            configData.LanguageId = _languageId;
            configData.WriteConfigFile();
        }

        /// <summary>
        /// The request's contents are not read; receiving it is what starts the connection.
        /// </summary>
        public void ProcessStartMercurySessionReq(StartMercurySessionReq req)
        {
            DoClearStethConnection();
        }

        /// <summary>
        /// Sends a snapshot of the persisted ConfigData settings back to the requester.
        /// </summary>
        public void ProcessGetClearStethConfigReq(GetClearStethConfigReq req)
        {
            ConfigData configData = ConfigData.Instance;
            // Init takes the request's destination and source endpoints in that order, the same
            // pattern every response in this file uses.
            GetClearStethConfigResp resp = new GetClearStethConfigResp();
            // Arguments are positional, so their order must match Init's parameter list exactly.
            // Adding a setting means changing both places together.
            resp.Init(req.DestinationEndpoint, req.SourceEndpoint, configData._ECIpAddr, configData._ECPort, configData.AudioInDev, configData.AudioOutDev, configData.RecordingEnabled, configData.BypassSTUNServer, configData.EnableP2P, configData.EnableUDPTurn, configData.EnableTCPTurn, configData._useSSOIP, configData.OverrideLocalIP, configData.CustomLocalIP, configData.StartEC, configData.StethType, configData.AudioUDPPort, configData.Eq2Enabled, configData.sSOIPEqType, configData.Eq2Limiter, configData.IsCVL, configData.IsLevelLocked, configData.LockLevel, configData.CurrentCylaroSteth, configData.UseProxy, configData.ProxyIP, configData.ProxyPort, configData.LanguageId, configData.SystemBufferSize, configData.OutputBufferSize);

            byte[] xmlPacket = resp.GetXml();
            _clientConnection.SendToRemote(xmlPacket);
        }

        /// <summary>
        /// Each event command is matched but no case has a body, so receiving any of these
        /// notifications has no effect here.
        /// </summary>
        public void ProcessClearStethEventNotif(ClearStethEventNotif notif)
        {
            switch (notif._Event)
            {
                case ClearStethEventNotif.ClearStethEventCommand.STARTED_LOCAL_CSS_PLAYBACK:
                    break;
                case ClearStethEventNotif.ClearStethEventCommand.STOPPED_LOCAL_CSS_PLAYBACK:
                    break;
                case ClearStethEventNotif.ClearStethEventCommand.STARTED_LOCAL_CSS_RECORD:
                    break;
                case ClearStethEventNotif.ClearStethEventCommand.STOPPED_LOCAL_CSS_RECORD:
                    break;
                case ClearStethEventNotif.ClearStethEventCommand.STARTED_FARSIDE_CSS_PLAYBACK:
                    break;
                case ClearStethEventNotif.ClearStethEventCommand.STOPPED_FARSIDE_CSS_PLAYBACK:
                    break;
                case ClearStethEventNotif.ClearStethEventCommand.STARTED_FARSIDE_CSS_RECORD:
                    break;
                case ClearStethEventNotif.ClearStethEventCommand.STOPPED_FARSIDE_CSS_RECORD:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies an EQ type chosen remotely to three places: the radio buttons,
        /// CSConfig.StateFlags.EQType and the persisted sSOIPEqType. It sets WPF controls directly,
        /// so it has to run on this window's UI thread.
        /// </summary>
        public void ProcessSetEqStateNotifCmd(SetEqStateNotif notif)
        {
            ConfigData configData = ConfigData.Instance;
            // Each case checks exactly one radio button and clears the other two. An EQType
            // outside these three cases changes nothing, but the config file below is still
            // rewritten.
            switch (notif._eqType)
            {
                case EQType.Extended:
                    rbBell.IsChecked = false;
                    rbDiaphragm.IsChecked = false;
                    rbExtended.IsChecked = true;
                    CSConfig.StateFlags.EQType = CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE;
                    configData.sSOIPEqType = (int)CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE;
                    break;
                case EQType.Diaphragm:
                    rbBell.IsChecked = false;
                    rbDiaphragm.IsChecked = true;
                    rbExtended.IsChecked = false;
                    CSConfig.StateFlags.EQType = CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;
                    configData.sSOIPEqType = (int)CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;
                    break;
                case EQType.Bell:
                    rbBell.IsChecked = true;
                    rbDiaphragm.IsChecked = false;
                    rbExtended.IsChecked = false;
                    CSConfig.StateFlags.EQType = CSConfig.sSOIP_TYPES.SSOIP_BELL;
                    configData.sSOIPEqType = (int)CSConfig.sSOIP_TYPES.SSOIP_BELL;
                    break;
            }
            // Writes the file whichever branch was taken.
            configData.WriteConfigFile();
        }


        /// <summary>
        /// Answers a version request in two phases: repeated interim replies while the local server
        /// list may still be filling, then one final reply. A null request sends nothing.
        /// </summary>
        public void ProcessGetClearStethVersionReq(GetClearStethVersionReq req)
        {
            if (req != null)
            {
                Boolean waitHandleReleased = false;
                Byte[] sendBuffer = null;
                GetClearStethVersionResp resp = null;

                // 40 passes with a 100 ms wait each, so the interim phase lasts at most about 4
                // seconds plus send time. After that the final reply goes out anyway with whatever
                // list exists then.
                for (int retryCount = 0; retryCount < 40; retryCount++)
                {
                    resp = new GetClearStethVersionResp();
                    // The interim reply carries an empty version and an empty server list, with
                    // the waiting argument true. The receiver then only sets
                    // WaitingForRemoteTURNList.
                    resp.Init(req.DestinationEndpoint, req.SourceEndpoint, CapSureRemoteCmdResult.Success, "", "", true, false);
                    // Send the Waitning flag to PCConnect.
                    sendBuffer = resp.GetXml();
                    _clientConnection.SendToRemote(sendBuffer);

                    // WaitOne(100) returns true as soon as the handle is signalled, or false after
                    // 100 ms. A true result ends the interim phase early.
                    waitHandleReleased = ServerListWaitHandle.WaitOne(100);
                    if (waitHandleReleased == true)
                    {
                        break;
                    }
                }

                String mercuryVersion = version.ToString();
                String localServerList = "";
                // A null list is sent as an empty string, which ProcessGetClearStethVersionResp on
                // the other side treats as having no remote server list.
                if (_sortedServerList != null)
                {
                    localServerList = _sortedServerList.ToString();
                }
                GetClearStethVersionResp newResp = new GetClearStethVersionResp();
                // This final reply has its waiting argument false and carries the real version and
                // server list.
                newResp.Init(req.DestinationEndpoint, req.SourceEndpoint, CapSureRemoteCmdResult.Success, mercuryVersion, localServerList, false, false);
                Byte[] newSendBuffer = newResp.GetXml();
                // Decoded as UTF-8 only for the log line; the bytes sent are still newSendBuffer.
                String sendBufferStr = System.Text.Encoding.UTF8.GetString(newSendBuffer);
                Logger.Instance.log(LogMsgSource.LOCAL, sendBufferStr);

                _clientConnection.SendToRemote(newSendBuffer);
            }

        }

        /// <summary>
        /// Receiving side of the version handshake. An interim reply (_Waiting true) only sets
        /// WaitingForRemoteTURNList and leaves OtherSideVersion and the remote list untouched. A
        /// final reply records the version, replaces _otherSideServerList when the list string is
        /// non-empty, and clears the waiting flag.
        /// </summary>
        public void ProcessGetClearStethVersionResp(GetClearStethVersionResp resp)
        {
            Logger.Instance.log(LogMsgSource.LOCAL, "Entering ProcessGetClearStethVersionResp()");
            if (resp != null)
            {
                Logger.Instance.log(LogMsgSource.LOCAL, "ProcessGetClearStethVersionResp() - resp not null. Waiting = " + resp._Waiting);
                if (resp._Waiting == true)
                {
                    WaitingForRemoteTURNList = true;
                }
                else
                {
                    OtherSideVersion = resp._version;
                    // An empty list string keeps whatever _otherSideServerList already held,
                    // possibly from an earlier reply.
                    if (resp._TURNServers != "")
                    {
                        _otherSideServerList = new SortedServerList(resp._TURNServers);
                        if (_otherSideServerList != null) Logger.Instance.log(LogMsgSource.LOCAL, "ProcessGetClearStethVersionResp: Got a remote server list. Items: " + _otherSideServerList.Count());
                        else Logger.Instance.log(LogMsgSource.LOCAL, "ProcessGetClearStethVersionResp: Server List is null.");
                    }
                    // Cleared only by a final reply, never by an interim one.
                    WaitingForRemoteTURNList = false;
                }
            }
        }

        //----------------------------------------------------------------------
        private void MainEstablishAudioConnection()
        {
            // Wraps the control connection's send so the socket object can send its connection
            // messages through _clientConnection.
            AudioConnectionUtils.SendToRemoteDelegate SendToRemoteDelegateInstance = new AudioConnectionUtils.SendToRemoteDelegate(b => _clientConnection.SendToRemote(b));
            string stethIPAddr;
            Int32 stethPort = 0;
            // The first pass always starts as P2P. Later passes take their type from
            // _activeAudioTransmission after SetNextAudioTransmissionType has run.
            AudioConnectionType connectionType = AudioConnectionType.P2P;
            Logger.Instance.log(LogMsgSource.LOCAL, "Entering EstablishAudioConnection(), _activeAudioTransmission: " + _activeAudioTransmission);


            // An empty or null local list is only logged. The attempt still goes ahead and may
            // fall back to P2P with BypassSTUNServer.
            if (_sortedServerList == null || _sortedServerList.Count() == 0)
            {
                Logger.Instance.log(LogMsgSource.ERROR, "Server list is empty.");
            }

            // Stays true for the whole attempt, retries included, and is cleared only after the
            // final 500 ms sleep.
            TryingToEstablishAudioConnection = true;

            stethIPAddr = "";

            Boolean? PTPChecked = false;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate() { PTPChecked = false; }));
            Boolean? UDPTurnChecked = false;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate() { UDPTurnChecked = false; }));
            Boolean? TCPTurnChecked = false;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate() { TCPTurnChecked = false; }));
            if (PTPChecked == true)
            {
                connectionType = AudioConnectionType.P2P;
                if (_activeAudioTransmission == AudioConnectionType.P2P) connectionType = AudioConnectionType.P2P;
            }
            else if (UDPTurnChecked == true)
            {
                connectionType = AudioConnectionType.UDP;
                if (_activeAudioTransmission == AudioConnectionType.UDP) connectionType = AudioConnectionType.UDP;
            }
            else if (TCPTurnChecked == true)
            {
                connectionType = AudioConnectionType.TCP;
                if (_activeAudioTransmission == AudioConnectionType.TCP) connectionType = AudioConnectionType.TCP;
            }

            // Binds the string overload of Logger.Instance.log as the error callback for the
            // socket objects.
            Action<String> ErrorLogDelegate = new Action<String>(Logger.Instance.log);

            // Tells the far side which transport is active before the first attempt.
            SendMercuryStateChangeNotif((Int32)MercuryStateChangeNotif.MercuryStateChangeMessages.MessageConnectionType, Convert.ToString(_activeAudioTransmission), "", "");

            // These are declared outside the loop, so their values carry over between passes. Once
            // havePreferredTurnList is true it stays true, and the UDP server found on an earlier
            // pass is still passed to TcpUtils on a later TCP pass.
            String preferredTurnIP = "";
            Int32 preferredTurnPort = 0;
            String remoteTurnIP = "";
            Int32 remoteTurnPort = 0;
            Boolean havePreferredTurnList = false;
            ConfigData configData = CSConfiguration.ConfigData.Instance;
            Boolean RetryConnection = false;
            // The loop ends only when RetryConnection becomes true: after a successful connection,
            // or when no transport is left (NotSelected).
            while (RetryConnection == false)
            {
                Logger.Instance.log(LogMsgSource.LOCAL, "EstablishAudioConnection() - calling _socketUtils.EstablishAudioConnection(), connectionType: " + connectionType);
                    Boolean Connected = false;
                    // Closes and clears the socket object from any earlier pass, so the static
                    // field never holds more than one live socket.
                    if (MercuryAudio.MercuryAudio._socketUtils != null)
                    {
                        MercuryAudio.MercuryAudio._socketUtils.CloseSocket();
                        MercuryAudio.MercuryAudio._socketUtils = null;
                    }

                    // P2P and UDP TURN share this path; only TCP builds a TcpUtils.
                    if (connectionType != AudioConnectionType.TCP)
                    {
                        // When the far side has sent a server list, the best server is matched
                        // against both lists. Otherwise only the local preference is used.
                        if (_otherSideServerList != null && _otherSideServerList.Count() > 0)
                        {
                            BestUDPTURNServer = _sortedServerList.GetBestMatch(_otherSideServerList, AudioConnectionType.UDP);
                            Logger.Instance.log(LogMsgSource.LOCAL, "Got best UDP server from list match.");
                        }
                        else
                        {
                            BestUDPTURNServer = GetPreferredTURNServer(AudioConnectionType.UDP);
                            Logger.Instance.log(LogMsgSource.LOCAL, "Got best UDP server from local list.");
                        }

                        // A null result keeps the IP, port and flag from any earlier pass.
                        if (BestUDPTURNServer != null)
                        {
                            preferredTurnIP = BestUDPTURNServer.ip;
                            preferredTurnPort = BestUDPTURNServer.port;
                            havePreferredTurnList = true;
                        }

                        // No socket object is created without a UDP TURN server, except for P2P
                        // with BypassSTUNServer. That case goes ahead with an empty
                        // preferredTurnIP and port 0.
                        if ((connectionType != AudioConnectionType.P2P || configData.BypassSTUNServer == false) && havePreferredTurnList == false)
                        {
                            Logger.Instance.log(LogMsgSource.ERROR, "ERROR - No preferred UDP TURN server.");
                            Connected = false;
                        }
                        else
                        {
                            Logger.Instance.log(LogMsgSource.LOCAL, "Preferred Server: UDP: " + preferredTurnIP + ":" + preferredTurnPort);
                            // stethPort is 0 on the first pass. Later passes get the port written
                            // by the out parameter of the previous EstablishAudioConnection call.
                            MercuryAudio.MercuryAudio._socketUtils = new UdpUtils(CRMLogMsg,
                                _localIP, ErrorLogDelegate, preferredTurnIP, preferredTurnPort, remoteTurnIP, remoteTurnPort, configData.DefeatRollover, stethPort);

                            // Audio gets its outgoing-buffer delegate only in the branches that
                            // create a socket object.
                            SendAudioDelegate = (SendBuffer) => SendToRemoteUdp(SendBuffer);
                            Audio.SetSendAudioDelegate(SendAudioDelegate);
                        }
                    }
                    else //TCP
                    {
                        // Proxy settings come from the window's controls at connect time, not from
                        // ConfigData.
                        Boolean useProxy = GetCheckBoxIsChecked(cbUseProxy);
                        String proxyIPStr = GetTextBox(txtProxyIP);
                        String proxyPortStr = GetTextBox(txtProxyPort);
                        Int32 proxyPort = 0;
                        // An empty or non-numeric port text leaves proxyPort at 0, because
                        // TryParse sets its out value to 0 on failure.
                        Int32.TryParse(proxyPortStr, out proxyPort);
                        if (_otherSideServerList != null && _otherSideServerList.Count() > 0)
                        {
                            BestTCPTURNServer = _sortedServerList.GetBestMatch(_otherSideServerList, AudioConnectionType.TCP);
                        }
                        else BestTCPTURNServer = GetPreferredTURNServer(AudioConnectionType.TCP);

                        if (BestTCPTURNServer != null)
                        {
                            // For TCP the chosen server fills the remote pair, while the preferred
                            // pair keeps any UDP values from earlier passes. TcpUtils receives
                            // both pairs.
                            remoteTurnIP = BestTCPTURNServer.ip;
                            remoteTurnPort = BestTCPTURNServer.port;
                            havePreferredTurnList = true;
                        }

                        // Unlike the UDP path, TCP has no bypass exception: without a server the
                        // pass fails.
                        if (havePreferredTurnList == false)
                        {
                            Logger.Instance.log(LogMsgSource.ERROR, "ERROR - No preferred TCP TURN server.");
                            Connected = false;
                        }
                        else
                        {
                            Logger.Instance.log(LogMsgSource.LOCAL, "Preferred Server: TCP: " + remoteTurnIP + ":" + remoteTurnPort);
                            MercuryAudio.MercuryAudio._socketUtils = new TcpUtils(CRMLogMsg,
                                _localIP, ErrorLogDelegate, preferredTurnIP, preferredTurnPort, remoteTurnIP, remoteTurnPort,
                                useProxy, proxyIPStr, proxyPort, configData.DefeatRollover, stethPort);

                            SendAudioDelegate = (SendBuffer) => SendToRemoteUdp(SendBuffer);
                            Audio.SetSendAudioDelegate(SendAudioDelegate);                            
                        }

                    }

                    // Same test as the socket-creation branches, so EstablishAudioConnection is
                    // called only on a socket object built during this pass.
                    if (havePreferredTurnList == true || (connectionType == AudioConnectionType.P2P && (configData.BypassSTUNServer == true)))
                    {
                        // The out parameters return the far side's audio IP and port. The timeout
                        // comes from AudioConnectTimeoutSeconds in the config.
                        Connected = MercuryAudio.MercuryAudio._socketUtils.EstablishAudioConnection(
                                    ApplicationEndpoint.MercuryControl2,
                                    ApplicationEndpoint.MercuryControl1,
                                    SendToRemoteDelegateInstance,
                                    connectionType,
                                    configData.BypassSTUNServer,
                                    out stethIPAddr,
                                    out stethPort, MercuryAudio.MercuryAudio.SYSTEM_BUFFER_SIZE_IN_SAMPLES, configData.AudioConnectTimeoutSeconds);
                    }
                    else
                    {
                        Connected = false;
                    }
                    Int32 count1 = 0;

                    // After the call, polls up to 500 times at 10 ms, about 5 seconds, for
                    // AudioIsConnected. If no socket object was created this pass, the field is
                    // null and the loop exits at once. A late connection found here sets Connected
                    // even when the call above returned false.
                    for (count1 = 0; count1 < 500; count1++)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (MercuryAudio.MercuryAudio._socketUtils == null)
                        {
                            break;
                        }
                        if (MercuryAudio.MercuryAudio._socketUtils.AudioIsConnected == true)
                        {
                            Connected = true;
                            break;
                        }
                    }
                // On success the loop stops. The far side receives the Audio.Crypt key and IV as
                // Base64 strings, then the steth device names. This side becomes the sender and
                // switches its display to listening to local audio.
                if (Connected == true)
                {
                    RetryConnection = true;
                    String connectKeyStr = Convert.ToBase64String(Audio.Crypt.Key);
                    String connectIVStr = Convert.ToBase64String(Audio.Crypt.IV);
                    SendMercuryStateChangeNotif((Int32)MercuryStateChangeNotif.MercuryStateChangeMessages.MessageSendImageCrypto, connectKeyStr, connectIVStr, "");
                    String audioDeviceNames = Audio.Steth.GetDeviceNames();
                    SendMercuryStateChangeNotif((Int32)MercuryStateChangeNotif.MercuryStateChangeMessages.MessageSendStethType, audioDeviceNames, "", "");
                    CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleSender;
                    Listening = ListenType.LISTENING_TO_LOCAL;
                    SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-ListeningToLocal-Label", "Listening to Local."));
                    SetBackgroundToResource(gNoiseBackground, "redRadial");
                    SetGridVisibility(gNoiseGridLines, Visibility.Visible);
                    SetIcons();
                }
                else
                {
                    // On failure, SetNextAudioTransmissionType(false) runs first. The branches
                    // below then read _activeAudioTransmission to decide whether to retry and with
                    // which transport.
                    Boolean retryFailed = false;
                    SetNextAudioTransmissionType(false);

                    // For P2P or UDP, the next pass uses that transport and an alert names it
                    // while the loop retries.
                    if (_activeAudioTransmission == AudioConnectionType.P2P
                        || _activeAudioTransmission == AudioConnectionType.UDP)
                    {
                        String mess1 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn1", "Connecting to far-side");
                        String mess2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideCSApp", "ClearSteth application");
                        if (_activeAudioTransmission == AudioConnectionType.P2P)
                        {
                            connectionType = AudioConnectionType.P2P;
                            mess2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn2", "over UDP point-to-point");
                        }
                        else if (_activeAudioTransmission == AudioConnectionType.UDP)
                        {
                            connectionType = AudioConnectionType.UDP;
                            mess2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn3", "over UDP TURN Server");
                        }
                        ShowAlertWindow(true, false, mess1, mess2);
                        retryFailed = false;

                    }
                    else if (_activeAudioTransmission == AudioConnectionType.TCP)
                    {
                        String mess1 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn1", "Connecting to far-side");
                        String mess2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideCSApp", "ClearSteth application");
                        connectionType = AudioConnectionType.TCP;
                        mess2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn4", "over TCP TURN Server");
                        ShowAlertWindow(true, false, mess1, mess2);
                        retryFailed = false;
                    }
                    else if (_activeAudioTransmission == AudioConnectionType.NotSelected)
                    {
                        retryFailed = true;
                    }

                    // Giving up logs both server lists, one name, IP and port per line, then shows
                    // an error alert. It also resets the role to RoleNone, disconnects and mutes
                    // Audio.Mute96K.
                    if (retryFailed == true)
                    {
                        RetryConnection = true;

                        Logger.Instance.log(LogMsgSource.ERROR, "ERROR - Connect failed.");
                        Logger.Instance.log(LogMsgSource.LOCAL, "Local Server List:");
                        if (_sortedServerList == null || _sortedServerList.Count() == 0) Logger.Instance.log(LogMsgSource.LOCAL, "    Empty.");
                        else
                        {
                            for (int ix = 0; ix < _sortedServerList.Count(); ix++)
                            {
                                Server aServer = _sortedServerList.ElementAt(ix).Value;
                                Logger.Instance.log(LogMsgSource.LOCAL, "    " + aServer.name + " " + aServer.ip + " " + aServer.port);
                            }
                        }
                        Logger.Instance.log(LogMsgSource.LOCAL, "Remote Server List:");
                        if (_otherSideServerList == null || _otherSideServerList.Count() == 0) Logger.Instance.log(LogMsgSource.LOCAL, "    Empty.");
                        else
                        {
                            for (int ix = 0; ix < _otherSideServerList.Count(); ix++)
                            {
                                Server aServer = _otherSideServerList.ElementAt(ix).Value;
                                Logger.Instance.log(LogMsgSource.LOCAL, "    " + aServer.name + " " + aServer.ip + " " + aServer.port);
                            }
                        }

                        String alertMess1 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-AudioConnError", "Error initiating Audio connection");
                        String alertMess2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideCSApp", "ClearSteth application");
                        ShowAlertWindow(true, true, alertMess1, alertMess2);
                        CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
                        MercuryDisconnect(false);
                        Audio.Mute96K = true;
                    }
                    else
                    {
                        RetryConnection = false;
                    }
                    // Icons are refreshed after every failed pass, whether it will retry or not.
                    SetIcons();
                }
            }
            // Waits 500 ms before clearing TryingToEstablishAudioConnection, so the flag stays set
            // briefly after the loop ends.
            System.Threading.Thread.Sleep(500);
            TryingToEstablishAudioConnection = false;      

            Logger.Instance.log(LogMsgSource.LOCAL, "EstablishAudioConnection() - leaving");
        }

        /// <summary>
        /// Background loop that brings up the control connection to the PCConnect endpoint, then
        /// asks for the window to be shown and sends the EQ settings. If it never connects, it
        /// shows an error unless the application is exiting.
        /// </summary>
        private void eNcounterConnectThreadHandler()
        {
            Int32 tryCntr = 0;
            Boolean connected2eNcounter = false;

            // The pre-increment means passes run with tryCntr 1 through 9, so there are at most
            // nine attempts. The loop also stops as soon as the application is exiting or a
            // connection succeeds.
            while (_applicationExiting == false && ++tryCntr < 10 && connected2eNcounter == false)
            {
                try
                {
                    if (_clientConnection.IsConnected2EndPoint() == false)
                    {
                        if (_starteNcounterConnect == true)
                        {
                            if (_clientConnection.IsEndPointRunning() == false)
                            {
                                // Starts the endpoint only when _starteNcounterConnect is set and
                                // it is not already running.
                                _clientConnection.StartEndPoint();
                                System.Threading.Thread.Sleep(500);
                                // After the first 500 ms, up to five more checks follow, sleeping
                                // 500 ms after each failed one. The endpoint therefore has up to
                                // about 3 seconds to report running before a connect is attempted
                                // anyway.
                                int waitCntr = 0;
                                Boolean isRunning = _clientConnection.IsEndPointRunning();
                                while (isRunning == false && waitCntr < 5)
                                {
                                    isRunning = _clientConnection.IsEndPointRunning();
                                    if (isRunning == false)
                                        System.Threading.Thread.Sleep(500);
                                    waitCntr++;
                                }
                            }
                        }
                        // The connect is attempted whether or not the endpoint was started or
                        // reported running.
                        connected2eNcounter = ConnectToeNcounterConnection();
                    }
                }
                catch (Exception)
                {
                }
                // Any exception in a pass is swallowed and the next pass starts after this 500 ms
                // pause. The pause is skipped once the application is exiting.
                if (_applicationExiting == false)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
            if (connected2eNcounter == true)
            {
                // Send the ApplicationVisibilityReq message.
                SetApplicationVisibilityReq setApplicationVisibilityReq = new SetApplicationVisibilityReq();
                // Asks the PCConnect endpoint to make this application visible.
                setApplicationVisibilityReq.Init(ApplicationEndpoint.MercuryControl2, ApplicationEndpoint.PCConnect, ApplicationVisibilityState.Visible);
                Byte[] sendBuffer = setApplicationVisibilityReq.GetXml();
                _clientConnection.SendToRemote(sendBuffer);

                // Now send the CLEAR_STETH current settings.
                SendEQSetting();
            }
            else
            {
                // If we got here there was a problem connecting to eNcounter Connect.
                if (_applicationExiting == false)
                {
                    // Localize
                    String alertMessage1 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ECConnError1", "Unable to connect to");
                    // The alert is shown only when the attempts ran out, not when the loop ended
                    // because the application is exiting.
                    String alertMessage2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ECConnError2", "Encounter Connect.");
                    ShowAlertWindow(true, true, alertMessage1, alertMessage2);
                }
            }
        }

        //----------------------------------------------------------------------
        private void MoveNextToEC()
        {
            // Places this window beside the window that FindWindow locates by title. Off the UI
            // thread, it queues itself on the dispatcher and returns at once, so the move happens
            // later and asynchronously.
            if (this.Dispatcher.CheckAccess() == true)
            {
                System.Drawing.Rectangle screenBounds = WinApi.GetScreenSize();
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                RECT ourRect = new RECT();
                Boolean getRectBool = WinApi.GetWindowRect(hwnd, out ourRect);
                // Size comes from the window's rectangle and is used only to compute positions;
                // SWP_NOSIZE keeps the size as it is.
                Int32 width = ourRect.Right - ourRect.Left;
                Int32 height = ourRect.Bottom - ourRect.Top;

                IntPtr ecWindowHandle = WinApi.FindWindow(null, "eNcounter Connect");
                if (ecWindowHandle != System.IntPtr.Zero)
                {
                    RECT ecRect = new RECT();
                    getRectBool = WinApi.GetWindowRect(ecWindowHandle, out ecRect);

                    // If that window's right edge lies beyond the screen, this window is centred
                    // on the screen instead. For example, a 1920-wide screen and a 400-wide window
                    // give x = 960 - 200 = 760.
                    if (Math.Abs(ecRect.Right) > screenBounds.Right)
                    {
                        Int32 newXPos = screenBounds.Right / 2 - width / 2;
                        Int32 newYPos = screenBounds.Bottom / 2 - height / 2;
                        WinApi.SetWindowPos(hwnd, IntPtr.Zero, newXPos, newYPos, 0, 0, WinApi.SWP_NOSIZE);
                    }
                    else if (ecRect.Right > screenBounds.Right - width - 10)
                    {
                        Int32 newXPos = ecRect.Left - width - 10;
                        Int32 newYPos = ecRect.Top;
                        WinApi.SetWindowPos(hwnd, IntPtr.Zero, newXPos, newYPos, 0, 0, WinApi.SWP_NOSIZE);
                    }
                    else
                    {
                        // Otherwise it goes 10 px to the right of the other window, top-aligned. A
                        // right edge of 1200 gives x = 1210.
                        Int32 newXPos = ecRect.Right + 10;
                        Int32 newYPos = ecRect.Top;
                        WinApi.SetWindowPos(hwnd, IntPtr.Zero, newXPos, newYPos, 0, 0, WinApi.SWP_NOSIZE);
                    }
                }
                else
                {
                    // When no window with that title is found, this window is centred on the
                    // screen.
                    Int32 newXPos = screenBounds.Right / 2 - width / 2;
                    Int32 newYPos = screenBounds.Bottom / 2 - height / 2;
                    WinApi.SetWindowPos(hwnd, IntPtr.Zero, newXPos, newYPos, 0, 0, WinApi.SWP_NOSIZE);
                }
            }
            else
            {
                MoveNextToECDelegate moveNextDelegate = new MoveNextToECDelegate(MoveNextToEC);
                this.Dispatcher.BeginInvoke(moveNextDelegate);
            }
        }

        /// <summary>
        /// Connects to the PCConnect endpoint and returns whether that succeeded.
        /// </summary>
        private Boolean ConnectToeNcounterConnection()
        {
            Logger.Instance.log(LogMsgSource.LOCAL, "Entering ConnectToeNcounterConnection()");
            Boolean connected2eNcounter = _clientConnection.Connect2EndPoint(ApplicationEndpoint.PCConnect);
            if (connected2eNcounter == true)
            {
                // On success, three status queries are sent; their replies are not awaited here.
                _clientConnection.SendIseNcounterConnectionOnCallReq();
                _clientConnection.SendIsEncounterConnectCloudBasedReq();
                _clientConnection.SendIsManagedByeNcounterReq();
            }

            return connected2eNcounter;
        }
    }
}
