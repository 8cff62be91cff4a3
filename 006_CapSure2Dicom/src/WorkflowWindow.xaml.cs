/*
 * Runs a step-by-step patient and worklist workflow in a tab control whose tabs are shown one at a
 * time, with Next, Back, a multi-purpose button and a patient-data button whose captions change
 * per tab. Nearly all state lives in the shared DicomPanelViewModel.Instance: tab indices, mode
 * flags such as PACSOnlyMode and CalledFromNewPatient, the new patient and worklist fields, and
 * the commands that act on them. Button handlers decide what to do from the selected tab index or
 * the button's localized caption, then call ShowTab or SetVisibleTabs, which set captions and
 * visibility for that index and hide every other tab. Closing only hides the window, so ShowTab
 * can show the same instance again.
 */
using CapSure2.Core.Log;
using CapSure2.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CapSure2.Core.Log;
using System.ComponentModel;
using CapSure2.Core.Log;
using CapSure.Common.Core.Commands;
using CyteBex;
using WPFLocalizeExtension.Engine;
using CapSure2.Core;
using CapSure2.Core.Services;
using WPFLocalizeExtension.Extensions;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for WorkflowWindow.xaml
    /// </summary>
    public partial class WorkflowWindow : Window
    {
        /// <summary>
        /// Logger for inner logic.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Gets the core instance.
        /// </summary>
        /// <value>The core.</value>
        public ICore Core { get; private set; }

        /// <summary>
        /// Inits the module with the core.
        /// </summary>
        /// <param name="core">The core.</param>
        public void Init(ICore core)
        {
            // Stored before the logger lookup, so Core is set even when no logging service is
            // registered.
            Core = core;

            // Check to ensure logging service is available
            var loggingService = core.ServiceManager.GetService("CapSure2.Logging") as ILoggerManagerService;
            
            // When the service is missing or is not an ILoggerManagerService, _logger stays null;
            // otherwise the logger is keyed by this window's Name.
            if(loggingService != null)
               _logger = loggingService.GetLogger(this.Name);
        }

        /// <summary>
        /// Tab index meaning no tab: SetVisibleTabs runs the hide-workflow command for it instead
        /// of showing a tab.
        /// </summary>
        private int None = -1;
        private int calledFrom = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowWindow"/> class.
        /// </summary>
        public WorkflowWindow()
        {                  
            // Must run before anything touches WorkflowTabs or the buttons, which the XAML
            // creates.
            InitializeComponent();

            // An owner is needed for CenterOwner placement, and it is the window that regains
            // focus when this one hides.
            Owner = DicomPanelViewModel.Instance.UserInterface.MasterWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Fills the tabs once per window instance; because closing only hides, the same tab
            // contents persist across uses.
            SetupTabs();
        }

        /// <summary>
        /// Closing is cancelled and the window hidden, so the single instance and its tab contents
        /// survive for later ShowTab calls.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }

        /// <summary>
        /// Identifies each tab by comparing its header text with localized captions, then gives it
        /// its content view and a Name. Headers must be TextBlocks or the cast throws. Every check
        /// is a separate if, so each header is tested against every caption. The report generation,
        /// stethoscope, ECG manager and dictation tabs only receive a Name here, not content.
        /// </summary>
        private void SetupTabs()
        {
            string header = string.Empty;
            foreach (TabItem item in WorkflowTabs.Items)
            {
                header = ((TextBlock)item.Header).Text;

                if (header == GetLocalizedString("Patient_Selection"))
                {
                    WF_PatientSelection wpsTab = new WF_PatientSelection();
                    item.Content = wpsTab;
                    item.Name = "PatientSelection";
                    wpsTab = null;
                }
                if (header == GetLocalizedString("Patient_ID"))
                {
                    WF_NewPatientInfo wpiTab = new WF_NewPatientInfo();
                    item.Content = wpiTab;
                    item.Name = "PatientSelection";
                    wpiTab = null;
                }
                if (header == GetLocalizedString("Patient_Data"))
                {
                    WF_NewPatientPersonalInfo wppiTab = new WF_NewPatientPersonalInfo();
                    item.Content = wppiTab;
                    item.Name = "PatientSelection";
                    wppiTab = null;
                }
                if (header == GetLocalizedString("Patient_History"))
                {
                    WF_NewPatientMedicalInfo wpmiTab = new WF_NewPatientMedicalInfo();
                    item.Content = wpmiTab;
                    item.Name = "PatientSelection";
                    wpmiTab = null;
                }
                if (header == GetLocalizedString("Worklist_Selection"))
                {
                    WF_WorklistSelection wwsTab = new WF_WorklistSelection();
                    item.Content = wwsTab;
                    item.Name = "WorklistSelection";
                    wwsTab = null;
                }
                if (header == GetLocalizedString("Create_New_Worklist"))
                {
                    WF_NewWorklist wnwTab = new WF_NewWorklist();
                    item.Content = wnwTab;
                    item.Name = "WorklistSelection";
                    wnwTab = null;
                }
                if (header == GetLocalizedString("Vital_Signs"))
                {
                    // The vital signs view is taken from the view model rather than created for
                    // this window.
                    item.Content = DicomPanelViewModel.Instance.vitalsTab;
                    item.Name = "VitalSigns";
                }
                if (header == GetLocalizedString("SOAP_Report"))
                {
                    WF_SOAPReport wsrTab = new WF_SOAPReport();
                    item.Content = wsrTab;
                    item.Name = "SOAPReport";
                    wsrTab = null;
                }
                if (header == GetLocalizedString("Generate_Report"))
                {
                    item.Name = "GenerateReport";
                }
                if (header == GetLocalizedString("Stethoscope"))
                {
                    item.Name = "Stethoscope";
                }
                if (header == GetLocalizedString("ECGManager"))
                {
                    item.Name = "ECG Manager";
                }
                if (header == GetLocalizedString("Dictation"))
                {
                    item.Name = "Dictation";
                }  
            }
        }

        /// <summary>
        /// Moves one tab forward, re-applies button state for the new index and copies the tab
        /// header into the title.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            WorkflowTabs.SelectedIndex = WorkflowTabs.SelectedIndex + 1;
            SetVisibleTabs(WorkflowTabs.SelectedIndex);
            var tabItem = WorkflowTabs.SelectedItem as TabItem;
            titleLabel.Content = ((TextBlock)tabItem.Header).Text;
            
            // Reaching the patient medical tab disables Next; ShowTab and btnBack_Click re-enable
            // it when an earlier patient tab is reached.
            if (WorkflowTabs.SelectedIndex == DicomPanelViewModel.Instance.WFTab_PatientMedical)
            {
                btnNext.IsEnabled = false;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The Back button's caption doubles as its mode: when it reads the localized Close
            // text it hides the window and returns focus to the owner instead of stepping back.
            if((string)btnBack.Content ==   GetLocalizedString("Close"))
            {
                Hide();
                Owner.Activate();
                Owner.Focus();
                return;
            }
            // No step back is taken from the worklist selection tab; button state is still
            // re-applied below.
            if(WorkflowTabs.SelectedIndex != DicomPanelViewModel.Instance.WFTab_WorklistSelection)
            {
                WorkflowTabs.SelectedIndex = WorkflowTabs.SelectedIndex - 1;
            }
            // Landing on a tab between patient info and patient personal data re-enables Next,
            // which the medical tab disabled.
            if (WorkflowTabs.SelectedIndex >= DicomPanelViewModel.Instance.WFTab_PatientInfo && WorkflowTabs.SelectedIndex <= DicomPanelViewModel.Instance.WFTab_PatientPersonal)
            {
                btnNext.IsEnabled = true;
            }

            // Button state is re-applied even when no step was taken, so captions always match the
            // current tab.
            SetVisibleTabs(WorkflowTabs.SelectedIndex);
            var tabItem = WorkflowTabs.SelectedItem as TabItem;
            titleLabel.Content = ((TextBlock)tabItem.Header).Text;
        }

        /// <summary>
        /// Delegates hiding to the view model's command rather than calling Hide directly.
        /// </summary>
        private void btnHide_Click(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.HideWorkflowCmd.Execute(null);
        }

        /// <summary>
        /// Sets captions, visibility and enabled state of the four buttons for tab index inx, then
        /// shows only the tab whose TabIndex equals inx and selects it. The case numbers are fixed
        /// positions, so the XAML tab order, each tab's TabIndex and the view model's WFTab_
        /// indices must agree with them. Captions set here are what the click handlers later
        /// compare against.
        /// </summary>
        private void SetVisibleTabs(int inx)
        {
            // Passing -1 hides the workflow and leaves tabs and buttons as they were.
            if (inx == None)
            {
                DicomPanelViewModel.Instance.HideWorkflowCmd.Execute(null);
                return;
            }
            switch (inx)
            {
                // Patient selection: Back acts as Close, the extended data button is enabled only
                // when a current patient exists, and the worklist button is hidden in NoPACSMode.
                case 0: // patient selection
                    btnNext.Visibility = Visibility.Hidden;
                    btnBack.Visibility = Visibility.Visible;
                    btnBack.Content = GetLocalizedString("Close");
                    btnPatientData.Visibility = Visibility.Visible;
                    btnPatientData.Content = GetLocalizedString("Extended_Patient_Data");
                    btnPatientData.IsEnabled = (DicomPanelViewModel.Instance.CurrentPatient != null);
                    btnMulti.Content = GetLocalizedString("Worklist")+ ">>";
                    if (DicomPanelViewModel.Instance.NoPACSMode)
                    {
                        btnMulti.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        btnMulti.Visibility = Visibility.Visible;
                    }
                    break;
                // Patient ID: Back is hidden, and in PACS-only mode Next is hidden too.
                // New-patient entry or PACS-only mode ends with Create Patient and Cancel Patient
                // shown; otherwise the multi button reads Close and the patient data button is
                // hidden.
                case 1: // Patient ID
                    if (DicomPanelViewModel.Instance.PACSOnlyMode)
                    {
                        btnNext.Visibility = Visibility.Hidden;
                        btnMulti.Content = GetLocalizedString("Create_Patient") + ">>";
                        btnMulti.Visibility = Visibility.Visible;
                        btnPatientData.IsEnabled = true;
                        btnPatientData.Content = GetLocalizedString("Cancel_Patient");
                        btnPatientData.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnNext.Visibility = Visibility.Visible;
                    }
                    btnBack.Visibility = Visibility.Hidden;
                    btnBack.Content = "<<" + GetLocalizedString("Back");
                    btnPatientData.IsEnabled = true;
                    btnPatientData.Content = GetLocalizedString("Cancel_Patient");
                    btnPatientData.Visibility = Visibility.Visible;
                    
                    if (DicomPanelViewModel.Instance.CalledFromNewPatient)
                    {
                        btnMulti.Content = GetLocalizedString("Create_Patient") + ">>";
                        btnMulti.Visibility = Visibility.Visible;
                        btnPatientData.IsEnabled = true;
                        btnPatientData.Content = GetLocalizedString("Cancel_Patient");
                        btnPatientData.Visibility = Visibility.Visible;
                    }
                    else if (DicomPanelViewModel.Instance.PACSOnlyMode)
                    {
                        btnNext.Visibility = Visibility.Hidden;
                        btnMulti.Content = GetLocalizedString("Create_Patient") + ">>";
                        btnMulti.Visibility = Visibility.Visible;
                        btnPatientData.IsEnabled = true;
                        btnPatientData.Content = GetLocalizedString("Cancel_Patient");
                        btnPatientData.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnMulti.Visibility = Visibility.Hidden;
                        btnMulti.Content = GetLocalizedString("Close");
                        btnMulti.Visibility = Visibility.Visible;
                        btnPatientData.Visibility = Visibility.Hidden;
                    }
                    break;
                // Personal info: Next and Back are shown; the multi and patient data buttons
                // follow the same new-patient rule as the Patient ID tab.
                case 2: // personal Info
                    btnNext.Visibility = Visibility.Visible;
                    btnBack.Visibility = Visibility.Visible;
                    btnBack.Content = "<<" + GetLocalizedString("Back");

                    if (DicomPanelViewModel.Instance.CalledFromNewPatient)
                    {
                        btnMulti.Content = GetLocalizedString("Create_Patient") + ">>";
                        btnMulti.Visibility = Visibility.Visible;
                        btnPatientData.IsEnabled = true;
                        btnPatientData.Content = GetLocalizedString("Cancel_Patient");
                        btnPatientData.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnMulti.Visibility = Visibility.Hidden;
                        btnMulti.Content = GetLocalizedString("Close");
                        btnMulti.Visibility = Visibility.Visible;
                        btnPatientData.Visibility = Visibility.Hidden;
                    }
                    break;
                // Medical info is the last patient tab, so Next is hidden here.
                case 3: // medical info
                    btnNext.Visibility = Visibility.Hidden;
                    btnBack.Visibility = Visibility.Visible;
                    btnBack.Content = "<<" + GetLocalizedString("Back");

                    if (DicomPanelViewModel.Instance.CalledFromNewPatient)
                    {
                        btnMulti.Content = GetLocalizedString("Create_Patient") + ">>";
                        btnMulti.Visibility = Visibility.Visible;
                        btnPatientData.IsEnabled = true;
                        btnPatientData.Content = GetLocalizedString("Cancel_Patient");
                        btnPatientData.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnMulti.Visibility = Visibility.Hidden;
                        btnMulti.Content = GetLocalizedString("Close");
                        btnMulti.Visibility = Visibility.Visible;
                        btnPatientData.Visibility = Visibility.Hidden;
                    }
                    break;
                // Worklist selection: when IsNotVistA is false only Close remains; otherwise
                // Continue is offered, and a Patient Selection button appears unless PACS-only
                // mode runs with QRConfigured() returning false.
                case 4: // worklist Selection
                    if (!DicomPanelViewModel.Instance.IsNotVistA)
                    {
                        btnNext.Visibility = Visibility.Hidden;
                        btnBack.Content = GetLocalizedString("Close");
                        btnBack.Visibility = Visibility.Visible;
                        btnPatientData.Visibility = Visibility.Hidden;
                        btnMulti.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        btnNext.Visibility = Visibility.Hidden;
                        btnBack.Visibility = Visibility.Visible;
                        btnBack.Content = GetLocalizedString("Close");
                        btnMulti.Content = GetLocalizedString("Continue");
                        btnMulti.Visibility = Visibility.Visible;
                        if (DicomPanelViewModel.Instance.PACSOnlyMode)
                        {
                            if (DicomPanelViewModel.Instance.QRConfigured())
                            {
                                btnPatientData.IsEnabled = true;
                                btnPatientData.Content = GetLocalizedString("Patient_Selection");
                                btnPatientData.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                btnPatientData.IsEnabled = false;
                                btnPatientData.Content = string.Empty;
                                btnPatientData.Visibility = Visibility.Hidden;
                            }
                        }
                        else
                        {
                            btnPatientData.IsEnabled = true;
                            btnPatientData.Content = GetLocalizedString("Patient_Selection");
                            btnPatientData.Visibility = Visibility.Visible;
                        }
                    }
                    break;
                // New worklist: Back and Next are hidden, leaving Cancel Worklist and Create
                // Worklist as the only ways out.
                case 5: // new worklist
                    btnNext.Visibility = Visibility.Hidden;
                    btnBack.Visibility = Visibility.Hidden;
                    
                    btnPatientData.Visibility = Visibility.Visible;
                    btnPatientData.IsEnabled = true;
                    btnPatientData.Content = GetLocalizedString("Cancel_Worklist");
                    
                    btnMulti.Content = GetLocalizedString("Create_Worklist");
                    btnMulti.Visibility = Visibility.Visible;
                    break;
                // Any other index, for example 6 or above, gets only Close and Continue.
                default:
                    btnNext.Visibility = Visibility.Hidden;
                    btnBack.Visibility = Visibility.Visible;
                    btnBack.Content = GetLocalizedString("Close");
                    
                    btnPatientData.Visibility = Visibility.Hidden;
                    btnPatientData.IsEnabled = false;

                    btnMulti.Content = GetLocalizedString("Continue");
                    btnMulti.Visibility = Visibility.Visible;
                    break;
            }

            // Visibility is matched on TabIndex, not on position, so a tab whose TabIndex differs
            // from its place in the list stays hidden.
            foreach (TabItem item in WorkflowTabs.Items)
            {
                if (item.TabIndex == inx)
                {
                    item.Visibility = Visibility.Visible;
                }
                else
                {
                    item.Visibility = Visibility.Hidden;
                }
            }
            WorkflowTabs.SelectedIndex = inx;
        }

        /// <summary>
        /// Acts on the patient data button's current caption, which SetVisibleTabs chose for the
        /// tab.
        /// </summary>
        private void btnPatientData_Click(object sender, RoutedEventArgs e)
        {
            if ((string)btnPatientData.Content == GetLocalizedString("Patient_Selection"))
            {
                ShowTab(DicomPanelViewModel.Instance.WFTab_PatientSelection);
            }
            else if ((string)btnPatientData.Content == GetLocalizedString("Extended_Patient_Data"))
            {
                // Extended data: records where the request came from, loads stored details for the
                // active session into the view model and opens the patient ID tab.
                calledFrom = DicomPanelViewModel.Instance.WFTab_PatientSelection;

                // Only files in the active session folder whose names end in .wav are considered;
                // the first one returned is parsed.
                List<string> sessionUserInfo = DicomPanelViewModel.Instance.SessionManager.GetAnySessionFiles
                     (DicomPanelViewModel.Instance.SessionManager.ActiveSession.FolderName).Where(sf => sf.EndsWith(".wav")).ToList();
                // With no such file the patient fields keep their current values.
                if (sessionUserInfo.Count > 0)
                {
                    UpdatePatientInfoFields(sessionUserInfo[0]);
                }

                ShowTab(DicomPanelViewModel.Instance.WFTab_PatientInfo);
            }
            else if ((string)btnPatientData.Content == GetLocalizedString("Cancel_Patient"))
            {
                // After the cancel command runs, PACS-only mode closes the workflow, while other
                // modes go back to patient selection.
                DicomPanelViewModel.Instance.NewPatientCancelCmd.Execute(null);
                if (DicomPanelViewModel.Instance.PACSOnlyMode)
                {
                    Hide();
                    Owner.Activate();
                    Owner.Focus();
                    return;
                }
                ShowTab(DicomPanelViewModel.Instance.WFTab_PatientSelection);
            }
            else if ((string)btnPatientData.Content == GetLocalizedString("Cancel_Worklist"))
            {
                // Cancelling a worklist resets the view model's workflow buttons before returning
                // to worklist selection.
                DicomPanelViewModel.Instance.ResetWorkflowButtons();
                ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
            }
        }

        /// <summary>
        /// Handles the multi-purpose button, choosing its action from the selected tab index and,
        /// on patient tabs, also from its caption.
        /// </summary>
        private void btnMulti_Click(object sender, RoutedEventArgs e)
        {
            if (WorkflowTabs.SelectedIndex == DicomPanelViewModel.Instance.WFTab_PatientSelection)
            {
                // Moves to worklist selection only while WFWorklistSelection is 0; any other value
                // leaves the window as it is.
                if (DicomPanelViewModel.Instance.WFWorklistSelection == 0)
                {
                    ShowTab(DicomPanelViewModel.Instance.WFTab_WorklistSelection);
                }
            }
            else if (WorkflowTabs.SelectedIndex >= DicomPanelViewModel.Instance.WFTab_PatientInfo && WorkflowTabs.SelectedIndex <= DicomPanelViewModel.Instance.WFTab_PatientMedical)
            {
                // The Close caption, set by SetVisibleTabs on patient tabs outside new-patient
                // entry, hides the window instead of creating a patient.
                if ((string)btnMulti.Content == GetLocalizedString("Close"))
                {
                    Hide();
                    Owner.Activate();
                    Owner.Focus();
                    return;
                }
                // Valid input runs the add-patient command.
                if (CheckRequiredFields("NewPatient"))
                {
                    DicomPanelViewModel.Instance.AddNewPatientCmd.Execute(null);
                }
                else
                {
                    // The error flag is set after CheckRequiredFields cleared it, then the window
                    // navigates through patient selection back to patient info so SetVisibleTabs
                    // runs again for that tab; ShowTab(0) may return early without changing tabs.
                    DicomPanelViewModel.Instance.WFNewPatientError = true;
                    ShowTab(DicomPanelViewModel.Instance.WFTab_PatientSelection);
                    ShowTab(DicomPanelViewModel.Instance.WFTab_PatientInfo);
                }
            }
            else if (WorkflowTabs.SelectedIndex == DicomPanelViewModel.Instance.WFTab_NewWorklist)
            {
                // Same pattern for a new worklist: create when the required fields are set,
                // otherwise flag the error and re-show the new worklist tab.
                if (CheckRequiredFields("NewWorklist"))
                {
                    DicomPanelViewModel.Instance.CreateNewWorklistCmd.Execute(null);
                }
                else
                {
                    DicomPanelViewModel.Instance.WFNewWorklistError = true; 
                    ShowTab(DicomPanelViewModel.Instance.WFTab_PatientSelection);
                    ShowTab(DicomPanelViewModel.Instance.WFTab_NewWorklist);
                }
            }
            else
            {
                // Any other tab, such as worklist selection with its Continue caption, just hides
                // the window.
                Hide();
                Owner.Activate();
                Owner.Focus();
            }
        }

        /// <summary>
        /// Returns false when a required view model field is empty. It clears the matching error
        /// flag first, so an earlier failure does not linger; callers set the flag again on
        /// failure. An unrecognised name returns true. Example: a new patient with last and first
        /// name but an empty ID returns false.
        /// </summary>
        private bool CheckRequiredFields(string name)
        {
            bool rc = true;
            if (name == "NewPatient")
            {
                DicomPanelViewModel.Instance.WFNewPatientError = false;

                // check for required fields
                if (String.IsNullOrEmpty(DicomPanelViewModel.Instance.NewPatientLastName)
                    || String.IsNullOrEmpty(DicomPanelViewModel.Instance.NewPatientFirstName)
                    || String.IsNullOrEmpty(DicomPanelViewModel.Instance.NewPatientID))
                {
                    rc = false;
                }
            }
            else if (name == "NewWorklist")
            {
                // check for required fields
                DicomPanelViewModel.Instance.WFNewWorklistError = false;
                // A worklist needs a procedure step description and a modality.
                if (String.IsNullOrEmpty(DicomPanelViewModel.Instance.NewWorklistProcedureStepDescription)
                    || String.IsNullOrEmpty(DicomPanelViewModel.Instance.NewWorklistSPSModality)
                    || InvalidWorklistDate(DicomPanelViewModel.Instance.NewWorklistStartDate))
                {
                    rc = false;
                }
            }
            return rc;
        }

        private bool InvalidWorklistDate(DateTime date)
        {
            return false;
        }

        /// <summary>
        /// Public entry point that selects a tab, refreshes buttons and title, and shows the
        /// window. Requests for tab 0 are ignored when IsNotVistA is false, or in PACS-only mode
        /// when QRConfigured() is false, leaving the current tab and the window's visibility
        /// untouched.
        /// </summary>
        public void ShowTab(int tab)
        {
            if (tab == 0)
            {
                if (!DicomPanelViewModel.Instance.IsNotVistA || (DicomPanelViewModel.Instance.PACSOnlyMode && !DicomPanelViewModel.Instance.QRConfigured()))
                {
                    return;
                }
            }
            WorkflowTabs.SelectedIndex = tab;
            SetVisibleTabs(WorkflowTabs.SelectedIndex);
            var tabItem = WorkflowTabs.SelectedItem as TabItem;
            titleLabel.Content = ((TextBlock)tabItem.Header).Text;
  
            // Opening patient info re-enables Next in case the medical tab had disabled it.
            if (tab == DicomPanelViewModel.Instance.WFTab_PatientInfo)
            {
                btnNext.IsEnabled = true;
            }
            // Show is needed because Window_Closing and the close buttons only hide the window.
            Show();
        }

        /// <summary>
        /// Loads stored patient details from fileName into the view model's new-patient properties.
        /// The file text is decrypted, line breaks are removed, and the result is split into
        /// key=value pairs separated by '&amp;'.
        /// </summary>
        private void UpdatePatientInfoFields(string fileName)
        {
            string reportDataStr = string.Empty;
            string patientID = string.Empty;
            string lastName = string.Empty;
            string firstName = string.Empty;
            string gender = string.Empty;
            string dob = string.Empty;
            string age = string.Empty;
            string patientDBID = string.Empty;
            string otherID = string.Empty;
            string address1 = string.Empty;
            string address2 = string.Empty;
            string city = string.Empty;
            string state = string.Empty;
            string zipCode = string.Empty;
            string country = string.Empty;
            string email = string.Empty;
            string phone = string.Empty;
            string height = string.Empty;
            string weight = string.Empty;
            string bloodType = string.Empty;
            string bloodRh = string.Empty;
            string allergies = string.Empty;
            string alerts = string.Empty;
            string ssn = string.Empty;
            List<string> authPhysician = new List<string>();

            using (System.IO.StreamReader stream = new System.IO.StreamReader(fileName))
            {
                reportDataStr = stream.ReadToEnd();
                // Decryption takes the file name as well as the text; its output is the
                // '&'-separated record parsed below.
                reportDataStr = Utility.DecryptPatient256(reportDataStr, fileName);
            }
            // Only the two-character CRLF and LFCR sequences are removed; a lone line feed or
            // carriage return stays in the text.
            reportDataStr = reportDataStr.Replace("\r\n", "");
            reportDataStr = reportDataStr.Replace("\n\r", "");

            var fields = reportDataStr.Split(new char[] { '&' });
            // Index 0, the text before the first '&', is skipped. For example
            // 'hdr&lastName=X&sex=M' yields the pairs lastName=X and sex=M.
            for (int i = 1; i < fields.Length; i++)
            {
                // Only the text between the first and second '=' is used as the value, so a value
                // containing '=' is cut short; unrecognised keys are ignored.
                var keySets = fields[i].Split(new char[] { '=' });
                if (keySets[0] == "patientID")
                {
                    DicomPanelViewModel.Instance.NewPatientID = keySets[1];
                }
                else if (keySets[0] == "lastName")
                {
                    DicomPanelViewModel.Instance.NewPatientLastName = keySets[1];
                }
                else if (keySets[0] == "firstName")
                {
                    DicomPanelViewModel.Instance.NewPatientFirstName = keySets[1];
                }
                else if (keySets[0] == "sex")
                {
                    // Enum.Parse here is case-sensitive and accepts only member names of SEX such
                    // as F, M or O, or numeric text; anything else throws, leaving fields assigned
                    // before it in place.
                    DicomPanelViewModel.Instance.NewPatientGender = (CapSure2.Dicom.NewPatient.SEX)System.Enum.Parse(typeof(CapSure2.Dicom.NewPatient.SEX),keySets[1]);
                }
                else if (keySets[0] == "dob")
                {
                    // DateTime.Parse uses the current culture, so the stored date must be in a
                    // format that culture accepts, or it throws.
                    DicomPanelViewModel.Instance.NewPatientDOB = System.DateTime.Parse(keySets[1]);
                }
                else if (keySets[0] == "patientdbID")
                {
                    patientDBID = keySets[1];
                }
                else if (keySets[0] == "otherID")
                {
                    DicomPanelViewModel.Instance.NewPatientOtherID = keySets[1];
                }
                else if (keySets[0] == "address1")
                {
                    DicomPanelViewModel.Instance.NewPatientAddressLine1 = keySets[1];
                }
                else if (keySets[0] == "address2")
                {
                    DicomPanelViewModel.Instance.NewPatientAddressLine2 = keySets[1];
                }
                else if (keySets[0] == "city")
                {
                    DicomPanelViewModel.Instance.NewPatientCityName = keySets[1];
                }
                else if (keySets[0] == "state")
                {
                    DicomPanelViewModel.Instance.NewPatientStateName = keySets[1];
                }
                else if (keySets[0] == "zipCode")
                {
                    DicomPanelViewModel.Instance.NewPatientZipCode = keySets[1];
                }
                else if (keySets[0] == "country")
                {
                    DicomPanelViewModel.Instance.NewPatientCountryName = keySets[1];
                }
                else if (keySets[0] == "email")
                {
                    DicomPanelViewModel.Instance.NewPatientEmail = keySets[1];
                }
                else if (keySets[0] == "phone")
                {
                    DicomPanelViewModel.Instance.NewPatientPhoneNumber = keySets[1];
                }
                else if (keySets[0] == "height")
                {
                    DicomPanelViewModel.Instance.NewPatientHeight = keySets[1];
                }
                else if (keySets[0] == "weight")
                {
                    DicomPanelViewModel.Instance.NewPatientWeight = keySets[1];
                }
                else if (keySets[0] == "bloodType")
                {
                    // Blood type and Rh parse the same way as sex, by member name of BLOOD_TYPE or
                    // RH.
                    DicomPanelViewModel.Instance.NewPatientBloodType = (CapSure2.Dicom.NewPatient.BLOOD_TYPE)System.Enum.Parse(typeof(CapSure2.Dicom.NewPatient.BLOOD_TYPE), keySets[1]);
                }
                else if (keySets[0] == "bloodRh")
                {                    
                    DicomPanelViewModel.Instance.NewPatientBloodRh = (CapSure2.Dicom.NewPatient.RH)System.Enum.Parse(typeof(CapSure2.Dicom.NewPatient.RH), keySets[1]);
                }
                else if (keySets[0] == "allergies")
                {
                    DicomPanelViewModel.Instance.KnownAllergies = keySets[1];
                }
                else if (keySets[0] == "alerts")
                {
                    DicomPanelViewModel.Instance.Alerts = keySets[1];
                }
                else if (keySets[0] == "ssn")
                {
                    ssn = keySets[1];
                }
                else if (keySets[0] == "authPhysician")
                {
                    // authPhysician may appear several times; each occurrence is collected in file
                    // order.
                    authPhysician.Add(keySets[1]);
                }
            }

            // The collected physicians replace the view model's list only after every pair has
            // parsed; a file with none leaves the list empty.
            DicomPanelViewModel.Instance.AuthorizedPhysicians.Clear();     
            foreach (var ap in authPhysician)
            {
                DicomPanelViewModel.Instance.AuthorizedPhysicians.Add(ap);
            }
        }

        /// <summary>
        /// Resolves strName from the CapSure2 Translations resource through WPFLocalizeExtension.
        /// Any exception yields an empty string, so a failed lookup compares equal only to an empty
        /// caption.
        /// </summary>
        private string GetLocalizedString(string strName)
        {
            string rc = "";
            try
            {
                var ext = new LocExtension("CapSure2:Translations:" + strName);
                ext.ResolveLocalizedValue<string>(out rc);
            }
            catch
            {
                rc = "";
            }
            return rc;
        }
    }
}
