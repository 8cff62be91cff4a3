/*
 * Uploads a saved capture session's .dcm files to the configured PACS storage node, and holds the
 * DICOM, TLS and upload settings the panel binds to. StoreFiles first checks the PACS connection
 * and, outside VistA, the web-service login, and it may rewrite patient IDs. It then runs
 * CStore.StoreSession on a BackgroundWorker while the storing modal shows progress. The completion
 * handler reads the shared FailedStorageInstances and FailedStorageCommitmentItems lists after
 * each store or commitment call and retries up to NumberOfRetrials times. It then deletes either
 * the whole session or only the files that reached the PACS, keeping the ";"-separated session
 * registry in step. Most settings properties raise PropertyChanged, and some chain into each
 * other: UseTLS sets UseTLSColor, which sets TLSStatus, and UploadSpeed sets UploadSpeedText and
 * VerifyTimeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using NHapi.Model.V251.Message;
using NHapi.Model.V251.Segment;
using NHapi.Model.V251.Datatype;
using CapSure2.Core;
using CapSure2.Core.Video.Model;
using System.Windows.Forms;
using CapSure2.Core.Dicom.Interfaces;
using System.Windows.Input;
using Dravonor.ObleBex.Controller.Interfaces;
using CapSure2.Core.Session.Service;
using CapSure2.Core.Session.Model;
using Dicom.Data;
using System.ServiceProcess;
using CapSure2.Core.Dicom.Model;
using Dicom;
using Dicom.Network;
using Dicom.Network.Client;
using System.Windows;
using System.IO;
using System.Diagnostics;
using System.Windows.Threading;
using System.ComponentModel.Composition;
using Microsoft.Win32;
using System.ServiceModel;
using ZalsaNex;
using CapSure2.Core.ViewModel;
using System.Windows.Controls;

namespace CapSure2.Dicom
{
    public partial class DicomPanelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Uploads one session. It returns early with nothing sent when there is no PACS
        /// connection, when an IsNotVistA session holds no .dcm file (the session is then deleted),
        /// when a required web-service login fails, or when the session lacks a patient name or ID.
        /// Otherwise the upload runs on a worker, so this method returns before the store finishes.
        /// The outcome is seen only through StoreFailed, StoreInProgress and the session list.
        /// </summary>
        void StoreFiles(IBaseSession sessionToStore)
        {
            // Without a PACS connection nothing is sent and the session stays on disk; the user is
            // told to try again later.
            if (!ConnectionToPACS)
            {
                Utility.ShowMessageBox(Utilities.Instance.Localize("There_are_unsaved_sessions_that_have_not_been_uploaded") + " " +
                        Utilities.Instance.Localize("If_assistance_is_required_please_contact_Information_Technology_or_your_system_administrator") + Environment.NewLine +
                        Utilities.Instance.Localize("Please_try_again_later"), "");
                return;
            }
            if (IsNotVistA)
            {
                // Availability is re-checked on every call, so the web-service branches below
                // follow the current state rather than an earlier value.
                WebServicesAvailable = WSRInterface.Instance.Check4WebServices();

                // Only files ending in ".dcm" count as captured images; a .pat or any other file
                // in the folder does not keep the session from being deleted.
                int imgFileCount = (SessionManager.GetAnySessionFiles(sessionToStore.FolderName).Where(sf => sf.EndsWith(".dcm"))).ToList().Count;
                if (imgFileCount == 0)
                {
                    // delete the session if no capture image on it. Updated March 2, 2018
                    SessionManager.DeleteSession(sessionToStore);
                    // setting the session registry in terms of remove this session.
                    string sfolderName = sessionToStore.FolderName;
                    // The session registry is one string of folder names separated by ";".
                    // Only the entry equal to the folder name is removed: removing "B" from
                    // "A;B;C" gives "A;C". Any ";;" left is collapsed to one.
                    string selectedSessions = Utility.ReadSessionRegistry();
                    selectedSessions = string.Join(";", selectedSessions.Split(';').Where(s => s != sfolderName));
                    selectedSessions = selectedSessions.Replace(";;", ";");
                    Utility.WriteSessionRegistry(selectedSessions);
                    // The visible session list is refreshed from the same string that was just
                    // written, so display and registry match.
                    UpdateSessionListDisplay(selectedSessions);
                    return;
                }

                // Check for web services mode login
                // or anonymous login if not already logged in
                if (WebServicesMode && WebServicesAvailable)
                {
                    // There are three login paths. With no active web-service session and no local
                    // login, the modal login dialog is shown. When a session or login already
                    // exists, a normal web-service login is made unless AnonLogin is set, in which
                    // case an anonymous login is made instead.
                    if (!WSRInterface.Instance.IsSessionActive() &&
                            (!LoggedIn))
                    {
                        // show login modal
                        loginForm.txtUserName.Text = string.Empty;
                        loginForm.txtPassword.Password = string.Empty;
                        // The dialog's fields are cleared and styled with MainWinBorder before it
                        // opens, so a previous user name or password is not shown again.
                        loginForm.txtUserName.Focus();
                        loginForm.LoginBorder.BorderBrush = MainWinBorder;
                        loginForm.MainLayoutGrid.Background = MainWinBorder;
                        // ShowDialog blocks this call until the user closes the dialog, so the
                        // LoggedIn checks below see the dialog's result.
                        loginForm.ShowDialog();
                    }
                    else if (!AnonLogin)
                    {
                        WSRInterface.Instance.WebServiceLogin(null);
                    }
                    else
                    {
                        WSRInterface.Instance.WebAnonymousLogin();
                    }

                    // If we are supposed to be logged in but aren't
                    // Then first try an anonymous log in
                    if ((!LoggedIn) && AnonLogin)
                    {
                        // If AnonLogin is set and none of the paths above left the user logged in,
                        // one more anonymous attempt is made. This can follow the anonymous
                        // attempt already made in the else branch.
                        WSRInterface.Instance.WebAnonymousLogin();
                    }

                    // if the user is still not logged in the simply return
                    if (!LoggedIn)
                    {
                        // Without a login the upload is abandoned and the session is kept on disk
                        // for a later try.
                        Utility.ShowMessageBox(Utilities.Instance.Localize("Required_user_login_failed_or_was_cancelled") + Environment.NewLine + Utilities.Instance.Localize("Saved_session_upload_cancelled"), "");
                        return;

                    }
                }
            }

            // Cleared here so that the checks and any upload below start from a clear flag; the
            // completion handler recomputes it from the failure lists.
            StoreFailed = false;

            // A session without a patient name or ID is not uploaded and is left in place.
            if (sessionToStore == null ||
                string.IsNullOrEmpty(sessionToStore.PatientName) ||
                string.IsNullOrEmpty(sessionToStore.PatientID))
            {
                return;
            }

            // If a new patient was added in web services mode, the dcm files
            // must carry the duplicate patient ID before they are uploaded.
            if (WebServicesMode && WebServicesAvailable)
            {
                // All four conditions must hold: the folder holds a .pat file, the web service
                // confirms a patient file for this session, PatientAdded is set, and DupPatientID
                // is non-empty.
                if ((SessionManager.GetAnySessionFiles(sessionToStore.FolderName).Where(sf => sf.EndsWith(".pat"))).ToList().Count > 0 &&
                    WebServicesMode && WSRInterface.Instance.CheckForPatientFile(sessionToStore) &&
                    PatientAdded && DupPatientID != string.Empty)
                {
                    List<string> paths = (SessionManager.GetAnySessionFiles(sessionToStore.FolderName)
             .Where(sf => sf.EndsWith(".dcm"))).ToList();
                    // now get the dcm files to update
                    if (paths != null && paths.Count > 0)
                    {
                        foreach (string sfile in paths)
                        {
                            // Each .dcm file is loaded, its PatientID is replaced with
                            // DupPatientID, and the file is saved over itself. The later C-STORE
                            // therefore sends the rewritten files, and the change stays on disk
                            // even if the upload fails.
                            DicomFileFormat dicomFile = new DicomFileFormat();
                            dicomFile.Load(sfile, DicomReadOptions.Default, false);
                            dicomFile.Dataset.ReplaceAll(DicomTags.PatientID, DupPatientID);
                            dicomFile.Save(sfile, DicomWriteOptions.Default, false);
                            Logger.Debug("StoreFiles: Updated DCM files with duplicate patient ID");
                        }
                    }
                }
            }


            // Now proceed to dcm store
            try
            {
                // The .dcm path list is taken once here and reused by the completion handler for
                // commitment matching and cleanup. Files added to the folder after this point are
                // not sent and are not removed individually by the failure cleanup.
                List<string> sessionFiles = (SessionManager.GetAnySessionFiles(sessionToStore.FolderName)
                    .Where(sf => sf.EndsWith(".dcm"))).ToList();
                if (sessionFiles != null && sessionFiles.Count > 0)
                {
                    // A connection test against StorageHost and StoragePort runs before the upload
                    // starts.
                    CEcho.TestConnection(StorageHost, StoragePort, Logger);
                    // RetryIntervals is pulled into the range MINIMUM_INTERVAL to
                    // MAXIMUM_INTERVAL; writing through the property also notifies bindings of the
                    // corrected value.
                    if (RetryIntervals < MINIMUM_INTERVAL)
                    {
                        RetryIntervals = MINIMUM_INTERVAL;
                    }
                    else if (RetryIntervals > MAXIMUM_INTERVAL)
                    {
                        RetryIntervals = MAXIMUM_INTERVAL;
                    }

                    // Retries are capped at 10 and floored at 0. A setting of 15 becomes 10, and
                    // -2 becomes 0, which turns off every retry loop below.
                    if (NumberOfRetrials > 10)
                    {
                        NumberOfRetrials = 10;
                    }
                    else if (NumberOfRetrials < 0)
                    {
                        NumberOfRetrials = 0;
                    }

                    // Progress counters are reset before the modal appears, and MaxStoreFiles
                    // becomes the progress bar's maximum. For example, three .dcm files give a bar
                    // whose maximum is 3.
                    MaxStoreFiles = sessionFiles.Count;
                    BytesSent = 0;
                    CurrentFileStoreStatus = string.Empty;
                    // Dispatcher.Invoke runs the modal update synchronously on the modal's own
                    // thread, where WPF requires its controls to be touched; the same pattern is
                    // repeated before every retry.
                    storingModal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        storingModal.progressBar.Maximum = MaxStoreFiles;
                        storingModal.Show();
                    }));
                    // The first store runs in DoWork on a thread-pool thread. All retries, storage
                    // commitment and cleanup run in RunWorkerCompleted, which BackgroundWorker
                    // raises on the caller's synchronization context when there is one.
                    var workerThread = new BackgroundWorker();
                    workerThread.DoWork += delegate
                    {
                        // StoreInProgress is set inside the worker and cleared only at the end of
                        // the completion handler, so it spans the first store, every retry and the
                        // commitment step.
                        StoreInProgress = true;
                        PacsTransferAvailable = false;
                        // StoreSession receives this view model, and the code after it reads
                        // FailedStorageInstances to learn which files failed, so that list must
                        // reflect the most recent call.
                        CStore.StoreSession(StorageHost, StoragePort, LocalAET, StorageAET, sessionFiles, Logger, this);
                    };

                    workerThread.RunWorkerCompleted += delegate
                    {
                        // cstoreRetryCounter is shared by both retry loops; the commitment loop
                        // resets it to 0 so it gets its own NumberOfRetrials budget.
                        int cstoreRetryCounter = 0;
                        string failedStorageFileList = string.Empty;
                        List<string> failedStorageFiles = new List<string>();
                        // failedStorageFiles holds the paths to resend, and failedStorageFileList
                        // holds the same names as message text under a localized header. For
                        // example, failures of a.dcm and b.dcm give the header, a newline, then
                        // "a.dcm, b.dcm, " with a trailing separator.
                        if (FailedStorageInstances.Count > 0)
                        {
                            failedStorageFileList = Environment.NewLine + Utilities.Instance.Localize("Here_are_the_failed_CStore_files") + Environment.NewLine;
                            foreach (CStoreRequestInfo fs in FailedStorageInstances)
                            {
                                failedStorageFiles.Add(fs.FileName);
                                failedStorageFileList += fs.FileName + ", ";
                            }
                        }
                        // Let's retry the entire cstore if needed
                        if ((NumberOfRetrials > 0) && (FailedStorageInstances.Count > 0))
                        {
                            // Each pass resends only the files that failed last time and stops as
                            // soon as FailedStorageInstances is empty or the budget is spent. With
                            // NumberOfRetrials at 3 and failures persisting, each file is sent up
                            // to four times in all.
                            for (; (FailedStorageInstances.Count > 0) && (cstoreRetryCounter < NumberOfRetrials); cstoreRetryCounter++)
                            {
                                MaxStoreFiles = failedStorageFiles.Count;
                                BytesSent = 0;
                                CurrentFileStoreStatus = string.Empty;
                                storingModal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    storingModal.progressBar.Maximum = MaxStoreFiles;
                                    storingModal.Show();
                                }));
                                CStore.StoreSession(StorageHost, StoragePort, LocalAET, StorageAET, failedStorageFiles, Logger, this);
                                // The path list and message are rebuilt only when failures remain,
                                // and the header switches to the missing-files text.
                                if (FailedStorageInstances.Count > 0)
                                {
                                    failedStorageFileList = Environment.NewLine + Utilities.Instance.Localize("Here_are_the_missing_files_on_the_PACS") + Environment.NewLine;
                                    failedStorageFiles.Clear();
                                    foreach (CStoreRequestInfo fs in FailedStorageInstances)
                                    {
                                        failedStorageFiles.Add(fs.FileName);
                                        failedStorageFileList += fs.FileName + ", ";
                                    }
                                }
                            }
                        }
                        // Storage commitment is considered only outside VistA with
                        // UseSharedAETStorageCmmt set, and it only runs when
                        // StorageCommitmentEnabled is also true.
                        if (IsNotVistA && UseSharedAETStorageCmmt)
                        {
                            string storageCmmtAET = string.Empty;
                            string storageCmmtHost = string.Empty;
                            int storageCmmtPort = 0;
                            // UseSeparateStorageCmmt picks the dedicated commitment endpoint;
                            // otherwise the request goes to the same AET, host and port that
                            // received the C-STORE.
                            if (UseSeparateStorageCmmt)
                            {
                                storageCmmtAET = StorageCmmtAET;
                                storageCmmtHost = StorageCmmtHost;
                                storageCmmtPort = StorageCmmtPort;
                            }
                            else
                            {
                                storageCmmtAET = StorageAET;
                                storageCmmtHost = StorageHost;
                                storageCmmtPort = StoragePort;
                            }
                            if (StorageCommitmentEnabled)
                            {
                                // DoStoreCommit is sent StorageCommitmentSopPairs. The list it
                                // returns is treated as the failures, and an empty list counts as
                                // full success.
                                FailedStorageCommitmentItems = StorageCommitment.DoStoreCommit(
                                    storageCmmtHost,
                                    storageCmmtPort,
                                    LocalAET,
                                    storageCmmtAET,
                                    StorageCommitmentSopPairs, Logger, this);
                                // Failed items carry only a ReferencedSOPInstanceUID, so each sent
                                // file is reloaded and its SOPInstanceUID compared with them to
                                // recover the path to resend. This reads every session file once
                                // per check.
                                if (FailedStorageCommitmentItems.Count > 0)
                                {
                                    failedStorageFiles.Clear();
                                    failedStorageFileList = Environment.NewLine + Utilities.Instance.Localize("Here_are_the_missing_files_on_the_PACS") + Environment.NewLine;
                                    foreach (string sessionFile in sessionFiles)
                                    {
                                        DicomFileFormat myDicomFileFormat = new DicomFileFormat();
                                        myDicomFileFormat.Load(sessionFile, DicomReadOptions.Default, false);
                                        DcmDataset myDataset = myDicomFileFormat.Dataset;
                                        DicomUID myUid = myDataset.GetUID(DicomTags.SOPInstanceUID);
                                        if (FoundFileNameForFailedStorageCommitmentItem(myUid))
                                        {
                                            failedStorageFiles.Add(sessionFile);
                                            failedStorageFileList += sessionFile + ", ";
                                        }
                                    }
                                }
                                // The commitment retry resends only the matched files to the
                                // storage endpoint, then requests commitment again over the full
                                // StorageCommitmentSopPairs. It repeats until nothing fails or
                                // NumberOfRetrials passes are used.
                                if ((NumberOfRetrials > 0) && (FailedStorageCommitmentItems.Count > 0))
                                {
                                    for (cstoreRetryCounter = 0; (FailedStorageCommitmentItems.Count > 0) && (cstoreRetryCounter < NumberOfRetrials); )
                                    {
                                        MaxStoreFiles = failedStorageFiles.Count;
                                        BytesSent = 0;
                                        CurrentFileStoreStatus = string.Empty;
                                        storingModal.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                        {
                                            storingModal.progressBar.Maximum = MaxStoreFiles;
                                            storingModal.Show();
                                        }));
                                        CStore.StoreSession(StorageHost, StoragePort, LocalAET, StorageAET, failedStorageFiles, Logger, this);
                                        // The counter advances here rather than in the for header,
                                        // after the resend and before the new commitment request.
                                        cstoreRetryCounter++;
                                        FailedStorageCommitmentItems = StorageCommitment.DoStoreCommit(
                                        storageCmmtHost,
                                        storageCmmtPort,
                                        LocalAET,
                                        storageCmmtAET,
                                        StorageCommitmentSopPairs, Logger, this);
                                        if (FailedStorageCommitmentItems.Count > 0)
                                        {
                                            failedStorageFiles.Clear();
                                            failedStorageFileList = Environment.NewLine + Utilities.Instance.Localize("Here_are_the_missing_files_on_the_PACS") + Environment.NewLine;
                                            foreach (string sessionFile in sessionFiles)
                                            {
                                                DicomFileFormat myDicomFileFormat = new DicomFileFormat();
                                                myDicomFileFormat.Load(sessionFile, DicomReadOptions.Default, false);
                                                DcmDataset myDataset = myDicomFileFormat.Dataset;
                                                DicomUID myUid = myDataset.GetUID(DicomTags.SOPInstanceUID);
                                                if (FoundFileNameForFailedStorageCommitmentItem(myUid))
                                                {
                                                    failedStorageFiles.Add(sessionFile);
                                                    failedStorageFileList += sessionFile + ", ";
                                                }
                                            }
                                        }
                                    }
                                    // Logged only when the commitment retry loop was entered.
                                    Logger.Info("Storage Commitment process completes");
                                }
                            }
                        }
                        // The upload counts as failed if either C-STORE or commitment failures
                        // remain after all retries.
                        StoreFailed = ((FailedStorageCommitmentItems.Count > 0) || (FailedStorageInstances.Count > 0));
                        if (!StoreFailed)
                        {
                            // On full success the whole session is deleted. Its folder name is
                            // dropped from the registry by the same split, filter and join used
                            // for the empty-session case above.
                            SessionManager.DeleteSession(sessionToStore);
                            string sfolderName = sessionToStore.FolderName;
                            string selectedSessions = Utility.ReadSessionRegistry();
                            selectedSessions = string.Join(";", selectedSessions.Split(';').Where(s => s != sfolderName));
                            selectedSessions = selectedSessions.Replace(";;", ";");
                            Utility.WriteSessionRegistry(selectedSessions);
                            UpdateSessionListDisplay(selectedSessions);
                        }
                        else
                        {
                            // Remaining C-STORE failures are merged into failedStorageFiles
                            // without duplicates, so the list now covers both kinds of failure.
                            if (FailedStorageInstances.Count > 0)
                            {
                                foreach (CStoreRequestInfo fs in FailedStorageInstances)
                                {
                                    if (!failedStorageFiles.Contains(fs.FileName))
                                    {
                                        failedStorageFiles.Add(fs.FileName);
                                        failedStorageFileList += fs.FileName + ", ";
                                    }
                                }
                            }
                            // Every sent file not in the failed list is deleted, leaving only
                            // files still missing on the PACS for a later upload. For example, if
                            // a.dcm, b.dcm and c.dcm are sent and only b.dcm fails, a.dcm and
                            // c.dcm are removed.
                            foreach (string sessionFile in sessionFiles)
                            {
                                if (!failedStorageFiles.Contains(sessionFile))
                                {
                                    SessionManager.DeleteSessionFile(sessionToStore, sessionFile);
                                }
                            }
                            // If neither a .pat nor a .dcm file remains, the now-empty session is
                            // deleted as well.
                            int countFilesInFolder = (SessionManager.GetAnySessionFiles(sessionToStore.FolderName)
                                .Where(sf => sf.EndsWith(".pat"))
                                .Concat(SessionManager.GetAnySessionFiles(sessionToStore.FolderName).Where(sf => sf.EndsWith(".dcm")))).ToList().Count;
                            if (countFilesInFolder == 0)
                            {
                                SessionManager.DeleteSession(sessionToStore);
                            }
                        }

                        // Hiding the modal and resetting CurrentFileCount to 1 run on the modal's
                        // thread. If DoCloseWhenDone is set, the main window closes here whether
                        // or not the upload failed.
                        storingModal.Dispatcher.Invoke(DispatcherPriority.Normal,
                        (Action)(() =>
                        {
                            CurrentFileCount = 1;
                            storingModal.Hide();
                            if (DoCloseWhenDone)
                            {
                                System.Windows.Application.Current.MainWindow.Close();
                            }
                        }));
                        // The failure list is shown only after the modal is hidden, and only when
                        // the upload failed and the message text is non-empty.
                        if (StoreFailed)
                        {
                            if (failedStorageFileList != string.Empty)
                            {
                                System.Windows.MessageBox.Show(failedStorageFileList);
                            }
                        }
                        // Cleared last, after cleanup and after the message box, which blocks
                        // until it is dismissed.
                        StoreInProgress = false;
                    };

                    // Starts the worker and returns at once, so the code below runs before the
                    // upload finishes.
                    workerThread.RunWorkerAsync();

                }
                // When _existingFactory is set, it is handed back to the settings manager as soon
                // as the worker has started, not after the upload completes.
                if (_existingFactory != null)
                {
                    SessionManager.SettingsManager.SetItemBaseFactory(_existingFactory);
                }

            }
            catch (Exception e)
            {
                // Only exceptions from the synchronous part land here; BackgroundWorker passes an
                // exception thrown in DoWork to RunWorkerCompleted instead.
                if (Logger != null)
                {
                    Logger.Error("DPVM->StoreFiles" + e.ToString() + "\n" + e.StackTrace);
                }
            }
            // Logged on every path that reaches the end of the method, including when an upload is
            // still running in the background.
            Logger.Info("Finish StoreFile call");
        }

        /// <summary>
        /// Returns true when any item in FailedStorageCommitmentItems has a
        /// ReferencedSOPInstanceUID equal to instanceUID. It scans linearly and stops at the first
        /// match, and an empty list gives false.
        /// </summary>
        private bool FoundFileNameForFailedStorageCommitmentItem(DicomUID instanceUID)
        {
            bool found = false;
            if (FailedStorageCommitmentItems.Count > 0)
            {
                foreach (global::Dicom.Data.DcmItemSequenceItem item in FailedStorageCommitmentItems)
                {
                    if (item.Dataset.GetUID(DicomTags.ReferencedSOPInstanceUID).Equals(instanceUID))
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Re-enables the main window whenever the storing modal closes, whatever the store
        /// outcome.
        /// </summary>
        private void storingModal_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            System.Windows.Application.Current.MainWindow.IsEnabled = true;
        }
        /// <summary>
        /// Commands bound by the panel's views. Those with private setters can only be assigned
        /// within this class, while WebServiceLoginCancelCmd, TransferSessionsCmd and
        /// DeleteSessionCmd can also be replaced from outside.
        /// </summary>
        public ICommand AddNewPatientCmd { get; private set; }
        public ICommand CancelClosingAppCmd { get; private set; }
        public ICommand DiscontinueCmd { get; private set; }
        public ICommand EchoHL7Cmd { get; private set; }
        public ICommand EchoMppsCmd { get; private set; }
        public ICommand EchoStorageCmd { get; private set; }
        public ICommand EchoStorageCmmtCmd { get; private set; }
        public ICommand EchoWorklistCmd { get; private set; }
        public ICommand EchoQRCmd { get; private set; }
        public ICommand EndSessionAndCloseAppCmd { get; private set; }
        public ICommand DiscontinueAndCloseAppCmd { get; private set; }
        public ICommand EndSessionCmd { get; private set; }
        public ICommand NewPatientCancelCmd { get; private set; }
        public ICommand NewPatientCmd { get; private set; }
        public ICommand AnonymousPatientCmd { get; private set; }
        public ICommand WorklistSearchCmd { get; private set; }
        public ICommand WorklistSelectCmd { get; private set; }
        public ICommand WorklistClearCmd { get; private set; }
        public ICommand NewWorklistCancelCmd { get; private set; }
        public ICommand PatientSearchCmd { get; private set; }
        public ICommand PatientSelectCmd { get; private set; }
        public ICommand PatientClearCmd { get; private set; }
        public ICommand GenerateReportCmd { get; private set; }
        public ICommand CreateNewWorklistCmd { get; private set; }
        public ICommand WebServiceLoginCmd { get; private set; }
        public ICommand AnonymousLoginCmd { get; private set; }
        public ICommand WebServiceLoginCancelCmd { get; set; }
        public ICommand TransferSessionsCmd { get; set; }
        public ICommand DeleteSessionCmd { get; set; }
        public ICommand ShowWorkflowCmd { get; private set; }
        public ICommand HideWorkflowCmd { get; private set; }
        public ICommand StartECGCmd { get; private set; }
        public ICommand ECGManagerClosingCmd { get; private set; }
        public ICommand StartStethCmd { get; private set; }
        public ICommand CleanUICommand { get; private set; }
        public ICommand SetMainVideoSourceCommand { get; private set; }
        public ICommand AddVideoSourceCommand { get; private set; }
        public ICommand ClearVideoSourcesCommand { get; private set; }
        public ICommand WorkflowNextCommand { get; private set; }
        public ICommand WorkflowStartCommand { get; private set; }
        public ICommand WorkflowHideWindowCommand { get; private set; }
        public ICommand WorkflowShowWindowCommand { get; private set; }
        public ICommand WorkflowPatientSelectionCommand { get; private set; }
        public ICommand WorkflowWorklistSelectionCommand { get; private set; }
        public ICommand WorkflowVitalSignsCommand { get; private set; }
        public ICommand WorkflowImagingCommand { get; private set; }
        public ICommand WorkflowStartECGCommand { get; private set; }
        public ICommand WorkflowStethoscopeCommand { get; private set; }
        public ICommand WorkflowDictationCommand { get; private set; }
        public ICommand WorkflowSOAPCommand { get; private set; }
        public ICommand WorkflowGenerateReportCommand { get; private set; }
        public ICommand WorkflowDiscontinueWorklistCommand { get; private set; }
        public ICommand WorkflowEndSessionCommand { get; private set; }
        public ICommand SnapImageCmd { get; private set; }
        public ICommand SendVideoSourcesCmd { get; private set; }
        public ICommand CDUploadCommand { get; private set; }
        public ICommand SelectPreviousImageCommand { get; private set; }
        public ICommand SelectNextImageCommand { get; private set; }
        public ICommand ViewImageCommand { get; private set; }
        public ICommand DeleteImageCommand { get; private set; }
        public ICommand CVLAnonymousCmd { get; private set; }
        public ICommand ChangeMainVideoSourceCommand { get; private set; }
        public ICommand SetMainSourceK2rCommand { get; private set; }
        public ICommand SetMainSourceHD2Command { get; private set; }

        /// <summary>
        /// Setting this updates UseTLSColor first, which in turn updates TLSStatus. Listeners
        /// therefore receive TLSStatus, UseTLSColor and then UseTLS change notifications, in that
        /// order.
        /// </summary>
        public bool UseTLS
        {
            get { return _useTLS; }
            set
            {
                _useTLS = value;
                if (_useTLS)
                {
                    UseTLSColor = "Green";
                }
                else
                {
                    UseTLSColor = "Red";
                }
                NotifyPropertyChanged("UseTLS");
            }
        }

        /// <summary>
        /// The local AET, host and port properties store any value without validation and raise
        /// PropertyChanged with their own names so bound settings fields refresh; the endpoint
        /// groups below follow the same pattern.
        /// </summary>
        public string LocalAET
        {
            get { return _localAET; }
            set
            {
                _localAET = value;
                NotifyPropertyChanged("LocalAET");
            }
        }
        public string LocalHost
        {
            get { return _localHost; }
            set
            {
                _localHost = value;
                NotifyPropertyChanged("LocalHost");
            }
        }

        public int LocalPort
        {
            get { return _localPort; }
            set
            {
                _localPort = value;
                NotifyPropertyChanged("LocalPort");
            }
        }

        public string MppsAET
        {
            get { return _mppsAET; }
            set
            {
                _mppsAET = value;
                NotifyPropertyChanged("MppsAET");
            }
        }
        public string MppsEcho
        {
            get { return _mppsEcho; }
            set
            {
                _mppsEcho = value;
                NotifyPropertyChanged("MppsEcho");
            }
        }

        public string MppsHost
        {
            get { return _mppsHost; }
            set
            {
                _mppsHost = value;
                NotifyPropertyChanged("MppsHost");
            }
        }

        public int MppsPort
        {
            get { return _mppsPort; }
            set
            {
                _mppsPort = value;
                NotifyPropertyChanged("MppsPort");
            }
        }

        /// <summary>
        /// Modality worklist endpoint settings, stored and announced like the local settings.
        /// </summary>
        public string MwlAET
        {
            get { return _mwlAET; }
            set
            {
                _mwlAET = value;
                NotifyPropertyChanged("MwlAET");
            }
        }
        public string MwlEcho
        {
            get { return _mwlEcho; }
            set
            {
                _mwlEcho = value;
                NotifyPropertyChanged("MwlEcho");
            }
        }

        public string MwlHost
        {
            get { return _mwlHost; }
            set
            {
                _mwlHost = value;
                NotifyPropertyChanged("MwlHost");
            }
        }

        public int MwlPort
        {
            get { return _mwlPort; }
            set
            {
                _mwlPort = value;
                NotifyPropertyChanged("MwlPort");
            }
        }

        /// <summary>
        /// Query/retrieve endpoint settings, which QRConfigured checks together.
        /// </summary>
        public string QRAET
        {
            get { return _qrAET; }
            set
            {
                _qrAET = value;
                NotifyPropertyChanged("QRAET");
            }
        }
        public string QREcho
        {
            get { return _qrEcho; }
            set
            {
                _qrEcho = value;
                NotifyPropertyChanged("QREcho");
            }
        }
        public string QRHost
        {
            get { return _qrHost; }
            set
            {
                _qrHost = value;
                NotifyPropertyChanged("QRHost");
            }
        }
        public int QRPort
        {
            get { return _qrPort; }
            set
            {
                _qrPort = value;
                NotifyPropertyChanged("QRPort");
            }
        }
        /// <summary>
        /// Query/retrieve counts as configured only in PACSOnlyMode with a non-empty AET and host
        /// and a non-zero port. For example, QRPort 0 gives false even when the AET and host are
        /// filled in.
        /// </summary>
        public bool QRConfigured()
        {
            return (PACSOnlyMode && !string.IsNullOrEmpty(QRAET) && !string.IsNullOrEmpty(QRHost) && (QRPort != 0));
        }
        /// <summary>
        /// StorageAET, StorageHost and StoragePort are the target of every C-STORE in StoreFiles,
        /// including all retries.
        /// </summary>
        public string StorageAET
        {
            get { return _storageAET; }
            set
            {
                _storageAET = value;
                NotifyPropertyChanged("StorageAET");
            }
        }
        public string StorageEcho
        {
            get { return _storageEcho; }
            set
            {
                _storageEcho = value;
                NotifyPropertyChanged("StorageEcho");
            }
        }
        /// <summary>
        /// In WebServicesMode a new storage host is pushed to the web-service configuration before
        /// listeners are notified. This happens on every assignment, including one that repeats the
        /// same value.
        /// </summary>
        public string StorageHost
        {
            get { return _storageHost; }
            set
            {
                _storageHost = value;
                if (WebServicesMode)
                {
                    WSRInterface.Instance.UpdateWebServiceConfig();
                }
                NotifyPropertyChanged("StorageHost");
            }
        }

        public int StoragePort
        {
            get { return _storagePort; }
            set
            {
                _storagePort = value;
                NotifyPropertyChanged("StoragePort");
            }
        }
        /// <summary>
        /// This commitment endpoint is used only when UseSeparateStorageCmmt is true; otherwise
        /// StoreFiles uses the storage AET, host and port.
        /// </summary>
        public string StorageCmmtAET
        {
            get { return _storageCmmtAET; }
            set
            {
                _storageCmmtAET = value;
                NotifyPropertyChanged("StorageCmmtAET");
            }
        }
        public string StorageCmmtEcho
        {
            get { return _storageCmmtEcho; }
            set
            {
                _storageCmmtEcho = value;
                NotifyPropertyChanged("StorageCmmtEcho");
            }
        }
        public string StorageCmmtHost
        {
            get { return _storageCmmtHost; }
            set
            {
                _storageCmmtHost = value;
                NotifyPropertyChanged("StorageCmmtHost");
            }
        }

        public int StorageCmmtPort
        {
            get { return _storageCmmtPort; }
            set
            {
                _storageCmmtPort = value;
                NotifyPropertyChanged("StorageCmmtPort");
            }
        }
        /// <summary>
        /// The setter stores any value; StoreFiles clamps it to 0 through 10 when an upload starts
        /// and writes the clamped value back through this setter.
        /// </summary>
        public int NumberOfRetrials
        {
            get { return _numberOfRetrials; }
            set
            {
                _numberOfRetrials = value;
                NotifyPropertyChanged("NumberOfRetrials");
            }
        }

        /// <summary>
        /// Stored unchanged here; StoreFiles pulls it into MINIMUM_INTERVAL to MAXIMUM_INTERVAL
        /// before an upload.
        /// </summary>
        public int RetryIntervals
        {
            get { return _retryIntervals; }
            set
            {
                _retryIntervals = value;
                NotifyPropertyChanged("RetryIntervals");
            }
        }
        /// <summary>
        /// Raises no PropertyChanged; HandleUploadSpeedCHange sets it to 300 or 80 depending on
        /// UploadSpeed.
        /// </summary>
        public int VerifyTimeout
        {
            get { return verifyTimeout; }
            set
            {
                verifyTimeout = value;
            }
        }
        /// <summary>
        /// Gates storage commitment in StoreFiles together with IsNotVistA and
        /// StorageCommitmentEnabled.
        /// </summary>
        public bool UseSharedAETStorageCmmt
        {
            get { return _useSharedAETStorageCmmt; }
            set
            {
                _useSharedAETStorageCmmt = value;
                NotifyPropertyChanged("UseSharedAETStorageCmmt");
            }
        }
        /// <summary>
        /// When true, commitment requests go to StorageCmmtAET, StorageCmmtHost and StorageCmmtPort
        /// instead of the storage endpoint.
        /// </summary>
        public bool UseSeparateStorageCmmt
        {
            get { return _useSeparateStorageCmmt; }
            set
            {
                _useSeparateStorageCmmt = value;
                NotifyPropertyChanged("UseSeparateStorageCmmt");
            }
        }
        /// <summary>
        /// The new speed is applied to UploadSpeedText and VerifyTimeout before UploadSpeed itself
        /// is announced, so a listener reacting to UploadSpeed already sees the matching text and
        /// timeout.
        /// </summary>
        public int UploadSpeed
        {
            get { return uploadSpeed; }
            set
            {
                uploadSpeed = value;
                HandleUploadSpeedCHange(uploadSpeed);
                NotifyPropertyChanged("UploadSpeed");
            }
        }
        public string UploadSpeedText
        {
            get { return uploadSpeedText; }
            set
            {
                uploadSpeedText = value;
                NotifyPropertyChanged("UploadSpeedText");
            }
        }

        /// <summary>
        /// Maps speeds 0, 1 and 2 to the localized Slow, Moderate and Normal texts under the
        /// CapSure2:Translations keys, with VerifyTimeout set to 300, 300 and 80. Any other value
        /// changes neither the text nor the timeout.
        /// </summary>
        private void HandleUploadSpeedCHange(int uploadSpeed)
        {
            LocExtension locExtension = new LocExtension();
            string verySlow, moderate, normal;
            switch (uploadSpeed)
            {
                case 0:
                    locExtension = new LocExtension("CapSure2:Translations:Upload_Speed_Slow");
                    locExtension.ResolveLocalizedValue(out verySlow);
                    UploadSpeedText = verySlow;
                    VerifyTimeout = 300;
                    break;
                case 1:
                    locExtension = new LocExtension("CapSure2:Translations:Upload_Speed_Moderate");
                    locExtension.ResolveLocalizedValue(out moderate);
                    UploadSpeedText = moderate;
                    VerifyTimeout = 300;
                    break;
                case 2:
                    locExtension = new LocExtension("CapSure2:Translations:Upload_Speed_Normal");
                    locExtension.ResolveLocalizedValue(out normal);
                    UploadSpeedText = normal;
                    VerifyTimeout = 80;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Asks the module registered as "CapSure2.Dicom" to persist its settings. Nothing happens
        /// when no such module is found or it does not implement IDicomPatient.
        /// </summary>
        public void SaveSettings()
        {
            // save parameters that may have been modified
            IDicomPatient dicomModule = Core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
            if (dicomModule != null)
            {
                dicomModule.SaveSettings();
            }
        }

        /// <summary>
        /// The store folder properties raise no PropertyChanged, so bound views do not refresh when
        /// they change.
        /// </summary>
        public string RootStoreFolder
        {
            get { return _rootStoreFolder; }
            set
            {
                _rootStoreFolder = value;
            }
        }

        public string BackupStoreFolder
        {
            get { return _backupStoreFolder; }
            set
            {
                _backupStoreFolder = value;
            }
        }

        public bool UseBackupStore
        {
            get { return _useBackupStore; }
            set
            {
                _useBackupStore = value;
            }
        }

        #region Local Methods 
        /// <summary>
        /// Sets or clears the file's read-only attribute through FileInfo, so the file must already
        /// exist.
        /// </summary>
        void SetFileReadAccess(string FileName, bool SetReadOnly)
        {
            FileInfo fInfo = new FileInfo(FileName);
            fInfo.IsReadOnly = SetReadOnly;
        }
        /// <summary>
        /// Reads the file's read-only attribute through FileInfo.
        /// </summary>
        bool IsFileReadOnly(string FileName)
        {
            FileInfo fInfo = new FileInfo(FileName);
            return fInfo.IsReadOnly;
        }
        #endregion

        public string TLSStatus
        {
            get { return _tlsStatus; }
            set
            {
                _tlsStatus = value;
                NotifyPropertyChanged("TLSStatus");
            }
        }

        /// <summary>
        /// The value must not be null, because Equals is called on it. TLSStatus becomes empty only
        /// for "Red" with ShowStatuses off; "Green", or "Red" with ShowStatuses on, gives "TLS,".
        /// </summary>
        public string UseTLSColor
        {
            get { return _useTLSColor; }
            set
            {
                _useTLSColor = value;
                if (_useTLSColor.Equals("Red") && !ShowStatuses)
                {
                    TLSStatus = "";
                }
                else
                {
                    TLSStatus = "TLS,";
                }
                NotifyPropertyChanged("UseTLSColor");
            }
        }

        public string AETStatus
        {
            get { return _aetStatus; }
            set
            {
                _aetStatus = value;
                NotifyPropertyChanged("AETStatus");
            }
        }
        /// <summary>
        /// HL7 settings follow the same store-and-notify pattern, and unlike StorageHost the
        /// HL7Host setter has no web-service side effect.
        /// </summary>
        public string HL7Echo
        {
            get { return _HL7Echo; }
            set
            {
                _HL7Echo = value;
                NotifyPropertyChanged("HL7Echo");
            }
        }
        public string HL7Host
        {
            get { return _hl7Host; }
            set
            {
                _hl7Host = value;
                NotifyPropertyChanged("HL7Host");
            }

        }

    }
}
