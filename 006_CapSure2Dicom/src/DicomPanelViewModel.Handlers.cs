using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CapSure2.Core.Dicom.Interfaces;
using CapSure2.Core.Session.Service;
using CapSure2.Dicom.NewPatient;
using Dicom;
using Dicom.Data;
using ZalsaNex;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Command handlers and helpers of the panel view model that the other slices, the windows
    /// and ClientConnection call.
    /// </summary>
    public partial class DicomPanelViewModel
    {
        // Video sources named by the CVL link (addvideosource / clearvideosources).
        private readonly List<string> _videoSources = new List<string>();

        #region workflow
        /// <summary>
        /// Restores the workflow steps to the ones chosen in the setup (the saved check boxes).
        /// </summary>
        public void ResetWorkflowButtons()
        {
            WFPatientSelection = WFPatientSelectionCB ? Visibility.Visible : Visibility.Collapsed;
            WFWorklistSelection = WFWorklistSelctionCB ? Visibility.Visible : Visibility.Collapsed;
            WFVitalSigns = WFVitalSignsCB ? Visibility.Visible : Visibility.Collapsed;
            WFImaging = WFImagingCB ? Visibility.Visible : Visibility.Collapsed;
            WFEKG = WFEKGCB ? Visibility.Visible : Visibility.Collapsed;
            WFDictation = WFDictationCB ? Visibility.Visible : Visibility.Collapsed;
            WFSOAPReport = WFSoapCB ? Visibility.Visible : Visibility.Collapsed;
            WFGenerateReport = WFGenReportCB ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ShowWorkflowTab(int tab)
        {
            dispMain.Invoke(new Action(() => wfWin.ShowTab(tab)));
        }

        /// <summary>
        /// Shows a tab of the module's panel (0 setup, 1 config, 2 pending) through the module.
        /// </summary>
        public void ShowConfigTab(int tab)
        {
            IDicomPatient dicomModule = Core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
            if (dicomModule != null)
                dispMain.Invoke(new Action(() => dicomModule.SetVisibilityByTabIndex(tab, true)));
        }

        /// <summary>
        /// Runs a step of the workflow control window as if its button was clicked (an enabled
        /// button only, as a click would).
        /// </summary>
        private void ClickWorkflowButton(ButtonBase button)
        {
            dispMain.Invoke(new Action(() =>
            {
                if (button.IsEnabled)
                    button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }));
        }

        private void HideWorkflow(object param)
        {
            if (wfWin.IsVisible)
            {
                wfWin.Hide();
                wfWin.Owner.Activate();
                wfWin.Owner.Focus();
            }
        }

        /// <summary>
        /// true hides the workflow control window (clean screen), false shows it again.
        /// </summary>
        private void CleanUI(object param)
        {
            bool clean = param is bool && (bool)param;
            if (clean)
            {
                WorkflowWindowVisibilty = Visibility.Collapsed;
                wfManagement.Hide();
            }
            else
            {
                WorkflowWindowVisibilty = WFShowWorkflowWindowCB ? Visibility.Visible : Visibility.Collapsed;
                if (WFShowWorkflowWindowCB)
                {
                    wfManagement.Visibility = Visibility.Visible;
                    wfManagement.Show();
                }
            }
        }

        /// <summary>
        /// The report step: tells the local encounter program to share the session report.
        /// </summary>
        private void GenerateReport(object param)
        {
            ReportGenerated = true;
            CKGenerateReport = Visibility.Visible;
            WSRInterface.Instance.SendModeToEncounter("ReportGeneration", string.Empty);
        }

        /// <summary>
        /// Starts the ECG manager for the current patient.
        /// </summary>
        private void StartECG(object param)
        {
            ClientConnection cc = WSRInterface.Instance._ClientConnection;
            if (!ECGManagerLoaded || cc == null || CurrentPatient == null)
                return;
            CurrentCapSureMode = GetLocalizedString("ECG");
            cc.SendStartStopEndpointReq(ApplicationEndpoint.ECGManager, EndpointStartStopAction.Start);
            cc.SendCreatePatientReq(CurrentPatient.PatientName, CurrentPatient.PatientID, CurrentPatient.Gender.ToString(),
                CurrentPatient.DateOfBirth.ToString("yyyyMMdd"), WSRInterface.Instance.WS_Username, string.Empty);
        }

        private void ECGManagerClosing(object param)
        {
            ECGPatientAdded = false;
            CurrentCapSureMode = GetLocalizedString("Idle");
        }

        private void StartSteth(object param)
        {
            CurrentCapSureMode = GetLocalizedString("Stethoscope");
            WSRInterface.Instance.SendModeToEncounter("Stethoscope", string.Empty);
        }
        #endregion

        #region web service login
        private void WebServiceLogin(object param)
        {
            WSRInterface.Instance.WebServiceLogin(param);
            if (LoggedIn)
                loginForm.Hide();
        }

        private void AnonymousLogin(object param)
        {
            WSRInterface.Instance.WebAnonymousLogin();
            if (LoggedIn)
                loginForm.Hide();
        }

        private void WebServiceLoginCancel(object param)
        {
            loginForm.Hide();
        }
        #endregion

        #region patients
        /// <summary>
        /// Web-service patient search with the names and ID typed in the patient selection tab.
        /// </summary>
        public void PatientSearch(object param)
        {
            PatientNoFind = string.Empty;
            Patients.Clear();
            if (!WebServicesMode || !WSRInterface.Instance.Check4WebServices())
            {
                PatientNoFind = GetLocalizedString("Web_Services_are_unavailable");
                return;
            }
            CurrentPatient = new Patient { LastName = WFNewPatientLastName, FirstName = WFNewPatientFirstName, PatientID = WFNewPatientID };
            WSRInterface.Instance.SearchForPatients();
            if (Patients.Count == 0)
                PatientNoFind = GetLocalizedString("No_Matches");
        }

        /// <summary>
        /// Fills Patients from a web-service patient list ("Last^First" names, yyyyMMdd dates).
        /// </summary>
        public void CreatePatientResponseList(List<DMPatientResult> results)
        {
            dispMain.Invoke(new Action(() =>
            {
                Patients.Clear();
                if (results == null)
                    return;
                foreach (DMPatientResult r in results)
                {
                    Patient p = new Patient { PatientID = r.PatientID, PatientName = r.PatientName };
                    string[] name = r.PatientName.Split('^');
                    p.LastName = name[0];
                    p.FirstName = name.Length > 1 ? name[1] : string.Empty;
                    DateTime dob;
                    if (DateTime.TryParseExact(r.PatientDOB, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dob))
                        p.DateOfBirth = dob;
                    SEX sex;
                    if (Enum.TryParse(r.PatientSex, true, out sex))
                        p.Gender = sex;
                    p.Address.AddressLine1 = r.PatientAddress;
                    Patients.Add(p);
                }
            }));
        }

        /// <summary>
        /// Copies a found patient into the new-patient form.
        /// </summary>
        public void UpdatePatientFormData(Patient patient)
        {
            NewPatientID = patient.PatientID;
            NewPatientFirstName = patient.FirstName;
            NewPatientLastName = patient.LastName;
            NewPatientDOB = patient.DateOfBirth;
            NewPatientGender = patient.Gender;
            NewPatientAddressLine1 = patient.Address.AddressLine1;
            NewPatientAddressLine2 = patient.Address.AddressLine2;
            NewPatientCityName = patient.Address.City;
            NewPatientStateName = patient.Address.StateOrProvince;
            NewPatientZipCode = patient.Address.ZipCode;
            NewPatientCountryName = patient.Address.Country;
            NewPatientPhoneNumber = patient.PhoneNumber;
            NewPatientEmail = patient.Email;
        }

        /// <summary>
        /// A patient picked in the patient list becomes the current patient; the worklist step
        /// follows.
        /// </summary>
        private void SelectPatient(object item)
        {
            Patient patient = item as Patient;
            if (patient == null)
                return;
            CurrentPatient = patient;
            UpdatePatientFormData(patient);
            WFPatientName = patient.PatientName;
            PatientSelected = true;
            PatientSelect = false;
            CKPatientSelection = Visibility.Visible;
            ShowWorkflowTab(NoPACSMode ? WFTab_NewWorklist : WFTab_WorklistSelection);
        }

        /// <summary>
        /// Builds a worklist entry for the current (new) patient from the new-worklist form and
        /// selects it.
        /// </summary>
        private void CreateNewWorklist(object param)
        {
            if (CurrentPatient == null)
                return;
            WorklistQueryResponse wl = new WorklistQueryResponse();
            wl.PatientsName = CurrentPatient.PatientName;
            wl.PatientID = CurrentPatient.PatientID;
            wl.PatientsBirthDate = CurrentPatient.DateOfBirth.ToString("yyyyMMdd");
            wl.PatientsSex = CurrentPatient.Gender.ToString();
            Modalities modality;
            if (Enum.TryParse(NewWorklistSPSModality, out modality))
                wl.Modality = modality;
            wl.StudyInstanceUID = DicomUID.Generate().UID;
            wl.ScheduledProcedureStepDescription = NewWorklistProcedureStepDescription;
            wl.ScheduledProcedureStepStartDate = NewWorklistStartDate.ToString("yyyyMMdd");
            generatedWorklistNewPatient = wl;
            SelectWorklist(wl);
        }
        #endregion

        #region sessions
        /// <summary>
        /// Uploads the saved sessions picked in the pending tab.
        /// </summary>
        private void TransferSessions(object param)
        {
            foreach (string folder in SessionsToTransfer.ToList())
            {
                IBaseSession session = FindSession(folder);
                if (session != null)
                    StoreFiles(session);
            }
        }

        /// <summary>
        /// Deletes a saved session (folder name) and takes it off the session list.
        /// </summary>
        private void DeleteSession(object param)
        {
            string folder = param as string;
            if (string.IsNullOrEmpty(folder))
                return;
            IBaseSession session = FindSession(folder);
            if (session != null)
                SessionManager.DeleteSession(session);
            else if (Directory.Exists(Path.Combine(RootStoreFolder, folder)))
                Directory.Delete(Path.Combine(RootStoreFolder, folder), true);
            string sList = Utility.ReadSessionRegistry();
            sList = string.Join(";", sList.Split(';').Where(s => s != folder));
            sList = sList.Replace(";;", ";");
            Utility.WriteSessionRegistry(sList);
            UpdateSessionListDisplay(sList);
        }

        /// <summary>
        /// A saved session by folder name: the active one, or a session of that name (the store
        /// names the folder after it) with the patient of its first .dcm file.
        /// </summary>
        private IBaseSession FindSession(string folder)
        {
            if (SessionManager == null)
                return null;
            if (SessionManager.ActiveSession != null && SessionManager.ActiveSession.FolderName == folder)
                return SessionManager.ActiveSession;
            string path = Path.Combine(RootStoreFolder, folder);
            string dcm = Directory.Exists(path) ? Directory.GetFiles(path, "*.dcm").FirstOrDefault() : null;
            if (dcm == null)
                return null;
            DicomFileFormat dff = new DicomFileFormat();
            dff.Load(dcm, DicomReadOptions.Default);
            return SessionManager.CreateSession(folder, dff.Dataset.GetValueString(DicomTags.PatientsName), dff.Dataset.GetValueString(DicomTags.PatientID));
        }

        private void OnActiveSession(Action<IBaseSession> action)
        {
            if (SessionManager != null && SessionManager.ActiveSession != null)
                dispMain.Invoke(new Action(() => action(SessionManager.ActiveSession)));
        }
        #endregion

        #region video sources
        public bool VideoSourcesAvailable()
        {
            return MainVideoSourceName() != string.Empty;
        }

        private string MainVideoSourceName()
        {
            try
            {
                var ws = UserInterface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace;
                if (ws != null && ws.Source != null)
                    return ws.Source.Name;
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Makes the workspace showing the named source the main one.
        /// </summary>
        private void ChangeMainVideoSource(object param)
        {
            string name = param as string;
            if (string.IsNullOrEmpty(name) || UserInterface == null)
                return;
            var wsm = UserInterface.WorkSpaceManagerControl.WorkSpaceManager;
            dispMain.Invoke(new Action(() =>
            {
                var ws = wsm.ActiveWorkSpaces.FirstOrDefault(w => w.Source != null && w.Source.Name == name);
                if (ws != null && ws != wsm.MainWorkSpace)
                    wsm.SwitchMainWorkSpace(ws);
            }));
        }

        private void AddVideoSource(object param)
        {
            string name = param as string;
            if (!string.IsNullOrEmpty(name) && !_videoSources.Contains(name))
                _videoSources.Add(name);
        }

        private void ClearVideoSources(object param)
        {
            _videoSources.Clear();
        }

        private void SendVideoSources(object param)
        {
            if (WSRInterface.Instance._ClientConnection != null)
                WSRInterface.Instance._ClientConnection.SendVideoSources(string.Join(";", new[] { MainVideoSourceName() }.Concat(_videoSources).Distinct()));
        }

        private void SnapImage(object param)
        {
            if (Dicom.acqusition != null)
                dispMain.Invoke(new Action(() => Dicom.acqusition.StartSnapshot()));
        }
        #endregion
    }
}
