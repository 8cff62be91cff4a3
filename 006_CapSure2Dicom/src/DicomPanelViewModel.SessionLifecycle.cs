/*
 * Ends acquisition sessions, resets the panel for the next one, and probes the DICOM services the
 * panel depends on. Both end-of-session paths follow the same steps: they send the MPPS N-SET
 * through SendNSET, queue storage of the outgoing session on the current dispatcher when
 * ConnectionToPACS is set, and then call PrepareNewSession. PrepareNewSession swaps in a fresh
 * ActiveSession and calls CleanSession to reset worklist, patient, SOAP and workflow-selection
 * state. TestServicesAvailability refreshes the ConnectionToMWL, ConnectionToPACS,
 * ConnectionToMPPS, ConnectionToQR and StorageCommitmentEnabled flags with C-ECHO and a
 * storage-commitment probe. Those flags decide whether the end-session paths store files or ask
 * the user about settings.
 */
namespace CapSure2.Dicom
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    using Core.BusinessTask.Implementation;
    using Core.ChartData.DataRepository.Domain;
    using Core.ChartData.DataRepository.Repository;
    using Core.UserInterface;
    using Core.WelchAllynService;
    using Core.WelchAllynService.Interfaces;
    using Core.WelchAllynService.Model;

    using DicomLib;
    using DicomLib.ModalityPerformedProcedureStep;

    using global::Dicom.Data;
    using global::Dicom.Network;
    using global::Dicom.Network.Client;

    using NewPatient;

    using Reporting;

    using SessionItemGen;

    /// <summary>
    /// Defines the DicomPanelViewModel class.
    /// </summary>
    public partial class DicomPanelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Tests whether the worklist server accepts the local and the worklist AE titles.
        /// </summary>
        /// <returns><c>true</c> if the AE titles were accepted; otherwise, <c>false</c>.</returns>
        public bool TestValidityOfLocalAndDicomAET()
        {
            // Starts false, so an exception caught by the outer handler makes the method report
            // the titles as not accepted.
            bool aetValid = false;
            CFindClient findClient = new CFindClient();

            try
            {
                findClient.CalledAE = this.MwlAET;
                findClient.CallingAE = this.LocalAET;
                findClient.FindSopClassUID = DicomUID.ModalityWorklistInformationModelFIND;

                // A query that matches no patient, only the answer status matters
                WorklistQueryRequest testRequest = new WorklistQueryRequest();
                // Works on a clone of the worklist dataset, so setting the test modality and
                // patient ID does not change the query the user has built.
                testRequest.Dataset = this.WorklistRequest.Dataset.Clone();
                testRequest.Modality = Modalities.OT;
                testRequest.PatientID = "@@@@@@@@@@@";
                findClient.FindQueries.Enqueue(testRequest.Dataset);

                if (this.UseTLS)
                {
                    findClient.Connect(this.MwlHost, this.MwlPort, DcmSocketType.TLS);
                }
                else
                {
                    findClient.Connect(this.MwlHost, this.MwlPort, DcmSocketType.TCP);
                }

                // Blocks until the client finishes the association, so currentStatus,
                // ClosedOnError and ErrorMessage below describe the completed query.
                findClient.Wait();

                try
                {
                    // Only an explicit Failure status counts as rejection, and it also sets
                    // ShowStatuses and a localized AETStatus; a null status or any other state
                    // sets aetValid to true.
                    if (findClient.currentStatus != null && findClient.currentStatus.State == DcmState.Failure)
                    {
                        this.AETStatus = CapSure2.Core.Utilities.Instance.Localize("AET_configuration_error");
                        this.Logger.Error("Error: " + findClient.currentStatus.ErrorComment);
                        this.ShowStatuses = true;
                    }
                    else
                    {
                        this.AETStatus = string.Empty;
                        aetValid = true;
                    }
                }
                catch
                {
                    // If reading the status throws, AETStatus is cleared and the titles are
                    // reported as accepted.
                    this.AETStatus = string.Empty;
                    aetValid = true;
                }

                // These two checks only write to the log; they do not change the returned value.
                if (findClient.ClosedOnError)
                {
                    this.Logger.Error("DPVM->TestValidityOfLocalAndDicomAET: Closed On Error");
                }

                if (findClient.ErrorMessage != "No error")
                {
                    this.Logger.Info("Search finished with status: " + findClient.ErrorMessage);
                }
            }
            catch (Exception e)
            {
                this.Logger.Error("DPVM->TestValidityOfLocalAndDicomAET: Failed patient search: " + e.Message);
            }
            finally
            {
                // The client is closed whether the query succeeded, failed or threw, unless it has
                // already closed itself.
                if (!findClient.IsClosed)
                {
                    findClient.Close();
                }
            }

            return aetValid;
        }

        /// <summary>
        /// Ends the session when the user ends it and sends its files to PACS.
        /// </summary>
        public void EndSessionOnEndSession()
        {
            // The N-SET goes out before PrepareNewSession replaces ActiveSession and CleanSession
            // nulls CurrentWorklist, because SendNSET reads both to build the MPPS dataset.
            this.SendNSET(false);
            this.CurrentPatient = null;

            if (!this.NoPACSMode)
            {
                // This early return also skips PrepareNewSession, the workflow-window reset and
                // the camera unfreeze, so the panel keeps its current state.
                if (this.SessionManager == null || this.SessionManager.ActiveSession == null)
                {
                    return;
                }

                // The outgoing session is kept in a local because PrepareNewSession, further down,
                // replaces ActiveSession before the queued storage runs; the lambda must store
                // this session, not the new empty one.
                var sessionToStore = this.SessionManager.ActiveSession;
                this.UpdateStorageStatuses();

                if (this.ConnectionToPACS)
                {
                    // BeginInvoke at Background priority only queues the work on the calling
                    // thread's dispatcher, so the panel reset below completes first and the file
                    // transfer runs later.
                    Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                    dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                Logger.Info("Before calling StoreFile in EndSessionOnEndSession");
                                StoreFiles(sessionToStore);
                                Logger.Info("After calling StoreFile in EndSessionOnEndSession");
                            }), DispatcherPriority.Background, null);
                }
                else if (Utility.ShowMessageBoxWithResult(
                             CapSure2.Core.Utilities.Instance.Localize("Connection_to_storage_failed") + " " + CapSure2.Core.Utilities.Instance.Localize("Do_you_want_to_change_your_settings_and_try_again"),
                             "Capsure2",
                             MessageBoxButton.YesNo,
                             MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    // A Yes answer records the failed transfer in StoreFailed; with No nothing is
                    // stored here, and in both cases the session is still reset below.
                    this.StoreFailed = true;
                }
            }

            // Runs in no-PACS mode too, so ending a session without PACS still replaces the
            // session and clears the workflow window.
            this.PrepareNewSession();
            this.ClearWorkflowManagementWindow();
            Dicom.acqusition.UnfreezeCameraOnSessionEnd();
            this.C2CVLState = ZalsaNex.C2StatesEnum.READY;
            this.Logger.Info("Finish EndSessionOnEndSession");
        }

        /// <summary>
        /// Ends the session when another patient or worklist is selected and sends its files to PACS.
        /// </summary>
        public void EndSessionOnSelect()
        {
            // Unlike EndSessionOnEndSession, this check applies in every mode, and returning skips
            // PrepareNewSession, so the current state is left untouched.
            if (this.SessionManager == null || this.SessionManager.ActiveSession == null)
            {
                return;
            }

            var sessionToStore = this.SessionManager.ActiveSession;

            // A session with no files on disk is neither reported nor stored: for example,
            // selecting another worklist right after starting a session with nothing captured
            // skips the N-SET and the PACS transfer and goes straight to the reset.
            if (this.SessionManager.GetAnySessionFiles(sessionToStore.FolderName).Count > 0)
            {
                this.SendNSET(false);
                this.UpdateStorageStatuses();

                if (this.ConnectionToPACS)
                {
                    Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                    dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                // Stores the session captured above, not the new one that
                                // PrepareNewSession creates before this queued action runs.
                                StoreFiles(sessionToStore);
                            }), DispatcherPriority.Background, null);
                }
                else if (Utility.ShowMessageBoxWithResult(
                             CapSure2.Core.Utilities.Instance.Localize("Connection_to_storage_failed") + " " + CapSure2.Core.Utilities.Instance.Localize("Do_you_want_to_change_your_settings_and_try_again"),
                             "Capsure2",
                             MessageBoxButton.YesNo,
                             MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    this.StoreFailed = true;
                }
            }

            if (this.IsSessionInProgress)
            {
                this.IsSessionInProgress = false;
            }

            // This path resets the session and the C2 state but, unlike EndSessionOnEndSession,
            // leaves the workflow window and the camera as they are.
            this.PrepareNewSession();
            this.C2CVLState = ZalsaNex.C2StatesEnum.READY;
        }

        /// <summary>
        /// Tests the available services.
        /// </summary>
        /// <param name="state">The state.</param>
        public void TestServicesAvailability(Object state)
        {
            // In no-PACS mode nothing is probed, so every connection flag keeps its previous
            // value.
            if (NoPACSMode)
            {
                return;
            }

            // While the inStorageCommitTest flag is set, a call only logs the overrun and returns
            // without probing anything.
            if (inStorageCommitTest)
            {
                Logger.Debug("TestStorage commit overrun.");
                return;
            }

            // set lock
            inStorageCommitTest = true;

            // save the video source state for logic in the status bar
            this._videoSourceConnected = this.VideoSourcesAvailable();

            if (Utility.IsNetworkAvailable())
            {
                try
                {
                    // A service is probed only when its host and AET are non-empty and its port is
                    // not negative; a port of 0 passes this check. When the check fails, the
                    // service's flag is set to false.
                    if (!string.IsNullOrEmpty(this.MwlHost) && this.MwlPort >= 0 && !string.IsNullOrEmpty(this.MwlAET))
                    {
                        this.ConnectionToMWL = CEcho.DoEchoAET(this.MwlHost, this.MwlPort, this.LocalAET, this.MwlAET, this.Logger, this);
                        
                        // A successful echo is followed by a real worklist C-FIND, which checks
                        // that the AE titles are accepted and updates AETStatus.
                        if (this.ConnectionToMWL)
                        {
                            this.TestValidityOfLocalAndDicomAET();
                        }
                        else
                        {
                            this.ShowConfigTab(1);
                        }
                    }
                    else
                    {
                        this.ConnectionToMWL = false;
                    }

                    if (!string.IsNullOrEmpty(this.StorageHost) && this.StoragePort >= 0 && !string.IsNullOrEmpty(this.StorageAET))
                    {
                        this.ConnectionToPACS = CEcho.DoEchoAET(this.StorageHost, this.StoragePort, this.LocalAET, this.StorageAET, this.Logger, this);
                    }
                    else
                    {
                        this.ConnectionToPACS = false;
                    }

                    if (!string.IsNullOrEmpty(this.MppsHost) && this.MppsPort >= 0 && !string.IsNullOrEmpty(this.MppsAET))
                    {
                        this.ConnectionToMPPS = CEcho.DoEchoAET(this.MppsHost, this.MppsPort, this.LocalAET, this.MppsAET, this.Logger, this);
                    }
                    else
                    {
                        this.ConnectionToMPPS = false;
                    }

                    if (!string.IsNullOrEmpty(this.QRHost) && this.QRPort >= 0 && !string.IsNullOrEmpty(this.QRAET))
                    {
                        this.ConnectionToQR = CEcho.DoEchoAET(this.QRHost, this.QRPort, this.LocalAET, this.QRAET, this.Logger, this);
                    }
                    else
                    {
                        this.ConnectionToQR = false;
                    }

                    // HL7 and storage commitment are checked only when IsNotVistA is set;
                    // otherwise HL7Available and StorageCommitmentEnabled keep their previous
                    // values.
                    if (this.IsNotVistA)
                    {
                        // test the availability of the HL7 server
                        HL7Interface.Instance.HL7Available = HL7Interface.Instance.Check4HL7Availability();

                        // When PACS did not answer the echo above, StorageCommitmentEnabled is not
                        // updated at all.
                        if (this.ConnectionToPACS) // Perform Storage Commitment Test if we can go to PACS
                        {
                            // With a separate commitment server, a C-ECHO to that server decides
                            // the flag and no commitment request is sent.
                            if (this.UseSeparateStorageCmmt)
                            {
                                if (!string.IsNullOrEmpty(this.StorageCmmtHost) && this.StorageCmmtPort >= 0 && !string.IsNullOrEmpty(this.StorageCmmtAET))
                                {
                                    this.StorageCommitmentEnabled = CEcho.DoEchoAET(this.StorageCmmtHost, this.StorageCmmtPort, this.LocalAET, this.StorageCmmtAET, this.Logger, this);
                                }
                                else
                                {
                                    this.StorageCommitmentEnabled = false;
                                }
                            }
                            else if (this.UseSharedAETStorageCmmt)
                            {
                                // The shared storage AET is probed with a single pair that uses
                                // the Secondary Capture SOP class UID for both key and value.
                                // Commitment counts as enabled when any affected instance comes
                                // back from the archive. A failed request returns the probe's own
                                // reference, which the client never passes on from a report.
                                Dictionary<DicomUID, DicomUID> sopPair = new Dictionary<DicomUID, DicomUID>();
                                DicomUID transferSyntax = DicomUID.SecondaryCaptureImageStorage;
                                DicomUID sopClass = DicomUID.SecondaryCaptureImageStorage;
                                sopPair.Add(sopClass, transferSyntax);
                                List<DcmItemSequenceItem> affectedInstances = new List<DcmItemSequenceItem>();
                                affectedInstances = StorageCommitment.DoStoreCommit(this.StorageHost, this.StoragePort, this.LocalAET, this.StorageAET, sopPair, this.Logger, this);
                                this.StorageCommitmentEnabled = affectedInstances.Count > 0 && !sopClass.Equals(affectedInstances[0].Dataset.GetUID(DicomTags.ReferencedSOPInstanceUID));
                            }
                            else
                            {
                                this.StorageCommitmentEnabled = false;
                            }
                        }
                    }

                    // only need to test if we are not transmitting
                    if (!this.StoreInProgress)
                    {
                        // PacsTransferAvailable is left alone during a transfer. Otherwise it
                        // needs PACS reachable, DiscontinueEnabled false and at least one entry in
                        // SessionList; for example, two listed sessions with PACS up and
                        // discontinue disabled give true.
                        this.PacsTransferAvailable = this.ConnectionToPACS && !this.DiscontinueEnabled && this.SessionList.Count > 0;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from any probe are logged and swallowed, so flags set before the
                    // failure keep their new values and the later ones keep their old values.
                    if (this.Logger != null)
                    {
                        this.Logger.Error("DPVM->TestServicesAvailability:  Exception: " + e.ToString() + "\n" + e.StackTrace);
                    }
                }
            }
            else
            {
                // With no network every service flag is cleared at once, and both the PACS status
                // text and AETStatus show the localized no-network message, with the PACS status
                // in red.
                HL7Interface.Instance.HL7Available = HL7Interface.HL7Versions.NA;
                this.PACSConnectionStatus = CapSure2.Core.Utilities.Instance.Localize("No_Network_Connection");
                this.PACSFontColor = "Red";
                this.StorageCommitmentEnabled = false;
                this.PacsTransferAvailable = false;
                this.ConnectionToPACS = false;
                this.ConnectionToMWL = false;
                this.ConnectionToMPPS = false;
                this.ConnectionToQR = false;
                this.AETStatus = CapSure2.Core.Utilities.Instance.Localize("No_Network_Connection");
            }

            // release lock
            inStorageCommitTest = false;
        }

        /// <summary>
        /// Cleans the session.
        /// </summary>
        private void CleanSession()
        {
            // Vitals are cleared only when a vitals service is present.
            if (this.VitalsService != null)
            {
                this.VitalsService.ClearVitalsValues();
            }

            // Resets the worklist query to a fresh dataset and blanks its search fields before the
            // selection state is cleared.
            this.ClearAllWorklistTextBoxes();
            this.CurrentWorklist = null;
            this.WorklistSelect = false;
            this.WorklistSelected = false;
            this.SessionEnded = false;
            this.DiscontinueEnabled = false;
            this.ClearEnabled = true;
            this.PatientAdded = false;
            this.WorklistResponses.Clear();
            this.generatedWorklistNewPatient = null;

            // Patient fields are cleared only when no patient is current. EndSessionOnEndSession
            // nulls CurrentPatient first, so its reset clears them, while EndSessionOnSelect
            // leaves a selected patient in place.
            if (this.CurrentPatient == null)
            {
                this.PatientClear(null); // if selected use that information, otherwise leave the same
                this.PatientSelected = false;
            }

            // Refresh Soap Reports
            this.SOAPSubjective = string.Empty;
            this.SOAPObjective = string.Empty;
            this.SOAPAssessment = string.Empty;
            this.SOAPPlan = string.Empty;
            this.ReportGenerated = false;

            this.ClearAllNewWorklistTextBoxes();

            // HIS
            if (this.IsNotVistA) // In Mode 2, every location is allowed to do modality imaging. 
            {
                // Patient selection is enabled in every non-VistA case except PACS-only mode
                // without a configured Q/R service; under VistA it is disabled.
                if (this.WebServicesMode)
                {
                    this.WFPatientSelectionCB = true; // Mode 3
                }
                else
                {
                    if (this.PACSOnlyMode) // Mode 4
                    {
                        if (this.QRConfigured()) // PACS with Q/R query is an exception
                        {
                            this.WFPatientSelectionCB = true;
                        }
                        else
                        {
                            this.WFPatientSelectionCB = false;  // In PACS mode, user ontains the patints from PACS DB
                        }
                    }
                    else
                    {
                        this.WFPatientSelectionCB = true; // Mode 2
                    }
                }
            }
            else
            {
                this.WFPatientSelectionCB = false; // VistA
            }

            // Worklist selection is re-enabled whatever the mode.
            this.WFWorklistSelctionCB = true;

            // The bottom panel is reopened only when a user interface is attached.
            if (this.UserInterface != null)
            {
                this.UserInterface.BottomPanelOpen(true);
            }
        }

        /// <summary>
        /// Clears the workflow management window.
        /// </summary>
        private void ClearWorkflowManagementWindow()
        {
            //// Clear workflow checkmarks
            this.CKPatientSelection = Visibility.Hidden;
            this.CKWorklistSelection = Visibility.Hidden;
            this.CKVitalSigns = Visibility.Hidden;
            this.CKImaging = Visibility.Hidden;
            this.CKEKG = Visibility.Hidden;
            this.CKStethoscope = Visibility.Hidden;
            this.CKDictation = Visibility.Hidden;
            this.CKSOAPReport = Visibility.Hidden;
            this.CKGenerateReport = Visibility.Hidden;
            // Both workflow labels show the localized Not_Selected text in parentheses until a new
            // patient and session are chosen.
            this.WFPatientName = "(" + Utility.Localize("Not_Selected") + ")";
            this.WFSessionName = "(" + Utility.Localize("Not_Selected") + ")";

            //// Disable Discontinue and End session buttons
            wfManagement.btnDiscontinue.IsEnabled = false;
            // Discontinue and End Session are disabled both on the workflow window and through the
            // user interface, so both views agree.
            wfManagement.btnEndSession.IsEnabled = false;
            Instance.UserInterface.DiscontinueButtonEnabled(false);
            Instance.UserInterface.EndSessionButtonEnabled(false);

            // Leaves Start visible and btnNext collapsed, while the separate Next element stays
            // visible.
            wfManagement.btnStart.Visibility = Visibility.Visible;
            wfManagement.btnNext.Visibility = Visibility.Collapsed;
            wfManagement.Next.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clears all worklist text boxes.
        /// </summary>
        public void ClearAllWorklistTextBoxes()
        {
            // A fresh dataset from WorklistQueryModel replaces the previous query before the
            // patient name, patient ID and accession number are blanked and the dates are passed
            // through ResetSearchDates.
            WorklistRequest.Dataset = WorklistQueryModel.NewDataset();

            WorklistRequest.PatientsName = string.Empty;
            WorklistRequest.PatientID = string.Empty;
            WorklistRequest.AccessionNumber = string.Empty;

            this.ResetSearchDates();
        }

        /// <summary>
        /// Clears all patient text boxes.
        /// </summary>
        private void ClearAllPatientTextBoxes()
        {
            this.WFNewPatientLastName = string.Empty;
            this.WFNewPatientFirstName = string.Empty;
            this.WFNewPatientID = string.Empty;
        }

        /// <summary>
        /// Clears all new worklist text boxes.
        /// </summary>
        private void ClearAllNewWorklistTextBoxes()
        {
            this.NewWorklistProcedureStepDescription = string.Empty;
            this.NewWorklistSPSModality = string.Empty;
            // The new worklist start date defaults to the current moment, while the start time is
            // left blank.
            this.NewWorklistStartDate = DateTime.Now;
            this.NewWorklistStartTime = string.Empty;
        }

        /// <summary>
        /// Resets the date of search.
        /// </summary>
        public void ResetSearchDates()
        {
            // Each date bound is assigned its own current value, so the values do not change and
            // any effect comes from the property setters.
            this.WorklistRequest.StudyDateFrom = this.WorklistRequest.StudyDateFrom;
            this.WorklistRequest.StudyDateTo = this.WorklistRequest.StudyDateTo;
        }

        /// <summary>
        /// Clears the new patient form.
        /// </summary>
        private void ClearNewPatientForm()
        {
            this.NewPatientFirstName = string.Empty;
            this.NewPatientLastName = string.Empty;
            this.NewPatientID = string.Empty;
            // The non-string fields get fixed defaults instead of empty values: gender O, date of
            // birth now, and blood type and Rh Unknown.
            this.NewPatientGender = SEX.O;
            this.NewPatientDOB = DateTime.Now;
            this.NewPatientAddressLine1 = string.Empty;
            this.NewPatientAddressLine2 = string.Empty;
            this.NewPatientCityName = string.Empty;
            this.NewPatientStateName = string.Empty;
            this.NewPatientZipCode = string.Empty;
            this.NewPatientCountryName = string.Empty;
            this.NewPatientPhoneNumber = string.Empty;
            this.NewPatientEmail = string.Empty;
            this.NewPatientHeight = string.Empty;
            this.NewPatientWeight = string.Empty;
            this.NewPatientBloodType = BLOOD_TYPE.Unknown;
            this.NewPatientBloodRh = RH.Unknown;
            this.NewPatientOtherID = string.Empty;
            this.KnownAllergies = string.Empty;
            this.Alerts = string.Empty;
            // An existing physician collection is cleared in place, so anything holding that
            // reference sees an empty list; a new collection is created only when none exists.
            if (this.AuthorizedPhysicians == null)
            {
                this.AuthorizedPhysicians = new ObservableCollection<string>();
            }
            else
            {
                this.AuthorizedPhysicians.Clear();
            }

        }

        /// <summary>
        /// Prepares the new session.
        /// </summary>
        private void PrepareNewSession()
        {
            // The new session replaces ActiveSession before CleanSession runs; a caller that still
            // needs the old session must capture it first, as both end-session methods do.
            this.SessionManager.ActiveSession = this.SessionManager.CreateSession();
            this.CleanSession();

            this.IsSessionInProgress = false;
            // Storage-commitment pairs start empty for each new session.
            this.StorageCommitmentSopPairs = new Dictionary<DicomUID, DicomUID>();

            // Dispatcher.Invoke waits for completion, so the skin's title bar and end-session
            // button are reset on the skin's dispatcher before this method returns.
            Instance.UserInterface.ActiveSkin.Dispatcher.Invoke(
                new Action(
                    () =>
                    {
                        UserInterface.ActiveSkin.EndSessionButtonText = "0";
                        UserInterface.ActiveSkin.EndSessionButtonVisibility = Visibility.Collapsed;
                        UserInterface.ActiveSkin.TitleBar2Text = string.Empty;
                        UserInterface.ActiveSkin.TitleBar2Visibility = Visibility.Collapsed;

                    }), DispatcherPriority.Background, null);
        }

        /// <summary>
        /// Sends the N set.
        /// </summary>
        /// <param name="discontinueWorklist">if set to <c>true</c> [discontinue worklist].</param>
        private void SendNSET(bool discontinueWorklist)
        {
            // All sessions have an MPPS. Even if this wil enter the DICOM dir.
            bool mppsAvailable;
            // The MPPS server is echoed on every call, so ConnectionToMPPS is refreshed here as
            // well as in TestServicesAvailability.
            if (!string.IsNullOrEmpty(this.MppsHost) && this.MppsPort >= 0 && !string.IsNullOrEmpty(this.MppsAET))
            {
                this.ConnectionToMPPS = CEcho.DoEchoAET(this.MppsHost, this.MppsPort, this.LocalAET, this.MppsAET, this.Logger, this);
                mppsAvailable = this.ConnectionToMPPS;
            }
            else
            {
                mppsAvailable = false;
                this.ConnectionToMPPS = false;
            }

            // When MPPS cannot be reached, the pending affected-instance reference is cleared and
            // no N-SET is sent, so a later call will not send it either.
            if (!mppsAvailable)
            {
                DicomItem.AffectedInstanceMPPS = null;
                return;
            }

            // Nothing is sent when no MPPS instance is pending.
            if (DicomItem.AffectedInstanceMPPS != null)
            {
                var sess = this.SessionManager.ActiveSession;
                DcmDataset mpps = null;

                var status = MPPSStatus.COMPLETED;
                // Discontinuing marks the step DISCONTINUED and deletes the session before the
                // dataset is built; the local sess reference still supplies the study UID and the
                // previous modality.
                if (discontinueWorklist)
                {
                    status = MPPSStatus.DISCONTINUED;
                    this.SessionManager.DeleteSession(sess);
                }

                mpps = DicomItem.GenerateMPPSDataset(status, DateTime.Now, sess, DicomUID.Lookup(sess.StudyUID), this.CurrentWorklist, sess.PreviousModality);

                MPPS.DoMPPS(Instance.MppsHost, Instance.MppsPort, Instance.LocalAET, Instance.MppsAET, DicomItem.AffectedInstanceMPPS, status, mpps, this.Logger, Instance);

                // The reference is cleared after the send, so this method reports each pending
                // step at most once.
                DicomItem.AffectedInstanceMPPS = null;
            }
        }
    }
}
