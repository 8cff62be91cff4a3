/*
 * Runs the main window's session logic for sending stethoscope audio to a far side. A
 * worker-thread routine stops and restarts the far-side endpoint, starts local audio input and
 * output, waits for a TURN list and launches the connection thread, while
 * SetNextAudioTransmissionType picks the connection type from the connectivity checkboxes. The
 * waits poll fields such as _farSideMercuryState, _farSideMercuryIsRunning and
 * WaitingForRemoteTURNList between Thread.Sleep calls, so each ends only when another thread
 * changes the field or the loop runs out. Controls are reached through the Dispatcher or helper
 * setters because much of this runs off the UI thread. Other members fill the audio device combos,
 * react to USB removal through WM_DEVICECHANGE and WMI, push buffers to the ClearCast connection,
 * and tear everything down in a fixed order when the window closes.
 */
using MercuryDebugWindow;
using ZalsaNex;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RenviVex;
using ISteth;
using MercuryAudio;
using CSConfiguration;
using ObleBex;
using System.Runtime.InteropServices.ComTypes;
using System.IO;
using System.Windows.Interop;
using GMLocalizationLib;
using System.Windows.Forms;


namespace MercuryControl
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //This function was executed on a seperate thread to allow this window to continue to update itself in the event the Far Side 
        //has selected P2P and were waiting for the far side to reset. 
        private void RemoteClickThread()
        {
            RenviVex.Logger.Instance.log(LogMsgSource.CLIENT_CONNECTION, "Entering RemoteClickThread()");

            // When audio is not yet going to the remote, this click starts a send session.
            // Otherwise the final else branch disconnects, sets Mute96K and hides the record
            // images.
            if (CSConfiguration.CSConfig.StateFlags.SendingAudioToRemote == false)
            {
                //After a check that we are sending and not receiving, show the alert window                    
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // Checkbox state is read inside Dispatcher.Invoke because this method runs on
                    // a worker thread. The alert appears only when all four connectivity boxes are
                    // unchecked, and the method carries on regardless. If only BypassSTUN_CheckBox
                    // is checked, no alert appears here, but SetNextAudioTransmissionType ignores
                    // that box and returns NotSelected, so the "no connection type selected" alert
                    // follows.
                    if (BypassSTUN_CheckBox.IsChecked == false && EnableP2P_CheckBox.IsChecked == false && EnableUDPTurn_CheckBox.IsChecked == false && EnableTCPTurn_CheckBox.IsChecked == false)
                    {
                        string alert1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConfigConnectivityTab1", "Please configure Connectivity tab.");
                        string alert2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-ConfigConnectivityTab2", "Must select Pnt-To-Pnt, UDP TURN, or TCP TURN.");
                        ShowAlertWindow(true, true, alert1, alert2);
                    }
                }));

                // The role is set to sender before the transmission type is chosen or any far-side
                // request is made.
                CSConfiguration.CSConfig.StateFlags.Role = CSConfiguration.CSConfig.MercuryRole.RoleSender;


                // Passing true restarts the selection, so the first checked type in the order P2P,
                // UDP TURN, TCP TURN becomes _activeAudioTransmission.
                SetNextAudioTransmissionType(true);

                // These blocks contain the code to send audio to the far side
                if (_activeAudioTransmission == AudioConnectionType.P2P_NOSTUN ||
                    _activeAudioTransmission == AudioConnectionType.UDP ||
                    _activeAudioTransmission == AudioConnectionType.TCP)
                {

                    // The default second line is always replaced by one of the three branches
                    // below, since the enclosing condition admits only those three types.
                    string string1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn1", "Connecting to far-side");
                    string string2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideCSApp", "ClearSteth application");
                    if (_activeAudioTransmission == AudioConnectionType.P2P_NOSTUN)
                    {
                        string2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn2", "over UDP point-to-point");
                    }
                    else if (_activeAudioTransmission == AudioConnectionType.UDP)
                    {
                        string2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn3", "over UDP TURN Server");
                    }
                    else if (_activeAudioTransmission == AudioConnectionType.TCP)
                    {
                        string2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideConn4", "over TCP TURN Server");
                    }
                    ShowAlertWindow(true, false, string1, string2);

                    // done becomes true when either far-side wait times out. That skips the whole
                    // local audio startup further down.
                    Boolean done = false;

                    // Force the Far Side back to the Welcome screen if required (it might be on the Start_End/Exit screen)
                    _farSideMercuryState = ZalsaNex.EndpointStartStopStatus.Unknown;
                    // _farSideMercuryState is reset to Unknown just before this request, so only a
                    // status arriving after it can satisfy the wait below.
                    _clientConnection.SendStartStopEndpointReq(ApplicationEndpoint.MERCURY_MAIN_CONTROL, EndpointStartStopAction.Stop);

                    //Wait for the Far Side operation to terminate
                    int xx;
                    bool DoneWaitingForFarSide = false;
                    // Makes up to 25 checks 100 ms apart, about 2.5 seconds, for NotRunning or
                    // Stopped. Nothing in this loop writes the field, so another thread must
                    // change it for the wait to end early.
                    for (xx = 0; xx < 25; xx++)
                    {
                        if ((_farSideMercuryState == ZalsaNex.EndpointStartStopStatus.NotRunning) ||
                            (_farSideMercuryState == ZalsaNex.EndpointStartStopStatus.Stopped))
                        {
                            DoneWaitingForFarSide = true;
                            break;
                        }
                        else
                            Thread.Sleep(100);
                    }

                    // On timeout the start request is never sent. The alert is shown and done
                    // blocks the local startup.
                    if (DoneWaitingForFarSide == false)
                    {
                        done = true;
                        string1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-UnableStopFarSide", "Unable to stop the far-side");
                        string2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideCSApp", "ClearSteth application");
                        ShowAlertWindow(true, true, string1, string2);
                    }
                    else
                    {
                        // Now tell the Far Side to Ping, so we can determine its status (streaming, recording, viewing)
                        _farSideMercuryState = ZalsaNex.EndpointStartStopStatus.Unknown;
                        // The same Unknown-then-request order is used here, so a Stopped status
                        // left from the previous step cannot end the start wait.
                        _clientConnection.SendStartStopEndpointReq(ApplicationEndpoint.MERCURY_MAIN_CONTROL, EndpointStartStopAction.Start);

                        // Give the Far Side some time to start
                        Boolean DoneWaitingForFarSide2 = false;
                        // Waits up to about 2.5 seconds for AlreadyRunning or Started.
                        for (xx = 0; xx < 25; xx++)
                        {
                            if ((_farSideMercuryState == ZalsaNex.EndpointStartStopStatus.AlreadyRunning) ||
                                (_farSideMercuryState == ZalsaNex.EndpointStartStopStatus.Started))
                            {
                                DoneWaitingForFarSide2 = true;
                                break;
                            }
                            else
                                Thread.Sleep(100);
                        }

                        // A failed start shows its own alert and sets done, just like a failed
                        // stop.
                        if (DoneWaitingForFarSide2 == false)
                        {
                            done = true;
                            string1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-UnableStartFarSide", "Unable to start the far-side");
                            string2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideCSApp", "ClearSteth application");
                            ShowAlertWindow(true, true, string1, string2);
                        }
                        else
                        {
                            // Sends a ping on each pass and stops once _farSideMercuryIsRunning
                            // turns true, for at most 25 pings over about 2.5 seconds. Unlike the
                            // two waits above, running out of pings does not set done, so startup
                            // goes on without a ping reply.
                            _farSideMercuryIsRunning = false;
                            for (int i = 0; i < 25; i++)
                            {
                                _clientConnection.SendPingEndpointReq(ApplicationEndpoint.MERCURY_MAIN_CONTROL);
                                if (_farSideMercuryIsRunning)
                                {
                                    break;
                                }
                                Thread.Sleep(100);
                            }
                        }
                    }

                    // Local startup happens only after the far side has both stopped and started
                    // within its time limits.
                    if (done == false)
                    {
                        // Output and the stethoscope object are stopped, and the device combos
                        // re-enabled, before input is opened again below.
                        StopAudioOut(); // fix for TFS 1379
                            
                        if (Audio.Steth != null)
                        {
                            Audio.Steth.Stop();
                        }

                        SetComboBoxIsEnabled(cbAudioInput, true);
                        SetComboBoxIsEnabled(cbAudioOutput, true);

                        System.Threading.Thread.Sleep(1000); // added by fix for TFS 1379
                        Listening = ListenType.NOT_LISTENING;
                        // Listening is set to NOT_LISTENING and the label updated while audio is
                        // stopped, before the new input is started.
                        SetLabel(ListenLabel, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-NotListening-Label", "Not Listening."));

                        bool success = false;
                        string micName = GetCbAudioInput_SelectedItem();

                        // This is a substring match, so any input name containing "Cylaro" takes
                        // the Cylaro path.
                        if (micName.Contains("Cylaro"))
                        {
                            if (Audio.Steth == null)
                                Audio.Steth = Audio.CreateCylaroSteth();
                            // Audio.Steth must be null or a Cylaro3200 here, otherwise the cast
                            // throws. FindSteth returning -1 means the selected stethoscope was
                            // not found.
                            int littResult = ISteth.Cylaro3200.FindSteth(CurrentCylaroSteth);
                            if (littResult == -1)
                            {
                                MainWin.ShowAlertWindow(true, true,
                                        GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-CylaroNotAvail", "The selected Cylaro stethoscope is unavailable."),
                                        "");
                                return;
                            }
                            AddCylaroTab();
                            // The Cylaro branch passes the selected stethoscope to StartAudioIn.
                            // The other branch passes an empty string.
                            success = Audio.StartAudioIn(micName, GetSelectedCylaroSteth());
                        }

                        else
                        {
                            // Audio.Steth is created only when null, so a stethoscope object left
                            // from an earlier session is reused rather than replaced.
                            if (Audio.Steth == null)
                                Audio.Steth = Audio.CreateRNKSteth();
                            success = Audio.StartAudioIn(micName, "");

                            // Volume comes from CSConfig.StateFlags.LockLevel, and EQActive
                            // mirrors the EQ checkbox state read through MainWin.GetEQChecked.
                            Audio.Steth.SetVolume(CSConfig.StateFlags.LockLevel);
                            // fix for TFS 1375 
                            CSConfig.StateFlags.EQActive = MainWin.GetEQChecked();

                            if (Audio.Steth.EQDialogAvailable() == true)
                            {
                                CSConfig.StateFlags.EQActive = MainWin.GetEQChecked();
                            }
                                                    
                        }

                        // When input fails to start, a Stop is sent to the far side only if its
                        // last reported state was Started or AlreadyRunning. The method then
                        // returns without opening a connection.
                        if (success == false)
                        {
                            if ((_farSideMercuryState == ZalsaNex.EndpointStartStopStatus.AlreadyRunning) ||
                                (_farSideMercuryState == ZalsaNex.EndpointStartStopStatus.Started))
                            {
                                _clientConnection.SendStartStopEndpointReq(ApplicationEndpoint.MERCURY_MAIN_CONTROL, EndpointStartStopAction.Stop);
                            }
                            return;
                        }

                        // After a successful start, input is marked initialized and the UI
                        // refreshed. Both device combos are then disabled so the devices cannot
                        // change while sending.
                        MainWin.AudioInInitialized = true;
                        SetIcons();

                        InitAudioInUI();

                        MainWin.SetComboBoxIsEnabled(cbAudioInput, false);
                        MainWin.SetComboBoxIsEnabled(cbAudioOutput, false);
                        // Output is started only for non-Cylaro input. A -1 from
                        // GetSelectedOutputDevice aborts with an alert only when StethType is
                        // STETHTYPE_PCP_USB. StartAudioOut then calls GetSelectedOutputDevice a
                        // second time and always passes STETHTYPE_PCP_USB as the source type.
                        if (!micName.Contains("Cylaro"))
                        {
                            int selectResult = GetSelectedOutputDevice();
                            if (selectResult == -1 && CSConfig.StateFlags.StethType == CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB)
                            {
                                MainWin.ShowAlertWindow(true, true,
                                GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-AudioOutNotSel", "Audio output device is not selected."), "");
                                return;
                            }
                            Audio.StartAudioOut(CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB, GetSelectedOutputDevice());
                        }
                        

                        try
                        {
                            // Noise-shape setup runs on its own STA thread so this routine does
                            // not wait for it. A failure to start that thread is only logged.
                            Thread t = new Thread(new ThreadStart(MainWin.InitNoiseShape));
                            t.SetApartmentState(ApartmentState.STA);
                            t.Start();
                        }
                        catch (Exception ex)
                        {
                            RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_AUDIO, "Couldn't start NoiseShapeInitthread - " + ex.Message);
                        }

                        //The reset listmust be null for other pairing devices to join the session.
                        _otherSideServerList = null;

                        RenviVex.Logger.Instance.log(LogMsgSource.CLIENT_CONNECTION, "Sending ClearStethVersionReq");
                        // After the version request, two waits follow. The first loop waits up to
                        // 80 × 50 ms (4 s) for WaitingForRemoteTURNList to become true. The
                        // second, entered only if it did, waits up to 40 × 100 ms (4 s) for it to
                        // clear. Neither timeout stops the startup.
                        _clientConnection.SendGetClearStethVersionReq();

                        for (int kt = 0; kt < 80; kt++)
                        {
                            if (WaitingForRemoteTURNList == true)
                            {
                                RenviVex.Logger.Instance.log(LogMsgSource.CLIENT_CONNECTION, "Wait for initial TURN list response, loop counter " + kt.ToString());
                                break;
                            }
                            System.Threading.Thread.Sleep(50);
                        }

                        if (WaitingForRemoteTURNList == true)
                        {
                            RenviVex.Logger.Instance.log(LogMsgSource.CLIENT_CONNECTION, "Waiting for TURN list.");
                            for (int kt = 0; kt < 40; kt++)
                            {
                                Thread.Sleep(100);

                                if (WaitingForRemoteTURNList == false)
                                {
                                    RenviVex.Logger.Instance.log(LogMsgSource.CLIENT_CONNECTION, "Got a TURN list - loop conter " + kt.ToString());
                                    break;
                                }
                            }
                            RenviVex.Logger.Instance.log(LogMsgSource.CLIENT_CONNECTION, "Done waiting for TURN list.");
                        }

                        // fix for TFS 1599 - blank initial audio buffer sent to Test Server
                        Audio.AudioBufferSequenceNumber = 0;

                        // Make the Send Cast Connection to the audio to the remote server
                        if (_activeAudioTransmission == AudioConnectionType.P2P_NOSTUN ||
                            _activeAudioTransmission == AudioConnectionType.UDP ||
                            _activeAudioTransmission == AudioConnectionType.TCP)
                        {
                            // The tooltip is set before the connection thread starts, so it shows
                            // "Initiating Connection" while that thread works.
                            SetImgToolTip(btnRemote, GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-Image-InitConn-TT", "Initiating Connection"));
                            // MainEstablishAudioConnection runs on a named background thread.
                            // Because IsBackground is true, it will not keep the process alive
                            // after the window exits.
                            _establishConnThread = new System.Threading.Thread(new System.Threading.ThreadStart(MainEstablishAudioConnection));
                            _establishConnThread.Name = "EstablishAudioConnection";
                            _establishConnThread.IsBackground = true;
                            _establishConnThread.Start();

                            //image fix for test signal 
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                            {
                                // The record images are shown through the Dispatcher because this
                                // code is not on the UI thread.
                                imgRemoteRecord.Visibility = Visibility.Visible;
                                imgRecord.Visibility = Visibility.Visible;
                            }));
                        }

                        // Mute96K is cleared when a send session starts and set again on the
                        // disconnect path below.
                        Audio.Mute96K = false;
                    }
                }
                else
                {
                    string string1, string2;


                    // This branch runs when SetNextAudioTransmissionType found no checked P2P, UDP
                    // TURN or TCP TURN box, so no far-side request has been sent.
                    string1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-NoConnTypeSel", "Error - no connection type selected.");

                    string2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertFarSideCSApp", "ClearSteth application");

                    ShowAlertWindow(true, true, string1, string2);
                }
            }
            else
            {
                // A second click while sending ends the session and mutes the 96K stream before
                // hiding the record images.
                MercuryDisconnect(true);

                Audio.Mute96K = true;
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                        imgRemoteRecord.Visibility = Visibility.Hidden;
                        imgRecord.Visibility = Visibility.Hidden;
                }));
            }
        }

        /// <summary>
        /// Steps _activeAudioTransmission through the fallback order P2P_NOSTUN, UDP, TCP, skipping
        /// types whose box is unchecked; getInitialType restarts from the front. For example, with
        /// only the UDP and TCP boxes checked, an initial call gives UDP, the next call gives TCP,
        /// and the call after that gives NotSelected. TCP has no branch, so newType keeps its
        /// NotSelected default.
        /// </summary>
        private void SetNextAudioTransmissionType(bool getInitialType)
        {
            string msg = string.Format("Entering SetNextAudioTransmissionType() - getInitialType = {0}, _activeAudioTransmission = {1}", getInitialType.ToString(), _activeAudioTransmission.ToString());
            RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, msg);

            AudioConnectionType newType = AudioConnectionType.NotSelected;
            
            if (getInitialType)
            {
                _activeAudioTransmission = AudioConnectionType.NotSelected;
            }

            // Determine new _activeAudioTransmission
            if (_activeAudioTransmission == AudioConnectionType.NotSelected)
            {
                if (GetCheckBoxIsChecked(EnableP2P_CheckBox))
                    newType = AudioConnectionType.P2P_NOSTUN;
                else if (GetCheckBoxIsChecked(EnableUDPTurn_CheckBox))
                    newType = AudioConnectionType.UDP;
                else if (GetCheckBoxIsChecked(EnableTCPTurn_CheckBox))
                    newType = AudioConnectionType.TCP;
                else
                    newType = AudioConnectionType.NotSelected;
            }
            else if (_activeAudioTransmission == AudioConnectionType.P2P_NOSTUN)
            {
                if (GetCheckBoxIsChecked(EnableUDPTurn_CheckBox))
                    newType = AudioConnectionType.UDP;
                else if (GetCheckBoxIsChecked(EnableTCPTurn_CheckBox))
                    newType = AudioConnectionType.TCP;
                else
                    newType = AudioConnectionType.NotSelected;
            }
            else if (_activeAudioTransmission == AudioConnectionType.UDP)
            {
                if (GetCheckBoxIsChecked(EnableTCPTurn_CheckBox))
                    newType = AudioConnectionType.TCP;
                else
                    newType = AudioConnectionType.NotSelected;
            }
            _activeAudioTransmission = newType;

            // LastAudioTransmissionTypeSelected ends up true for UDP, true for P2P_NOSTUN only
            // when the UDP box is unchecked, and false for TCP and NotSelected.
            Audio.LastAudioTransmissionTypeSelected = false;
            // Set that this is the last audio transmission type selected
            if (_activeAudioTransmission == AudioConnectionType.P2P_NOSTUN)
            {
                if (!GetCheckBoxIsChecked(EnableUDPTurn_CheckBox))
                    Audio.LastAudioTransmissionTypeSelected = true;
            }
            else if (_activeAudioTransmission == AudioConnectionType.UDP)
            {
                Audio.LastAudioTransmissionTypeSelected = true;
            }
            else if (_activeAudioTransmission == AudioConnectionType.TCP)
            {
                newType = AudioConnectionType.NotSelected;
            }

            // The exit log records the type chosen, which may be NotSelected when no further
            // checked type remains.
            msg = string.Format("SetNextAudioTransmissionType() - leaving. _activeAudioTransmission = {0}", _activeAudioTransmission.ToString());
            RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, msg);
        }

        


        #region Class Utility Functions
        public void CRMLogMsg(string msg)
        {
            // Writes to the MERCURY_CONTROL log source, the same one used by the connection-type
            // selection.
            Logger.Instance.log(RenviVex.LogMsgSource.MERCURY_CONTROL, msg);
        }

        /// <summary>
        /// Returns 0 for any string Convert.ToInt32 rejects, so "12abc" and "2147483648" (one past
        /// Int32.MaxValue) both give 0. Convert.ToInt32 already maps null to 0.
        /// </summary>
        private int String2Int(string s)
        {
            int result = 0;

            try
            {
                result = Convert.ToInt32(s);
            }
            catch
            {
                result = 0;
            }

            return result;
        }

        #endregion

        
        


        
        /// <summary>
        ///  When the Window is closing, send a Message to the Far Side and Clear Cast.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Shutdown order: stop the input queue thread, notify the far side, close the
            // ClearCast socket, wait one second, save the config, stop audio, send a second
            // notification, close the client socket, then join the connection thread and release
            // the windows, timer and hook.
            Audio.TerminateAudioInQueueThread();
            //Send Message to Far Side that we are closing.
            ZalsaNex.MercuryStateChangeNotif mercuryStateChange = new ZalsaNex.MercuryStateChangeNotif();
            // State-change id 2 with empty parameters is built, addressed from
            // MERCURY_MAIN_CONTROL to FAR_SIDE_MERCURY_MAIN_CONTROL, and sent as raw XML bytes.
            // The same id is sent again later through SendMercuryStateChangeNotif.
            mercuryStateChange._stateChangeId = 2;
            mercuryStateChange._param1 = "";
            mercuryStateChange._param2 = "";
            mercuryStateChange._param3 = "";
            mercuryStateChange.Init(ApplicationEndpoint.MERCURY_MAIN_CONTROL, ApplicationEndpoint.FAR_SIDE_MERCURY_MAIN_CONTROL, CapSureRemoteCmdResult.Success);
            byte[] writeData = mercuryStateChange.GetXml();

            _clientConnection.SendToRemote(writeData);

            // ClearCastConn may be null when no audio connection was ever made, so its socket is
            // closed only when it exists.
            if(Audio.ClearCastConn != null)
                Audio.ClearCastConn.CloseSocket();
            System.Threading.Thread.Sleep(1000);

            // UpdateClearStethConfig runs before WindowIsClosing is set and before audio is
            // stopped.
            UpdateClearStethConfig();
            WindowIsClosing = true;
            // SearchForPcbUsb sets SomebodyPulledTheSteth before it closes the window. In that
            // case the audio and stethoscope stop calls are skipped here.
            if (SomebodyPulledTheSteth == false)
            {
                Audio.StopAudioIn();
                StopAudioOut();
                if (Audio.Steth != null)
                    Audio.Steth.Stop();
            }

            //Send CS Status change Msg
            RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, "Window_Closing() - Sending MessageShutdown msg.");
            SendMercuryStateChangeNotif(2, "", "", "");

            System.Threading.Thread.Sleep(50);

            // The client socket is closed and _applicationExiting set before the Join.
            _clientConnection.CloseSocket();
            _applicationExiting = true;
            
            // Join blocks the closing UI thread until _encounterConnectionThread returns. The
            // socket close and the exit flag come first, ahead of that wait.
            _encounterConnectionThread.Join();
            if (DebugWin != null)
            {
                DebugWin.Close();
                DebugWin = null;
            }

            // The alert window controller is closed after the debug window, so alerts raised
            // earlier in shutdown can still be shown.
            _alertWindowController.Close();

            if (UtilityTimer != null)
                UtilityTimer.Dispose();

            // Removing WindowHook last means device-change messages can still reach the window
            // until every other resource is released.
            SourceWindow.RemoveHook(WindowHook);
        }

        // TFS 1574 - show Debug Window upon hot key Ctrl+D
        private void MainWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only the left Ctrl key is checked, so Right Ctrl+D does nothing. When DebugWin is
            // null the key press is ignored.
            string key = e.Key.ToString();

            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                if (key == "D")
                {
                    if (DebugWin != null)
                    {
                        // Each Ctrl+D flips the debug window between visible and hidden.
                        if (DebugWin.Visible)
                            DebugWin.Visible = false;
                        else
                            DebugWin.Visible = true;
                    }
                }
            }
        }

        private void CleanOutputFile()
        {
            // Deletes the file at OUTPUT_PATH only when it exists, so calling this with no file
            // present is harmless.
            if (System.IO.File.Exists(OUTPUT_PATH))
                System.IO.File.Delete(OUTPUT_PATH);
        }

        /// <summary>
        /// Appends one CSV line per call, opening and closing the file each time. Time parts are
        /// not zero-padded, so 13:05:09.042 with values 1200 and 1180 is written as
        /// "13:5:9.42",1200, 1180.
        /// </summary>
        private void WriteToOutputFile(string packetLen, string msgLen)
        {
            DateTime localTime = System.DateTime.Now;
            string timeString = String.Format("{0}:{1}:{2}.{3}", localTime.Hour, localTime.Minute, localTime.Second, localTime.Millisecond);
            string outputStr = string.Format("\"{0}\",{1}, {2}", timeString, packetLen, msgLen);
            using (System.IO.StreamWriter file = System.IO.File.AppendText(OUTPUT_PATH))
            {
                file.WriteLine(outputStr);
            }
        }


        /// <summary>
        /// Rebuilds the input combo from scratch. Cylaro comes first when its DLL is found, then
        /// the comma-separated device list when PcpUSBDllFound is set. The item equal to the
        /// configured AudioInDev is then selected, and a configured Cylaro input also gets its tab.
        /// </summary>
        private void PopulateAudioInCombo()
        {
            RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, "PopulateAudioInCombo() - entering");
            int selectedIndex = -1;
            int newIndex = 0;
            cbAudioInput.Items.Clear();

            RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, "PopulateAudioInCombo() - CylaroDllFound = " + CylaroDllFound.ToString());
            if (CylaroDllFound)
            {
                // When the DLL is present, Cylaro is always item 0, ahead of the device list.
                cbAudioInput.Items.Add("Cylaro");
                CSConfiguration.ConfigData platformConfig = CSConfiguration.ConfigData.Instance;
                if ("Cylaro" == platformConfig.AudioInDev)
                {
                    selectedIndex = newIndex;
                    newIndex++;
                }
            }

            RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, "PopulateAudioInCombo() - PcpUSBDllFound = " + PcpUSBDllFound.ToString());
            if (PcpUSBDllFound)
            {
                string sAudioInDevs = MercuryAudio.MercuryAudio.GetAudioInDevs();
                if (sAudioInDevs == null)
                    RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, "GetAudioInDevs() returned null.");
                else
                    RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, "GetAudioInDevs() returned " + sAudioInDevs);

                // A null device string gives an empty array. "Mic A,Mic B" splits into two items,
                // and an empty string gives one empty item.
                string[] astrAudioInDevs = sAudioInDevs == null ? new string[0] : sAudioInDevs.Split(',');

                for (int i = 0; i < astrAudioInDevs.Length; ++i)
                {
                    // The nested loops compare every ordered pair of distinct indexes. The names
                    // are still added to the combo after the alert, duplicates included.
                    for (int j = 0; j < astrAudioInDevs.Length; j++)
                    {
                        if (i != j)
                        {
                            if (astrAudioInDevs[i] == astrAudioInDevs[j])
                            {
                                //Duplicate audio device names
                                string alert1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-DupAudioDevNames1", "ERROR: Duplicate audio device names.");
                                string alert2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-DupAudioDevNames2", "Please correct and restart ClearSteth.");
                                ShowAlertWindow(true, true, alert1, alert2);
                            }
                        }
                    }
                }
                if (astrAudioInDevs != null && astrAudioInDevs.Length > 0)
                {
                    foreach (string a in astrAudioInDevs)
                    {
                        cbAudioInput.Items.Add(a);

                    }
                }
            }
            // Every item is compared with the configured AudioInDev. If several items match, each
            // match sets SelectedIndex in turn, so the last one stays selected.
            for (int i = 0; i < cbAudioInput.Items.Count; i++)
            {
                string item = cbAudioInput.Items[i].ToString();
                CSConfiguration.ConfigData platformConfig = CSConfiguration.ConfigData.Instance;
                if (item == platformConfig.AudioInDev)
                {
                    try
                    {
                        // Any exception from setting SelectedIndex is discarded, and the loop
                        // continues.
                        cbAudioInput.SelectedIndex = i;
                    }
                    catch (Exception)
                    {
                    }
                    // _isCylaroSelected keeps AddCylaroTab from running when the Cylaro tab is
                    // already marked as selected.
                    if (platformConfig.AudioInDev == "Cylaro" && !_isCylaroSelected)
                    {
                        AddCylaroTab();
                    }
                }
            }
            RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, "PopulateAudioInCombo() - exiting");   
        }
        /// <summary>
        /// Uses WMI to check whether a device whose Caption equals DeviceName is attached through a
        /// USB controller. For each Win32_USBControllerDevice, the Dependent reference is split on
        /// '=', and its second piece, with double quotes turned into single quotes, becomes the
        /// quoted DeviceID in a Win32_PnPEntity query. Only entities with a non-null Manufacturer
        /// are compared. Any exception ends the search with false.
        /// </summary>
        private bool SearchForUSBDevice(String DeviceName)
        {
            bool isDevicePresent = false;
            ArrayList usbDevices = new ArrayList();
            try
            {

                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_USBControllerDevice");
                foreach (ManagementObject item in searcher.Get())
                {
                    string name;

                    string str = item["Dependent"].ToString();
                    string str_1 = "'";
                    str = str.Replace("\"", str_1);
                    string[] arrDeviceID = str.Split(new char[] { '=' });
                    str = arrDeviceID[1];

                    string queryString = "Select * From Win32_PnPEntity Where DeviceID =" + str;

                    ManagementObjectSearcher ObjSearcherForPnPDetails = new ManagementObjectSearcher(queryString);

                    foreach (ManagementObject item1 in ObjSearcherForPnPDetails.Get())
                    {
                        String PnPDeviceID = item1["DeviceID"].ToString();

                        string[] arrPnPDeviceId = PnPDeviceID.Split(new char[] { '\\' });

                        if (item1["Manufacturer"] != null)
                        {
                            name = item1["Caption"].ToString();
                            if (name == DeviceName)
                            {
                                isDevicePresent = true;
                                break;
                            }
                        }
                    }

                    // Once a match is found, the outer loop also stops, so no further controllers
                    // are queried.
                    if (isDevicePresent == true)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return isDevicePresent;
        }
        /// <summary>
        /// Acts only when the configured stethoscope type is STETHTYPE_PCP_USB. If no "PCP-USB"
        /// device is found, it flags the stethoscope as pulled, shows a modal alert, runs the
        /// remote button handler with null arguments, and then closes the window through the
        /// Dispatcher because it runs on a worker thread.
        /// </summary>
        private void SearchForPcbUsb()
        {
            if (CSConfig.StateFlags.StethType == CSConfiguration.CSConfig.SourceStethoscopeType.STETHTYPE_PCP_USB)
            {
                bool isPcbConnected = SearchForUSBDevice("PCP-USB");
                if (isPcbConnected == false)
                {
                    SomebodyPulledTheSteth = true;
                    ShowModalAlertWindow(true, true, "ERROR: Stethoscope connection lost.", "Please reconnect and restart ClearSteth.");
                    btnRemote_Click(null, null);
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        Close();
                    }));
                }
            }
        }
        /// <summary>
        /// Handles WM_DEVICECHANGE removal events. The device type is read at offset 4 of the
        /// header lParam points to, after the 4-byte size field. For a device interface, the WMI
        /// search runs on a new STA thread so the message loop is not held up. The method returns
        /// zero and never sets handled, so other handlers still see the message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x0219) // WM_DEVICECHANGE
            {
                switch ((int)wParam)
                {
                    case 0x8004: // DBT_DEVICEREMOVECOMPLETE
                        {
                            int devType = Marshal.ReadInt32(lParam, 4); // dbh_devicetype
                            //The only event Mercury needs to know about is a Device Remove. This would mean the PCP-USB connection was 
                            if (devType == 5) // DBT_DEVTYP_DEVICEINTERFACE
                            {
                                Thread SearchForUsb = new Thread(SearchForPcbUsb);
                                SearchForUsb.SetApartmentState(ApartmentState.STA);
                                SearchForUsb.Start();
                            }
                        }
                        break;
                }
            }
            return IntPtr.Zero;
        }

        private void CheckAudioInDeviceList()
        {
            // Looks up the selected input name by exact match in the comma-separated list returned
            // by GetAudioInDevs.
            string deviceList = MercuryAudio.MercuryAudio.GetAudioInDevs();
            string[] strArray = deviceList.Split(',');

            string inputItem = cbAudioInput.SelectedItem.ToString();

            bool isFound = false;
            for (int i = 0; i < strArray.Length; ++i)
            {
                if (inputItem == strArray[i])
                {
                    isFound = true;
                    break;
                }
            }
            if (isFound == false)
            {

            }
        }
        /// <summary>
        /// Appends output devices from a BSTR that GetAudioOutDevices writes through the ref
        /// pointer. It raises the duplicate-name alert, then adds "Cylaro" as the last item and
        /// selects the entry equal to the configured AudioOutDev. For example,
        /// "Speakers,Headphones" gives the items Speakers, Headphones, Cylaro.
        /// </summary>
        private void PopulateAudioOutCombo()
        {
            RenviVex.Logger.Instance.log(LogMsgSource.MERCURY_CONTROL, "PopulateAudioOutCombo() - entering");
            int selectedIndex = -1;
            IntPtr devices = new IntPtr();
            GetAudioOutDevices(ref devices);
            string audioOutVals = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(devices);
            // PtrToStringBSTR turns the returned pointer into a managed string before splitting it
            // on commas.
            string[] strArray = audioOutVals.Split(',');
            // If there are duplicate device names, put up an error message to the user.  TFS 1031
            for (int i = 0; i < strArray.Length; ++i)
            {
                for (int j = 0; j < strArray.Length; j++)
                {
                    if (i != j)
                    {
                        if (strArray[i] == strArray[j])
                        {
                            //Duplicate audio device names
                            string alert1 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-DupAudioDevNames1", "ERROR: Duplicate audio device names.");
                            string alert2 = GMLocalizationLib.GMLocalization.Instance.GetLocalizedString(_languageId, "cs-AlertWin-DupAudioDevNames2", "Please correct and restart ClearSteth.");
                            ShowAlertWindow(true, true, alert1, alert2);
                        }
                    }
                }
            }
            int newIndex = 0;
            string unblockedDevice = "";
            CSConfiguration.ConfigData platformConfig = CSConfiguration.ConfigData.Instance;
            if (strArray != null && strArray.Length > 0)
            {
                foreach(string a in strArray)
                {
                    unblockedDevice = a;
                    cbAudioOutput.Items.Add(a);

                    // selectedIndex records where the configured output sits among the device
                    // names. The loop after the "Cylaro" item is the one that actually sets
                    // SelectedIndex.
                    if (a == platformConfig.AudioOutDev)
                    {
                        selectedIndex = newIndex;
                    }
                    newIndex++;
                }
            }
            // "Cylaro" is always appended after the device list, so it is always last.
            cbAudioOutput.Items.Add("Cylaro");
            for (int i = 0; i < cbAudioOutput.Items.Count; i++)
            {
                if (cbAudioOutput.Items[i].ToString() == platformConfig.AudioOutDev)
                {
                    cbAudioOutput.SelectedIndex = i;
                    // A configured Cylaro output also adds the Cylaro tab, enables the pin combo
                    // and switches the EQ image to PAIR_ENABLED.
                    if (platformConfig.AudioOutDev == "Cylaro" && !_isCylaroSelected)
                    {
                        AddCylaroTab();
                        cbCylaroPin.IsEnabled = true;
                        SetImage(imgEQ, PAIR_ENABLED);
                    }
                }
            }
        }

        /// <summary>
        /// On the UI thread this reads SelectedIndex directly. From any other thread it calls
        /// itself synchronously through the control's Dispatcher, where the first branch then runs.
        /// The result is -1 when nothing is selected.
        /// </summary>
        public int GetSelectedAudioDevice(System.Windows.Controls.ComboBox control)
        {
            int deviceNum = -1;
            if (this.Dispatcher.CheckAccess() == true)
            {
                deviceNum = control.SelectedIndex;
            }
            else
            {
                GetSelectedAudioDeviceDelegate deviceDelegate = new GetSelectedAudioDeviceDelegate(GetSelectedAudioDevice);
                deviceNum = (int)control.Dispatcher.Invoke(deviceDelegate, new object[] { control });
            }
            return deviceNum;
        }
        #region ClearCast Connection Static Proc
        /// <summary>
        /// Sends one audio buffer, and only while ClearCastConn exists, is connected and is linked.
        /// It waits on AudioBufAvailableEvent, sends CleanArray under PlayBufferLockObj so the
        /// buffer is not changed mid-send, then resets the event so the next call waits for a fresh
        /// signal.
        /// </summary>
        public static void SendToClearCastProc(MainWindow This)
        {
                if (This.Audio.ClearCastConn != null)
                {
                                
                    lock (This.Audio.ClearCastConn) 
                    {

                        if (This.Audio.ClearCastConn.IsConnected2EndPoint() && This.Audio.ClearCastConn.IsLinked == true)
                        {
                            // WaitOne has no timeout and runs while the ClearCastConn lock is
                            // held, so any other code locking ClearCastConn waits until a buffer
                            // is signalled.
                            MercuryAudio.MercuryAudio.AudioBufAvailableEvent.WaitOne();
                            lock (This.Audio.PlayBufferLockObj)
                            {
                                This.Audio.ClearCastConn.SendToRemote(This.Audio.CleanArray);
                            }
                            MercuryAudio.MercuryAudio.AudioBufAvailableEvent.Reset();
                        }
                    }
                }
        }
        #endregion ClearCast Connection Static Proc
    }
}
