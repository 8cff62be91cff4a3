/*
 * Drives the main window's remote button and the steps it starts. When the receiver type is
 * ClearCast, a click toggles: with no linked ClearCast connection it builds a 44-byte WAV header
 * and links to ClearCast on the loopback address. It then starts audio input (Cylaro or another
 * device), optional local playback and the waveform display, and reports the outcome to the client
 * connection; with a linked connection it tears all of this down. For other receiver types a click
 * is debounced, then either disconnects a receiver or, for a sender in a connected encounter,
 * checks input and licence and starts RemoteClickThread. AddCylaroTab and InitNoiseShape are
 * called along these paths, and all of them share the Audio object, CSConfig.StateFlags and
 * _clientConnection.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Numerics;
using System.Management;

using CSConfiguration;
using ObleBex;
using GMLocalizationLib;
using MercuryAudio;


namespace MercuryControl
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Swaps the configuration grid for the Cylaro grid and makes sure a stethoscope object
        /// exists. It then fills cbCylaroPin with each paired stethoscope, followed by an "Add New
        /// Scope" entry. The combo box edits go through Dispatcher.Invoke, which runs them
        /// synchronously on the window's UI thread. If the paired list cannot be read, it alerts,
        /// clears the input selection and resets the flag so a later call can try again.
        /// </summary>
        public void AddCylaroTab()
        {
            // The lock and flag make repeat calls no-ops while the Cylaro tab is shown. Without
            // them the pin list would get duplicate entries.
            lock (_cylaroSelectionLock)
            {
                if (_isCylaroSelected)
                    return;

                // The flag is set first; the failure branch below clears it again, while the grid
                // and border changes made next are left as they are.
                _isCylaroSelected = true;
                SetGridVisibility(gConfiguration, Visibility.Collapsed);
                SetGridVisibility(gCylaro, Visibility.Visible);
                SetBorderVisibility(bSettings, Visibility.Visible);

                // A new stethoscope object is created only when none exists; an existing one is
                // reused as is.
                if (Audio.Steth == null)
                    Audio.Steth = Audio.CreateCylaroSteth();
                List<string> steths = new List<string>();
                // Audio.Steth must be a Cylaro3200 here, or the cast throws
                // InvalidCastException.
                bool rv = ISteth.Cylaro3200.PairedSteths(ref steths);
                // A false result is treated as a missing dongle, and no items are added to the pin
                // list.
                if (!rv)
                {
                    /// Not paired - return
                    string errortext = GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Error-NoCylaroDongle", "Could not find Cylaro dongle.");
                    ShowAlertWindow(true, true, errortext, "");
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            cbAudioInput.SelectedIndex = -1; // set -1, but name/cloud indicator will remain
                        }));
                    _isCylaroSelected = false;   // reset prior to this return
                    return;
                }

                Action add_methods = null;
                for (int i = 0; i < steths.Count; i++)
                {
                    // The delegate is built once and captures the loop variable i. Because
                    // Dispatcher.Invoke runs it synchronously, each call reads the current i and
                    // adds that iteration's entry. With zero paired stethoscopes the loop body
                    // never runs and only the fixed entry below is added.
                    if (add_methods == null)
                        add_methods = () => { cbCylaroPin.Items.Add(steths[i]); };
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, add_methods);
                }
                // The fixed entry is appended after the paired stethoscopes, so it is the last of
                // the items this call adds.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            cbCylaroPin.Items.Add("Add New Scope");
                        }));
            }
        }

        public void InitNoiseShape()
        {
            // All work is marshalled to the waveform grid's dispatcher, so this may be called from
            // another thread, as it is by btnRemote_Click.
            gNoiseShape.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // Clearing first leaves exactly one NoiseShape child per call, and the new object
                // replaces the one held in Audio.noiseShape.
                gNoiseShape.Children.Clear();
                // The delegate binds the client connection's display-frame sender to the new
                // control, so the waveform can send its notifications through that connection.
                NoiseShape.SendCSDisplayFrameNotifDelegate comDel = _clientConnection.SendCSDisplayFrameNotif;
                // The control takes the system sample rate and the notification delegate.
                Audio.noiseShape = new NoiseShape(200, Audio.SYSTEM_SAMPLE_RATE, comDel);
                Audio.noiseShape.Margin = new Thickness(0);
                Audio.noiseShape.HorizontalAlignment = HorizontalAlignment.Left;
                Audio.noiseShape.VerticalAlignment = VerticalAlignment.Center;
                // All four channels at 255 give an opaque white line, drawn 2 units thick.
                SolidColorBrush brush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                Audio.noiseShape.Stroke = brush;
                Audio.noiseShape.StrokeThickness = 2;
                gNoiseShape.Children.Add(Audio.noiseShape);
            }));
        }

        /// <summary>
        /// Writes val into four bytes, least significant first. The shift runs before every write
        /// after the first, so byte i holds bits 8i to 8i+7. Example: 4000 = 0x00000FA0 gives A0 0F
        /// 00 00 at index to index+3. index+3 must lie inside buffer, or an
        /// IndexOutOfRangeException is thrown. val is a parameter copy, so the caller's value is
        /// not changed.
        /// </summary>
        private void InsertInt32_LE(ref byte[] buffer, int index, uint val)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i > 0)
                    val >>= 8;

                buffer[index + i] = (byte)(val & 0x000000FF);
            }
        }
        /// <summary>
        /// Same scheme for two bytes. Example: 0x0002 gives 02 00 and 16 gives 10 00. index+1 must
        /// lie inside buffer.
        /// </summary>
        private void InsertInt16_LE(ref byte[] buffer, int index, ushort val)
        {
            for (int i = 0; i < 2; i++)
            {
                if (i > 0)
                    val >>= 8;

                buffer[index + i] = (byte)(val & 0x00ff);
            }
        }

        #region GUI Event Handlers

        /// <summary>
        /// The local IP is settled first on every path, either taken from the override text box or
        /// from GetRecommendedIp. The handler then splits on the receiver type.
        /// </summary>
        private void btnRemote_Click(object sender, RoutedEventArgs e)
        {
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 1");
            if (GetCheckBoxIsChecked(cbOverrideLocalIp))
            {
                _localIP = GetTextBox(txtOverrideLocalIp);
            }
            else
            {
                _localIP = GetRecommendedIp();
            }
            
            // In ClearCast mode the button is a toggle. A connection that is missing, not at its
            // endpoint or not linked leads to the start branch, and anything else leads to the
            // stop branch.
            if (CSConfig.StateFlags._clearStethRcvrType == CSConfig.ClearStethRcvrEnum.ClearCast)
            {
                // This stays false on every path except a successful link. So the state sent at
                // the end is false after a stop, a failed link or a missing licence.
                bool cc_connect_result = false;
                string dev_desc = "";
                // -1 means nothing is selected in the input combo box.
                int input_dev = cbAudioInput.SelectedIndex;

                // With no input selected, any existing ClearCast socket is closed before the
                // alert. The early return also skips the state notification at the end.
                if (input_dev != -1)
                    // device description
                    dev_desc = cbAudioInput.SelectedItem.ToString();
                else
                {
                    // Kill the ClearCast connection and alert the user "Input device is not configured"
                    if (Audio.ClearCastConn != null)
                        Audio.ClearCastConn.CloseSocket();
                    ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-InputDevNotConf", "Input device is not configured."), "");
                    return;
                }

                // Each of the three conditions on its own sends the click down the start branch.
                if ((Audio.ClearCastConn == null) || !Audio.ClearCastConn.IsConnected2EndPoint() || !Audio.ClearCastConn.IsLinked)
                {
                    RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 2");
                    // Without a licence no header is built and no connection is attempted; the
                    // result sent at the end stays false.
                    if (LicensingHelper.Instance.IsLicensed())
                    {
                        RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 2.1");
                        // Layout of the 44-byte header: the RIFF tag and size at 0 and 4, the WAVE
                        // tag at 8, the fmt chunk from 12 to 35, and the data tag and size at 36
                        // and 40. The header is handed to ClearCast when linking.
                        byte[] fmt = new byte[44];

                        InsertInt32_LE(ref fmt, 0, 0x46464952); /* "RIFF" */
                        InsertInt32_LE(ref fmt, 4, 37);      /* Chunk Data Size */
                        InsertInt32_LE(ref fmt, 8, 0x45564157); /* "WAVE" */
                        InsertInt32_LE(ref fmt, 12, 0x20746d66); /* "fmt " */
                        InsertInt32_LE(ref fmt, 16, 0x00000010); /* Format Size 16 */
                        InsertInt16_LE(ref fmt, 20, 0x0001);        /* Format Tag (integer PCM) */
                        InsertInt16_LE(ref fmt, 22, 0x0001);        /* Channels (always 1) */
                        // Only an item whose text is exactly "Cylaro" gets these rates. In each
                        // branch the value at 28 is twice the value at 24, matching the 2-byte
                        // mono frame: 4000 x 2 = 8000, and 0x1F40 = 8000 x 2 = 16000.
                        if (dev_desc == "Cylaro")
                        {
                            InsertInt32_LE(ref fmt, 24, 4000);      /* Frame Rate - bytes/second, Cylaro has frame rate of 4000 */
                            InsertInt32_LE(ref fmt, 28, 0x1F40);     /* Sample Rate - Cylaro has sample rate of 8000 */
                        }
                        else
                        {
                            InsertInt32_LE(ref fmt, 24, 0x1F40);     /* Frame Rate - bytes/second */
                            InsertInt32_LE(ref fmt, 28, 2 * 0x1F40); /* Sample Rate - 16KHz */
                        }
                        InsertInt16_LE(ref fmt, 32, 0x0002);        /* Frame Size per channel (always 2 bytes aka 16-bits) */
                        InsertInt16_LE(ref fmt, 34, 16);            /* Sample resolution (16-bits) */
                        RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 2.2");
                        InsertInt32_LE(ref fmt, 36, 0x61746164);     /* "data" */
                        InsertInt32_LE(ref fmt, 40, 0x7FFFFFFF);     /* 2,147,483,647 data size */

                        // convert fmt into base64
                        string format = Convert.ToBase64String(fmt);
                        
                        RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 2.3");
                        // Create the connection to ClearCast
                        Audio.ClearCastConn = new MercuryAudio.ClearCastConnection("127.0.0.1",3479);
                        RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 3");
                        // link with the format description
                        if (Audio.ClearCastConn.LinkWithClearCast(21, format))
                        {
                            // set the stetoscope type in the config
                            if (dev_desc == "Cylaro")
                                CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO;
                            else
                                CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB;

                            Audio.Mute96K = false;

                            // The selected text is read again through the helper, and the Contains
                            // test on it picks between the Cylaro path and the other device path.
                            string sItem = GetCbAudioInput_SelectedItem();
                            if (sItem.Contains("Cylaro"))
                            {
                                int pin = ISteth.Cylaro3200.FindSteth(CurrentCylaroSteth);
                                // -1 means the selected Cylaro stethoscope is not found among
                                // the paired ones.
                                if (pin == -1)
                                {
                                    MainWin.ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-CylaroNotAvail", "The selected Cylaro stethoscope is unavailable."), "");
                                    // This return skips the notification at the end of the
                                    // ClearCast branch, so false is sent here directly after the
                                    // socket is closed.
                                    Audio.ClearCastConn.CloseSocket();
                                    _clientConnection.SendClearCastStateNotif(false);
                                    return;
                                }
                                // Adds the Cylaro tab before audio input starts, so the pin list
                                // is filled. A second call is a no-op through the flag.
                                AddCylaroTab();   // add Cylaro method tab for ClearCast
                                // The selected Cylaro stethoscope is passed as the device info for
                                // audio input.
                                Audio.StartAudioIn(sItem, GetSelectedCylaroSteth());
                            }
                            else
                            {
                                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 4");
                                Audio.StartAudioIn(sItem, "");   // devInfo only for Cylaro
                                // The volume is set from the stored lock level once input has
                                // started.
                                Audio.Steth.SetVolume(CSConfig.StateFlags.LockLevel);
                                CSConfig.StateFlags.EQActive = MainWin.GetEQChecked();
                                if (Audio.Steth.EQDialogAvailable())
                                {
                                    CSConfig.StateFlags.EQActive = MainWin.GetEQChecked();
                                }
                            }


                            // Once input runs, both device combo boxes are disabled, so the
                            // devices cannot change while sending. The role becomes sender.
                            MainWin.AudioInInitialized = true;
                            SetIcons();
                            InitAudioInUI();
                            SetComboBoxIsEnabled(cbAudioInput, false);
                            MainWin.SetComboBoxIsEnabled(cbAudioOutput, false);
                            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 5");
                            CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleSender;

                            // local playback
                            if(!sItem.Contains("Cylaro"))
                            { 
                                int out_dev = GetSelectedOutputDevice();
                                // A missing output device aborts only when the type is PCP_USB.
                                // The rollback closes the socket, stops input, clears the role,
                                // re-enables both combo boxes and reports false itself, because
                                // the return skips the final notification.
                                if ((out_dev == -1) &&
                                    (CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB))
                                {
                                    MainWin.ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-AudioOutNotSel", "Audio output device is not selected."), "");
                                    Audio.ClearCastConn.CloseSocket();
                                    Audio.StopAudioIn();
                                    CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
                                    SetComboBoxIsEnabled(cbAudioInput, true);
                                    MainWin.SetComboBoxIsEnabled(cbAudioOutput, true);
                                    SetIcons();
                                    _clientConnection.SendClearCastStateNotif(false);
                                    return;
                                }
                                Audio.StartAudioOut(CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO, out_dev);
                                // The sleep blocks the calling thread, here the click handler's
                                // thread, for one second after output starts.
                                Thread.Sleep(1000);
                            }
                            // Kick off the noise shape initialization
                            try
                            {
                                // InitNoiseShape marshals its work back to gNoiseShape's
                                // dispatcher, so this thread only issues that call. A failure to
                                // start the thread is caught and logged, and the connect still
                                // completes.
                                Thread NoiseShapeInitThread = new Thread(MainWin.InitNoiseShape);
                                NoiseShapeInitThread.SetApartmentState(ApartmentState.STA);
                                NoiseShapeInitThread.Start();
                            }
                            catch (Exception ex)
                            {
                                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryAudio, "Couldn't start NoiseShapeInitthread - " + ex.Message);
                            }
                            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 6");
                            // These steps switch the display to the active state: steth-on image,
                            // red background, grid lines shown and the "Listening to Local" label.
                            SetImage(imgStethEnabled, STETH_ON);
                            SetBackgroundToResource(gNoiseBackground, "redRadial");
                            SetGridVisibility(gNoiseGridLines, Visibility.Visible);
                            Listening = ListenType.LISTENING_TO_LOCAL;
                            SetLabel(ListenLabel, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-ListeningToLocal-Label", "Listening to Local."));
                            Audio._audioOutEnabled = true;
                            SetImage(imgEQ, EQ_DISABLED);

                            // Set last so that only a fully completed start reports true to the
                            // client at the end.
                            cc_connect_result = true;
                            SetIcons();
                            // This replaces the EQ_DISABLED image set above, so a completed start
                            // ends with EQ_OFF.
                            SetImage(imgEQ, EQ_OFF);
                        }
                        else
                        {
                            // A failed link closes the socket it just opened before alerting.
                            Audio.ClearCastConn.CloseSocket();
                            ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-FailConnClearCast", "Failed to connect to ClearCast."), "");
                        }
                    }
                    else
                    {
                        // The refusal is logged and shown, and the notification below still
                        // reports false.
                        RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "ClearSteth is not licensed for sending.");
                        ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-NotLicensed", "ClearSteth is not licensed for sending."), "");
                    }

                }
                else
                {
                    // The stop branch closes the ClearCast socket, stops input and output, waits
                    // one second and clears the waveform. It then resets the display to the grey,
                    // not-listening state.
                    RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 7");
                    Audio.ClearCastConn.CloseSocket();
                    Audio.StopAudioIn();
                    StopAudioOut();
                    Thread.Sleep(1000);
                    ClearNoiseShape();

                    SetImage(imgStethEnabled, STETH_DISABLED);
                    SetBackgroundToResource(gNoiseBackground, "grayFlat");
                    SetGridVisibility(gNoiseGridLines, Visibility.Hidden);
                    Listening = ListenType.NOT_LISTENING;
                    SetLabel(ListenLabel, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));
                    // Only the input flag is cleared here; the output flag set on start is not
                    // touched in this branch.
                    Audio._audioInEnabled = false;
                    // Returning to RoleNone lets the RoleSender check below see a stopped state on
                    // the next click.
                    CSConfig.StateFlags.Role = CSConfig.MercuryRole.RoleNone;
                    SetImage(imgEQ, EQ_DISABLED);


                    RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 8");

                }

                // This point is reached after a start (successful or failed), an unlicensed click
                // and a stop. The no-input return sends nothing, and the two rollback returns send
                // false themselves.
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.General, "CLEAR CAST CONNECTION STATE:" + cc_connect_result);
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.General, "CLIENT CONNECTION STATE:" + _clientConnection.IsConnected2EndPoint());
                _clientConnection.SendClearCastStateNotif(cc_connect_result);
            }
            else
            {
                // This branch handles every receiver type other than ClearCast.
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 9");
                // Ignore a quick double click
                if (LastConnectButtonClick > 0 && (UtilityTimerCounter - LastConnectButtonClick) < 20)
                {
                    return;
                }
                RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() - _clearStethRcvrType -s " + CSConfig.StateFlags._clearStethRcvrType);

                if (CSConfig.StateFlags._clearStethRcvrType == CSConfig.ClearStethRcvrEnum.ClearCast)
                {
                }
                else
                {

                    RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 10");

                    /// On Leave a Call, we need to avoid double clicking from messing up the
                    /// transition back to the default state.
                    if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleReceiver)
                    {
                        Audio.Mute96K = true;
                        _clientConnection.SendMercuryDisconnectMsg();
                        CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
                        btnRemote_UpdateAudioConnectionStatus();
                        return;
                    }
                    else
                    {
                        // the same as UploadStop() in 1.3 Final
                        if (!_SendingRecordingTCP && CSConfig.StateFlags.SendingAudioToRemote)
                        {
                            Audio.Mute96K = true;
                        }

                        // The click time is recorded here for the debounce check above. The sender
                        // path is the only place that sets it.
                        LastConnectButtonClick = UtilityTimerCounter;
                        // The ClearSteth configuration is updated only when the stethoscope has
                        // not been pulled.
                        if (!SomebodyPulledTheSteth)
                            UpdateClearStethConfig();
                        RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 11");
                        // A start is attempted only inside a connected encounter; otherwise the
                        // user gets a hint below.
                        if (EncounterConnectConnected)
                        {
                            // While a TCP recording is being sent, the click does nothing more
                            // than the log line at the end.
                            if (!_SendingRecordingTCP)
                            {
                                // need to start with this clean
                                string devName = "";
                                int idx = -1;
                                // Invoke is synchronous, so idx and devName hold the UI values by
                                // the time the next line runs. devName stays empty when nothing is
                                // selected.
                                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                {
                                    idx = cbAudioInput.SelectedIndex;                                    
                                    if (idx != -1)
                                        devName = GetCbAudioInput_SelectedItem();
                                }));

                                if (idx == -1)
                                {
                                    ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConfigAudioInput", "Please configure audio input."), "");
                                    return;
                                }

                                // If audio input is set, but not initialized, get the stethoscope type and initialize                                 
                                if ((idx != -1) || (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender))
                                {
                                    // After a restart, we may be coming into this function without the Cylaro
                                    // stethoscope being configured.                                
                                    if (idx != -1)
                                    {
                                        // Picks the Cylaro or non-Cylaro setup with a Contains
                                        // test on the name. A null name counts as non-Cylaro.
                                        if (!(devName != null && devName.Contains("Cylaro")))
                                            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                             {
                                                 MainWin.MakeNonCylaroChoice(idx - 1);
                                             }));
                                        else
                                            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                             {
                                                 MainWin.MakeCylaroChoice(idx - 1);
                                             }));
                                        // An empty name aborts after the setup choice has already
                                        // been applied.
                                        if (devName == "")
                                        {
                                            ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConfigAudioInput", "Please configure audio input."), "");
                                            return;
                                        }

                                        // account for stethoscope type
                                        if (devName == "Cylaro")
                                            CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_CYLARO;
                                        else
                                            CSConfig.StateFlags.StethType = CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB;
                                    }
                                }
                                    // A sender asks the client which receiver type is in use.
                                    if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleSender)
                                    {
                                        _clientConnection.SendQueryClearStethRcvrReq();
                                    }

                                    if ((idx != -1) ||
                                        (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleReceiver))
                                    {
                                        // Disconnect or unlink based on role
                                        if (CSConfig.StateFlags.Role == CSConfig.MercuryRole.RoleReceiver)
                                        {
                                            _clientConnection.SendMercuryDisconnectMsg();
                                            CSConfig.StateFlags.AudioIsConnected = CSConfig.AudioConnectionStatus.NotConnected;
                                            btnRemote_UpdateAudioConnectionStatus();
                                        }
                                        else
                                        {
                                            // License check to start recording audio.
                                            if (LicensingHelper.Instance.IsLicensed())
                                            {
                                                // The start work runs on a named background thread,
                                                // so the click handler returns at once and the
                                                // thread does not keep the process alive on exit.
                                                Thread RemoteClickthread = null;
                                                RemoteClickthread = new Thread(RemoteClickThread);
                                                RemoteClickthread.Name = "RemoteClickThread";
                                                RemoteClickthread.IsBackground = true;
                                                RemoteClickthread.Start();
                                            }
                                            else
                                            {
                                                ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-NotLicensed", "ClearSteth is not licensed for sending."), "");
                                            }
                                        }
                                    }
                            }
                        }
                        else
                        {
                            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 12");
                            // Under a shell, the user is told to use Collaborate. A close request,
                            // built from the two endpoints and the close command, is serialised to
                            // XML bytes and sent through the client connection.
                            if (_isManagedByShell)
                            {
                                string alertMsgPart1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-Collaborate1", "Use Collaborate to make");
                                string alertMsgPart2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-Collaborate2", "a connection.");
                                ShowAlertWindow(true, true, alertMsgPart1, alertMsgPart2);
                                ZalsaNex.AlterWindowReq envelope = new ZalsaNex.AlterWindowReq();
                                envelope.Init(ZalsaNex.ApplicationEndpoint.GMHDM, ZalsaNex.ApplicationEndpoint.MERCURY, ZalsaNex.AlterWindowCmdEnum.AlterWindowClose);
                                byte[] xmlString = envelope.GetXml();
                                _clientConnection.SendToRemote(xmlString);
                            }
                            else
                            {
                                // License check to start recording audio.
                                if (LicensingHelper.Instance.IsLicensed())
                                    ShowAlertWindow(true, true, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-MakeCall", "Make a call before connecting."), "");
                            }
                        }
                    }
                }
            }
            // Logged by every path that does not return early.
            RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.MercuryUI, "btnRemote_Click() 13");
        }
        #endregion
    }
}
