/*
 * Event handlers for the Mercury main window cover three areas: window chrome, starting and
 * stopping local stethoscope listening, and the remote-call state shown on btnRemote. Most
 * handlers read or write the shared CSConfig.StateFlags and the static Audio object, then call
 * SetIcons or other UI setters so the icons match the new state. Settings controls write into the
 * ConfigData singleton, through UpdateClearStethConfig or HandlePersistentUIItems, and each path
 * ends in WriteConfigFile. Alerts go through ShowAlertWindow, which stores the request when the
 * window is not yet loaded; Window_Loaded replays it after setting _isLoaded.
 */
using System;
using System.Linq;
using System.Net;
using CSConfiguration;
using RenviVex;
using ZalsaNex;
using MercuryAudio;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using GMLocalizationLib;
using System.Runtime.Remoting.Messaging;
using System.Diagnostics;
using System.Threading;
using ISteth;

namespace MercuryControl
{
    ///////////////////////////////////////////////////////////////////////
    /// @brief This file contains all of the event handlers for the Mercury window.
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Starts a window drag from the custom title bar. WPF's DragMove throws unless the left
        /// button is down, so the press is checked first.
        /// </summary>
        private void TitleBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// Minimises the window and changes no other state.
        /// </summary>
        private void imgMin_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Closes the window. When audio is still going to the remote side, the remote is told
        /// first and the 96K stream is muted, so nothing keeps playing while the window shuts down.
        /// </summary>
        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CSConfig.StateFlags.SendingAudioToRemote)
            {
                _clientConnection.SendMercuryDisconnectMsg();

                Audio.Mute96K = true;
            }
            Close();
        }

        /// <summary>
        /// Toggles the local mute flag and updates the tooltip and icons to match. Clicks do
        /// nothing while a Cylaro stethoscope is the source.
        /// </summary>
        private void imgMute_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO)
                return;

            // The tooltip names the state the flag is now in, so turning the flag off shows "Mute
            // Off".
            if (CSConfig.StateFlags.muteToggle)
            {
                CSConfig.StateFlags.muteToggle = false;
                SetImgToolTip(imgMute, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-ImageMuteOff-TT", "Mute Off"));
            }
            else
            {
                CSConfig.StateFlags.muteToggle = true;
                SetImgToolTip(imgMute, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-ImageMuteOn-TT", "Mute On"));
            }
            SetIcons();
        }
        /////////////////////////////////////////////////////////////////////////////
        /// @brief Send status to remote program indicating which stethoscope was selected.
        /// 
        /// @param[in] ShutdownMsg bool type, true to report that the connection is shutting down
        ///
        /// @remarks This function must be called every time the remote connection is made or 
        ///          the local stethscope selection is changed.
        ///
        private void SendChangeMercuryFreqRequest(bool ShutdownMsg = false)
        {
            // Builds one request message per call and sends it to the remote over
            // _clientConnection.
            ChangeMercuryFreqReq changeMercuryFreqRequest = new ChangeMercuryFreqReq();

            // If StethType matches none of the three cases below and this is not a shutdown
            // message, type stays an empty string and is sent that way.
            string type = "";
            if (ShutdownMsg)
            {
                type = "STETHTYPE_CONNECTION_SHUT_DOWN";
            }
            else
            {
                // Local enum values map to wire names. STETHTYPE_PCP_USB is sent as
                // "STETHTYPE_TYPE1", so the remote never sees the PCP_USB name.
                switch (CSConfig.StateFlags.StethType)
                {
                    case CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO:
                        type = "STETHTYPE_CYLARO";
                        break;
                    case CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB:
                        type = "STETHTYPE_TYPE1";
                        break;
                    case CSConfig.SourceStethoscopeType.STETHTYPE_TYPE2:
                        type = "STETHTYPE_TYPE2";
                        break;
                }
            }

            // Sender and receiver endpoints are both Mercury, and each message gets a fresh Guid.
            changeMercuryFreqRequest.Init(ApplicationEndpoint.APPENDPOINT_MERCURY, ApplicationEndpoint.APPENDPOINT_MERCURY, Guid.NewGuid(), type);

            // The request is serialised to XML bytes, and those bytes are what SendToRemote
            // carries.
            byte[] bytes = changeMercuryFreqRequest.GetXml();
            _clientConnection.SendToRemote(bytes);
        }

        /// <summary>
        /// Sets the ImgEQ state.
        /// </summary>
        /// <param name="State">one from the ESteth EQState enum</param>
        public void SetEqState(ISteth.EQState State)
        {
            // Shows the disabled EQ image whenever no stethoscope object exists, whatever State is
            // passed; otherwise On maps to EQ_ON and any other value to EQ_OFF.
            if (Audio.Steth == null || State == ISteth.EQState.NotEnabled)
            {
                SetImage(imgEQ, EQ_DISABLED);
            }
            else
            {
                if (State == ISteth.EQState.On)
                    SetImage(imgEQ, EQ_ON);
                else
                    SetImage(imgEQ, EQ_OFF);
            }
        }

        /// <summary>
        /// Callback from EncounterConnect when call status changes
        /// </summary>
        /// <param name="Status">The new connection status of the call</param>
        public void OnCallStateChange(EncounterConnectConnectionStatus Status)
        {
            // The status is stored before the UI refresh, because
            // btnRemote_UpdateAudioConnectionStatus reads _EncounterConnectStatus to pick between
            // its two not-connected looks.
            _EncounterConnectStatus = Status;

            if (Status == EncounterConnectConnectionStatus.Connected)
            {
                btnRemote_UpdateAudioConnectionStatus();
            }
            else
            {
                Logger.Instance.log(LogMsgSource.Mercury, "eNcounterConnect call terminated");

                // Any status other than Connected ends the audio link and marks audio as not
                // connected. The refresh below then shows either "not on a call" or "connect",
                // based on the stored status.
                TerminateAudioConnection();
                CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
                btnRemote_UpdateAudioConnectionStatus();
            }
        }

        /// <summary>
        /// Toggles local listening: when _audioOutEnabled is false the audio chain is started, when
        /// true it is torn down. Clicks are ignored for Cylaro stethoscopes and in the client
        /// role.
        /// </summary>
        private void imgStethEnabled_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Cylaro stethoscopes are not handled here.
            if (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO)
                return;

            // Cannot reconfigure when currently streaming to remote
            if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                return;

            string inputDeviceSelected = "";


            // The current UI selections are written to the config file before listening starts, so
            // the saved settings match what is about to be used.
            UpdateClearStethConfig();
            int index = cbAudioInput.SelectedIndex;
            // SelectedIndex is -1 when the input combo has no selection; the user is alerted and
            // nothing starts.
            if(index == -1)
            {
                ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-InputDevNotConf", "Input device is not configured."));
                return;
            }
            inputDeviceSelected = cbAudioInput.SelectedItem.ToString();

            // Only an exact "Cylaro" entry selects the Cylaro type. Every other input device
            // is treated as TYPE1.
            if (inputDeviceSelected == "Cylaro")
                CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO;
            else
                CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB;

            // Anything other than true for _audioOutEnabled is taken as "not listening", so a
            // click starts the chain; otherwise the else branch tears it down.
            if (Audio._audioOutEnabled != true )
            {
                Audio.Mute96K = false;

                // Continue to start the audio playback process
                bool connectionStatus = false;
                // The branch is chosen by a substring test on the combo text, while StethType
                // above was set from an exact match.
                string micSelected = GetCbAudioInput_SelectedItem();
                if (micSelected.Contains("Cylaro"))
                {
                    // The cast requires Audio.Steth to hold a Cylaro3200. FindSteth returns -1
                    // when the chosen stethoscope is not found.
                    int index2 = ISteth.Cylaro3200.FindSteth(CurrentCylaroSteth);
                    if (index2 == -1)
                    {
                        MainWin.ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-CylaroNotAvail", "The selected Cylaro stethoscope is unavailable."));
                        return;
                    }
                    AddCylaroTab();

                    connectionStatus = Audio.StartAudioIn( micSelected, GetSelectedCylaroSteth() );
                }
                else
                {
                    // Playback stays muted while the output and input devices open, and is unmuted
                    // only after the microphone level is applied.
                    Audio.Mute96K = true;

                    int speakerDeviceNumber = cbAudioOutput.SelectedIndex;

                    // The speaker index is the output combo's SelectedIndex, so it follows the
                    // order of the items in that combo.
                    Audio.StartAudioOut( CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB, speakerDeviceNumber);
                    connectionStatus = Audio.StartAudioIn(micSelected, "");

                    CSConfig.StateFlags.EQActive = MainWin.GetEQChecked();
                    if (Audio.Steth.EQDialogAvailable())
                    {
                        CSConfig.StateFlags.EQActive = MainWin.GetEQChecked();
                    }
                    // The microphone volume is set from the stored lock level each time listening
                    // starts.
                    Audio.SetMicrophoneVolume(CSConfig.StateFlags.LockLevel);
                    Audio.Mute96K = false;
                }

                // If the input failed to start, the method returns here, before the combos are
                // disabled and before the listening state is set.
                if (connectionStatus != true)
                    return;

                // From here on the input is treated as running, so the device combos are locked to
                // stop a change while audio flows.
                MainWin.AudioInInitialized = true;
                SetIcons();
                InitAudioInUI();

                // Diable all drop downs
                MainWin.SetComboBoxIsEnabled(cbAudioInput, false);
                MainWin.SetComboBoxIsEnabled(cbAudioOutput, false);

                // For a TYPE1 source, no selected output device undoes the start. It mutes, stops
                // the stethoscope and output, clears Audio.Steth and _audioInEnabled, and unlocks
                // the combos before returning.
                int speakerNumSelected = GetSelectedOutputDevice(); ;
                if (speakerNumSelected == -1 && CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB)
                {
                    MainWin.ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-AudioOutNotSel", "Audio output device is not selected."));
                    Audio.Mute96K = true;
                    Audio.Steth.Stop();
                    StopAudioOut();
                    Audio.Steth = null;
                    Audio._audioInEnabled = false;
                    MainWin.SetComboBoxIsEnabled(cbAudioInput, true);
                    MainWin.SetComboBoxIsEnabled(cbAudioOutput, true);
                    SetIcons();
                    return;
                }
                // need to add some type of status indicator for the user that we are connecting, just sleep
                // for now below because users click the stethescope just once, then wait for it to turn 
                // red and then send the audio signal line in

                System.Threading.Thread.Sleep(1000);

                // The Sleep above blocks the UI thread for one second, since this runs in a mouse
                // handler, before the red background and grid lines show that listening is on.
                SetBackgroundToResource(gNoiseBackground, "redRadial");
                SetGridVisibility(gNoiseGridLines, Visibility.Visible);

                // Listening, the label, _audioOutEnabled and the Standalone role together mark the
                // local-listening state that the next click reverses.
                Listening = ListenType.LISTENING_TO_LOCAL;
                SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-ListeningToLocal-Label", "Listening to Local."));

                Audio._audioOutEnabled = true;

                CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleStandalone;  // local listening sends nothing to remote audio

                imgRecord.Visibility = System.Windows.Visibility.Visible;
                SetIcons();
                // The noise shape is set up last, after the background and grid are visible.
                InitNoiseShape();

            }
            else
            {
                // Stopping runs in order: mute, stop the stethoscope, unlock the combos, stop the
                // output, then drop the stethoscope object. Audio.Steth is used here without a
                // null test, so a stethoscope object is expected to exist on this path.
                Audio.Mute96K = true;

                Audio.Steth.Stop();
                SetComboBoxIsEnabled(cbAudioInput, true);
                SetComboBoxIsEnabled(cbAudioOutput, true);

                StopAudioOut();

                MainWin.ClearNoiseShape();
                // Audio.Steth becomes null here. From then on SetEqState shows the disabled EQ
                // image, and the MercuryDisconnect null test skips the stop.
                Audio.Steth = null;
                SetBackgroundToResource(gNoiseBackground, "grayFlat");
                SetGridVisibility(gNoiseGridLines, Visibility.Hidden);

                Listening = ListenType.NOT_LISTENING;
                SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));

                // Both enable flags are cleared, so the next click takes the start branch again.
                Audio._audioInEnabled = false;
                Audio._audioOutEnabled = false;

                // The role returns to None, and recording is hidden and marked off so a later
                // start begins without an active recording.
                CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;

                imgRecord.Visibility = System.Windows.Visibility.Hidden;
                _RecordingAudio = false;

                SetIcons();
            }
        }

        /// <summary>
        /// Ends a remote call locally without waiting for a reply. It optionally sends the
        /// disconnect message, sends the UDP terminate message, tears down the audio link, and
        /// stops the stethoscope. It then unlocks the device combos, pauses one second and resets
        /// the listening UI to the not-connected look.
        /// </summary>
        private void MercuryDisconnect(bool sendDisconnectMsg = true)
        {
            Logger.Instance.log(LogMsgSource.Mercury, "Entering MercuryDisconnect()");

            // Disconnect eNcounterConnect
            if (sendDisconnectMsg)
            {
                _clientConnection.SendMercuryDisconnectMsg();
            }

            //Tell remote_control connection to terminate the Mercury call
            // The UDP message should trigger the Remote control TerminateAudio
            // which should handle all the termination processing and
            // status messages to the user interface, so we need to undo everything
            // done in MakeEncounterConnectCallAsync()
            SendUdpTerminateConnMsg(0);

            // Don't wait for remote_control message. Go ahead and terminate.
            // Hopefully this should avoid the race condition.
            TerminateAudioConnection();

            // If the remote output was a stethoscope stetoscope, update state
            CSConfig.StateFlags.SendingAudioToRemote = false;

            // The stethoscope may already be gone, for example after local listening was stopped,
            // so Stop is only called on an existing object.
            if (Audio.Steth != null)
            {
                Audio.Steth.Stop();
                Audio.Steth = null;
            }

            // Enable Input and Output device UIs
            this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                   (Action)(() =>
                                   {
                                       // These two setters run through Dispatcher.Invoke, so the
                                       // combo changes happen on the window's own thread even if
                                       // this method is called from another one.
                                       SetComboBoxIsEnabled(cbAudioInput, true);
                                       SetComboBoxIsEnabled(cbAudioOutput, true);
                                   }));
                                   
            // Need to add some type of status to the user that we are doing stuff here,
            // just sleep for now, user feels better seeing red for a second.
            System.Threading.Thread.Sleep(1000);


            // Stop listening
            Listening = ListenType.NOT_LISTENING;
            // After the one-second Sleep, the UI is set to Not Listening and the connection flag
            // is cleared. btnRemote_UpdateAudioConnectionStatus then picks its not-connected look
            // from _EncounterConnectStatus.
            SetLabel(ListenLabel, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));
            CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
            btnRemote_UpdateAudioConnectionStatus();
            SetBackgroundToResource(gNoiseBackground, "grayFlat");
            SetGridVisibility(gNoiseGridLines, Visibility.Hidden);
            SetIcons();
        }

        /// <summary>
        /// Shows or hides the non-modal alert, and sets clickLocker while an alert is up. Before
        /// the window has loaded, the request is stored instead of shown.
        /// </summary>
        public void ShowAlertWindow(bool show, bool showAlert, String line1 = "", String line2 = "")
        {
            if (_isLoaded)
            {
                if (show)
                {
                    System.Diagnostics.Trace.WriteLine("ShowAlertWindow(Show)");
                    // clickLocker is set before the alert opens and cleared before it closes, so
                    // it stays true exactly while an alert is meant to be visible.
                    clickLocker = true;
                    _alertWindowController.Show(showAlert, this, line1, line2);
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("ShowAlertWindow(Hide)");
                    clickLocker = false;
                    _alertWindowController.Close();

                }
            }
            else
            {
                //We lost the mainWindow task (the task that results from clicking the window icon on the taskbar)
                // because of an input device change on a CylaroSteth (unplugging the device)
                // keep track of what the previous call was to this function and call it again in the 
                // MainWindow itself on Window_Loaded
                _delayAlertWindow = true;
                // Only the latest deferred request is kept, since each call overwrites the stored
                // array. Window_Loaded reads the four entries back by position in this order.
                _delayAlertWindow_params = new Object[] { show, showAlert, line1, line2 };
            }
        }

        /// <summary>
        /// Same show and hide logic as ShowAlertWindow, but for a given window and controller. It
        /// does not check _isLoaded, so it never defers the request.
        /// </summary>
        public static void StaticShowAlertWindow(MainWindow This, AlertWindowController awc, bool show, bool showAlert, String line1 = "", String line2 = "")
        {
            if (show)
            {
                System.Diagnostics.Trace.WriteLine("ShowAlertWindow(Show)");
                This.clickLocker = true;
                awc.Show(showAlert, This, line1, line2);

            }
            else
            {
                System.Diagnostics.Trace.WriteLine("ShowAlertWindow(Hide)");
                This.clickLocker = false;
                awc.Close();

            }

        }

        /// <summary>
        /// Like ShowAlertWindow, but it opens the alert through the controller's ShowDialog. It
        /// does not check _isLoaded and never defers.
        /// </summary>
        private void ShowModalAlertWindow(bool show, bool showAlert, String line1 = "", String line2 = "")
        {
            if (show)
            {
                System.Diagnostics.Trace.WriteLine("ShowAlertWindow(Show)");
                clickLocker = true;
                _alertWindowController.ShowDialog(showAlert, this, line1, line2);

            }
            else
            {
                System.Diagnostics.Trace.WriteLine("ShowAlertWindow(Hide)");
                clickLocker = false;
                _alertWindowController.Close();

            }

        }

        /// <summary>
        /// Changing this radio selection saves the full settings snapshot straight away.
        /// </summary>
        private void PCB1RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            UpdateClearStethConfig();
        }

        /// <summary>
        /// Same as the PCB1 handler, so either radio choice leads to the same config write.
        /// </summary>
        private void OtherRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            UpdateClearStethConfig();
        }

        /// <summary>
        /// Three looks are chosen here. Audio connected disables the device and network settings
        /// and offers disconnect. Call NotConnected re-enables them and disables btnRemote. Any
        /// other call status re-enables them and offers connect.
        /// </summary>
        private void btnRemote_UpdateAudioConnectionStatus()
        {
            // This function updates the on-screen images to indicate states, connected,
            // connecting, not connected and on a call, not on a call.
            // It sets these states using two control variables, _EncounterConnectStatus which is set 
            // when connecting to the encounter connect call, and _AudioIsConnected, when audio has 
            // been connected to flip over to a "connected" state.

            // We disable the prefs UI while a call is connected

            if (CSConfig.StateFlags.AudioIsConnected == CSConfig.AudioConnectionStatus.Connected)
            {
                // Control IsEnabled changes go through Dispatcher.Invoke so they run on the thread
                // that owns the controls. The level-lock controls change only in the sender role.
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                        (Action)(() =>
                                        {
                                            if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                                            {
                                                checkboxLevelLocked.IsEnabled = false;
                                                sliderLockLevel.IsEnabled = false;
                                            }
                                            lblAudioInDev.IsEnabled = false;
                                            cbAudioInput.IsEnabled = false;
                                            lblAudioOutDev.IsEnabled = false;
                                            cbAudioOutput.IsEnabled = false;
                                            gConnectivity.IsEnabled = false;
                                            gNetworkStun.IsEnabled = false;
                                            gLocalIp.IsEnabled = false;
                                        }));

                // SetImage runs outside the Invoke block, and the button is then enabled inside
                // one, so it can be clicked to disconnect.
                SetImage(btnRemote, AUDIO_CONNECTED);
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                        (Action)(() =>
                                        {
                                            btnRemote.IsEnabled = true;
                                        }));

                SetBackgroundToResource(gNoiseBackground, "redRadial");
                SetGridVisibility(gNoiseGridLines, Visibility.Visible);

                SetImgToolTip(btnRemote, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-Diconnect-TT", "Click to disconnect."));

                // We have a connection to EncounterConnect and to the remote at this point.

                // If stethscope type is stethscope, and we are the server, don't display the
                // show quality icon.
                if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                {
                    SetImageVisibility(QualityImage, Visibility.Hidden);
                }
                else
                {
                    SetImageVisibility(QualityImage, Visibility.Visible);
                }

                // This flag records whether the call should be stopped when the window closes. It
                // is true here and in the connecting look, and false only when the call status is
                // NotConnected.
                EncounterConnectConnected = true;   // Stop EncounterConnect when window closes
            }
            else
            {
                // With no audio and no call, btnRemote is disabled so a call cannot be started
                // from this button.
                if (_EncounterConnectStatus == EncounterConnectConnectionStatus.NotConnected )
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                           (Action)(() =>
                                           {
                                               if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                                               {
                                                   checkboxLevelLocked.IsEnabled = true;
                                                   sliderLockLevel.IsEnabled = true;
                                               }

                                               lblAudioInDev.IsEnabled = true;
                                               cbAudioInput.IsEnabled = true;
                                               lblAudioOutDev.IsEnabled = true;
                                               cbAudioOutput.IsEnabled = true;
                                               gConnectivity.IsEnabled = true;
                                               gNetworkStun.IsEnabled = true;
                                               gLocalIp.IsEnabled = true;
                                           }));

                    SetImage(btnRemote, EC_NOT_CONNECTED);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                        (Action)(() =>
                                        {
                                            // Disabling btnRemote in this state also stops it
                                            // receiving clicks until a call status arrives.
                                            btnRemote.IsEnabled = false;
                                        }));
                    SetImgToolTip(btnRemote, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-NotOnCall-TT", "Not on a call"));
                    

                    SetImageVisibility(QualityImage, Visibility.Hidden);

                    EncounterConnectConnected = false;   // Don't stop EncounterConnect when window closes
                }
                else
                {
                    // A call exists but audio is not up, for example while connecting. The
                    // settings are unlocked and btnRemote stays enabled to start audio.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                           (Action)(() =>
                                           {
                                               if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                                               {
                                                   checkboxLevelLocked.IsEnabled = true;
                                                   sliderLockLevel.IsEnabled = true;
                                               }

                                               lblAudioInDev.IsEnabled = true;
                                               cbAudioInput.IsEnabled = true;
                                               lblAudioOutDev.IsEnabled = true;
                                               cbAudioOutput.IsEnabled = true;
                                               gConnectivity.IsEnabled = true;
                                               gNetworkStun.IsEnabled = true;
                                               gLocalIp.IsEnabled = true;
                                           }));

                    SetImage(btnRemote, AUDIO_NOT_CONNECTED);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                        (Action)(() =>
                                        {
                                            btnRemote.IsEnabled = true;
                                        }));
                    SetImgToolTip(btnRemote, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-Connect-TT", "Connect"));

                    SetImageVisibility(QualityImage, Visibility.Hidden);

                    // The call is live even without audio, so closing the window still stops
                    // EncounterConnect.
                    EncounterConnectConnected = true;   // Stop EncounterConnect when window closes
                }
            }
        }

        /// <summary>
        /// Copies every settings control and the related state flags into the ConfigData singleton,
        /// then writes the file. It does nothing during startup or while the window is closing.
        /// </summary>
        private void UpdateClearStethConfig()
        {
            // The ProgramInitDone guard stops control events raised while the window is first set
            // up from writing partial settings.
            if (!ProgramInitDone || WindowIsClosing)
                return;

            // The UDP port text is checked first, so the Convert.ToInt32 below always gets a
            // parseable value. For example, "abc" or an out-of-range "99999999999" fails TryParse
            // and is replaced with "0".
            int outDevice;
            // Sanity-check UDP port
            bool status = Int32.TryParse(txtAudioUDPPort.Text, out outDevice);

            if (txtAudioUDPPort.Text.Length == 0 || status == false)
                txtAudioUDPPort.Text = "0";

            ConfigData config = ConfigData.Instance;

            config.BypassSTUNServer = (bool)BypassSTUN_CheckBox.IsChecked;
            config.EnableUDPTurn = (bool)EnableUDPTurn_CheckBox.IsChecked;
            config.EnableTCPTurn = (bool)EnableTCPTurn_CheckBox.IsChecked;
            // A missing input selection is stored as a string of spaces, and a missing output
            // selection as an empty string.
            if (cbAudioInput.SelectedItem != null)
                config.AudioInDev = cbAudioInput.SelectedItem.ToString();
            else
                config.AudioInDev = "    ";
            if( cbAudioOutput.SelectedItem != null )
                config.AudioOutDev = cbAudioOutput.SelectedItem.ToString();
            else
                config.AudioOutDev = "";
            config.OverrideLocalIP = (bool)cbOverrideLocalIp.IsChecked;
            config.CustomLocalIP = txtOverrideLocalIp.Text;

            // Either TryParse succeeded or the text is now "0", so this conversion gets an integer
            // string.
            config.AudioUDPPort = Convert.ToInt32(txtAudioUDPPort.Text);

            config.StethType = (int)CSConfig.StateFlags.StethType;   // STETH_TYPE_CYLARO or STETH_TYPE_TYPE1 or STETH_TYPE_TYPE2
            config.IsLevelLocked = CSConfig.StateFlags.LevelLocked;
            config.LockLevel = CSConfig.StateFlags.LockLevel;

            // The chosen Cylaro stethoscope is saved together with the type, so both are stored on
            // every write.
            config.CurrentCylaroSteth = CurrentCylaroSteth;


            // Update Proxy
            config.UseProxy = (bool)(cbUseProxy.IsChecked);
            config.ProxyIP = txtProxyIP.Text;
            // The proxy port changes only if the text parses. On failure the earlier config value
            // stays, because the out value is not assigned back.
            int proxyPort = config.ProxyPort;
            if (Int32.TryParse(txtProxyPort.Text, out proxyPort))
                config.ProxyPort = proxyPort;

            // Update Language
            config.LanguageId = _languageId;

            // Update Sample Buffer Size
            config.SystemBufferSize = MercuryAudio.MercuryAudio.SYSTEM_BUFFER_SIZE_IN_SAMPLES;
            // The buffer sizes come from MercuryAudio constants, not from the UI, so each save
            // writes the same values.
            config.OutputBufferSize = MercuryAudio.MercuryAudio.OUTPUT_BUFFER_SIZE_IN_SAMPLES;

            // Update Enable EQ
            config.Eq2Enabled = (bool)cbEqualizer.IsChecked;

            config.ThinkLabsSteth = CSConfig.StateFlags.ThinklabsSteth;

            // The whole snapshot is written at once, including fields that did not change.
            config.WriteConfigFile();
        }

        /// <summary>
        /// Returns true for a hostname or an IP address. Any letter sends the string down the
        /// hostname path; otherwise IPAddress.TryParse decides.
        /// </summary>
        private bool ValidateIPOrHostAddr(String strAddr)
        {
            int iDots = 0;
            int iChars = 0;
            int iNums = 0;

            // Dots, letters and digits are counted in one pass. Only the dot count and whether any
            // letter appeared are used below.
            for (int i = 0; i < strAddr.Length; i++)
            {
                if (strAddr[i] == '.')
                    iDots++;
                if (Char.IsLetter(strAddr[i]))
                    iChars++;
                if (Char.IsNumber(strAddr[i]))
                    iNums++;
            }

            // If we find letters, assume its a hostname, which needs one to three dots
            if (iChars > 0)
            {
                //If we have special characters, we're not using a valid format
                if (Uri.CheckHostName(strAddr) == UriHostNameType.Unknown)
                {
                    return (false);
                }
                // A hostname must have one to three dots. "proxy.example.com" has 2 and passes,
                // while "localhost" has 0 and is rejected.
                if (iDots != 1 && iDots != 2 && iDots != 3)
                {
                    return (false);
                }
                return (true);

            }

            // if we don't find letters, assume its an ip address and parse it
            IPAddress __Result;

            bool status = IPAddress.TryParse(strAddr, out __Result );

            if (status == false)
                return (false);

            return (true);
        }

        /// <summary>
        /// Shared handler for settings controls. The sender picks the one config field to update,
        /// and the file is written afterwards on every path. It does nothing during startup or
        /// while closing.
        /// </summary>
        private void HandlePersistentUIItems(object sender, RoutedEventArgs e)
        {
            if (!ProgramInitDone || WindowIsClosing)
                return;
            
            ConfigData config = ConfigData.Instance;

            // If this is an IP Address or hostname, and its not valid, rejet it and don 't save it.
            bool ipOK = false;

            // An empty address is allowed and saved as empty. An invalid one raises an alert and
            // clears the box, and the config keeps its earlier address.
            if (sender == txtProxyIP)
            {
                if (txtProxyIP.Text == "")
                    ipOK = true;
                else
                    ipOK = ValidateIPOrHostAddr(txtProxyIP.Text);

                // The rejected text is cleared in the box only; config.ProxyIP is left as it was.
                if (!ipOK)
                {
                    ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-InvalidIP-ProxyIP", "Invalid IP or Host Address - Proxy IP"));
                    txtProxyIP.Text = "";
                }
                else
                    config.ProxyIP = txtProxyIP.Text;
            }
            else if (sender == txtOverrideLocalIp)
            {
                if (txtOverrideLocalIp.Text == "")
                    ipOK = true;
                else
                    ipOK = ValidateIPOrHostAddr(txtOverrideLocalIp.Text);

                if (!ipOK)
                {
                    ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-InvalidIP-OverrideIP", "Invalid IP or Host Address - Override IP"));
                    txtOverrideLocalIp.Text = "";
                }
                else
                {
                    config.CustomLocalIP = txtOverrideLocalIp.Text;
                }
            }

            //If a textbox has emmpty text, set its text to 0 so the port conversion will work
            if (sender == txtAudioUDPPort)
            {
                // An empty port box becomes "0" so it parses. Text that still fails, such as
                // "70000x", raises an alert and clears the box, and the port is stored as 0.
                if (txtAudioUDPPort.Text == "")
                    txtAudioUDPPort.Text = "0";

                int port = config.AudioUDPPort;
                // The out value of TryParse is assigned to the config only on success; the else
                // branch below stores 0.
                if (Int32.TryParse(txtAudioUDPPort.Text, out port))
                    config.AudioUDPPort = port;
                else
                {
                    ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-InvalidAudioPort", "Invalid Audio port."));
                    txtAudioUDPPort.Text = "";
                    config.AudioUDPPort = 0;
                }
            }
            else if (sender == BypassSTUN_CheckBox)
            {
                // Each checkbox branch stores its IsChecked value cast to bool, so a checkbox in
                // the indeterminate state would throw on this cast.
                config.BypassSTUNServer = (bool)BypassSTUN_CheckBox.IsChecked;
            } else if (sender == EnableP2P_CheckBox) {
                config.EnableP2P = (bool)EnableP2P_CheckBox.IsChecked;
            }
            else if (sender == EnableUDPTurn_CheckBox)
            {
                config.EnableUDPTurn = (bool)EnableUDPTurn_CheckBox.IsChecked;
            }
            else if (sender == EnableTCPTurn_CheckBox)
            {
                config.EnableTCPTurn = (bool)EnableTCPTurn_CheckBox.IsChecked;
            }
            else if (sender == cbAudioInput)
            {
                // The combos here save their Text, while UpdateClearStethConfig saves
                // SelectedItem.ToString().
                config.AudioInDev = cbAudioInput.Text;
            }
            else if (sender == cbAudioOutput)
            {
                config.AudioOutDev = cbAudioOutput.Text;
            }
            else if (sender == cbOverrideLocalIp)
            {
                config.OverrideLocalIP = (bool)cbOverrideLocalIp.IsChecked;
            }
            else if (sender == cbUseProxy)
            {
                config.UseProxy = (bool)cbUseProxy.IsChecked;
            }
            else if (sender == txtProxyPort)
            {
                // Sanity-check proxy port number
                if (txtProxyPort.Text == "")
                    txtProxyPort.Text = "0";

                int newProxyPort = config.ProxyPort;
                if (Int32.TryParse(txtProxyPort.Text, out newProxyPort))
                    config.ProxyPort = newProxyPort;
                else
                {
                    ShowAlertWindow(true, true, GMLocalization.Instance.GetLocalizedString(_languageId, "cs-InvalidProxyPort", "Invalid Proxy port."));
                    txtProxyPort.Text = "";
                    config.ProxyPort = 0;
                }
            }
            else if (sender == cbEqualizer)
            {
                config.Eq2Enabled = (bool)cbEqualizer.IsChecked;
            }
            
            // The write runs whether or not the sender matched a branch, and also after a rejected
            // value.
            config.WriteConfigFile();
        }

        /// <summary>
        /// Checking P2P enables the Bypass STUN option before the new P2P value is saved.
        /// </summary>
        private void EnableP2P_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetCheckBoxIsEnabled(BypassSTUN_CheckBox, true);
            HandlePersistentUIItems(sender, e);
        }

        /// <summary>
        /// Unchecking P2P disables the Bypass STUN checkbox but does not clear its stored value;
        /// SetStateOnBypassSTUN_CheckBox is the method that clears it.
        /// </summary>
        private void EnableP2P_CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SetCheckBoxIsEnabled(BypassSTUN_CheckBox, false);
            HandlePersistentUIItems(sender, e);
        }

        /// <summary>
        /// Empty click handler; the Checked and Unchecked handlers do the work.
        /// </summary>
        private void EnableP2P_CheckBox_Click(object sender, RoutedEventArgs e)
        {
        }

        private void EnableUDPTurn_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            HandlePersistentUIItems(sender, e);
        }

        private void EnableUDPTurn_CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            HandlePersistentUIItems(sender, e);
        }

        private void EnableUDPTurn_CheckBox_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Text boxes and combos are saved when they lose focus. The sender tells
        /// HandlePersistentUIItems which field to update.
        /// </summary>
        private void ConfigItem_LostFocus(object sender, RoutedEventArgs e)
        {
            HandlePersistentUIItems(sender, e);
        }

        /// <summary>
        /// Keeps Bypass STUN usable only while P2P is checked. When P2P is off, Bypass STUN is
        /// first unchecked and then disabled, so a hidden true value is not left behind.
        /// </summary>
        private void SetStateOnBypassSTUN_CheckBox()
        {
            if (GetCheckBoxIsChecked(EnableP2P_CheckBox))
            {
                SetCheckBoxIsEnabled(BypassSTUN_CheckBox, true);
            }
            else
            {
                // Uncheck the BypassSTUN_Checkbox when P2P is unchecked
                if (GetCheckBoxIsChecked(BypassSTUN_CheckBox))
                {
                    SetCheckBoxIsChecked(BypassSTUN_CheckBox, false);
                }

                SetCheckBoxIsEnabled(BypassSTUN_CheckBox, false);
            }
        }

        /// <summary>
        /// Writes the ConfigData singleton in its current state, with no copy from the UI first.
        /// </summary>
        private void ConfigDataChangedHandler()
        {
            ConfigData config = ConfigData.Instance;
            config.WriteConfigFile();
        }

        /// <summary>
        /// Empty handler.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs once the window has a handle. It hooks WndProc into the window's message loop,
        /// brings the window forward, places it and registers for USB device notifications. It then
        /// marks the window loaded and replays any deferred alert.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The HwndSource and hook are kept in fields, and WndProc receives this window's
            // native messages from here on.
            SourceWindow = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper((Window)this).Handle);
            WindowHook = new System.Windows.Interop.HwndSourceHook(WndProc);
            SourceWindow.AddHook(WindowHook);




            // For some readon, need to toggle the windows state to actually get
            // the window to render content.
            WindowState = WindowState.Normal;
            // Setting Topmost on and straight off raises the window above others without leaving
            // it always on top.
            Topmost = true;
            Topmost = false;

            Activate();

            // The window is moved next to EncounterConnect before USB registration and before a
            // deferred alert is replayed.
            MoveNextToEC();

            Window window = Window.GetWindow(this);
            var wih = new System.Windows.Interop.WindowInteropHelper(window);
            IntPtr hWnd = wih.Handle;
            // The USB registration uses the handle of the window that contains this control, which
            // here is this window.
            UsbNotification.RegisterUsbDeviceNotification(hWnd);

            // _isLoaded is set before the replay, so ShowAlertWindow shows the alert now instead
            // of storing it again.
            _isLoaded = true;
            if (_delayAlertWindow && _delayAlertWindow_params != null)
            {
                try
                {
                    // The stored entries are cast back in the order they were saved. Any failure
                    // during the replay is caught and dropped, so the window still finishes
                    // loading.
                    ShowAlertWindow((bool)_delayAlertWindow_params[0], (bool)_delayAlertWindow_params[1], (string)_delayAlertWindow_params[2], (string)_delayAlertWindow_params[3]);
                }
                catch { }
            }
        }

        private void rctAdditionalSettings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opening the settings hides the equalizer and Cylaro panels. Closing them hides
            // bSettings with Hidden, so it keeps its layout space, and leaves gCylaro as it is.
            if (gConfiguration.Visibility == System.Windows.Visibility.Collapsed)
            {
                gConfiguration.Visibility = System.Windows.Visibility.Visible;
                gEqualizer.Visibility = System.Windows.Visibility.Collapsed;
                bSettings.Visibility = Visibility.Visible;
                gCylaro.Visibility = Visibility.Collapsed;
            }
            else
            {
                gConfiguration.Visibility = System.Windows.Visibility.Collapsed;
                gEqualizer.Visibility = System.Windows.Visibility.Collapsed;
                bSettings.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Loads the EQ controls from the state flags: the three type radio buttons, the enable
        /// checkbox with its icon, and the limiter value.
        /// </summary>
        private void SetupEqualizer()
        {
            // Exactly one radio button is set true when EQType matches one of the three types.
            // Setting one to true can raise its Checked handler, which saves the same type again
            // through SetEQType.
            rbBell.IsChecked = (CSConfig.StateFlags.EQType == CSConfig.sSOIP_TYPES.SSOIP_BELL)? true : false ;
            rbDiaphragm.IsChecked = (CSConfig.StateFlags.EQType == CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM) ? true : false;
            rbExtended.IsChecked = (CSConfig.StateFlags.EQType == CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE) ? true : false;

            // IsChecked is given a plain bool, so the HasValue test below is always true here.
            cbEqualizer.IsChecked = CSConfig.StateFlags.EQActive;
            // The icon follows the checkbox, but SetEqState still shows disabled when no
            // stethoscope object exists.
            if (cbEqualizer.IsChecked.HasValue)
             if( (bool)cbEqualizer.IsChecked && cbEqualizer.IsChecked.HasValue )
                SetEqState(ISteth.EQState.On);
             else
                 SetEqState(ISteth.EQState.Off);

            // The limiter slider is loaded from the stored value last.
            LimiterSlider.Value = CSConfig.StateFlags.LimiterValue;
        }

        /// <summary>
        /// Each of the three EQ type radio buttons uses the same handler logic, SetEQType.
        /// </summary>
        private void rbBell_Checked(object sender, RoutedEventArgs e)
        {
            SetEQType();
        }

        private void rbDiaphragm_Checked(object sender, RoutedEventArgs e)
        {
            SetEQType();
        }

        private void rbExtended_Checked(object sender, RoutedEventArgs e)
        {
            SetEQType();
        }

        /// <summary>
        /// Saves the checked EQ type to the state flags and to ConfigData. Buttons are tested in
        /// the order Bell, Diaphragm, Extended, and the first checked one wins; if none is checked,
        /// nothing changes.
        /// </summary>
        private void SetEQType()
        {
            // The IsInitialized guard skips Checked events raised while the window is still being
            // built.
            if (this.IsInitialized)
            {
                ConfigData config = ConfigData.Instance;

                // Only the in-memory ConfigData is updated here; this method does not call
                // WriteConfigFile.
                if (rbBell.IsChecked.HasValue && (bool)rbBell.IsChecked)
                {
                    CSConfig.StateFlags.EQType = CSConfig.sSOIP_TYPES.SSOIP_BELL;
                    config.sSOIPEqType = (int)CSConfig.sSOIP_TYPES.SSOIP_BELL;
                }
                else
                    if (rbDiaphragm.IsChecked.HasValue && (bool)rbDiaphragm.IsChecked)
                    {
                        CSConfig.StateFlags.EQType = CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;
                        config.sSOIPEqType = (int)CSConfig.sSOIP_TYPES.SSOIP_DIAPHRAGM;
                    }
                    else
                        if (rbExtended.IsChecked.HasValue && (bool)rbExtended.IsChecked)
                        {
                            CSConfig.StateFlags.EQType = CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE;
                            config.sSOIPEqType = (int)CSConfig.sSOIP_TYPES.SSOIP_EXTENDED_RANGE;
                        }

            }
        }
    }
}
