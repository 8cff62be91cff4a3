/*
 * Runs the patient, worklist and session commands of the DICOM panel view model. The worklist and
 * query/retrieve echoes and the worklist C-FIND run on worker threads, and their results return to
 * the UI through the dispatcher captured on the calling thread. A worklist search checks server
 * reachability and login state, filters responses by scheduled station AET and fills
 * WorklistResponses. SelectWorklist then turns the chosen response into a patient, a new session
 * and an entry in the semicolon-separated session registry. New and anonymous patients take
 * sequential IDs from a stored counter. The closing paths delete session folders that hold no .dcm
 * files and publish a not-running state.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using System.IO;
using System.Linq;
using Dicom.Network;
using Dicom;
using NHapi.Model.V251.Datatype;
using NHapi.Model.V251.Segment;
using NHapi.Model.V251.Group;
using NHapi.Model.V251.Message;
using CapSure2.Dicom.SessionItemGen;
using CapSure2.Core.AppLogger;
using CapSure2.Core.VideoService;
using CapSure2.Core.VideoService.Devices.VideoDevice;
using CapSure2.Core.VideoService.Devices.StillDevice;
using CapSure2.Core.VideoService.Devices.ControlDevice;
using CapSure2.Core.VideoService.Devices.MetaDevice;
using ZalsaNex;
using ZalsaNex.DispArgMessage;
using ZalsaNex.DispStillMessage;
using ZalsaNex.DispVideoMessage;
using ZalsaNex.DispQueueMessage;
using ZalsaNex.CtrlCmdMessage;
using ZalsaNex.ReportMessage;
using ZalsaNex.FeedbackMessage;
using ObleBex;
using CapSure2.Core.Session.Modules;
using CapSure2.Core.Dicom.Interfaces;
using CapSure2.Dicom.NewPatient;
using CapSure2.Dicom.Acquisition;
using WPFLocalizeExtension.Extensions;
using System.Text.RegularExpressions;
using System.Diagnostics;
using CapSure2.Core.VideoService.Interfaces;
using CapSure2.Core.UserInterfaceService.Interfaces;
using CapSure2.Core.LicenseService.Interfaces;
using System.Runtime.CompilerServices;
using System.Net.Mail;
#endregion

namespace CapSure2.Dicom
{
    public partial class DicomPanelViewModel : INotifyPropertyChanged
    {
        // Worklist methods //
        /// <summary>
        /// Performs a DICOM echo to the Worklist
        /// </summary>
        /// <param name="x"></param>
        private void EchoWorklist(object x)
        {
            // The status text is set to the localized "Acquiring" string before any check, so the
            // user sees feedback at once. Both failure paths below replace it.
            string LocString;
            // Loc and LocString are reused by the worker-thread delegate below, which captures
            // them. The final status text is therefore resolved through these same variables on
            // the UI thread.
            LocExtension Loc = (LocExtension)new LocExtension("CapSure2:Translations:Acquiring");
            Loc.ResolveLocalizedValue(out LocString);
            MwlEcho = LocString;

            // Check that host, port, and AET are not empty
            if (MwlHost == string.Empty || MwlPort <= 0 || MwlAET == string.Empty)
            {
                Loc = (LocExtension)new LocExtension("CapSure2:Translations:Failed");
                Loc.ResolveLocalizedValue(out LocString);
                MwlEcho = LocString;

                // A missing host, a port of zero or below, or an empty AET counts as a failed
                // connection without any network call, so ConnectionToMWL is cleared here.
                ConnectionToMWL = false;
                return;
            }

            // Perform echo in new thread or it'll timeout
            Dispatcher dispMain = Dispatcher.CurrentDispatcher;
            // The dispatcher is read before the thread starts, so dispMain is the caller's (UI)
            // dispatcher. Reading Dispatcher.CurrentDispatcher inside the worker would instead
            // create a new dispatcher for that thread, which never runs queued work.
            Thread echoThread = new Thread(delegate()
            {
                bool status = CEcho.DoEchoAET(MwlHost, MwlPort, LocalAET, MwlAET, Logger, this);
                // ConnectionToMWL is assigned on the worker thread. Only the localized status text
                // is marshalled back to the UI thread.
                ConnectionToMWL = status;
                Action a = delegate()
                {
                    if (status)
                    {
                        Loc = (LocExtension)new LocExtension("CapSure2:Translations:Success");
                        Loc.ResolveLocalizedValue(out LocString);
                        MwlEcho = LocString;
                    }
                    else
                    {
                        Loc = (LocExtension)new LocExtension("CapSure2:Translations:Failed");
                        Loc.ResolveLocalizedValue(out LocString);
                        MwlEcho = LocString;
                    }
                };
                // BeginInvoke queues the status update asynchronously, so the worker thread ends
                // without waiting for the UI to process it.
                dispMain.BeginInvoke(a, DispatcherPriority.Normal);
            });
            // The thread is a foreground thread by default. An echo still in progress therefore
            // keeps the process alive until CEcho.DoEchoAET returns.
            echoThread.Start();
        }

        /// <summary>
        /// Performs a DICOM echo to the Query/Retrieve server
        /// </summary>
        /// <param name="x"></param>
        private void EchoQR(object x)
        {
            // Same flow as EchoWorklist, applied to the query/retrieve settings; it updates QREcho
            // and ConnectionToQR instead of the worklist fields.
            string LocString;
            LocExtension Loc = (LocExtension)new LocExtension("CapSure2:Translations:Acquiring");
            Loc.ResolveLocalizedValue(out LocString);
            QREcho = LocString;

            // Check that host, port, and AET are not empty
            if (QRHost == string.Empty || QRPort <= 0 || QRAET == string.Empty)
            {
                Loc = (LocExtension)new LocExtension("CapSure2:Translations:Failed");
                Loc.ResolveLocalizedValue(out LocString);
                QREcho = LocString;

                // With incomplete QR settings the connection flag is cleared and no echo thread is
                // started.
                ConnectionToQR = false;
                return;
            }

            // Perform echo in new thread or it'll timeout
            Dispatcher dispMain = Dispatcher.CurrentDispatcher;
            // dispMain was captured on the calling thread, so the Success/Failed text below is
            // applied on that thread's dispatcher.
            Thread echoThread = new Thread(delegate()
            {
                bool status = CEcho.DoEchoAET(QRHost, QRPort, LocalAET, QRAET, Logger, this);
                ConnectionToQR = status;
                Action a = delegate()
                {
                    if (status)
                    {
                        Loc = (LocExtension)new LocExtension("CapSure2:Translations:Success");
                        Loc.ResolveLocalizedValue(out LocString);
                        QREcho = LocString;
                    }
                    else
                    {
                        Loc = (LocExtension)new LocExtension("CapSure2:Translations:Failed");
                        Loc.ResolveLocalizedValue(out LocString);
                        QREcho = LocString;
                    }
                };
                dispMain.BeginInvoke(a, DispatcherPriority.Normal);
            });
            echoThread.Start();
        }

        // Session control methods //
        /// <summary>
        /// Ends the active session
        /// </summary>
        /// <param name="param"></param>
        private void EndSession(object param)
        {
            // restore the default WF buttons if active
            ResetWorkflowButtons();

            //If session is selected, clear and update grid
            EndSessionOnEndSession(); 

        }

        /// <summary>
        /// Ends the active session (from task bar only) and closes app
        /// </summary>
        /// <param name="x"></param>
        private void EndSessionAndCloseApp(object x)
        {
            // Send NSET if idle
            SendNSET(false);

            // Closes the closing-progress modal that ConfirmationClosingPrompt may have opened.
            // Its Closing handler sets cam back to null.
            if (cam != null)
                cam.Close();

            // With no session manager or no active session, nothing is stored, no state file is
            // written and no new session is prepared.
            if ((SessionManager == null) || (SessionManager.ActiveSession == null))
                return;

            // Update storage statuses right away
            UpdateStorageStatuses();

            // Inform the user if there are unsaved sessions and C-STORE is not viable, because we can't
            // be sure how long the storage will take.
            if (ConnectionToPACS)
            {
                // DoCloseWhenDone is set before StoreFiles starts, so the storage path can tell
                // that this store was started by the close command.
                DoCloseWhenDone = true;
                // Storage is tried only when UpdateStorageStatuses has just confirmed the storage
                // server answers an echo.
                StoreFiles(SessionManager.ActiveSession);

                StoreFailed = true;
            }
            else
            {
                // The workflow window is hidden and focus handed back to its owner before the
                // modal messages. Otherwise the prompts could open behind it.
                if (wfWin.IsVisible)
                {
                    wfWin.Hide();
                    wfWin.Owner.Activate();
                    wfWin.Owner.Focus();
                }
                DoCloseWhenDone = false;
                // The message is built from three localized strings joined by a space and a line
                // break. The closing-confirmation question follows as a separate Yes/No box.
                Utility.ShowMessageBox(CapSure2.Core.Utilities.Instance.Localize("There_are_unsaved_sessions_that_have_not_been_uploaded") + " " + CapSure2.Core.Utilities.Instance.Localize("If_assistance_is_required_please_contact_Information_Technology_or_your_system_administrator") + Environment.NewLine + CapSure2.Core.Utilities.Instance.Localize("Please_try_again_later"), "");
                StoreFailed = false;
                // Answering No sets StoreFailed to true; Yes leaves it false as set just above.
                if (Utility.ShowMessageBoxWithResult(CapSure2.Core.Utilities.Instance.Localize("Close_CapSure"), string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    StoreFailed = true;
                }
            }



            // Whichever branch ran above, the not-running state is recorded and broadcast.
            C2CVLState = C2StatesEnum.NOTRUNNING;
            string s2jsondata = "";
            // The state file lives in a fixed subfolder of the machine-wide common application
            // data folder. StreamWriter needs that folder to exist already, and it overwrites any
            // earlier content.
            string Root = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string FolderPath = System.IO.Path.Combine(Root, "LANLEDEX GROUP LLC\\CapSure2.0");
            string outputPath = System.IO.Path.Combine(FolderPath, "CVLjson.dat");

            // The JSON is built by string concatenation, and the enum name of C2CVLState is
            // written as the state text. MainCam is empty, both camera arrays are empty, and
            // TimeDate uses the MM/dd/yyyy HH:mm:ss pattern. EndSessionOnApplicationClose writes
            // the same shape, so keep the two in step.
            s2jsondata = "{\"C2State\":\"" + C2CVLState + "\",";
            s2jsondata += "\"MainCam\":\"" + "" + "\",";
            s2jsondata += "\"PIPCams\":[],";
            s2jsondata += "\"AvailCams\":[],";
            s2jsondata += "\"TimeDate\":\"" + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + "\"}";
            using (StreamWriter outputFile = new StreamWriter(outputPath)) 
            { 
                outputFile.WriteLine(s2jsondata); 
            }
            // One empty list is passed for both camera-list arguments, matching the empty arrays
            // in the file.
            List<string> camNameList = new List<string>();
            // The same not-running state goes to the client connection with empty main-camera and
            // trailing string arguments.
            WSRInterface.Instance._ClientConnection.SendC2CVLStates(C2CVLState, string.Empty, camNameList, camNameList, string.Empty);
            // Prepares the next session and clears the workflow window once the state has been
            // published.
            PrepareNewSession();
            ClearWorkflowManagementWindow();
        }

        /// <summary>
        /// Updates STO and MPPS statuses
        /// </summary>
        public void UpdateStorageStatuses()
        {
            // Each remote check here runs only when the network is reported available. Otherwise
            // every connection flag is cleared in the else branch without any echo.
            if (NetworkAvailable)
            {
                try
                {
                    // Unlike the echo commands, this check accepts port 0; only negative ports
                    // skip the echo and clear ConnectionToPACS.
                    if (!string.IsNullOrEmpty(StorageHost) && StoragePort >= 0 && !string.IsNullOrEmpty(StorageAET))
                    {
                        // This echo runs on the calling thread, so callers wait for it;
                        // EndSessionAndCloseApp and the close paths rely on its result right away.
                        ConnectionToPACS = CEcho.DoEchoAET(StorageHost, StoragePort, LocalAET, StorageAET, Logger, this);
                    }
                    else
                    {
                        ConnectionToPACS = false;
                    }

                    // Storage Commitment is only available for non-VistA recording
                    if (IsNotVistA && ConnectionToPACS)
                    {
                        // This block is reached only when IsNotVistA is set and the PACS echo
                        // succeeded. In every other case StorageCommitmentEnabled keeps whatever
                        // value it had.
                        if (UseSeparateStorageCmmt)
                        {
                            // A separate commitment server must be fully configured and must
                            // answer its own echo. Otherwise commitment is turned off.
                            if (!string.IsNullOrEmpty(StorageCmmtHost) && StorageCmmtPort >= 0 && !string.IsNullOrEmpty(StorageCmmtAET))
                            {
                                StorageCommitmentEnabled = CEcho.DoEchoAET(StorageCmmtHost, StorageCmmtPort, LocalAET, StorageCmmtAET, Logger, this);
                            }
                            else
                            {
                                StorageCommitmentEnabled = false;
                            }
                        }
                        else if (UseSharedAETStorageCmmt)
                        {
                            // In shared-AET mode commitment is assumed available because it uses
                            // the storage server, which already answered the echo above.
                            StorageCommitmentEnabled = true;
                        }
                        else
                        {
                            StorageCommitmentEnabled = false;
                        }
                    }

                    // Don't change storage button when storage is in progress!
                    if (!StoreInProgress)
                    {
                        // Transfer needs a reachable PACS, discontinue not enabled and at least
                        // one listed session. For example, two sessions with PACS reachable and
                        // DiscontinueEnabled false turn transfer on.
                        PacsTransferAvailable = ConnectionToPACS && !DiscontinueEnabled && SessionList.Count > 0;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the echoes is logged with its stack trace and not
                    // rethrown. Flags set before the failure keep their new values.
                    if (Logger != null)
                        Logger.Error("DPVM->UpdateStorageStatuses:  Exception: " + ex.ToString() + "\n" + ex.StackTrace);
                }
            }
            else
            {
                // With no network, HL7 is marked unavailable and every DICOM connection flag is
                // cleared. The PACS and AET status texts show the localized no-network message in
                // red.
                HL7Interface.Instance.HL7Available = HL7Interface.HL7Versions.NA;
                PACSConnectionStatus = CapSure2.Core.Utilities.Instance.Localize("No_Network_Connection");
                PACSFontColor = "Red";
                StorageCommitmentEnabled = false;
                PacsTransferAvailable = false;
                ConnectionToPACS = false;
                ConnectionToMWL = false;
                ConnectionToMPPS = false;
                ConnectionToQR = false;
                AETStatus = CapSure2.Core.Utilities.Instance.Localize("No_Network_Connection");
            }
        }

        /// <summary>
        /// Opens the Add Patient form
        /// </summary>
        /// <param name="param"></param>
        private void NewPatient(object param)
        {
            // The anonymous marker is cleared first, so a later AddNewPatient treats the entry as
            // a normal patient unless AddAnonymousPatient sets it again.
            AnonymousPatient = false;
            // When IsNotVistA is false the command does nothing further: no form is cleared and no
            // tab is shown.
            if (!IsNotVistA)
            {
                return;
            }

            // Only web services mode runs the login, default-name and counter logic below. In
            // DICOM mode the form is not cleared before the workflow values are copied in.
            if (WebServicesMode)
            {
                // The login dialog is offered only when the web services client is connected and
                // nobody is logged in yet.
                if (WSRInterface.Instance.WSRConnected())
                {
                    //Check for web services API functionality.
                    WebServicesAvailable = WSRInterface.Instance.Check4WebServices();
                    // When no web session is active, the dialog fields are blanked and styled with
                    // the main window border brush. ShowDialog blocks until the user closes it.
                    if ( !LoggedIn)
                    {
                        if (WebServicesAvailable)
                        {
                            if (!WSRInterface.Instance.IsSessionActive()) 
                            { //display login modal if no session is active
                                loginForm.txtUserName.Text = string.Empty;
                                loginForm.txtPassword.Password = string.Empty;
                                loginForm.txtUserName.Focus();
                                loginForm.LoginBorder.BorderBrush = MainWinBorder;
                                loginForm.MainLayoutGrid.Background = MainWinBorder;
                                loginForm.ShowDialog();
                            }
                            else
                            {
                                // With an active web session, a named login or an anonymous login
                                // is repeated, depending on AnonLogin.
                                if (!AnonLogin)
                                {
                                    WSRInterface.Instance.WebServiceLogin(null);               //Web Service Login
                                }
                                else
                                {
                                    WSRInterface.Instance.WebAnonymousLogin();                  //Web Anonymous Login
                                }

                            }
                        }
                        else
                        {
                            // When the API check fails, the login dialog can still be shown, but
                            // no automatic login is tried.
                            if (!WSRInterface.Instance.IsSessionActive()) { //display login modal if no session is active
                                loginForm.txtUserName.Text = string.Empty;
                                loginForm.txtPassword.Password = string.Empty;
                                loginForm.txtUserName.Focus();
                                loginForm.LoginBorder.BorderBrush = MainWinBorder;
                                loginForm.MainLayoutGrid.Background = MainWinBorder;
                                loginForm.ShowDialog();
                            }
                        }
                    }
                }
                // If login did not succeed by this point, the user falls back to anonymous mode
                // with the fixed "Anonymous User" name and an empty password.
                if(!LoggedIn)
                {
                    AnonLogin = true;
                    WSRInterface.Instance.WS_Username = "Anonymous User";
                    WSRInterface.Instance.WS_Password = "";
                }
                // Display web login name on patient selection tab
                if (WSRInterface.Instance.WS_Username != string.Empty)
                {
                    // The display name joins the localized "Logged in as" label, " : " and the web
                    // user name; an empty user name clears it.
                    WebServiceLoginName = CapSure2.Core.Utilities.Instance.Localize("Logged_in_as") + " : " + WSRInterface.Instance.WS_Username;
                }
                else
                {
                    WebServiceLoginName = string.Empty;
                }

                // The form is cleared before defaults are filled, so values left from an earlier
                // patient don't mix with the generated ones.
                ClearNewPatientForm();
                if (LoggedIn)
                {
                    // Both anonymous cases, a logged-in anonymous user or no login at all, get a
                    // placeholder "Doe" patient with gender O and a counter-based ID.
                    if (AnonLogin)
                    {
                        // The counter is incremented and written back before the ID is built, so
                        // each anonymous patient uses up one counter value even if the form is
                        // later cancelled.
                        NonRepeatID = Utility.ReadPatientCounter() + 1;
                        Utility.WritePatientCounter(NonRepeatID);
                        NewPatientLastName = "Doe";
                        NewPatientGender = SEX.O;
                        // The ID is two zero-padded 8-digit numbers joined together. For example,
                        // a license number of 123 and counter 45 give 0000012300000045, and the
                        // other ID becomes 00000123_00000045.
                        NewPatientID = CapSure2.Core.Utilities.Instance.GetNumericIdFromLicense().ToString("00000000") + NonRepeatID.ToString("00000000");
                        NewPatientOtherID = CapSure2.Core.Utilities.Instance.GetNumericIdFromLicense().ToString("00000000") + "_" + NonRepeatID.ToString("00000000");
                    }
                }
                else
                {
                    NonRepeatID = Utility.ReadPatientCounter() + 1;
                    Utility.WritePatientCounter(NonRepeatID);
                    NewPatientLastName = "Doe";
                    NewPatientGender = SEX.O;
                    NewPatientID = CapSure2.Core.Utilities.Instance.GetNumericIdFromLicense().ToString("00000000") + NonRepeatID.ToString("00000000");
                    NewPatientOtherID = CapSure2.Core.Utilities.Instance.GetNumericIdFromLicense().ToString("00000000") + "_" + NonRepeatID.ToString("00000000");
                }
            }

            // CalledFromNewPatient records that the patient form was opened by this command;
            // NewPatientAdded stays false until a patient is actually added.
            NewPatientAdded = false;
            CalledFromNewPatient = true;
            // Names and an ID copied from a selected worklist item override the defaults filled
            // above. Blank values leave those defaults in place.
            if(!String.IsNullOrEmpty(WFNewPatientLastName))
            {
                NewPatientLastName = WFNewPatientLastName;
            }
            if (!String.IsNullOrEmpty(WFNewPatientFirstName))
            {
                NewPatientFirstName = WFNewPatientFirstName;
            }
            if (!String.IsNullOrEmpty(WFNewPatientID))
            {
                NewPatientID = WFNewPatientID;
            }

            // The workflow window switches to the patient-information tab in every mode that
            // passes the IsNotVistA check.
            wfWin.ShowTab(WFTab_PatientInfo);
        }

        /// <summary>
        /// Creates and adds a placeholder patient in one step, without showing the patient form.
        /// Nothing happens when IsNotVistA is false.
        /// </summary>
        private void AddAnonymousPatient(object param)
        {
            AnonymousPatient = false;

            if (IsNotVistA)
            {
                ClearNewPatientForm();
                // As in NewPatient, the counter is advanced and stored before the ID is built, so
                // IDs are not reused.
                NonRepeatID = Utility.ReadPatientCounter() + 1;
                Utility.WritePatientCounter(NonRepeatID);
                NewPatientLastName = "Doe";
                NewPatientGender = SEX.O;
                // Unlike NewPatient, a fixed first name "Pat" is also set, so both name fields are
                // filled.
                NewPatientFirstName = "Pat";
                NewPatientID = CapSure2.Core.Utilities.Instance.GetNumericIdFromLicense().ToString("00000000") + NonRepeatID.ToString("00000000");
                NewPatientOtherID = CapSure2.Core.Utilities.Instance.GetNumericIdFromLicense().ToString("00000000") + "_" + NonRepeatID.ToString("00000000");

                // The flag is set only now, right before AddNewPatient, so that call can tell this
                // patient was generated automatically.
                AnonymousPatient = true;
                AddNewPatient(null);
            }
        }

        /// <summary>
        /// Logs the web user out only when no worklist is selected and the user confirms in a
        /// Yes/No box.
        /// </summary>
        public void WebServiceLogoutOnClick()
        {
            // Check if a wrokflow session is in process
            if (Instance.CurrentWorklist != null)
            {
                // Instance.CurrentWorklist is set by SelectWorklist, so logout is refused while a
                // worklist-based session is active.
                Utility.ShowMessageBox(CapSure2.Core.Utilities.Instance.Localize("Cannot_logout_while_a_session_is_active"), "");
            }
            else
            {
                MessageBoxResult res = Utility.ShowMessageBoxWithResult(CapSure2.Core.Utilities.Instance.Localize("Are_you_sure_you_want_to_logout"), CapSure2.Core.Utilities.Instance.Localize("Logout_confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (res == MessageBoxResult.Yes)
                {
                    // The patient form is cleared and the workflow window hidden before logout, so
                    // no half-entered data stays visible for the next user.
                    NewPatientCancel(null);
                    // Logout is sent only if the web services API still responds; otherwise the
                    // form is cleared but no logout call is made.
                    WebServicesAvailable = WSRInterface.Instance.Check4WebServices();
                    if (WebServicesAvailable)
                    {
                        WSRInterface.Instance.WebServiceLogout(null);
                    }
                }
            }
        }

        /// <summary>
        /// Cancelles the Add Patient form
        /// </summary>
        /// <param name="param"></param>
        public void NewPatientCancel(object param)
        {
            // Clears the form and the workflow error flag before hiding the window. Focus returns
            // to the owner window so it becomes active again.
            ClearNewPatientForm();
            WFNewPatientError = false;
            wfWin.Hide();
            wfWin.Owner.Activate();
            wfWin.Owner.Focus();
        }

        /// <summary>
        /// Cancelles the New Worklist Request form
        /// </summary>
        /// <param name="param"></param>
        private void NewWorklistCancel(object param)
        {
            // Only the worklist request fields and the error flag are reset; the workflow window
            // stays open.
            ClearAllNewWorklistTextBoxes();
            WFNewWorklistError = false; 
        }

        /// <summary>
        /// Performs a DICOM worklist search
        /// </summary>
        /// <param name="param"></param>
        private void WorklistSearch(object param)
        {
            // doingWorklistSearch blocks a second search while one is running. The flag is cleared
            // on each early exit and by the worker thread after the query.
            if (doingWorklistSearch)
            {
                return;
            }

            // Check that host, port, and AET are not empty
            if (!string.IsNullOrEmpty(MwlHost) && MwlPort >= 0 && !string.IsNullOrEmpty(MwlAET))
            {
                // A blocking echo on the calling thread decides whether the worklist server can be
                // queried at all. Port 0 is accepted here as in UpdateStorageStatuses.
                ConnectionToMWL = CEcho.DoEchoAET(MwlHost, MwlPort, LocalAET, MwlAET, Logger, this);
                if (ConnectionToMWL)
                {
                    // The local and DICOM AETs are checked only after the echo succeeds.
                    TestValidityOfLocalAndDicomAET();
                    //In the WebServices Mode, for 1st time login, no need to check user
                    //authentication, since it will wait for for authentication when the Search button is pressed.


                }
            }
            else
            {
                ConnectionToMWL = false;
            }

            // An unreachable or unconfigured server clears the result grid and shows the localized
            // "No matches" text.
            if (!ConnectionToMWL)
            {
                doingWorklistSearch = false;
                WorklistResponses.Clear();
                WorklistNoFind = CapSure2.Core.Utilities.Instance.Localize("No_Matches");
                return;
            }

            if (WebServicesMode)
            {
                // In web services mode a search needs a named (non-anonymous) login. Each refusal
                // clears the patient-name filter and shows a localized message.
                if (!LoggedIn)
                {
                    WebServicesAvailable = WSRInterface.Instance.Check4WebServices();
                    if (WebServicesAvailable)
                    {
                        if (!WSRInterface.Instance.IsSessionActive())
                        { //display login modal if no session is active
                            // The login dialog is opened on the login form's own dispatcher with
                            // Invoke, which waits until the dialog has closed.
                            loginForm.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
                            {
                                loginForm.txtUserName.Text = string.Empty;
                                loginForm.txtPassword.Password = string.Empty;
                                loginForm.txtUserName.Focus();
                                loginForm.LoginBorder.BorderBrush = MainWinBorder;
                                loginForm.MainLayoutGrid.Background = MainWinBorder;
                                loginForm.ShowDialog();
                            });
                        }
                        else
                        {
                            if (!AnonLogin)
                            {
                                WSRInterface.Instance.WebServiceLogin(null);               //Web Service Login
                            }
                        }
                        // The anonymous and logged-in checks come after the login attempt, so they
                        // see the result of the dialog or the automatic login.
                        if (AnonLogin)
                        {
                            doingWorklistSearch = false;
                            WorklistRequest.PatientsName = string.Empty; 
                            Utility.ShowMessageBox(CapSure2.Core.Utilities.Instance.Localize("You_cannot_perform_a_worklist_search_when_logging_in_anonymously"), "");
                            return;
                        }
                        if(!LoggedIn)
                        {
                            doingWorklistSearch = false;
                            WorklistRequest.PatientsName = string.Empty;
                            Utility.ShowMessageBox(CapSure2.Core.Utilities.Instance.Localize("You_must_be_logged_in_to_perform_a_worklist_search"), "");
                            return;
                        }
                    }
                    else
                    {
                        doingWorklistSearch = false;
                        WorklistRequest.PatientsName = string.Empty;
                        Utility.ShowMessageBox(CapSure2.Core.Utilities.Instance.Localize("Web_Services_are_unavailable") + "  " + CapSure2.Core.Utilities.Instance.Localize("You_must_be_logged_in_to_perform_a_worklist_search"), "");
                        return;
                    }
                }
                else if (AnonLogin)
                {
                    // A user who is already logged in anonymously is refused without any new login
                    // attempt.
                    doingWorklistSearch = false;
                    WorklistRequest.PatientsName = string.Empty;
                    Utility.ShowMessageBox(CapSure2.Core.Utilities.Instance.Localize("You_cannot_perform_a_worklist_search_when_logging_in_anonymously"), "");
                    return;
                }
            }

            // The flag is set only after every pre-check has passed. The date check below must
            // clear it again, or later searches would be blocked.
            doingWorklistSearch = true;

            // Make sure study date is valid
            if (WorklistRequest.StudyDateFrom > WorklistRequest.StudyDateTo)
            {
                // For example, a From date one day after the To date fails this check, and no
                // query is sent.
                doingWorklistSearch = false;
                Utility.ShowMessageBox(CapSure2.Core.Utilities.Instance.Localize("Study_Date_From_cannot_be_later_than_Study_Date_To"), "");
                return;
            }

            // Initiate search on separate thread (list will never be updated on GUI due to timeout)
            Dispatcher dispMain = Dispatcher.CurrentDispatcher;
            // Results are collected in a separate collection on the worker thread and copied into
            // WorklistResponses on the UI thread afterward.
            ObservableCollection<WorklistQueryResponse> tempResponses = new ObservableCollection<WorklistQueryResponse>();

            // Only the DICOM case exists in the switch below, so searchType stays 0.
            int searchType = 0;   //DICOM mode

            WorklistResponses.Clear();
            tempResponses.Clear();
            
            // The range is sent as yyyyMMdd-yyyyMMdd, the From date first, as in the DICOM
            // date-range format.
            WorklistRequest.StudyDateRange = WorklistRequest.StudyDateFrom.ToString("yyyyMMdd") + "-" + WorklistRequest.StudyDateTo.ToString("yyyyMMdd");

            //Start Dicom or Web Worklist Request
            Thread mwlThread = new Thread(delegate()
            {
                // MWL query and storage of responses
                List<WorklistQueryDataset> originalResponses;

                switch (searchType)
                {
                    case 0: //DICOM Mode
                        // The C-FIND runs on this worker thread, using the request object that was
                        // prepared above.
                        originalResponses = CFind.DoMWLQuery(MwlHost, MwlPort, LocalAET, MwlAET, WorklistRequest, Logger);

                        // Convert original responses to user-friendly format
                        foreach (WorklistQueryDataset r in originalResponses)
                        {
                            // Each raw dataset is copied into a display response stamped with the
                            // current time and marked as carrying request data.
                            WorklistQueryResponse resp = new WorklistQueryResponse();
                            resp.ResponseDate = DateTime.Now;
                            resp.HasRequestData = true;
                            resp.PatientsName = r.PatientsName;
                            resp.PatientID = r.PatientID;
                            resp.AccessionNumber = r.AccessionNumber;
                            resp.IssuerOfPatientID = r.IssuerOfPatientID;
                            resp.Modality = r.Modality;
                            resp.PatientsBirthDate = r.PatientsBirthDate;
                            resp.PatientsSex = r.PatientsSex;
                            resp.ScheduledStationAET = r.ScheduledStationAET;
                            resp.ScheduledPerformingPhysiciansName = r.ScheduledPerformingPhysiciansName;
                            resp.RequestedProcedureDescription = r.RequestedProcedureDescription;
                            resp.StudyInstanceUID = r.StudyInstanceUid;
                            resp.RequestedProcedureID = r.RequestedProcedureId;

                            // We don't just want to compare the scheduled station AET's because the delimiter and case need to be the same for IsIncluded to work
                            // We do not modify the original AET's because it would make editing the config files more difficult
                            IList<string> aetList1 = ScheduledStationAETForMWLFilter.Split(',');
                            // The configured filter is comma-separated, and each entry is trimmed
                            // and lowercased. For example, "CAM1, Cam2" becomes {cam1, cam2}.
                            HashSet<string> aetSet1 = new HashSet<string>();
                            foreach (string aet in aetList1)
                            {
                                aetSet1.Add(aet.Trim().ToLower());
                            }

                            // The response AETs are split on the DICOM multi-value backslash and
                            // normalized the same way. For example, CAM1\CAM2\CAM3 becomes {cam1,
                            // cam2, cam3}.
                            IList<string> aetList2 = resp.ScheduledStationAET.Split('\\');
                            HashSet<string> aetSet2 = new HashSet<string>();
                            foreach (string aet in aetList2)
                            {
                                aetSet2.Add(aet.Trim().ToLower());
                            }

                            // A response is kept when it lists every configured AET, as in the
                            // example above. An empty filter splits to a set holding only "",
                            // which would fail the subset test, so it is tested explicitly and
                            // keeps all responses.
                            if (aetSet1.IsSubsetOf(aetSet2) || ScheduledStationAETForMWLFilter == string.Empty)
                            {
                                tempResponses.Add(resp);
                            }
                        }
                        // The busy flag is cleared on the worker thread once conversion is
                        // finished, before the grid update is queued.
                        doingWorklistSearch = false;
                        break;
                    default:
                        break;
                }

                // If no matches, show "No matches found" message
                if (tempResponses.Count == 0)
                {
                    // The "No matches" text is set from the worker thread; when there are matches,
                    // the previous text is left as is.
                    WorklistNoFind = CapSure2.Core.Utilities.Instance.Localize("No_Matches");
                }

                // Update grid on main thread
                Action a = delegate()
                {
                    // The responses are added one by one on the UI thread, so the bound grid
                    // receives a change notification for each.
                    foreach (WorklistQueryResponse temp in tempResponses)
                    {
                        WorklistResponses.Add(temp);
                    }
                };

                // The grid update is queued asynchronously on the dispatcher captured before the
                // thread started.
                dispMain.BeginInvoke(a, DispatcherPriority.Normal);
            });
            // The search command returns right away; results appear when the queued update runs.
            mwlThread.Start();

        }

        /// <summary>
        /// Selects the given worklist item and creates a new CapSure session
        /// </summary>
        /// <param name="param"></param>
        private void SelectWorklist(object param)
        {
            // Any exception in selection, including a param that is not a WorklistQueryResponse,
            // is caught and logged, and no message box is shown.
            try
            {
                // The current module's item factory is saved before a DICOM factory may replace it
                // below.
                _existingFactory = SessionManager.SettingsManager.GetCurrentModuleSessionSetting().ModuleItemFactory;
                // Outside no-PACS mode, a still is taken from the main video source if it has a
                // still pin, and a new DicomItemFactory becomes the session item factory.
                if (!NoPACSMode)
                {
                    // Take still from the main source
                    IVideoService service = Core.ServiceManager.GetService("CapSure2.VideoSources") as IVideoService;
                    if (service != null && service.MainSource != null && service.MainSource.HasStillPin)
                    {
                        service.MainSource.CreateStillPinImage();
                    }

                    ISessionItemBaseFactory dif = new DicomItemFactory(Core);
                    dif.CreateItem();
                    SessionManager.SettingsManager.SetItemBaseFactory(dif);
                }
                // A null param means no worklist row was chosen, and the else branch resets the
                // workflow labels and asks the user to select first.
                if (param != null)
                {
                    // Vitals from any earlier patient are cleared before the new session starts.
                    if (VitalsService != null)
                    {
                        VitalsService.ClearVitalsValues();
                    }

                    // Update store forward path and backup just in case they've changed
                    if (StoreForward != null)
                    {
                        // The storage folders are read again here because CleanUpSessionList and
                        // the new session folder depend on them.
                        RootStoreFolder = StoreForward.GetFolderLocation();
                        UseBackupStore = StoreForward.GetUseMirrorStore();
                        BackupStoreFolder = StoreForward.GetBackupFolder();
                    }

                    // The previous session is ended before the worklist fields are overwritten and
                    // a new session is created.
                    EndSessionOnSelect();

                    // If worklist is selected, remove the existing patient ID and patient's name for worklist filtering, else continue to use patient ID and name
                    if (WorklistRequest != null)
                    {
                        WorklistRequest.PatientsName = string.Empty;
                        WorklistRequest.PatientID = string.Empty;
                    }

                    // The result grid is emptied and clearing is disabled, so the chosen row can't
                    // be picked a second time.
                    WorklistResponses.Clear();
                    ClearEnabled = false;

                    // Save the worklist to properties for access outside gui
                    CurrentWorklist = (WorklistQueryResponse)param;

                    // Set worklist and pass appropriate fields to worklist
                    if (CurrentWorklist != null)
                    {
                        WorklistSelected = true;
                        WorklistRequest.PatientsName = CurrentWorklist.PatientsName;
                        WorklistRequest.PatientID = CurrentWorklist.PatientID;
                        WorklistRequest.AccessionNumber = CurrentWorklist.AccessionNumber;
                        WorklistRequest.Modality = CurrentWorklist.Modality;

                        // If patient has not yet been selected or instantiated, do so...
                        if (CurrentPatient == null)
                        {
                            CurrentPatient = new Patient();

                            // Pull demographics from worklist
                            CurrentPatient.PatientName = CurrentWorklist.PatientsName;
                            // Assumes a DICOM "Last^First" name; a name without '^' leaves the
                            // first name empty.
                            string[] patientFullName = CurrentPatient.PatientName.Split('^');
                            // The first part before '^' becomes the last name and the second part
                            // the first name. For example, DOE^JOHN gives last name DOE and first
                            // name JOHN.
                            CurrentPatient.LastName = patientFullName[0];
                            CurrentPatient.FirstName = patientFullName.Length > 1 ? patientFullName[1] : string.Empty;
                            CurrentPatient.PatientID = CurrentWorklist.PatientID;
                            // PatientsBirthDate must be DICOM DA format yyyyMMdd, e.g. "19800215";
                            // a blank value is skipped.
                            if (IsFieldValid(CurrentWorklist.PatientsBirthDate))
                                CurrentPatient.DateOfBirth = new DateTime(Int32.Parse(CurrentWorklist.PatientsBirthDate.Substring(0, 4)), Int32.Parse(CurrentWorklist.PatientsBirthDate.Substring(4, 2)), Int32.Parse(CurrentWorklist.PatientsBirthDate.Substring(6, 2)));
                            // A non-blank PatientsSex must match a SEX member name, ignoring case.
                            if (IsFieldValid(CurrentWorklist.PatientsSex))
                                CurrentPatient.Gender = (SEX)Enum.Parse(typeof(SEX), CurrentWorklist.PatientsSex, true);
                            // The parsed demographics are copied into the workflow fields, which
                            // NewPatient later uses to prefill the patient form.
                            WFNewPatientLastName = CurrentPatient.LastName;
                            WFNewPatientFirstName = CurrentPatient.FirstName;
                            WFNewPatientID = CurrentPatient.PatientID;

                            // In web services mode, a patient search that finds exactly one match
                            // fills the form from it. More than one match only shows a message,
                            // and the worklist demographics are kept.
                            if (WebServicesMode)
                            {
                                WebServicesAvailable = WSRInterface.Instance.Check4WebServices();
                                if (WebServicesAvailable)
                                {
                                    WSRInterface.Instance.SearchForPatients();
                                    if (Patients.Count == 1)
                                    {
                                        UpdatePatientFormData(Patients[0]);
                                    }
                                    else if (Patients.Count > 1)
                                    {
                                        Utility.ShowMessageBox("Patient search returned more than one patient", "OOPS");
                                    }
                                }
                            }
                        }

                        if (Logger != null)
                            Logger.Info("Worklist and patient selected!");

                        // These flags mark a session as in progress and enable discontinue, which
                        // UpdateStorageStatuses uses to keep PACS transfer disabled.
                        WorklistSelect = false;
                        SessionEnded = true;
                        DiscontinueEnabled = true;
                        IsSessionInProgress = true;
                    }

                    // Create a new session, session will save the datasets with new values
                    SessionManager.ActiveSession = SessionManager.CreateSession(CurrentWorklist.PatientsName, CurrentWorklist.PatientID);

                    // Show OSD Patient Name and ID
                    if (SessionManager.ActiveSession != null)
                    {
                        // The session just created is named from the worklist's patient name and
                        // ID. Invoke runs the title-bar update on the skin's dispatcher and waits
                        // for it to finish.
                        Instance.UserInterface.ActiveSkin.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
                        {
                            // The on-screen patient text is shown only when the DICOM module
                            // reports DisplayOSD. It shows the localized labels followed by the
                            // worklist name and ID.
                            IDicomPatient dicomPatient = this.Core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
                            if (dicomPatient != null && dicomPatient.DisplayOSD)
                            {
                                UserInterface.ActiveSkin.TitleBar2Text = GetLocalizedString("Patient_Name") + ": " + CurrentWorklist.PatientsName + "   " + GetLocalizedString("Patient_ID") + ": " + CurrentWorklist.PatientID;
                                UserInterface.ActiveSkin.TitleBar2Visibility = Visibility.Visible;
                            }
                        });
                    }

                    // With a patient present, the workflow label uses that patient's full name.
                    // Otherwise the worklist's patient name is shown.
                    if (CurrentPatient != null)
                    {
                        WFPatientName = CurrentPatient.PatientName;

                        // EHR POST if in web services mode
                        if (WebServicesMode && NewPatientAdded)
                        {
                            // The new-patient file is saved into the session folder only when this
                            // selection followed a patient that was just added.
                            WSRInterface.Instance.SaveNewPatientFile(SessionManager.ActiveSession.FolderName);
                        }
                        CKPatientSelection = Visibility.Visible;
                    }
                    else
                    {
                        WFPatientName = CurrentWorklist.PatientsName;
                    }

                    // A non-empty folder name is the signal that session creation worked. An empty
                    // one leaves the session label as "Not selected".
                    string c = SessionManager.ActiveSession.FolderName;
                    if (c != string.Empty)
                    {
                        WFSessionName = c;

                        // The registry holds session folder names separated by semicolons. An
                        // empty registry plus folder S2 gives "S2", and "S1" plus S2 gives
                        // "S1;S2".
                        string r = Utility.ReadSessionRegistry();
                        if (r != string.Empty)
                        {
                            r += ";";
                        }
                        r += c;
                        Utility.WriteSessionRegistry(r);

                        //Update the grid
                        UpdateSessionListDisplay(r);

                        //Set properties for the check list
                        CKWorklistSelection = Visibility.Visible;

                        // Send workflow props for all patient, worklist and session to mirth channel
                        WSRInterface.Instance.SendWorkflowToEncounter();

                        // The workflow step is marked complete and the window hidden before the
                        // state moves to in-session.
                        wfManagement.StepComplete();
                        wfWin.Hide();
                        wfWin.Owner.Activate();
                        wfWin.Owner.Focus();

                        C2CVLState = C2StatesEnum.INSESSION;
                    }
                    else
                    {
                        WFSessionName = "(" + Utility.Localize("Not_Selected") + ")";
                    }

                    // End buttons
                    if (SessionManager.ActiveSession != null)
                    {
                        // Both workflow checkboxes are reset, and the end-session button is shown
                        // on the skin's dispatcher.
                        WFPatientSelectionCB = false;
                        WFWorklistSelctionCB = false;
                        Instance.UserInterface.ActiveSkin.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
                        {
                            UserInterface.ActiveSkin.EndSessionButtonVisibility = Visibility.Visible;
                        });
                    }

                    if (Logger != null)
                        Logger.Info("New session created!");
                }
                else
                {
                    // Without a selection, both workflow labels show the localized "Not selected"
                    // text and the worklist flag is cleared.
                    WFPatientName = "(" + Utility.Localize("Not_Selected") + ")";
                    WFSessionName = "(" + Utility.Localize("Not_Selected") + ")";
                    WorklistSelected = false;

                    Utility.ShowMessageBox(CapSure2.Core.Utilities.Instance.Localize("Please_select_a_patient_first"),"");
                }
            }
            catch (Exception ex)
            {
                // Only the exception message and stack trace are logged. State changed before the
                // failure, such as the ended session or cleared grid, is not restored.
                if (Logger != null)
                    Logger.Error("DPVM->Select:  Failed select patient: " + ex.Message + ex.StackTrace);
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the worklist no find string
        /// </summary>
        public string WorklistNoFind
        {
            get
            {
                return _noFindString;
            }
            set
            {
                // Setting the value raises PropertyChanged for WorklistNoFind, so bound views
                // refresh.
                _noFindString = value;
                NotifyPropertyChanged("WorklistNoFind");
            }
        }

        #endregion Properties

        #region Validation Checks

        /// <summary>
        /// Checks that all the needed fields are there for a basic patient
        /// </summary>
        /// <param name="strToCheck"></param>
        /// <returns></returns>
        public bool IsFieldValid(string strToCheck)
        {
            // A null value is invalid and returns before Trim, which would throw on null.
            if (strToCheck == null)
            {
                return false;
            }
            // Whitespace-only input counts as empty. For example, "  " trims to length 0 and
            // returns false.
            return strToCheck.Trim().Length > 0;
        }

        /// <summary>
        /// Checks if a date is a valid birth date (not in the future)
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool IsValidBirthDate(DateTime dt)
        {
            // Only the date parts are compared; the time of day of both values is ignored.
            DateTime now = DateTime.Now;
            // Any year after the current year fails at once, before the day arithmetic.
            if (dt.Year > now.Year)
                return false;
            // In the same year this reduces to comparing day-of-year, so day 40 against today's
            // day 35 gives 5 and fails. Any earlier year gives a result of 0 or less and passes.
            return ((dt.DayOfYear + (dt.Year * 365)) - (now.DayOfYear + (now.Year * 365))) <= (0);
        }

        /// <summary>
        /// Checks if a email is valid
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public bool IsValidEmail(string email)
        {
            // A blank email is treated as optional and accepted. Only a non-blank value that
            // MailAddress rejects returns false.
            try
            {
                if (IsFieldValid(email) == false)
                {
                    return true;
                }
                // MailAddress throws FormatException on a malformed address. The constructed
                // object is not used further.
                var addr = new System.Net.Mail.MailAddress(email);
                return true;
            }
            catch (FormatException formatEx)
            {
                // The parse failure text goes to the console, not to the application logger.
                Console.WriteLine(formatEx.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks if a patient's height or weight are valid
        /// </summary>
        /// <param name="heightOrWeight"></param>
        /// <returns></returns>
        public bool IsValidHeightOrWeight(string heightOrWeight)
        {
            // A blank height or weight counts as optional and passes.
            if (IsFieldValid(heightOrWeight) == false)
            {
                return true;
            }
            try
            {
                // double.Parse uses the current culture, so the decimal separator follows the
                // machine's regional settings.
                double numericValue = double.Parse(heightOrWeight);
                // Zero passes and negative values fail; for example, "-1" returns false and "0"
                // returns true.
                if(numericValue < 0)
                    return false;
                return true;
            }
            catch
            {
                // Any parse failure, such as "abc", counts as invalid.
                return false;
            }
        }

        /// <summary>
        /// Checks for valid text entries of names, defines the accepted characters.
        /// </summary>
        /// <param name="strToCheck"></param>
        /// <returns></returns>
        public bool IsValidName(string strToCheck)
        {
            // A blank name is always invalid, whichever login mode is active.
            bool status = false;

            if (IsFieldValid(strToCheck))
            {
                // Anonymous logins may use digits in names; named logins may use only letters,
                // space, hyphen and the characters in foreignChars.
                if (AnonLogin)
                {
                    // foreignChars is placed inside the bracket expression, so each of its
                    // characters is allowed anywhere in the name. The + requires at least one
                    // character.
                    status = Regex.IsMatch(strToCheck, @"^[a-zA-Z0-9 \-" + foreignChars + "]+$");
                }
                else
                {
                    // For example, "Mary-Ann" matches, while "Mary2" fails here unless
                    // foreignChars contains digits.
                    status = Regex.IsMatch(strToCheck, @"^[a-zA-Z \-" + foreignChars + "]+$");
                }
            }

            return status;
        }

        #endregion Validation Checks

        #region Misc
        /// <summary>
        /// Shows the blocking closing modal only when an MPPS instance exists, reusing one open
        /// modal instance.
        /// </summary>
        public void ConfirmationClosingPrompt()
        {
            // Show the closing modal if an MPPS instance was created
            if (CapSure2.Dicom.SessionItemGen.DicomItem.AffectedInstanceMPPS != null)
            {
                // The modal is created once. Its Closing handler clears the field, so the next
                // prompt creates a new window instead of reusing a closed one.
                if (cam == null)
                {
                    cam = new ClosingAppModal();
                    cam.Closing += delegate
                    {
                        cam = null;
                    };
                }
                // ShowDialog blocks the caller until the modal is closed, for example by
                // EndSessionAndCloseApp calling cam.Close().
                cam.ShowDialog();
            }
        }

        public void EndSessionOnApplicationClose()
        {
            try 
            {
                // The camera is unfrozen first, so the video is not left frozen if the cleanup
                // below throws.
                Dicom.acqusition.UnfreezeCameraOnSessionEnd();
                // Cleanup runs only when sessions are still listed, since CleanUpSessionList shows
                // its message only when some remain.
                if (SessionList.Count > 0)
                {
                    CleanUpSessionList();
                }


                // Writes the same not-running JSON and client message as EndSessionAndCloseApp.
                // Here any failure is caught and logged.
                C2CVLState = ZalsaNex.C2StatesEnum.NOTRUNNING;
                string s2jsondata = "";
                string Root = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string FolderPath = System.IO.Path.Combine(Root, "LANLEDEX GROUP LLC\\CapSure2.0");
                string outputPath = System.IO.Path.Combine(FolderPath, "CVLjson.dat");
                    
                s2jsondata = "{\"C2State\":\"" + C2CVLState +"\",";
                s2jsondata += "\"MainCam\":\"" + "" +"\",";
                s2jsondata += "\"PIPCams\":[],";
                s2jsondata += "\"AvailCams\":[],";
                s2jsondata += "\"TimeDate\":\"" + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + "\"}";

                // StreamWriter replaces the previous state file content with the single JSON line.
                using (StreamWriter outputFile = new StreamWriter(outputPath))
                {
                    outputFile.WriteLine(s2jsondata);
                }

                List<string> camNameList = new List<string>();
                // Empty camera lists and strings are sent, matching the file content.
                WSRInterface.Instance._ClientConnection.SendC2CVLStates(C2CVLState, string.Empty, camNameList, camNameList, string.Empty);

            }
            catch (Exception e)
            {
                Logger.Error("DPVM->EndSessionOnApplicationClose:  Exception: " + e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Deletes stored session folders that hold no .dcm files, together with their backups and
        /// registry entries. A message is shown if any sessions remain.
        /// </summary>
        private void CleanUpSessionList()
        {
            // SessionList is copied because the loop removes entries from it, and changing a list
            // while enumerating it throws.
            List<string> SessionCopy = new List<string>();
            foreach (string s in SessionList)
            {
                SessionCopy.Add(s);
            }

            // Delete folder and notify restart when done
            foreach (string s in SessionCopy)
            {
                // Folder paths are joined with a backslash to the primary and backup store roots
                // read in SelectWorklist or elsewhere.
                string folderToDelete = RootStoreFolder + "\\" + s;
                string backupFolder = BackupStoreFolder + "\\" + s;
                if (Directory.Exists(folderToDelete))
                {

                    // A session counts as unsent if any file returned for it ends in ".dcm"; such
                    // folders are kept for a later upload.
                    List<string> sessionfolderfiles = SessionManager.GetAnySessionFiles(folderToDelete).Where(sf => sf.EndsWith(".dcm")).ToList();
                    if (sessionfolderfiles == null || sessionfolderfiles.Count == 0)
                    {
                        // Only files directly in the folder are deleted. Directory.Delete below is
                        // not recursive, so it fails if subfolders remain.
                        foreach (string currentFile in Directory.GetFiles(folderToDelete).ToList())
                        {
                            File.Delete(currentFile);
                        }
                        
                        Directory.Delete(folderToDelete);
                        // The backup copy is removed only when mirroring is enabled and the backup
                        // folder exists.
                        if (Directory.Exists(backupFolder) && UseBackupStore)
                        {
                            foreach (string currentFile in Directory.GetFiles(backupFolder).ToList())
                            {
                                File.Delete(currentFile);
                            }

                            Directory.Delete(backupFolder);
                        }

                        // Delete from registry
                        string r = Utility.ReadSessionRegistry();
                        // Splitting, filtering and rejoining removes every entry equal to the
                        // session name. For example, "A;B;C" without B becomes "A;C".
                        r = string.Join(";", r.Split(';').Where(x => x != s));
                        // Empty segments are reduced, so for example "A;;C" becomes "A;C".
                        r = r.Replace(";;", ";");
                        Utility.WriteSessionRegistry(r);
                        // Removal from the live list happens only for sessions actually deleted,
                        // so the count below counts the sessions still waiting.
                        SessionList.Remove(s);
                    }
                }
            }

            // Any remaining sessions still hold DICOM files. The localized message tells the user
            // to restart to upload them.
            if (SessionList.Count > 0)
            {
                Utility.ShowMessageBox(CapSure2.Core.Utilities.Instance.Localize("Saved_Sessions_Not_Uploaded") +
                                       Environment.NewLine +
                                       CapSure2.Core.Utilities.Instance.Localize("Restart_CapSure_To_Upload"),"");
            }
        }

        #endregion Misc
    }
}
