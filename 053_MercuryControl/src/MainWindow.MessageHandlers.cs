/*
 * Handles control messages from the far side of a remote stethoscope session and drives the local
 * audio and UI state from them. Some requests are answered at once through
 * _clientConnection.SendToRemote, with the source and destination endpoints swapped. Others change
 * shared state: the Listening mode, LastSequenceNumberReceived, CSConfig.StateFlags and the static
 * MercuryAudio._socketUtils. An audio connection request is handed to a background thread, which
 * picks a UDP or TCP transport, stores it in _socketUtils and runs the handshake. Later messages,
 * such as the conference id and the disconnect command, use that same object, so it has to exist
 * first. A stethoscope-type notification starts remote playback, and the terminate and shutdown
 * messages undo it: stop output, clear the display, reset the flags, then refresh the icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Security.Cryptography;
using System.Management;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using System.Windows.Resources;
using Microsoft.Win32;
using GMLocalizationLib;
using Newtonsoft.Json.Linq;
using MercuryAudio;
using Newtonsoft.Json;
using ISteth;
using ZalsaNex;
using CSConfiguration;
using ObleBex;

using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Threading;

namespace MercuryControl
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The three playback states held in Listening. Handlers check it to decide whether local
        /// or remote output must be stopped before starting something else.
        /// </summary>
        enum ListenType : int { NOT_LISTENING, LISTENING_TO_LOCAL, LISTENING_TO_REMOTE, };

        #region SocketListener methods

        /// <summary>
        /// Runs on the background thread started by ProcessAudioConnectionReq and answers a
        /// far-side connection request. The argument arrives as object and is cast here. A value of
        /// another type throws, and the outer catch only sets the error tooltip on btnRemote. The
        /// method shows a progress alert, resets the sequence-tracking state and builds a transport
        /// for the requested connection type. It then calls the transport's Respond2AudioConnReq,
        /// which reports its outcome through the success and failure callbacks.
        /// </summary>
        private void Respond2AudioConnReq(object req)
        {
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Entering Respond2UdpConnReq()");
            try
            {
                AudioConnectionReq udpConnReq = (AudioConnectionReq)req;

                if (udpConnReq != null)
                {
                    // The second alert line defaults to the application wording and is replaced by
                    // a transport description for P2P, UDP and TCP. Any other connection type
                    // keeps the default.
                    string alertDetails1 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn1", "Connecting to far-side");
                    string alertDetails2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideCSApp", "ClearSteth application");

                    if (udpConnReq._connectionType == ZalsaNex.AudioConnectionType.P2P)
                        alertDetails2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn2", "over UDP point-to-point");
                    else if (udpConnReq._connectionType == ZalsaNex.AudioConnectionType.UDP)
                        alertDetails2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn3", "over UDP TURN Server");
                    else if (udpConnReq._connectionType == ZalsaNex.AudioConnectionType.TCP)
                        alertDetails2 = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn4", "over TCP TURN Server");

                    ShowAlertWindow(true, false, alertDetails1, alertDetails2);


                    // Resets receive tracking before the transport exists, so the first incoming
                    // buffer is judged against a fresh state. WaitingForSequence1 is set and the
                    // wait start is stamped with the current UtilityTimerCounter value.
                    LastSequenceNumberReceived = -1;
                    WaitingForSequence1 = true;
                    StartWaitForSequence1Tick = UtilityTimerCounter;
                    // These callbacks hand the handshake code a way to send control messages over
                    // the existing client connection and to report success or failure back to this
                    // window.
                    AudioConnectionUtils.SendToRemoteDelegate SendToRemoteDel = new AudioConnectionUtils.SendToRemoteDelegate(b => _clientConnection.SendToRemote(b));
                    AudioConnectionUtils.OnSuccessDelegate OnSuccessDel = new AudioConnectionUtils.OnSuccessDelegate(Respond2AudioConnReq_Success);
                    AudioConnectionUtils.OnFailureDelegate OnFailureDel = new AudioConnectionUtils.OnFailureDelegate(Respond2AudioConnReq_Failure);
                    string AppSymmetricKeyAsBase64 = "";
                    // port is 0 when it is given to the transport constructor. The handshake call
                    // below assigns it through its out parameter only after the transport has been
                    // built.
                    int port = 0;

                    // This side is marked as the receiver before the handshake.
                    // ProcessMercuryDisconnectCmd uses Role to choose between shutting the
                    // application down and only disconnecting.
                    CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleReceiver;

                    try
                    {
                        System.Action action = () =>
                        {
                        };
                        Dispatcher.Invoke(DispatcherPriority.Normal, action);

                        // Every type except TCP gets a UdpUtils, including P2P and P2P_NOSTUN. The
                        // server URL and port are passed twice, as both pairs of server arguments.
                        if (udpConnReq._connectionType != ZalsaNex.AudioConnectionType.TCP)
                        {
                            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "MainWindow() - creating new UdpUtils");

                            if (udpConnReq._connectionType == ZalsaNex.AudioConnectionType.UDP)
                                MercuryAudio.MercuryAudio._socketUtils = new MercuryAudio.UdpUtils(this.CRMLogMsg, "0.0.0.0", RenviVex.Logger.Instance.log,
                                    udpConnReq._serverUrl, udpConnReq._serverPort, udpConnReq._serverUrl, udpConnReq._serverPort, ConfigData.Instance.DefeatRollover, port);
                            else
                                MercuryAudio.MercuryAudio._socketUtils = new MercuryAudio.UdpUtils(this.CRMLogMsg, _localIP, RenviVex.Logger.Instance.log,
                                    udpConnReq._serverUrl, udpConnReq._serverPort, udpConnReq._serverUrl, udpConnReq._serverPort, ConfigData.Instance.DefeatRollover, port);

                            SendAudioDelegate = (byte[] SendBuffer) => SendToRemoteUdp(SendBuffer);
                            Audio.SetSendAudioDelegate(SendAudioDelegate);
                        }
                        else
                        {
                            // Proxy settings are read from the UI controls through the helper
                            // getters. If the port text is not a number, TryParse leaves intPort
                            // at 0.
                            bool UseProxy = GetCheckBoxIsChecked(cbUseProxy);
                            string proxyIP = GetTextBox(txtProxyIP);
                            string proxyPort = GetTextBox(txtProxyPort);
                            int intPort = 0;
                            Int32.TryParse(proxyPort, out intPort);

                            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "MainWindow() - creating new TcpUtils");
                            MercuryAudio.MercuryAudio._socketUtils = new MercuryAudio.TcpUtils(this.CRMLogMsg, _localIP, RenviVex.Logger.Instance.log,
                                udpConnReq._serverUrl, udpConnReq._serverPort, udpConnReq._serverUrl, udpConnReq._serverPort,
                                UseProxy, proxyIP, intPort, ConfigData.Instance.DefeatRollover, port);

                            // The TCP branch installs the same send delegate as the UDP branch, so
                            // outgoing audio always goes through SendToRemoteUdp whichever
                            // transport object is active.
                            SendAudioDelegate = (byte[] SendBuffer) => SendToRemoteUdp(SendBuffer);
                            Audio.SetSendAudioDelegate(SendAudioDelegate);
                        }
                    }
                    catch (System.Exception use)
                    {
                        // If constructing a transport fails, _socketUtils is cleared and the
                        // method returns before any handshake starts, so the far side gets no
                        // reply from this path.
                        MercuryAudio.MercuryAudio._socketUtils = null;

                        string errorString = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-NetworkError", "Network error - is network available?");
                        RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, errorString);

                        ShowAlertWindow(true, true, errorString, "");
                        return;
                    }

                    ConfigData config = ConfigData.Instance;

                    // Runs the handshake over the freshly created transport. It uses the request's
                    // STUN bypass flag and the configured connect timeout in seconds, and it
                    // passes back the session key as Base64 together with the port.
                    MercuryAudio.MercuryAudio._socketUtils.Respond2AudioConnReq(udpConnReq,
                        udpConnReq._serverUrl, udpConnReq._serverPort,
                        SendToRemoteDel, OnSuccessDel, OnFailureDel,
                        udpConnReq._bypassSTUNServer, config.AudioConnectTimeoutSeconds,
                        out AppSymmetricKeyAsBase64, out port);
                }
            }
            catch
            {

                SetImgToolTip(this.btnRemote, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-ErrorOnConnection-TT", "Error responding to connection"));
            }
        }

        /// <summary>
        /// Tears down a failed connection attempt. It does nothing while
        /// TryingToEstablishAudioConnection is true. Otherwise it reports the error, disconnects,
        /// mutes the 96K path and hides both record indicators on the UI thread.
        /// </summary>
        public void Respond2AudioConnResp_Failure(string errorMsg)
        {
            if (TryingToEstablishAudioConnection == false)
            {

                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Entering Respond2UdpConnResp_Failue()");
                try
                {
                    SetImgToolTip(this.btnRemote, errorMsg);
                    ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConnectFailure", "Connect failure."), errorMsg);
                    MercuryDisconnect(true);
                    this.Audio.Mute96K = true;

                    System.Action action = () =>
                    {
                        this.imgRemoteRecord.Visibility = Visibility.Hidden;
                        this.imgRecord.Visibility = Visibility.Hidden;
                    };
                    // The visibility changes go through Dispatcher.Invoke because this method can
                    // be called off the UI thread, and WPF elements may only be touched on their
                    // own thread.
                    Dispatcher.Invoke(DispatcherPriority.Normal, action);
                }
                catch
                {
                }

                // Role is cleared outside the try, so it returns to RoleNone even when one of the
                // UI steps above threw.
                CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
            }
        }

        /// <summary>
        /// Switches playback to the remote stream. Local listening is stopped first, so the second
        /// check then finds NOT_LISTENING and goes on to remote listening. If the state is already
        /// LISTENING_TO_REMOTE, neither block runs.
        /// </summary>
        public void ProcessChangeMercuryFreqReq(ChangeMercuryFreqReq req)
        {
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Entering ProcessChangeMercuryFreqReq()");
            if (req != null)
            {

                string strFrequency = req._freq;
                // The frequency string is split on semicolons. _freq must not be null here,
                // because Split is called on it directly.
                string[] parms = strFrequency.Split(';');

                if (Listening == ListenType.LISTENING_TO_LOCAL)
                {
                    StopAudioOut();

                    MainWin.ClearNoiseShape();
                    Audio.Steth.Stop();
                    SetComboBoxIsEnabled(cbAudioInput, true);
                    SetComboBoxIsEnabled(cbAudioOutput, true);
                    // A 100 ms pause follows the output and stethoscope stop before the state
                    // changes. The remote-teardown paths in this file pause 1000 ms instead.
                    System.Threading.Thread.Sleep(100);
                    Listening = ListenType.NOT_LISTENING;
                    SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));
                }


                if (Listening == ListenType.NOT_LISTENING)
                {
                    LastSequenceNumberReceived = -1;

                    // An output device is required only for an American Diagnostic source; a
                    // Cylaro source continues with -1. When the check fails, the return leaves
                    // the state at NOT_LISTENING even if a local session was just stopped.
                    int indevno = GetSelectedOutputDevice();
                    if (indevno == -1 && CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB)
                    {
                        string errStr = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-AudioOutNotSel", "Audio output device is not selected.");
                        MainWin.ShowAlertWindow(true, true, errStr, "");
                        return;
                    }


                    Listening = ListenType.LISTENING_TO_REMOTE;
                    SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-ListeningToRemote-Label", "Listening to Remote."));
                }
            }
        }

        /// <summary>
        /// Hands the request to a named background thread so that the handshake and its waits do
        /// not block the caller. IsBackground lets the process exit without waiting for it. The
        /// field keeps only the newest thread, so a second request starts another thread alongside
        /// the first.
        /// </summary>
        public void ProcessAudioConnectionReq(AudioConnectionReq ucReq)
        {
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Entering ProcessAudioConnectionReq()");
            if (ucReq != null)
            {
                _respond2UdpConnReqThread = new Thread(new ParameterizedThreadStart(Respond2AudioConnReq));
                _respond2UdpConnReqThread.Name = "Respond2AudioConnReq";
                _respond2UdpConnReqThread.IsBackground = true;
                _respond2UdpConnReqThread.Start(ucReq);
            }
        }

        /// <summary>
        /// Ends an audio session at the far side's request. Remote playback is stopped only if it
        /// is active. Otherwise only the SendingAudioToRemote flag is cleared. The connection
        /// teardown and UI reset that follow run in either case.
        /// </summary>
        public void ProcessUdpTerminateConnMsg(AudioTerminateConnMsg utcMsg)
        {
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Entering ProcessUdpTerminateConnMsg()");
            if (utcMsg != null)
            {
                    if (Listening == ListenType.LISTENING_TO_REMOTE)
                    {
                        // Exceptions during the stop are swallowed. If one occurs before the state
                        // change, Listening stays LISTENING_TO_REMOTE while the rest of the
                        // teardown still runs.
                        try
                        {
                            StopAudioOut();

                            MainWin.ClearNoiseShape();
                            Audio.Steth.Stop();
                            SetComboBoxIsEnabled(cbAudioInput, true);
                            SetComboBoxIsEnabled(cbAudioOutput, true);
                            System.Threading.Thread.Sleep(1000);
                            Listening = ListenType.NOT_LISTENING;
                            SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));
                        }
                        catch
                        {
                        }
                    }
                    else
                        CSConfig.StateFlags.SendingAudioToRemote = false;

                SetBackgroundToResource(gNoiseBackground, "grayFlat");
                SetGridVisibility(gNoiseGridLines, Visibility.Hidden);

                    // The connection is terminated before the status flags are reset.
                    // AudioIsConnected is set before btnRemote_UpdateAudioConnectionStatus so the
                    // button shows the new status, and SetIcons runs last, after Role is cleared.
                    TerminateAudioConnection();
                LastSequenceNumberReceived = -1;
                SetImgToolTip(this.btnRemote, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-ConnectionTerm-TT", "Connection terminated"));
                    CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
                    btnRemote_UpdateAudioConnectionStatus();
                    CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
                SetIcons();
            }
        }

        /// <summary>
        /// Answers a ping by swapping the request's endpoints, so the reply goes back to the
        /// sender. It always reports Success, the MercuryControl endpoint and a true flag, without
        /// checking any local state.
        /// </summary>
        public void ProcessPingEndpointReq(PingEndpointReq req)
        {
            if (req != null)
            {
                PingEndpointResp resp = new PingEndpointResp();
                resp.Init(req.DestinationEndpoint, req.SourceEndpoint, CapSureRemoteCmdResult.Success, 
                    ApplicationEndpoint.MercuryControl, true);

                byte[] buff = resp.GetXml();
                _clientConnection.SendToRemote(buff);
            }
        }

        /// <summary>
        /// Always replies ready with Success, whatever the current audio or listening state.
        /// </summary>
        public void ProcessIsMercuryAudioReceiveReadyReq(IsMercuryAudioReceiveReadyReq req)
        {
            if (req != null)
            {
                IsMercuryAudioReceiveReadyResp resp = new IsMercuryAudioReceiveReadyResp();
                resp.Init(req.DestinationEndpoint, req.SourceEndpoint, CapSureRemoteCmdResult.Success,
                    true);

                byte[] buff = resp.GetXml();
                _clientConnection.SendToRemote(buff);
            }
        }

        public void ProcessIsMercuryAudioReceiveReadyResp(IsMercuryAudioReceiveReadyResp resp) 
        {
            if (resp != null)
            {
            }
        }

   

        /// <summary>
        /// Seq1NotFound restarts the audio buffer numbering at 1. ServerNotResponding and any other
        /// reason change nothing.
        /// </summary>
        public void ProcessClearStethConnectErrorNotif(ClearStethConnectErrorNotif ucNotif)
        {
            if (ucNotif != null)
            {
                if (ucNotif._reason == ClearStethConnectErrorEnum.Seq1NotFound)
                {
                    RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Re-Initializing AudioBufferSequenceNumber to 1.");
                    Audio.AudioBufferSequenceNumber = 1;
                }
                else if (ucNotif._reason == ClearStethConnectErrorEnum.ServerNotResponding)
                {
                    //Do nothing
                    return;
                }
            }
        }

        /// <summary>
        /// Applies one state change sent by the far side, chosen by its numeric id. Unknown ids do
        /// nothing beyond the reset below.
        /// </summary>
        public void ProcessMercuryStateChangeNotif(MercuryStateChangeNotif ucNotif)
        {
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Entering ProcessMercuryStateChangeNotif()");
            if (ucNotif != null)
            {

                int stateChangeID = ucNotif._stateChangeId;
                string param1 = ucNotif._param1;
                string param2 = ucNotif._param2;
                string param3 = ucNotif._param3;

                // OutputType is reset for every notification before the switch, including the
                // crypto, connection-type and shutdown messages. Only the stethoscope-type case
                // sets it again.
                CSConfig.StateFlags.OutputType = CSConfig.AudioOutputType.NotConfigured;

                switch (stateChangeID)
                {
                    case (int)MercuryStateChangeNotif.MercuryStateChangeMessages.MessageSendImageCrypto:
                        //param1 contains key (string), param2 contains IV (initiailization vector) - pass themto the decrypter, base64 encoded
                        RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "    ProcessMercuryStateChangeNotif() - MessageSendImageCrypto");

                        // Both values must be valid Base64. A malformed string throws
                        // FormatException out of this method, because there is no try here.
                        Audio.Crypt.Key = Convert.FromBase64String(param1);
                        Audio.Crypt.IV = Convert.FromBase64String(param2);
                        break;

                    case (int)MercuryStateChangeNotif.MercuryStateChangeMessages.MessageConnectionType: //Connection type (P2P or UDP Turn
                        RenviVex.Logger.Instance.log("ProcessMercuryStateChangeNotif, MessageConnectionType - Connection type is " + param1);

                        // The match is case-sensitive and exact. Any other string, such as "p2p",
                        // leaves _activeAudioTransmission as it was.
                        switch (param1)
                        {
                            case "P2P":
                                _activeAudioTransmission = ZalsaNex.AudioConnectionType.P2P;
                                break;
                            case "UDP":
                                _activeAudioTransmission = ZalsaNex.AudioConnectionType.UDP;
                                break;
                            case "P2P_NOSTUN":
                                _activeAudioTransmission = ZalsaNex.AudioConnectionType.P2P_NOSTUN;
                                break;
                            case "TCP":
                                _activeAudioTransmission = ZalsaNex.AudioConnectionType.TCP;
                                break;
                        }

                        break;
                    case (int)MercuryStateChangeNotif.MercuryStateChangeMessages.MessageSendStethType: //Stethoscope type and DSP data bytes
                        {

                            System.Action newResetTab = null;
                            // Local listening is stopped first so that remote output can take over
                            // the devices.
                            if (Listening == ListenType.LISTENING_TO_LOCAL)
                            {
                                StopAudioOut();

                                MainWin.ClearNoiseShape();

                                Audio.Steth.Stop();
                                SetComboBoxIsEnabled(cbAudioInput, true);
                                SetComboBoxIsEnabled(cbAudioOutput, true);
                                System.Threading.Thread.Sleep(100);
                                Listening = ListenType.NOT_LISTENING;
                                SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));
                            }

                            string selectedAudioOut = "";


                            try
                            {
                                // The tab reset and the reading of the selected output name must
                                // run on the UI thread. The lambda writes the name into the
                                // captured local selectedAudioOut through the ref parameter.
                                newResetTab = () =>
                                {
                                        ResetCylaroTabs();
                                        GetSelectedOutputDevice(ref selectedAudioOut);
                                };

                                Dispatcher.Invoke(DispatcherPriority.Normal, newResetTab);
                            }
                            catch (Exception exUi)
                            {
                                // A failed dispatch only shows an alert. The method continues with
                                // selectedAudioOut still empty.
                                ShowAlertWindow(true, true, "Error - Is Audio Output configured?", "");
                            }


                            // Only the exact name "Cylaro" selects Cylaro. Every other
                            // value, including an empty string, is treated as American Diagnostic.
                            switch (param1)
                            {
                                case "Cylaro":

                                    CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO;

                                    SetBackgroundToResource(gNoiseShape, "redRadial");
                                    SetGridVisibility(gNoiseGridLines, Visibility.Visible);

                                    // The old stethoscope object is dropped before a new one is
                                    // created for the chosen output path.
                                    Audio.Steth = null;

                                    // The test is a case-sensitive substring match on "Cylaro".
                                    // An empty output name, left from a failed dispatcher call,
                                    // takes the PC line branch.
                                    if (!selectedAudioOut.Contains("Cylaro"))
                                    {
                                        CSConfig.StateFlags.OutputType = CSConfig.AudioOutputType.RNKSteth;
                                        // Notify audio subsystem if source is an ECG stethoscope or not
                                        Audio.Steth = Audio.CreateRNKSteth();
                                        // On the PC line path, 4000 Hz is set on both the
                                        // stethoscope and the system rate. The Cylaro USB branch
                                        // leaves SYSTEM_SAMPLE_RATE at its previous value, and
                                        // that value is used when starting output below.
                                        Audio.Steth.SampleRate = 4000;
                                        Audio.SYSTEM_SAMPLE_RATE = 4000;
                                        if (CSConfig.StateFlags.EQActive)
                                            SetEqState(EQState.On);
                                        else
                                            SetEqState(EQState.Off);
                                    }

                                    else
                                    {
                                        CSConfig.StateFlags.OutputType = CSConfig.AudioOutputType.CylaroSteth;

                                        // In the Cylaro USB case a Cylaro stethoscope object is
                                        // created and a Cylaro tab is added, and the sample rate
                                        // is left as it was.
                                        Audio.Steth = Audio.CreateCylaroSteth();

                                        AddCylaroTab();
                                    }

                                    SetIcons();

                                    break;
                                default:
                                    // Every non-Cylaro source takes this path. It always uses RNK
                                    // output and the EQ state from EQActive.
                                    CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB;
                                    CSConfig.StateFlags.OutputType = CSConfig.AudioOutputType.RNKSteth;

                                    SetBackgroundToResource(gNoiseShape, "redRadial");
                                    SetGridVisibility(gNoiseGridLines, Visibility.Visible);

                                    Audio.Steth = null;

                                    // Notify audio subsystem if source is an ECG stethoscope or not
                                    Audio.Steth = Audio.CreateRNKSteth();

                                    if (CSConfig.StateFlags.EQActive)
                                    {
                                        SetEqState(EQState.On);
                                    }
                                    else
                                        SetEqState(EQState.Off);

                                    SetIcons();


                                    break;
                            }

                            // Receive tracking is reset just before output starts, so the first
                            // remote buffer is judged against a fresh state.
                            LastSequenceNumberReceived = -1;
                            bool audioStarted = false;



                            // Cylaro USB output passes the selected Cylaro stethoscope
                            // together with the output name. Other output types pass the output
                            // name twice.
                            if (CSConfig.StateFlags.OutputType == CSConfig.AudioOutputType.CylaroSteth)
                            {
                                // Cylaro USB output starts at SYSTEM_SAMPLE_RATE. Every other
                                // output type uses the stethoscope's own rate, which is 4000 on
                                // the Cylaro PC line path.
                                audioStarted = Audio.StartRemoteAudioOut(Audio.SYSTEM_SAMPLE_RATE,
                                     CSConfig.StateFlags.OutputType, GetSelectedCylaroSteth(), selectedAudioOut);
                            }
                            else
                            {
                                audioStarted = Audio.StartRemoteAudioOut(Audio.Steth.SampleRate,
                                     CSConfig.StateFlags.OutputType, selectedAudioOut, selectedAudioOut);
                            }

                            // If output fails to start, the far side is told to disconnect and the
                            // status is set to not connected. The break leaves Listening and the
                            // device combo boxes as they were, so no remote playback state is
                            // entered.
                            if (!audioStarted)
                            {
                                _clientConnection.SendMercuryDisconnectMsg();

                                CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
                                btnRemote_UpdateAudioConnectionStatus();


                                break;
                            }



                            // The noise-shape display is built on a separate thread set to STA,
                            // the apartment state that WPF objects require.
                            Thread t = new Thread(new ThreadStart(MainWin.InitNoiseShape));
                            t.SetApartmentState(ApartmentState.STA);
                            t.Start();

                            // The device selectors are locked while remote audio plays. The stop
                            // paths unlock them again.
                            SetComboBoxIsEnabled(cbAudioInput, false);
                            SetComboBoxIsEnabled(cbAudioOutput, false);
                            SetIcons();

                            Listening = ListenType.LISTENING_TO_REMOTE;
                            SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-ListeningToRemote-Label", "Listening to Remote."));

                            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Leaving ProcessMercuryStateChangeNotif()");

                            break;
                        }

                    case (int)MercuryStateChangeNotif.MercuryStateChangeMessages.MessageShutdown:
                        // Shutdown is ignored while a connection attempt is in progress. It
                        // repeats the ProcessUdpTerminateConnMsg teardown but does not reset
                        // LastSequenceNumberReceived or Role.
                        if (TryingToEstablishAudioConnection == false)
                        {

                            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "    ProcessMercuryStateChangeNotif() - MessageShutdown");

                            if (Listening == ListenType.LISTENING_TO_REMOTE)
                            {
                                try
                                {
                                    StopAudioOut();

                                    MainWin.ClearNoiseShape();
                                    Audio.Steth.Stop();
                                    SetComboBoxIsEnabled(cbAudioInput, true);
                                    SetComboBoxIsEnabled(cbAudioOutput, true);
                                    System.Threading.Thread.Sleep(1000);
                                    Listening = ListenType.NOT_LISTENING;
                                    SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));
                                }
                                catch
                                {
                                }
                            }
                            else
                                CSConfig.StateFlags.SendingAudioToRemote = false;


                            SetBackgroundToResource(gNoiseBackground, "grayFlat");
                            SetGridVisibility(gNoiseGridLines, Visibility.Hidden);
                            TerminateAudioConnection();
                            SetImgToolTip(btnRemote, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-ConnectionTerm-TT", "Connection terminated"));
                            CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
                            btnRemote_UpdateAudioConnectionStatus();

                            SetIcons();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public void ProcessIsEncounterConnectCloudBasedResp(IsEncounterConnectCloudBasedResp resp)
        {
        }


        public void ProcessGetVersionResp(GetVersionResp resp)
        {
            ConfigData config = ConfigData.Instance;
            // A Cloud version turns STUN on by clearing BypassSTUNServer. Any other version sets
            // bypass. resp is not checked for null.
            if (resp._version == VersionEnum.Cloud)
            {
                config.BypassSTUNServer = false;
            }
            else
            {
                config.BypassSTUNServer = true;
            }
        }

        public void ProcessEnterpriseConnectionRespCmd(IsEncounterConnectCloudBasedResp resp) { }

        /// <summary>
        /// The parameter is not read. When this side is not the sender, the socket is closed and
        /// the application shuts down. A sender instead mutes its audio, hides the remote record
        /// indicator and disconnects, and keeps running.
        /// </summary>
        public void ProcessMercuryDisconnectCmd(IsEncounterConnectCloudBasedResp resp)
        {
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Entering ProcessMercuryDisconnectCmd()");

            if (CSConfig.StateFlags.Role != CSConfig.MercuryRole.RoleSender)
            {
                // This relies on _socketUtils having been created by an earlier connection.
                MercuryAudio.MercuryAudio._socketUtils.CloseSocket();

                System.Action action = () =>
                {
                    Close();
                };
                try
                {
                    // Close is queued at Background priority without waiting. The Normal-priority
                    // Invoke below is processed first by the dispatcher, so the record indicator
                    // is hidden before the window closes.
                    this.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.Background, null);
                }
                catch
                {
                }


                System.Action action2 = () =>
                {
                    this.imgRecord.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(DispatcherPriority.Normal, action2);

                System.Windows.Application app = System.Windows.Application.Current;
                app.Shutdown();
            }
            else
            {
                Audio.InternalMute = true;

                System.Action action2 = () =>
                {
                    this.imgRemoteRecord.Visibility = Visibility.Hidden;
                };
                Dispatcher.Invoke(DispatcherPriority.Normal, action2);

                MercuryDisconnect(true);
            }
        }

        public void ProcessIsManagedByeNcounterResp(IsManagedByeNcounterResp resp)
        {
            if (resp != null)
            {
                _isManagedByShell = resp._isManagedByeNcounter;
            }
        }

        /// <summary>
        /// Writes the conference id into the current transport object. _socketUtils must already
        /// exist when this message arrives.
        /// </summary>
        public void ProcessSetTurnConferenceId(SetTurnConferenceIdReq req)
        {
            if (req != null)
            {
                MercuryAudio.MercuryAudio._socketUtils._conferenceId = req._turnConfId;
            }
        }

        /// <summary>
        /// Polls the license up to 30 times with 100 ms sleeps, about 3 seconds at most, and stops
        /// as soon as it is licensed. For example, a license that reports true on the fifth check
        /// ends the loop after four sleeps, about 400 ms. The remote button click is raised
        /// whatever the final result.
        /// </summary>
        private void DoClearStethConnection()
        {
            bool bLicensed = false;

            for (int i = 0; i < 30; i++)
            {
                bLicensed = LicensingHelper.Instance.IsLicensed();

                if (bLicensed)
                {
                    break;
                }
                else
                {
                    Thread.Sleep(100);
                }
            }

            RaiseImageMouseDownEvent(this.btnRemote);
        }

        /// <summary>
        /// Records a Cylaro receiver type when asked. It then starts the license wait and the
        /// simulated button click on a background thread, so the message handler returns without
        /// waiting.
        /// </summary>
        public void ProcessClearStethConnectionMsg(ClearStethConnectionMsg cscMsg)
        {
            ClearStethConnTypeEnum connType = ClearStethConnTypeEnum.ClearSteth;

            if (cscMsg != null)
            {

                connType = cscMsg._type;


                // PointToPoint leaves the receiver type unchanged. Only CylaroFN sets it to
                // Cylaro, and other values fall through.
                switch (connType)
                {
                    case ClearStethConnTypeEnum.ClearSteth:

                        break;
                    case ClearStethConnTypeEnum.CylaroFN:

                        CSConfig.StateFlags._clearStethRcvrType = CSConfig.ClearStethRcvrEnum.Cylaro;
                        break;
                }

                Thread t = new Thread(new ThreadStart(DoClearStethConnection));
                t.Name = "DoClearStethConnectionName";
                t.IsBackground = true;
                t.Start();

                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.CAPSURE_REMOTE, "Leaving ProcessClearStethConnectionMsg() - _clearStethRcvrType -s " + CSConfig.StateFlags._clearStethRcvrType.ToString());
            }
        }

        /// <summary>
        /// Replies with the local input or output device names. Input selects input devices and any
        /// other audio type selects output devices. req is used without a null check. For example,
        /// "Speakers,,Headset" becomes the two entries Speakers and Headset.
        /// </summary>
        public void ProcessGetClearStethAudioDeviceListReq(GetClearStethAudioDeviceListReq req)
        {
            string deviceList = null;

            if (req._audioType == ClearStethAudioType.Input)
                deviceList = MercuryAudio.MercuryAudio.GetAudioInDevs();
            else
                deviceList = MercuryAudio.MercuryAudio.GetAudioOutDevs();

            List<string> devices = new List<string>();

            // The list is split on commas only, as the audio library separates the names, so a
            // device name that contains a space stays whole, and empty entries are dropped.
            string[] devs = deviceList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string d in devs)
            {
                devices.Add(d);
            }

            GetClearStethAudioDeviceListResp resp = new GetClearStethAudioDeviceListResp();
            // The reply swaps the request's endpoints and echoes the requested audio type, so the
            // far side can match the reply to its request.
            resp.Init(req.DestinationEndpoint, req.SourceEndpoint, req._audioType, devices);
            byte[] x = resp.GetXml();
            _clientConnection.SendToRemote(x);
        }

        public void ProcessPingEndpointResp(PingEndpointResp resp)
        {
            if (resp != null)
            {
                // Only replies from MercuryControl or its OEM variant count.
                // _farSideMercuryIsRunning is written before the event is set, so any thread woken
                // by GotPingEvent reads the new value.
                if (resp._appEndpoint == ApplicationEndpoint.MercuryControl ||
                    resp._appEndpoint == ApplicationEndpoint.OEMMercuryControl)
                {
                    _farSideMercuryIsRunning = resp._isRunning;
                    if (GotPingEvent != null)
                        GotPingEvent.Set();
                }
            }

        }

        /// <summary>
        /// Converts the receiver type from the message enum to the matching CSConfig enum, one
        /// value to one. An unlisted value stores the default of the CSConfig enum, which
        /// overwrites any earlier setting.
        /// </summary>
        public void ProcessQueryClearStethRcvrResp(QueryClearStethRcvrResp resp)
        {
            CSConfig.ClearStethRcvrEnum appSettingEnum = default(CSConfig.ClearStethRcvrEnum);
            if (resp != null)
            {
                switch (resp._csRcvr)
                {
                    case ClearStethRcvrEnum.ClearSteth:
                        appSettingEnum = CSConfig.ClearStethRcvrEnum.ClearSteth;

                        break;
                    case ClearStethRcvrEnum.Cylaro:
                        appSettingEnum = CSConfig.ClearStethRcvrEnum.Cylaro;

                        break;
                    case ClearStethRcvrEnum.None:
                        appSettingEnum = CSConfig.ClearStethRcvrEnum.None;

                        break;
                    case ClearStethRcvrEnum.Unknown:
                        appSettingEnum = CSConfig.ClearStethRcvrEnum.Unknown;

                        break;
                }

                CSConfig.StateFlags._clearStethRcvrType = appSettingEnum;
            }
        }

        /// <summary>
        /// Answers the request by sending the current EQ settings, using the same routine that can
        /// be called directly.
        /// </summary>
        public void ProcessGetClearStethEqSettingsReq(GetClearStethEqSettingsReq req)
        {
            if (req != null)
            {
                SendEQSetting();
            }
        }

        /// <summary>
        /// Maps RemoteEQType to the value sent over the wire and also stores it in config.sSOIPEqType.
        /// An unmapped type sends the default enum value and leaves Eq2Type unchanged.
        /// </summary>
        public void SendEQSetting()
        {
            ClearStethEqSettingsNotif resp = new ClearStethEqSettingsNotif();

            ConfigData config = ConfigData.Instance;

            ClearStethEqEnum appSettingEnum = default(ClearStethEqEnum);

            // For example, SSOIP_DIAPHRAGM sends Diaphragm and stores the diaphragm type as a byte
            // in config.sSOIPEqType.
            switch (CSConfig.StateFlags.RemoteEQType)
            {

                case CSConfig.sSOIP_TYPES.SSOIP_BELL:
                    appSettingEnum = ClearStethEqEnum.Bell;
                    config.sSOIPEqType = (Byte)CSConfig.sSOIP_TYPES.SSOIP_BELL;
                    break;

                case CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM:
                    appSettingEnum = ClearStethEqEnum.Diaphragm;
                    config.sSOIPEqType = (Byte)CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;
                    break;

                case CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE:
                    appSettingEnum = ClearStethEqEnum.Extended;
                    config.sSOIPEqType = (Byte)CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE;
                    break;

                default:
                    appSettingEnum = default(ClearStethEqEnum);
                    break;
            }


            // The endpoints are fixed from MercuryControl to MercuryAudio rather than taken from a
            // request. The limiter value is converted to an int with Convert.ToInt32, and the
            // EQ-active flag is sent alongside it.
            resp.Init(ApplicationEndpoint.MercuryControl,
                ApplicationEndpoint.MercuryAudio,
                appSettingEnum, Convert.ToInt32(CSConfig.StateFlags.RemoteLimiterValue),
                CSConfig.StateFlags.RemoteEQActive);

            byte[] x = resp.GetXml();
            _clientConnection.SendToRemote(x);
        }

        #endregion
    }
}
