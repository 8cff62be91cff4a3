/*
 * Exports a DICOM module to the host through the MEF Export attribute, and connects a tab panel, a
 * workflow window and several on-screen displays to the host user interface. Nearly every public
 * method forwards to the shared DicomPanelViewModel singleton, which holds the state this class
 * reads and writes. OnInit must run before the other members are used, because it creates the
 * workflow panel and hands the view model its logger, services and session manager. OnInit then
 * loads stored settings, lets a configuration file override them, builds the session list from
 * disk and opens the client connection. SaveSettings and OnSaveSettings write the same values back
 * under the same keys. OnShutDown stops timers and workers, and MainWindow_Closing can cancel
 * application exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using CapSure2.Core;
using CapSure2.Core.BaseClasses;
using CapSure2.Core.Util;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.Panel;
using CapSure2.Core.Session.Service;
using CapSure2.Core.WelchAllynService.Interfaces;
using CapSure2.Core.Log;
using CapSure2.Core.Acqusition;
using CapSure2.Core.StoreForward;
using CapSure2.Core.Dicom.Interfaces;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Windows.Controls;
using System.IO;
using System.Net.NetworkInformation;
using WPFLocalizeExtension;
using WPFLocalizeExtension.Extensions;
using System.Windows.Controls.Primitives;
using CapSure2.Dicom.SessionItemGen;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Dicom module
    /// </summary>
    [Export(typeof(IModule))]
    public class Dicom : ModuleBase, IDicomPatient, INotifyPropertyChanged
    {
        // Const
        private const string _moduleName = "CapSure2.Dicom";

        // Core services.
        static public IAcqusitionService acqusition;    // ICAP store forward
        /// <summary>
        /// Assigned in OnInit together with the view model's VitalsService. On a failed lookup only
        /// the view model copy is set to null, and this field keeps its earlier value.
        /// </summary>
        static public IWelchAllynService vitals;        // Vital Sign
        /// <summary>
        /// Assigned in OnInit alongside the view model's StoreForward. That copy is used later in
        /// OnInit to find the session root folder when a store folder is configured.
        /// </summary>
        static public IStoreForward sf;                 // store forward store
        /// <summary>
        /// Static copy of the module Logger, taken in OnInit. BuildInitialSessionList and
        /// OnShutDown log through this copy instead of the instance Logger.
        /// </summary>
        static public ILogger logger;

        // Member Variables
        private WSRInterface _wsrInterface = WSRInterface.Instance;
        /// <summary>
        /// Shared HL7 singleton. OnInit parses the stored HL7 version into it, and both save
        /// methods read its version string back.
        /// </summary>
        private HL7Interface _hl7Interface = HL7Interface.Instance;
        /// <summary>
        /// Shared view model singleton that holds connection settings, workflow flags, commands and
        /// child windows. Most members of this class only read or write its properties.
        /// </summary>
        private DicomPanelViewModel _dicomPanelViewModel = DicomPanelViewModel.Instance;
        /// <summary>
        /// Created in the constructor and added once to the communication grid during OnInit;
        /// OnInit also hands it to the view model.
        /// </summary>
        private CommunicationStatusODS _communicationStatusOds;
        /// <summary>
        /// Created in the constructor and added to the AET notification grid in OnInit, unless the
        /// grid already holds it.
        /// </summary>
        private AetNotificationODS _aetNotificationOds;
        /// <summary>
        /// Created in the constructor and added to the host's right panel in OnInit.
        /// </summary>
        private DicomTabPanel _dicomTabPanel;
        /// <summary>
        /// Null until OnInit creates it. ImageTaken, ECGinProgress,
        /// WorkflowManagementWindowPosition and IsWorkflowWindowVisible all dereference it.
        /// </summary>
        private WorkflowControl _workflowPanel;
        /// <summary>
        /// Added to or removed from the patient info grid whenever DisplayOSD is set, through the
        /// self-subscribed PropertyChanged handler.
        /// </summary>
        private PatientOSD _patientOds;
        /// <summary>
        /// Starts false, so the OSD step in OnInit removes the patient OSD instead of adding it
        /// unless DisplayOSD was set to true earlier.
        /// </summary>
        private bool _displayOSD = false;
        /// <summary>
        /// Raised by NotifyPropertyChanged. The class subscribes to its own event so that setting
        /// DisplayOSD also updates the patient info grid.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public Dicom()
            : base(_moduleName)
        {
            // dicom tab panel
            _dicomTabPanel = new DicomTabPanel();

            // Patient OSD
            _patientOds = new PatientOSD();

            // Communication Status ODS
            _communicationStatusOds = new CommunicationStatusODS();

            // Notification ODS
            _aetNotificationOds = new AetNotificationODS();
            // The self-subscription means every DisplayOSD assignment also runs
            // DisplayOSD_PropertyChanged, which adds or removes the patient OSD from the grid.
            this.PropertyChanged += new PropertyChangedEventHandler(DisplayOSD_PropertyChanged);
        }

        /// <summary>
        /// Controls the second title bar line and, through the PropertyChanged handler, whether the
        /// patient OSD is in the grid. The setter runs its side effects even when the value does
        /// not change.
        /// </summary>
        public bool DisplayOSD
        {
            // Returns the last assigned value, not whether the title bar or OSD is actually
            // visible at the moment.
            get { return _displayOSD; }
            set 
            {
                _displayOSD = value;
                // Reads SessionManager, which OnInit assigns to the view model. With no active
                // session the title bar is cleared and collapsed whatever value was passed.
                if (_dicomPanelViewModel.SessionManager.ActiveSession != null)
                {
                    // Builds the text as label, colon and space, name, three spaces, label, colon
                    // and space, ID. With labels L1 and L2, name N and ID 7 this gives "L1: N
                    // L2: 7". A label that fails to resolve becomes an empty string.
                    UserInterface.ActiveSkin.TitleBar2Text = GetLocalizedString("Patient_Name") + ": " + _dicomPanelViewModel.SessionManager.ActiveSession.PatientName + "   "+ GetLocalizedString("Patient_ID") + ": " + _dicomPanelViewModel.SessionManager.ActiveSession.PatientID;
                    // The text is refreshed on every set, so the title bar picks up the current
                    // patient even when it is only being hidden.
                    if (value == true)
                    {
                        UserInterface.ActiveSkin.TitleBar2Visibility = Visibility.Visible;
                    }
                    else
                    {
                        UserInterface.ActiveSkin.TitleBar2Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // With no active session both the text and the visibility are reset, so a
                    // stale patient name never stays behind in the title bar.
                    UserInterface.ActiveSkin.TitleBar2Text = "";
                    UserInterface.ActiveSkin.TitleBar2Visibility = Visibility.Collapsed;
                }
                // Raised after the title bar update so the grid handler sees the new backing value
                // through the getter.
                NotifyPropertyChanged("DisplayOSD");
            }
        }
        /// <summary>
        /// A safe way read Editable Patient ID
        /// </summary>
        public string GetEditablePatientId
        {
            get 
            {
                // Passes the view model value straight through; any handling of a missing patient
                // happens inside the view model.
                return _dicomPanelViewModel.GetEditablePatientId;
            }
        }

        /// <summary>
        /// Editable patient name counterpart of GetEditablePatientId, also read straight from the
        /// view model.
        /// </summary>
        public string GetEditablePatientName
        {
            get
            {
                return _dicomPanelViewModel.GetEditablePatientName;
            }
        }

        /// <summary>
        /// A safe way read Patient ID
        /// </summary>
        public string GetPatientId
        {
            get 
            {
                // Direct pass-through; this module keeps no copy of the patient ID.
                return _dicomPanelViewModel.GetPatientId;
            }
        }

        /// <summary>
        /// Patient name counterpart of GetPatientId, read straight from the view model.
        /// </summary>
        public string GetPatientName
        {
            get
            {
                return _dicomPanelViewModel.GetPatientName;
            }
        }

        /// <summary>
        /// Set Imaging to TRUE - Camera button triggered
        /// </summary>
        public void ImageTaken(bool value)
        {
            // Does nothing unless the imaging step is shown in the workflow, so imaging checks are
            // ignored when that step is configured off.
            if (_dicomPanelViewModel.WFImaging == Visibility.Visible)
            {
                // True shows the imaging check mark. False uses Hidden, not Collapsed, so the mark
                // keeps its layout space.
                if (value == true)
                {
                    _dicomPanelViewModel.CKImaging = Visibility.Visible;
                }
                else
                {
                    _dicomPanelViewModel.CKImaging = Visibility.Hidden;
                }
                // Called for both values of the flag so the workflow panel can re-evaluate its
                // completed steps; requires OnInit to have created the panel.
                _workflowPanel.AllVisited();
            }
        }

        /// <summary>
        /// Set EKG to TRUE - Camera button triggered
        /// </summary>
        public void ECGinProgress()
        {
            // Only acts when the EKG step is part of the workflow. Unlike ImageTaken there is no
            // way to clear the check mark here.
            if (_dicomPanelViewModel.WFEKG == Visibility.Visible)
            {
                _dicomPanelViewModel.CKEKG = Visibility.Visible;
                
                // Hides the workflow panel before marking the steps, so the panel is not left over
                // the ECG window.
                _workflowPanel.HideWindow();
                _workflowPanel.AllVisited();

                // restore focus to ECG
                _dicomPanelViewModel.wfWin.Hide();
                // Hiding wfWin and then activating and focusing its owner returns keyboard focus
                // to the owning window. Owner must be set on wfWin.
                _dicomPanelViewModel.wfWin.Owner.Activate();
                _dicomPanelViewModel.wfWin.Owner.Focus();
            }
        }

        /// <summary>
        /// Switch to Patient Selection Tab and Open New Patient
        /// </summary>
        public void ActivateNewPatient()
        {
            // New patients are only opened while the view model reports a PACS connection;
            // otherwise the user sees a localized message and nothing else changes.
            if (_dicomPanelViewModel.ConnectionToPACS)
            {                
                // open pending tab
                _dicomTabPanel.pending.Visibility = Visibility.Visible;

                // open new patient
                if (_dicomPanelViewModel.NewPatientCmd.CanExecute(null))
                {
                    // Runs only when CanExecute allows it, so a disabled command is skipped
                    // without any message. The pending tab has already been made visible at this
                    // point.
                    _dicomPanelViewModel.NewPatientCmd.Execute(null);
                }
            }
            else
            {
                // Show message on PACS not connected
                Utility.ShowMessageBox(Utilities.Instance.Localize("PACS_Not_Connected"), "");                
            }
        }

        /// <summary>
        /// End a session
        /// </summary>
        public void EndSession()
        {
            // Needs both the SessionEnded flag and the command's own CanExecute; if either is
            // false the call has no effect.
            if (_dicomPanelViewModel.SessionEnded == true)
            {
                if (_dicomPanelViewModel.EndSessionCmd.CanExecute(null))
                {
                    // No argument is passed because the command gets the session state from the
                    // view model.
                    _dicomPanelViewModel.EndSessionCmd.Execute(null);
                }
            }
        }

        /// <summary>
        /// Discontinue the Chosen Worklist
        /// </summary>
        public void DiscontinueWorklist()
        {
            // Same double gate as EndSession: the DiscontinueEnabled flag first, then CanExecute.
            if (_dicomPanelViewModel.DiscontinueEnabled == true)
            {
                if (_dicomPanelViewModel.DiscontinueCmd.CanExecute(null))
                {
                    _dicomPanelViewModel.DiscontinueCmd.Execute(null);
                }
            }
        }

        /// <summary>
        /// Start Dicom Timers to poll the PACS for WorkLists, CCC Verification, etc.
        /// </summary>
        public void StartDicomTimers()
        {
            // OnInit does not start the polling timers, so the host has to call this separately
            // once the module is ready.
            _dicomPanelViewModel.ViewModelStartup();  // starts dicom timers
        }
        /// <summary>
        /// Set Visibility for tab header and tab content.
        /// </summary>
        /// <param name="tabIndex">tab index</param>
        /// <param name="visible">bolval</param>
        public void SetVisibilityByTabIndex(int tabIndex, bool visible)
        {
            // need to set both header and content visibility!
            Visibility binVisibility = Visibility.Visible;

            // Collapsed rather than Hidden, so a hidden tab also gives up its header space in the
            // tab strip.
            if (visible == false)
            {
                binVisibility = Visibility.Collapsed;
            }

            // Index 0 is the setup tab, 1 the config tab and 2 the pending tab. Any other index is
            // ignored without an error.
            switch (tabIndex)
            {
                case 0:    // setup
                    _dicomTabPanel.setup.Visibility = binVisibility;
                    // Showing a tab also selects it; hiding a tab leaves the current selection
                    // unchanged.
                    if (visible == true)
                    {
                        _dicomTabPanel.setup.IsSelected = true;
                    }
                    break;
                // Same handling as setup: set the visibility, then select the tab when it is
                // shown.
                case 1:    // config
                    _dicomTabPanel.config.Visibility = binVisibility;
                    if (visible == true)
                    {
                        _dicomTabPanel.config.IsSelected = true;
                    }
                    break;
                // The pending tab follows the request only when IsNotVistA is true; otherwise it
                // is always collapsed. It is never selected here.
                case 2:
                    // NoPACS changes
                    if (_dicomPanelViewModel.IsNotVistA)
                        _dicomTabPanel.pending.Visibility = binVisibility;
                    else
                        _dicomTabPanel.pending.Visibility = Visibility.Collapsed;

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Logout the web service
        /// </summary>
        public void WebLogout()
        {
            // Logout is handled entirely by the view model; this module keeps no web session state
            // of its own.
            _dicomPanelViewModel.WebServiceLogoutOnClick();
        }

        /// <summary>
        /// Set the session workflow to the next stage
        /// </summary>
        public void WorkflowNext()
        {
            // Executes the command directly, with no CanExecute check first, unlike EndSession and
            // DiscontinueWorklist.
            _dicomPanelViewModel.WorkflowNextCommand.Execute(null);
        }

        /// <summary>
        /// Add the completed session to the session registry
        /// </summary>
        /// <param name="session"></param>
        public void UpdateSessionRegistry(string session)
        {
            // The registry holds a single ';'-delimited string of session names, and this method
            // appends to it.
            string sessions = Utility.ReadSessionRegistry();

            // When the name already appears in the stored string, nothing is written and the
            // display is not refreshed.
            if (!sessions.Contains(session))
            {
                // The separator goes in only between entries: "" plus S1 gives "S1", and "S1" plus
                // S2 gives "S1;S2".
                if (sessions != String.Empty)
                    sessions += ";";

                sessions += session;

                // The registry is written before the display is refreshed, and both receive the
                // same combined string.
                Utility.WriteSessionRegistry(sessions);

                _dicomPanelViewModel.UpdateSessionListDisplay(sessions);
            }
        }

        /// <summary>
        /// Get the session list from the session registry
        /// </summary>
        /// <returns></returns>
        public string GetSessionList()
        {
            // Returns the raw delimited string without splitting it; an empty registry comes back
            // as whatever ReadSessionRegistry returns.
            return Utility.ReadSessionRegistry();
        }

        /// <summary>
        /// Update the session list in the registry
        /// </summary>
        /// <param name="sessions">string of sessions delimited by ';'</param>
        public void UpdateSessionList(string sessions)
        {
            // Replaces the stored list with the given string as-is and, unlike
            // UpdateSessionRegistry, does not refresh the view model's session display.
            Utility.WriteSessionRegistry(sessions);
        }

        ///<summary>
        /// Bring up the workflow management window
        ///</summary>
        /// 
        public void WorkflowManagementWindowPosition(double top, double left)
        {
            // The show-workflow checkbox decides whether the panel is positioned and possibly
            // shown, or hidden.
            if (_dicomPanelViewModel.WFShowWorkflowWindowCB)
            {
                _workflowPanel.Owner = UserInterface.MasterWindow;
                // The offsets line the panel up inside the master window's frame: top 100 and left
                // 200 place the panel at 140 and 206.
                _workflowPanel.Top = top + 40; // adjust for title and border
                _workflowPanel.Left = left + 6; // adjust for border

                // The panel is only shown while the clean button reads exactly "Clean" and the
                // view model's workflow window visibility is Visible. In every other case it is
                // repositioned but stays as it was.
                if ((string)_dicomPanelViewModel.wfManagement.btnClean.Content == "Clean" && _dicomPanelViewModel.WorkflowWindowVisibilty == Visibility.Visible)
                {
                    _workflowPanel.Show();
                }
            }
            else
            {
                // Turning the checkbox off hides the panel but keeps the instance, so it can be
                // shown again later.
                _workflowPanel.Hide();
            }
        }

        public void ShowWorkflowControlWindow()
        {
            // Passing false to the clean command keeps the workflow buttons visible.
            _dicomPanelViewModel.CleanUICommand.Execute(false); // pass false to keep buttons visible
            //bring to front of ECG if Ecg exists
            if (_dicomPanelViewModel.wfManagement.ShowHide2.Visibility == Visibility.Visible)
            {
                // The client connection hears about the expanded window only when ShowHide2 is
                // visible. The connection is created at the end of OnInit.
                _wsrInterface._ClientConnection.SendWorkflowWindowExpanded();
            }
        }

        public bool IsWorkflowWindowVisible()
        {
            // Only Visible counts; both Hidden and Collapsed return false.
            return (_workflowPanel.Visibility == Visibility.Visible);
        }

        #region Vitals related methods

        /// <summary>
        /// The vitals methods in this region forward to the view model's vitalsTab, and several of
        /// them read its check boxes and radio buttons directly.
        /// </summary>
        public bool ShowVitalSigns()
        {
            return _dicomPanelViewModel.vitalsTab.ShowVitalSigns();
        }

        public void ToggleShowValuesState()
        {
            _dicomPanelViewModel.vitalsTab.ToggleShowValuesState();
        }

        public bool AreVitalsValuesLocked()
        {
           return _dicomPanelViewModel.vitalsTab.AreVitalsValuesLocked();
        }

        public void ClearVitalsValues(bool value)
        {
            _dicomPanelViewModel.vitalsTab.ClearVitalsValues(value);
        }

        public void SaveValsToRegistry()
        {
            _dicomPanelViewModel.vitalsTab.SaveValsToRegistry();
        }

        public int GetSelectedVitalsDevice()
        {
            // Casts whatever GetSelectedVitalsDevice returns for the device combo box to int for
            // callers.
            return (int)_dicomPanelViewModel.vitalsTab.GetSelectedVitalsDevice(_dicomPanelViewModel.vitalsTab.cmbDevice);
        }

        public bool GetBPFromDeviceChecked()
        {
            // True only when the blood pressure box is ticked and its from-device radio is
            // selected. An unticked box or a manual choice gives false.
            return (_dicomPanelViewModel.vitalsTab.GetCheckBoxValue(_dicomPanelViewModel.vitalsTab.cbBloodPressure) &&
                    _dicomPanelViewModel.vitalsTab.GetRadioButtonIsChecked(_dicomPanelViewModel.vitalsTab.rbBPFromDevice));
        }

        public bool GetTempFromDeviceChecked()
        {
            return (_dicomPanelViewModel.vitalsTab.GetCheckBoxValue(_dicomPanelViewModel.vitalsTab.cbTemperature) &&
                    _dicomPanelViewModel.vitalsTab.GetRadioButtonIsChecked(_dicomPanelViewModel.vitalsTab.rbTempFromDevice));
        }

        public bool GetTempInFahrenheitChecked()
        {
            // Reads only the Fahrenheit radio button; SendVitalsToCVL treats a false result as
            // Celsius.
            return _dicomPanelViewModel.vitalsTab.GetRadioButtonIsChecked(_dicomPanelViewModel.vitalsTab.rbTempF);
        }

        public bool GetSpO2FromDeviceChecked()
        {
            // Same pattern as blood pressure: the SpO2 box must be ticked and its from-device
            // radio selected.
            return (_dicomPanelViewModel.vitalsTab.GetCheckBoxValue(_dicomPanelViewModel.vitalsTab.cbSpO2Level) &&
                    _dicomPanelViewModel.vitalsTab.GetRadioButtonIsChecked(_dicomPanelViewModel.vitalsTab.rbSpO2FromDevice));
        }

        public bool GetPulseFromDeviceChecked()
        {
            // Pulse follows the same rule: true only when the box is ticked and the from-device
            // radio is selected.
            return (_dicomPanelViewModel.vitalsTab.GetCheckBoxValue(_dicomPanelViewModel.vitalsTab.cbPulseRate) &&
                    _dicomPanelViewModel.vitalsTab.GetRadioButtonIsChecked(_dicomPanelViewModel.vitalsTab.rbPulseFromDevice));
        }

        public string GetBPManualEnteredData()
        {
            // Returns the display text built by the vitals tab; SendVitalsToCVL parses it in the
            // form "label: 120/80 unit".
            return _dicomPanelViewModel.vitalsTab.GetBPManualEnteredData();
        }

        public string GetTempManualEnteredData()
        {
            return _dicomPanelViewModel.vitalsTab.GetTempManualEnteredData();
        }

        public string GetSpO2ManualEnteredData()
        {
            return _dicomPanelViewModel.vitalsTab.GetSpO2ManualEnteredData();
        }

        public string GetPulseRateManualEnteredData()
        {
            return _dicomPanelViewModel.vitalsTab.GetPulseRateManualEnteredData();
        }

        public string GetAllManualEnteredVitalsData()
        {
            // Returns all manually entered vitals as one string, built by the vitals tab.
            return _dicomPanelViewModel.vitalsTab.GetAllManualEnteredVitalsData();
        }

        /// <summary>
        /// The values passed in are sent unchanged unless that measurement is ticked and set to
        /// manual; in that case the number is parsed from the tab's manual entry text.
        /// </summary>
        public void SendVitalsToCVL(int sys, int dia, decimal temp, int spo2, int pulse)
        {
            bool bpSelected = _dicomPanelViewModel.vitalsTab.GetCheckBoxValue(_dicomPanelViewModel.vitalsTab.cbBloodPressure);
            // Manual means the from-device radio is not selected; this flag is sent along with the
            // values.
            bool bpManual = !_dicomPanelViewModel.vitalsTab.GetRadioButtonIsChecked(_dicomPanelViewModel.vitalsTab.rbBPFromDevice);
            bool tempSelected = _dicomPanelViewModel.vitalsTab.GetCheckBoxValue(_dicomPanelViewModel.vitalsTab.cbTemperature);
            bool tempManual = !_dicomPanelViewModel.vitalsTab.GetRadioButtonIsChecked(_dicomPanelViewModel.vitalsTab.rbTempFromDevice);
            bool pulseSelected = _dicomPanelViewModel.vitalsTab.GetCheckBoxValue(_dicomPanelViewModel.vitalsTab.cbPulseRate);
            bool pulseManual = !_dicomPanelViewModel.vitalsTab.GetRadioButtonIsChecked(_dicomPanelViewModel.vitalsTab.rbPulseFromDevice);
            bool spo2Selected = _dicomPanelViewModel.vitalsTab.GetCheckBoxValue(_dicomPanelViewModel.vitalsTab.cbSpO2Level);
            bool spo2Manual = !_dicomPanelViewModel.vitalsTab.GetRadioButtonIsChecked(_dicomPanelViewModel.vitalsTab.rbSpO2FromDevice);
            // Celsius is the inverse of the Fahrenheit radio, so when neither radio is selected
            // the temperature is reported as Celsius.
            bool tempCelsius = !GetTempInFahrenheitChecked();
            // Each value starts as the device reading, so when the manual text cannot be split as
            // expected the device value goes out.
            int updatedSys = sys;
            int updatedDia = dia;
            int updatedSpO2 = spo2;
            int updatedPulse = pulse;
            decimal updatedTemp = temp;

            if (bpSelected)
            {
                if (bpManual)
                {
                    string data = GetBPManualEnteredData();
                    // Takes the part after ": ", cuts it at the first space, then splits on '/'.
                    // "BP: 120/80 mmHg" gives "120/80" and then systolic 120, diastolic 80.
                    string[] segs = data.Split(new string[] { ": " }, StringSplitOptions.None);
                    if (segs.Length > 1)
                    {
                        string values = segs[1].Split(new char[] { ' ' })[0];
                        string[] splits = values.Split(new char[] { '/' });

                        // Without a '/' in the token both blood pressure values stay at the device
                        // readings.
                        if (splits.Length > 1)
                        {
                            // Convert.ToInt32 throws on non-numeric text such as "12a", and the
                            // exception reaches the caller because there is no catch here.
                            updatedSys = Convert.ToInt32(splits[0]);
                            updatedDia = Convert.ToInt32(splits[1]);
                        }
                    }
                }
            }

            if (tempSelected)
            {
                if (tempManual)
                {
                    string data = GetTempManualEnteredData();
                    string[] segs = data.Split(new string[] { ": " }, StringSplitOptions.None);
                    if (segs.Length > 1)
                    {
                        // The temperature is the first space-separated token after ": ", so "Temp:
                        // 98.6 F" gives 98.6. decimal.Parse uses the current culture's decimal
                        // separator.
                        string[] splits = segs[1].Split(new char[] { ' ' });
                        if (splits.Length > 0)
                        {
                            updatedTemp = decimal.Parse(splits[0]);
                        }
                    }
                }
            }

            if (pulseSelected)
            {
                if (pulseManual)
                {
                    string data = GetPulseRateManualEnteredData();
                    string[] segs = data.Split(new string[] { ": " }, StringSplitOptions.None);
                    if (segs.Length > 1)
                    {
                        // Same split as temperature: "Pulse: 72 bpm" yields 72.
                        string[] splits = segs[1].Split(new char[] { ' ' });
                        if (splits.Length > 0)
                        {
                            updatedPulse = Convert.ToInt32(splits[0]);
                        }
                    }
                }
            }

            if (spo2Selected)
            {
                if (spo2Manual)
                {
                    string data = GetSpO2ManualEnteredData();
                    string[] segs = data.Split(new string[] { ": " }, StringSplitOptions.None);
                    if (segs.Length > 1)
                    {
                        // SpO2 is cut at '%' instead of a space, so "SpO2: 98%" yields 98.
                        string[] splits = segs[1].Split(new char[] { '%' });
                        if (splits.Length > 0)
                        {
                            updatedSpO2 = Convert.ToInt32(splits[0]);
                        }
                    }
                }
            }

            // Without a client connection the values are dropped with no log entry. Instance is
            // the same singleton held in _wsrInterface.
            if (WSRInterface.Instance._ClientConnection != null)
            {
                WSRInterface.Instance._ClientConnection.SendCVLVitalsValues(bpSelected, bpManual, updatedSys, updatedDia, tempSelected, tempManual, updatedTemp,
                                                      tempCelsius, pulseSelected, pulseManual, updatedPulse, spo2Selected, spo2Manual, updatedSpO2);
            }
        }

        #endregion

        /// <summary>
        /// Save settings
        /// </summary>
        public void SaveSettings()
        {
            // Writes every view model setting into this module's settings section and then
            // persists it with Settings.SaveSettings. Any failure is logged and swallowed.
            try
            {
                if (Logger != null)
                    Logger.Debug("Dicom: SaveSettings started.");

                // Key names must match the ones OnInit reads; a renamed key reads back as empty or
                // zero on the next start.
                Settings.SetDataRef<string>(Name, "station_name", _dicomPanelViewModel.StationName);
                Settings.SetDataRef<string>(Name, "institution_name", _dicomPanelViewModel.InstitutionName);

                // Every DICOM peer is stored as an AET, host and port triple; ports go in as ints
                // through SetDataVal and names as strings through SetDataRef.
                Settings.SetDataRef<string>(Name, "local_aet", _dicomPanelViewModel.LocalAET);
                Settings.SetDataRef<string>(Name, "local_host", _dicomPanelViewModel.LocalHost);
                Settings.SetDataVal<int>(Name, "local_port", _dicomPanelViewModel.LocalPort);

                Settings.SetDataRef<string>(Name, "worklist_aet", _dicomPanelViewModel.MwlAET);
                Settings.SetDataRef<string>(Name, "worklist_host", _dicomPanelViewModel.MwlHost);
                Settings.SetDataVal<int>(Name, "worklist_port", _dicomPanelViewModel.MwlPort);

                Settings.SetDataRef<string>(Name, "storage_aet", _dicomPanelViewModel.StorageAET);
                Settings.SetDataRef<string>(Name, "storage_host", _dicomPanelViewModel.StorageHost);
                Settings.SetDataVal<int>(Name, "storage_port", _dicomPanelViewModel.StoragePort);

                Settings.SetDataRef<string>(Name, "mpps_aet", _dicomPanelViewModel.MppsAET);
                Settings.SetDataRef<string>(Name, "mpps_host", _dicomPanelViewModel.MppsHost);
                Settings.SetDataVal<int>(Name, "mpps_port", _dicomPanelViewModel.MppsPort);

                Settings.SetDataRef<string>(Name, "qr_aet", _dicomPanelViewModel.QRAET);
                Settings.SetDataRef<string>(Name, "qr_host", _dicomPanelViewModel.QRHost);
                Settings.SetDataVal<int>(Name, "qr_port", _dicomPanelViewModel.QRPort);

                // no long used, but keep it around
                Settings.SetDataVal<int>(Name, "number_of_retrials", 0);
                // Clamps the retry interval into the range MINIMUM_INTERVAL to MAXIMUM_INTERVAL
                // and writes the clamped value back into the view model, so the UI shows what is
                // saved.
                if (_dicomPanelViewModel.RetryIntervals < _dicomPanelViewModel.MINIMUM_INTERVAL)
                {
                    _dicomPanelViewModel.RetryIntervals = _dicomPanelViewModel.MINIMUM_INTERVAL;
                }
                else if (_dicomPanelViewModel.RetryIntervals > _dicomPanelViewModel.MAXIMUM_INTERVAL)
                {
                    _dicomPanelViewModel.RetryIntervals = _dicomPanelViewModel.MAXIMUM_INTERVAL;
                }
                // The clamped interval is saved here; on load, OnInit only enforces the minimum.
                Settings.SetDataVal<int>(Name, "retry_intervals", _dicomPanelViewModel.RetryIntervals);

                Settings.SetDataRef<string>(Name, "HL7_host", _dicomPanelViewModel.HL7Host);
                Settings.SetDataVal<int>(Name, "HL7_port", _dicomPanelViewModel.HL7Port);
                // Dots are removed from the version text, so "2.5" is stored as "25". OnInit
                // passes the stored text to Enum.Parse.
                Settings.SetDataRef<string>(Name, "HL7_version", _hl7Interface.HL7VersionStr.Replace(".", ""));

                // Added support for Storage Commitment settings
                Settings.SetDataRef<string>(Name, "storage_commitment_aet", _dicomPanelViewModel.StorageCmmtAET);
                Settings.SetDataRef<string>(Name, "storage_commitment_host", _dicomPanelViewModel.StorageCmmtHost);
                Settings.SetDataVal<int>(Name, "storage_commitment_port", _dicomPanelViewModel.StorageCmmtPort);
                Settings.SetDataVal<bool>(Name, "separate_storage_commitment", _dicomPanelViewModel.UseSeparateStorageCmmt);

                // TLS is stored as a real bool, while the shared storage commitment flag below is
                // stored as text.
                Settings.SetDataVal<bool>(Name, "use_tls", _dicomPanelViewModel.UseTLS);

                // Stored as the strings "Yes" or "No"; OnInit treats only an exact "Yes" as true.
                string boolStr = string.Empty;
                if (_dicomPanelViewModel.UseSharedAETStorageCmmt)
                {
                    boolStr = "Yes";
                }
                else
                {
                    boolStr = "No";
                }
                Settings.SetDataRef<string>(Name, "use_shared_aet_storage_cmmt", boolStr);

                // Workflow step checkboxes are saved one to one. On load, OnInit overrides the
                // patient and worklist selection flags according to the mode.
                Settings.SetDataVal<bool>(Name, "show_workflow_window", _dicomPanelViewModel.WFShowWorkflowWindowCB);
                Settings.SetDataVal<bool>(Name, "patient_selection", _dicomPanelViewModel.WFPatientSelectionCB);
                Settings.SetDataVal<bool>(Name, "worklist_selection", _dicomPanelViewModel.WFWorklistSelctionCB);
                Settings.SetDataVal<bool>(Name, "vital_signs_selection", _dicomPanelViewModel.WFVitalSignsCB);
                Settings.SetDataVal<bool>(Name, "imaging_selection", _dicomPanelViewModel.WFImagingCB);
                Settings.SetDataVal<bool>(Name, "ekg_selection", _dicomPanelViewModel.WFEKGCB);
                Settings.SetDataVal<bool>(Name, "dictation_selection", _dicomPanelViewModel.WFDictationCB);
                Settings.SetDataVal<bool>(Name, "soap_selection", _dicomPanelViewModel.WFSoapCB);
                Settings.SetDataVal<bool>(Name, "report_selection", _dicomPanelViewModel.WFGenReportCB);

                // The mode radio buttons are saved as separate bools. On load, all of them being
                // false falls back to the no-PACS mode.
                Settings.SetDataVal<bool>(Name, "no_pacs", _dicomPanelViewModel.WFNoPACSRB);
                Settings.SetDataVal<bool>(Name, "use_non_cc", _dicomPanelViewModel.WFNonCCRB);
                Settings.SetDataVal<bool>(Name, "use_webservices", _dicomPanelViewModel.WFWebservicesRB);
                Settings.SetDataVal<bool>(Name, "use_hl7", _dicomPanelViewModel.WFHL7RB);

                Settings.SetDataVal<int>(Name, "upload_speed", _dicomPanelViewModel.UploadSpeed);

                // Only this method persists explicitly; OnSaveSettings leaves persistence to the
                // base class.
                Settings.SaveSettings();

                if (Logger != null)
                    Logger.Debug("Dicom: SaveSettings complete.");
            }
            catch (Exception ex)
            {
                if (Logger != null)
                    Logger.Error("Failed save dicom settings:" + ex.ToString());
            }
        }
        
        /// <summary>
        /// Order matters here: services and settings are set up before the session manager's
        /// HasPACS flag is derived, and the client connection and session list come last.
        /// </summary>
        protected override void OnInit()
        {
            // The base class runs first so that Settings, Logger, Core and UserInterface are
            // available below.
            base.OnInit();

            // The workflow panel is created here rather than in the constructor, so workflow
            // methods need OnInit to have run.
            _workflowPanel = new WorkflowControl();

            // Copies the instance Logger into the static field used by BuildInitialSessionList and
            // OnShutDown.
            logger = Logger;

            // The view model gets the UI, core, logger and windows before any settings are loaded
            // into it.
            _dicomPanelViewModel.UserInterface = UserInterface;
            _dicomPanelViewModel.Core = Core;
            _dicomPanelViewModel.Logger = Logger;
            _dicomPanelViewModel.wfManagement = _workflowPanel;
            _dicomPanelViewModel.communicationStatus = _communicationStatusOds;

            // Flags the view model as starting up while the rest of the initialization runs.
            _dicomPanelViewModel.AtStartUp = true;

            // get acquisition service
            try
            {
                // Each service lookup has its own try block, so one missing service does not stop
                // the others or the rest of OnInit.
                acqusition = Core.ServiceManager.GetServiceType<IAcqusitionService>("CapSure2.ImageAcqusition");
                if (Logger != null)
                    Logger.Debug("grabbed acquisition service");
            }
            catch (Exception ex)
            {
                if (Logger != null)
                    Logger.Error("Failed to grab acquisition service:" + ex.ToString());
            }

            // get vitals service
            try
            {
                vitals = Core.ServiceManager.GetServiceType<IWelchAllynService>("CapSure2.WelchAllynControl");
                _dicomPanelViewModel.VitalsService = vitals;
                if (Logger != null)
                    Logger.Debug("grabbed vitals service");
            }
            catch (Exception ex)
            {
                // On failure the view model copy is cleared explicitly, so it holds null rather
                // than a stale reference.
                _dicomPanelViewModel.VitalsService = null;
                if (Logger != null)
                    Logger.Error("Failed to grab vitals service:" + ex.ToString());
            }

            // get store forward service
            try
            {
                sf = Core.ServiceManager.GetServiceType<IStoreForward>("CapSure2.StoreForward");
                _dicomPanelViewModel.StoreForward = sf;
                if (Logger != null)
                    Logger.Debug("grabbed store forward service");
            }
            catch (Exception ex)
            {
                _dicomPanelViewModel.StoreForward = null;
                if (Logger != null)
                    Logger.Error("Failed to grab store forward  service:" + ex.ToString());
            }

            // add new panel
            try
            {
                // Adds the tab panel to the host's right panel; a failure is logged and
                // initialization continues.
                UserInterface.RightPanel.Add(_dicomTabPanel);
                if (Logger != null)
                    Logger.Debug("panel added");
            }
            catch (Exception ex)
            {
                if (Logger != null)
                    Logger.Error("failed to add panel:" + ex.ToString());
            }

            // Add the OSD
            try
            {
                // Because _displayOSD defaults to false, this step normally takes the remove
                // branch.
                if (DisplayOSD)
                {
                    UserInterface.WorkSpaceManagerControl.PatientInfoGrid2.Children.Add(_patientOds);
                }
                else
                {
                    UserInterface.WorkSpaceManagerControl.PatientInfoGrid2.Children.Remove(_patientOds);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to add patient OSD: " + e.ToString());
            }

            // Add the Communication Status OSD
            try
            {
                // The communication status display is added only when the grid does not already
                // hold it.
                bool contain = UserInterface.WorkSpaceManagerControl.CommunicationInfoGrid.Children.Contains(_communicationStatusOds);
                if (contain == false)
                    UserInterface.WorkSpaceManagerControl.CommunicationInfoGrid.Children.Add(_communicationStatusOds);
            }
            catch (Exception e)
            {
                if (Logger != null)
                    Logger.Error("Failed to add Communication Status ODS: " + e.Message);
            }


            // Add the Notification AET ODS
            try
            {
                bool contain = UserInterface.WorkSpaceManagerControl.AetNotificationGrid.Children.Contains(_aetNotificationOds);
                if (contain == false)
                    UserInterface.WorkSpaceManagerControl.AetNotificationGrid.Children.Add(_aetNotificationOds);
            }
            catch (Exception e)
            {
                if (Logger != null)
                    Logger.Error("Failed to add AET Notification ODS: " + e.Message);
            }


            // tool bar mapping
            IUserInterface userInterface = Core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            // Registers the six workflow toolbar buttons at positions 0 through 5. OnShutDown
            // unregisters the same six.
            if (userInterface != null)
            {
                // patient selection
                userInterface.WorkSpaceManagerControl.ToolBar.RegisterWFItem(_dicomPanelViewModel._patSelBtn as ButtonBase,0);
                userInterface.WorkSpaceManagerControl.ToolBar.RegisterWFItem(_dicomPanelViewModel._wlSelBtn as ButtonBase, 1);
                userInterface.WorkSpaceManagerControl.ToolBar.RegisterWFItem(_dicomPanelViewModel._vitalsBtn as ButtonBase, 2);
                userInterface.WorkSpaceManagerControl.ToolBar.RegisterWFItem(_dicomPanelViewModel._ecgBtn as ButtonBase, 3);
                userInterface.WorkSpaceManagerControl.ToolBar.RegisterWFItem(_dicomPanelViewModel._soapBtn as ButtonBase, 4);
                userInterface.WorkSpaceManagerControl.ToolBar.RegisterWFItem(_dicomPanelViewModel._reportBtn as ButtonBase, 5);
            }
			
            // load settings
            try
            {
                // Every setting below shares one try block, so the first exception skips all later
                // settings and leaves them at their earlier values.
                string StationName = Settings.GetDataRef<string>(Name, "station_name");

                string InstitutionName = Settings.GetDataRef<string>(Name, "institution_name");
                // String settings are applied only when non-blank, so a missing key keeps the view
                // model's existing value.
                if (!string.IsNullOrWhiteSpace(StationName))
                {
                    _dicomPanelViewModel.StationName = StationName;
                }

                if (!string.IsNullOrWhiteSpace(InstitutionName))
                {
                    _dicomPanelViewModel.InstitutionName = InstitutionName;
                }

                string LocalAET = Settings.GetDataRef<string>(Name, "local_aet");

                if (!string.IsNullOrWhiteSpace(LocalAET))
                {
                    _dicomPanelViewModel.LocalAET = LocalAET;
                }

                string LocalHost = Settings.GetDataRef<string>(Name, "local_host");

                if (!string.IsNullOrWhiteSpace(LocalHost))
                {
                    _dicomPanelViewModel.LocalHost = LocalHost;
                }

                // Ports are applied unconditionally: a missing key becomes 0 through
                // GetValueOrDefault.
                int LocalPort = Settings.GetDataVal<int>(Name, "local_port").GetValueOrDefault();

                _dicomPanelViewModel.LocalPort = LocalPort;

                string MwlAET = Settings.GetDataRef<string>(Name, "worklist_aet");

                if (!string.IsNullOrWhiteSpace(MwlAET))
                {
                    _dicomPanelViewModel.MwlAET = MwlAET;
                }

                string MwlHost = Settings.GetDataRef<string>(Name, "worklist_host");

                if (!string.IsNullOrWhiteSpace(MwlHost))
                {
                    _dicomPanelViewModel.MwlHost = MwlHost;
                }

                int MwlPort = Settings.GetDataVal<int>(Name, "worklist_port").GetValueOrDefault();

                _dicomPanelViewModel.MwlPort = MwlPort;

                string StorageAET = Settings.GetDataRef<string>(Name, "storage_aet");

                if (!string.IsNullOrWhiteSpace(StorageAET))
                {
                    _dicomPanelViewModel.StorageAET = StorageAET;
                }

                string StorageHost = Settings.GetDataRef<string>(Name, "storage_host");

                if (!string.IsNullOrWhiteSpace(StorageHost))
                {
                    _dicomPanelViewModel.StorageHost = StorageHost;
                }

                int StoragePort = Settings.GetDataVal<int>(Name, "storage_port").GetValueOrDefault();

                _dicomPanelViewModel.StoragePort = StoragePort;

                string MppsAET = Settings.GetDataRef<string>(Name, "mpps_aet");

                if (!string.IsNullOrWhiteSpace(MppsAET))
                {
                    _dicomPanelViewModel.MppsAET = MppsAET;
                }

                string MppsHost = Settings.GetDataRef<string>(Name, "mpps_host");

                if (!string.IsNullOrWhiteSpace(MppsHost))
                {
                    _dicomPanelViewModel.MppsHost = MppsHost;
                }

                int MppsPort = Settings.GetDataVal<int>(Name, "mpps_port").GetValueOrDefault();

                _dicomPanelViewModel.MppsPort = MppsPort;

                string QRAET = Settings.GetDataRef<string>(Name, "qr_aet");

                if (!string.IsNullOrWhiteSpace(QRAET))
                {
                    _dicomPanelViewModel.QRAET = QRAET;
                }

                string QRHost = Settings.GetDataRef<string>(Name, "qr_host");

                if (!string.IsNullOrWhiteSpace(QRHost))
                {
                    _dicomPanelViewModel.QRHost = QRHost;
                }

                int QRPort = Settings.GetDataVal<int>(Name, "qr_port").GetValueOrDefault();

                _dicomPanelViewModel.QRPort = QRPort;

                // no long used, but keep it around
                int numberOfRetrials = 0;

                // A missing or non-positive interval falls back to MINIMUM_INTERVAL. No upper
                // bound is applied here; saving applies it.
                int retryIntervals = Settings.GetDataVal<int>(Name, "retry_intervals").GetValueOrDefault();
                if (retryIntervals <= 0)
                {
                    retryIntervals = _dicomPanelViewModel.MINIMUM_INTERVAL;
                }

                // The retry count is always set to 0 here, whatever value is stored.
                _dicomPanelViewModel.NumberOfRetrials = numberOfRetrials;
                _dicomPanelViewModel.RetryIntervals = retryIntervals;

                string HL7Host = Settings.GetDataRef<string>(Name, "HL7_host");

                if (!string.IsNullOrWhiteSpace(HL7Host))
                {
                    _dicomPanelViewModel.HL7Host = HL7Host;
                }

                int HL7Port = Settings.GetDataVal<int>(Name, "HL7_port").GetValueOrDefault();

                string HL7Version = Settings.GetDataRef<string>(Name, "HL7_version");
                // A missing version becomes "NA" before parsing. Enum.Parse throws on a name that
                // HL7Versions does not define, which ends the settings load.
                if (string.IsNullOrWhiteSpace(HL7Version))
                {
                    HL7Version = "NA";
                }
                _hl7Interface.HL7Version = (HL7Interface.HL7Versions)Enum.Parse(typeof(HL7Interface.HL7Versions), HL7Version);

                _dicomPanelViewModel.HL7Port = HL7Port;

                // Added support for Storage Commitment settings
                string storageCmmtAET = Settings.GetDataRef<string>(Name, "storage_commitment_aet");
                // Unlike the other string settings, the storage commitment AET and host are
                // assigned even when empty or null.
                _dicomPanelViewModel.StorageCmmtAET = storageCmmtAET;

                string storageCmmtHost = Settings.GetDataRef<string>(Name, "storage_commitment_host");
                _dicomPanelViewModel.StorageCmmtHost = storageCmmtHost;

                int storageCmmtPort = Settings.GetDataVal<int>(Name, "storage_commitment_port").GetValueOrDefault();
                _dicomPanelViewModel.StorageCmmtPort = storageCmmtPort;

                bool useSeparateStorageCmmt = Settings.GetDataVal<bool>(Name, "separate_storage_commitment").GetValueOrDefault();
                _dicomPanelViewModel.UseSeparateStorageCmmt = useSeparateStorageCmmt;

                // This reads the store-forward module's own settings section. When a store folder
                // is set there, the root comes from the StoreForward service rather than from the
                // text that was read.
                string StoreForFolder = Settings.GetDataRef<string>("CapSure2.StoreForward", "store_folder");
                if (!String.IsNullOrEmpty(StoreForFolder))
                {
                    _dicomPanelViewModel.RootStoreFolder = _dicomPanelViewModel.StoreForward.GetFolderLocation();
                }
                else
                {
                    string csPath = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                    // With no store folder configured, the root is a fixed relative path under
                    // CommonApplicationData.
                    _dicomPanelViewModel.RootStoreFolder = Path.Combine(csPath, "LANLEDEX GROUP LLC\\CapSure2.0\\Sessions");
                    // The default is saved under this module's section, not the store-forward
                    // section it was read from.
                    Settings.SetDataRef<string>(Name, "store_folder", _dicomPanelViewModel.RootStoreFolder);
                }

                string BackupStoreFolder = Settings.GetDataRef<string>("CapSure2.StoreForward", "mirror_folder");
                _dicomPanelViewModel.BackupStoreFolder = BackupStoreFolder;

                string StoreForUseMirror = Settings.GetDataRef<string>("CapSure2.StoreForward", "mirror_checked");

                // Only the exact string "Yes" turns on the mirror store; anything else, including
                // null, turns it off.
                if (StoreForUseMirror == "Yes")
                {
                    _dicomPanelViewModel.UseBackupStore = true;
                }
                else
                {
                    _dicomPanelViewModel.UseBackupStore = false;
                }

                // If Nothing Set - restore NO PACS
                if (_dicomPanelViewModel.IsNotVistA)
                {
                    // When IsNotVistA is true, the three connection modes come from settings, and
                    // all three being false selects no-PACS.
                    bool NonCC = Settings.GetDataVal<bool>(Name, "use_non_cc").GetValueOrDefault();
                    bool WS = Settings.GetDataVal<bool>(Name, "use_webservices").GetValueOrDefault();
                    bool noPACS = Settings.GetDataVal<bool>(Name, "no_pacs").GetValueOrDefault();
                    if ((NonCC == false) && (WS == false) && (noPACS == false))
                    {
                        _dicomPanelViewModel.WFNonCCRB = false;
                        _dicomPanelViewModel.WFWebservicesRB = false;
                        _dicomPanelViewModel.WFNoPACSRB = true;
                    }
                    else
                    {
                        _dicomPanelViewModel.WFNonCCRB = NonCC;
                        _dicomPanelViewModel.WFWebservicesRB = WS;
                        _dicomPanelViewModel.WFNoPACSRB = noPACS;
                    }
                    
                    bool hl7 = Settings.GetDataVal<bool>(Name, "use_hl7").GetValueOrDefault();
                    _dicomPanelViewModel.WFHL7RB = hl7;
                }
                else
                {
                    // Otherwise the mode is fixed to NonCC with HL7 off, and the stored mode flags
                    // are ignored.
                    _dicomPanelViewModel.WFNoPACSRB = false;
                    _dicomPanelViewModel.WFNonCCRB = true;
                    _dicomPanelViewModel.WFWebservicesRB = false;
                    _dicomPanelViewModel.WFHL7RB = false;
                }
                
                bool tls = Settings.GetDataVal<bool>(Name, "use_tls").GetValueOrDefault();
                _dicomPanelViewModel.UseTLS = tls;

                // The value is first read as a string only to find out whether a stored value
                // exists; when it is absent the upload speed defaults to 2.
                string speed = Settings.GetDataRef<string>(Name, "upload_speed");
                if (string.IsNullOrEmpty(speed))
                {
                    _dicomPanelViewModel.UploadSpeed = 2;
                }
                else
                {
                    int uploadSpeed = Settings.GetDataVal<int>(Name, "upload_speed").GetValueOrDefault();
                    _dicomPanelViewModel.UploadSpeed = uploadSpeed;
                }

                // An optional configuration file beside the application, built from CapSurePath
                // and a fixed file name, overrides the values loaded above for each key it
                // contains.
                string PACSConfigurationFileName = _dicomPanelViewModel.CapSurePath + "Norrotro.dat";

                if (File.Exists(PACSConfigurationFileName))
                {
                    string line = string.Empty;

                    // Read the configuration file line by line
                    using (StreamReader lSW = new StreamReader(PACSConfigurationFileName))
                    {
                        // Each line is "key:value" and keys are matched case-insensitively. Only
                        // the text between the first and second colon is used, so "LocalPort:104"
                        // sets port 104.
                        while ((line = lSW.ReadLine()) != null)
                        {
                            String[] rawData = line.Split(':');
            
                            // Keys that do not match any case fall into the default branch and are
                            // ignored.
                            switch (rawData[0].ToLower())
                            {
                                case "institution":
                                    _dicomPanelViewModel.InstitutionName = rawData[1];
                                    break;
                                case "localaet":
                                    _dicomPanelViewModel.LocalAET = rawData[1];
                                    break;
                                case "localhost":
                                    _dicomPanelViewModel.LocalHost = rawData[1];
                                    break;
                                case "localport":
                                    // An empty port value gives 0. Non-numeric text makes
                                    // Convert.ToInt32 throw, which ends the rest of the settings
                                    // load.
                                    if (string.IsNullOrEmpty(rawData[1]))
                                        _dicomPanelViewModel.LocalPort = 0;
                                    else
                                        _dicomPanelViewModel.LocalPort = Convert.ToInt32(rawData[1]);
                                    break;
                                case "worklistaet":
                                    _dicomPanelViewModel.MwlAET = rawData[1];
                                    break;
                                case "worklisthost":
                                    _dicomPanelViewModel.MwlHost = rawData[1];
                                    break;
                                case "worklistport":
                                    if (string.IsNullOrEmpty(rawData[1]))
                                        _dicomPanelViewModel.MwlPort = 0;
                                    else
                                        _dicomPanelViewModel.MwlPort = Convert.ToInt32(rawData[1]);
                                    break;
                                case "storageaet":
                                    _dicomPanelViewModel.StorageAET = rawData[1];
                                    break;
                                case "storagehost":
                                    _dicomPanelViewModel.StorageHost = rawData[1];
                                    break;
                                case "storageport":
                                    if (string.IsNullOrEmpty(rawData[1]))
                                        _dicomPanelViewModel.StoragePort = 0;
                                    else
                                        _dicomPanelViewModel.StoragePort = Convert.ToInt32(rawData[1]);
                                    break;
                                case "mppsaet":
                                    _dicomPanelViewModel.MppsAET = rawData[1];
                                    break;
                                case "mppshost":
                                    _dicomPanelViewModel.MppsHost = rawData[1];
                                    break;
                                case "mppsport":
                                    if (string.IsNullOrEmpty(rawData[1]))
                                        _dicomPanelViewModel.MppsPort = 0;
                                    else
                                        _dicomPanelViewModel.MppsPort = Convert.ToInt32(rawData[1]);
                                    break;
                                case "qraet":
                                    _dicomPanelViewModel.QRAET = rawData[1];
                                    break;
                                case "qrhost":
                                    _dicomPanelViewModel.QRHost = rawData[1];
                                    break;
                                case "qrport":
                                    if (string.IsNullOrEmpty(rawData[1]))
                                        _dicomPanelViewModel.QRPort = 0;
                                    else
                                        _dicomPanelViewModel.QRPort = Convert.ToInt32(rawData[1]);
                                    break;
                                // Boolean lines count as true only for a case-insensitive "true";
                                // any other text gives false.
                                case "usetls":
                                    if (rawData[1].ToLower() == "true")
                                        _dicomPanelViewModel.UseTLS = true;
                                    else
                                        _dicomPanelViewModel.UseTLS = false;
                                    break;
                                case "usenoncc":
                                    if (rawData[1].ToLower() == "true")
                                        _dicomPanelViewModel.WFNonCCRB = true;
                                    else
                                        _dicomPanelViewModel.WFNonCCRB = false;
                                    break;
                                // The "usecc" key sets the web services radio, not a separately
                                // named flag.
                                case "usecc":
                                    if (rawData[1].ToLower() == "true")
                                        _dicomPanelViewModel.WFWebservicesRB = true;
                                    else
                                        _dicomPanelViewModel.WFWebservicesRB = false;
                                    break;
                                case "usenopacs":
                                    if (rawData[1].ToLower() == "true")
                                        _dicomPanelViewModel.WFNoPACSRB = true;
                                    else
                                        _dicomPanelViewModel.WFNoPACSRB = false;
                                    break;
                                // The value set here is replaced when the
                                // use_shared_aet_storage_cmmt setting is read after the file loop.
                                case "usestoragecommit":
                                    if (rawData[1].ToLower() == "true")
                                        _dicomPanelViewModel.UseSharedAETStorageCmmt = true;
                                    else
                                        _dicomPanelViewModel.UseSharedAETStorageCmmt = false;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }

                // Applied after the file loop, so the stored Yes/No setting decides the final
                // shared storage commitment flag; blank or anything other than "Yes" gives false.
                bool boolVal = false;
                string boolStr = Settings.GetDataRef<string>(Name, "use_shared_aet_storage_cmmt");
                if (string.IsNullOrEmpty(boolStr) || string.IsNullOrWhiteSpace(boolStr))
                {
                    boolVal = false;
                }
                else if (boolStr == "Yes")
                {
                    boolVal = true;
                }
                else
                {
                    boolVal = false;
                }
                _dicomPanelViewModel.UseSharedAETStorageCmmt = boolVal;

                // The checkbox also drives WorkflowWindowVisibilty, which
                // WorkflowManagementWindowPosition checks before showing the panel.
                bool showWorkflow = Settings.GetDataVal<bool>(Name, "show_workflow_window").GetValueOrDefault();
                _dicomPanelViewModel.WFShowWorkflowWindowCB = showWorkflow;
                if (showWorkflow == false)
                {
                    _dicomPanelViewModel.WorkflowWindowVisibilty = Visibility.Collapsed;
                }
                else
                {
                    _dicomPanelViewModel.WorkflowWindowVisibilty = Visibility.Visible;
                }

                bool patSel = false;
                bool wlSel = false;

                // When IsNotVistA is false, patient selection is forced off and worklist selection
                // forced on, whatever the stored flags say.
                if (!_dicomPanelViewModel.IsNotVistA)
                {
                    _dicomPanelViewModel.WFPatientSelectionCB = false;
                    wlSel = Settings.GetDataVal<bool>(Name, "worklist_selection").GetValueOrDefault();
                    _dicomPanelViewModel.WFWorklistSelctionCB = true;   // Vista Setings Take Precedence...always on
                }
                else
                {
                    // In no-PACS mode patient selection is on and worklist selection off. In the
                    // other modes both are turned on.
                    if (_dicomPanelViewModel.NoPACSMode)
                    {
                        patSel = Settings.GetDataVal<bool>(Name, "patient_selection").GetValueOrDefault();
                        _dicomPanelViewModel.WFPatientSelectionCB = true;
                        _dicomPanelViewModel.WFWorklistSelctionCB = false;   // No PACS
                    }
                    else
                    {
                        patSel = Settings.GetDataVal<bool>(Name, "patient_selection").GetValueOrDefault();
                        _dicomPanelViewModel.WFPatientSelectionCB = true;
                        wlSel = Settings.GetDataVal<bool>(Name, "worklist_selection").GetValueOrDefault();
                        _dicomPanelViewModel.WFWorklistSelctionCB = true;  // Non CC or CC Web Services - Use Worklist
                    }
                }

                // The remaining step flags come straight from settings, and a missing key gives
                // false.
                bool vsSel = Settings.GetDataVal<bool>(Name, "vital_signs_selection").GetValueOrDefault();
                _dicomPanelViewModel.WFVitalSignsCB = vsSel;

                bool imSel = Settings.GetDataVal<bool>(Name, "imaging_selection").GetValueOrDefault();
                _dicomPanelViewModel.WFImagingCB = imSel;

                bool egSel = Settings.GetDataVal<bool>(Name, "ekg_selection").GetValueOrDefault();
                _dicomPanelViewModel.WFEKGCB = egSel;

                bool diSel = Settings.GetDataVal<bool>(Name, "dictation_selection").GetValueOrDefault();
                _dicomPanelViewModel.WFDictationCB = diSel;

                bool soSel = Settings.GetDataVal<bool>(Name, "soap_selection").GetValueOrDefault();
                _dicomPanelViewModel.WFSoapCB = soSel;

                bool geSel = Settings.GetDataVal<bool>(Name, "report_selection").GetValueOrDefault();
                _dicomPanelViewModel.WFGenReportCB = geSel;
            }
            catch (Exception ex)
            {
                if (Logger != null)
                    Logger.Error("Failed to load Dicom settings: " + ex.ToString());
            }

            // get session manager
            try
            {
                // The DICOM item factory is registered with the session manager's settings
                // manager; a failure is only logged.
                ISessionManager sm = Core.ServiceManager.GetServiceType<ISessionManager>("CapSure2.SessionManager");
                sm.SettingsManager.RegisterItemBaseFactory(new DicomItemFactory(this.Core));
                if (Logger != null)
                    Logger.Debug("Registered dicom item factory");
            }
            catch (Exception ex)
            {
                if (Logger != null)
                    Logger.Error("failed registering dicom item factory:" + ex.ToString());
            }

            // update session manager with dicom info
            try
            {
                // Runs after the settings load because HasPACS is the inverse of the WFNoPACSRB
                // value chosen there.
                ISessionManager sm = Core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;
                _dicomPanelViewModel.SessionManager = sm;
                sm.HasPACS = !_dicomPanelViewModel.WFNoPACSRB;
            }
            catch (Exception ex)
            {
                if (Logger != null)
                    Logger.Error("Failed to get Session:" + ex.ToString());
            }
            // register main window close handler
            Core.Application.MainWindow.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);

            // load external programs to determine if program is loaded
            _dicomPanelViewModel.eNcounterConnectionLoaded = ProgramLoaded("EncounterConnection");
            // Each flag is true only when the registry names an installed executable that exists
            // on disk.
            _dicomPanelViewModel.ECGManagerLoaded = ProgramLoaded("ECGManager");

            // ECG manager support is enabled according to the other program's presence, not the
            // ECG manager's own.
            _dicomPanelViewModel.ECGManagerEnabled = _dicomPanelViewModel.eNcounterConnectionLoaded;

            // The user registry defaults are checked only when the ECG manager is installed.
            if (_dicomPanelViewModel.ECGManagerLoaded) // ECG will disable the TCP connection so the registry should already be set...
            {
                CheckHKCUKeys();
            }

            // A new client connection replaces any existing one and is started with a fixed
            // endpoint name.
            _wsrInterface._ClientConnection = new ClientConnection();
            _wsrInterface._ClientConnection.StartEndPoint("HIDDEN");

            // The list built from disk is only displayed here; it is not written to the registry.
            string sessionList = BuildInitialSessionList();
            _dicomPanelViewModel.UpdateSessionListDisplay(sessionList);
        }

        /// <summary>
        /// Scan the root session store folder to build the session list to set in the registry for the workflow window
        /// </summary>
        /// <returns></returns>
        private string BuildInitialSessionList()
        {
            // Builds the list from the root store folder: each direct subfolder with at least one
            // .dcm file anywhere below it becomes one entry.
            string sessionList = string.Empty;
            string[] directories = null;
            try
            {
                directories = Directory.GetDirectories(_dicomPanelViewModel.RootStoreFolder);
                if (directories != null)
                {
                    foreach (string d in directories)
                    {
                        // AllDirectories searches nested folders too, so a session whose .dcm
                        // files sit deeper still counts.
                        string[] fis = Directory.GetFiles(d, "*.dcm", SearchOption.AllDirectories);

                        if (fis.Count() > 0)
                        {
                            // Strips the root prefix and any backslashes: root "D:\Store" and
                            // folder "D:\Store\S1" give "S1".
                            string dir = d.Remove(0, _dicomPanelViewModel.RootStoreFolder.Length).Replace("\\", "");
                            sessionList += dir + ";";
                        }
                    }

                    // Entries are joined with ';', and the trailing separator is trimmed, so two
                    // sessions give "S1;S2".
                    sessionList = sessionList.TrimEnd(new char[] { ';' });
                }
            }
            catch (Exception ex)
            {
                // Any I/O error, such as a missing root folder, yields an empty list; the error is
                // logged through the static logger.
                directories = null;
                sessionList = string.Empty;
                logger.Error("Could not create session list: " + ex.Message);
            }
            return sessionList;
        }

        //take care of the missing Current User keys
        private void CheckHKCUKeys()
        {
            // Walks a fixed five-level key path under HKEY_CURRENT_USER\Software without asking
            // for write access.
            QuickRegistry qr = new QuickRegistry();

            bool falTest = false;
            if (qr.OpenKey("HKEY_CURRENT_USER", "Software", false) &&
                qr.OpenKeyFromCurrentKey("Cardio Control", false) &&
                qr.OpenKeyFromCurrentKey("MDW", false) &&
                qr.OpenKeyFromCurrentKey("Plugins", false) &&
                qr.OpenKeyFromCurrentKey("File Link", false))
            {
                falTest = true;
            }

            // The deepest key existing is taken to mean that every parent exists, so nothing is
            // written.
            if (falTest) //file Link Nested Key exists so ALL THE KEYS exist!
            {
                return; //no need to create anything else...
            }

            // Creates the whole path at once and writes a fixed set of defaults. A failure while
            // writing shows a message box instead of throwing.
            if (qr.CreateKey("HKEY_CURRENT_USER", @"Software\Cardio Control\MDW\Plugins\File Link") && !qr.Error)
            {
                try
                {
                    qr.SetValue("EXTFileExtension", "TIF");
                    qr.SetValue("FileOutputPattern", "%LASTNAME%%TESTTYPE%%TESTID%");
                    qr.SetValue("FileOutputDirectory", "C:\\ECGRepositoryFolder");
                    qr.SetValue("FileOutputDateFormat", "yyyyMMdd");
                    qr.SetValue("FileOutputDelimiter", "");
                    qr.SetValue("EXTInterpAdded", 1);
                    qr.SetValue("EXTTestRecorded", 1);
                    qr.SetValue("EXTTestUpdated", 1);
                    qr.SetValue("TFLInterpAdded", 1);
                    qr.SetValue("TFLTestRecorded", 1);
                    qr.SetValue("TFLTestUpdated", 1);
                    qr.SetValue("XMLInterpAdded", 1);
                    qr.SetValue("XMLTestRecorded", 1);
                    qr.SetValue("XMLTestUpdated", 1);
                    qr.SetValue("ProgID", "WelchAllyn.IWS.FileLink._frmCPFileLinkFrameworkPlugin");
                    qr.SetValue("TIFPrinterName", "Workstation File Link");
                    qr.SetValue("TIFPrinterScriptFile", "C:\\Program Files (x86)\\Cardio Control\\CardioTIF\\CPFTIF10S.INI");
                    qr.SetValue("Static", 1);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Exception: Could not create registry keys");
                }
            }
            // Opened with write access; its two values are only set when the earlier check found
            // the deepest key missing.
            if (qr.OpenKey("HKEY_CURRENT_USER", @"Software\Cardio Control\MDW\ConnectionString", true))
            {
                try
                {
                    qr.SetValue("AuthenticationMode", 0);
                    qr.SetValue("AutoLogin", 1);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Exception: Could not create registry keys");
                }
            }
        }

        /// <summary>
        /// OnModulesLoaded
        /// </summary>
        protected override void OnModulesLoaded()
        {
            // No module-specific work here; the override only calls the base class.
            base.OnModulesLoaded();
        }

        /// <summary>
        /// OnShutDown
        /// </summary>
        protected override void OnShutDown()
        {
            // stop dicom timers
            if (WSRInterface.Instance.timerWS != null)
            {
                // The timer is stopped before it is disposed, and the field is cleared so later
                // null checks see it as gone.
                _wsrInterface.timerWS.Change(Timeout.Infinite, Timeout.Infinite);
                _wsrInterface.timerWS.Dispose();
                _wsrInterface.timerWS = null;
            }

            if (WSRInterface.Instance.timerWSVerify != null)
            {
                // The verify timer gets the same stop, dispose and clear sequence as the main
                // timer.
                _wsrInterface.timerWSVerify.Change(Timeout.Infinite, Timeout.Infinite);
                _wsrInterface.timerWSVerify.Dispose();
                _wsrInterface.timerWSVerify = null;
            }

            // stop network connectivity test
            if (_dicomPanelViewModel.bwNetworkConnectivity.WorkerSupportsCancellation)
            {
                // CancelAsync only requests cancellation. The reference is cleared only when the
                // worker supports it; otherwise the worker is left alone.
                _dicomPanelViewModel.bwNetworkConnectivity.CancelAsync();
                _dicomPanelViewModel.bwNetworkConnectivity = null;
            }

            // stop session watch dog
            if (_dicomPanelViewModel.bwSessionWatchdog.WorkerSupportsCancellation)
            {
                // The session watchdog worker is cancelled and released under the same condition.
                _dicomPanelViewModel.bwSessionWatchdog.CancelAsync();
                _dicomPanelViewModel.bwSessionWatchdog = null;
            }

            if (_dicomPanelViewModel.bwCVLTimer.WorkerSupportsCancellation)
            {
                // The third worker is cancelled and released under the same condition as the other
                // two.
                _dicomPanelViewModel.bwCVLTimer.CancelAsync();
                _dicomPanelViewModel.bwCVLTimer = null;
            }

            // Marks both request flags complete after the timers stop.
            _wsrInterface.WSRRequestComplete = true;
            _wsrInterface.WSRVerifyRequestComplete = true;
            logger.Info("Dicom timers shutdown");

            // Unregister toolbar buttons
            IUserInterface userInterface = Core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
            // Unregisters the same six buttons that OnInit registered.
            userInterface.WorkSpaceManagerControl.ToolBar.UnregisterItem(_dicomPanelViewModel._patSelBtn as ButtonBase);
            userInterface.WorkSpaceManagerControl.ToolBar.UnregisterItem(_dicomPanelViewModel._wlSelBtn as ButtonBase);
            userInterface.WorkSpaceManagerControl.ToolBar.UnregisterItem(_dicomPanelViewModel._vitalsBtn as ButtonBase);
            userInterface.WorkSpaceManagerControl.ToolBar.UnregisterItem(_dicomPanelViewModel._ecgBtn as ButtonBase);
            userInterface.WorkSpaceManagerControl.ToolBar.UnregisterItem(_dicomPanelViewModel._soapBtn as ButtonBase);
            userInterface.WorkSpaceManagerControl.ToolBar.UnregisterItem(_dicomPanelViewModel._reportBtn as ButtonBase);

            // The base shutdown runs last, after the timers, workers and toolbar buttons are
            // released.
            base.OnShutDown();
        }

        /// <summary>
        /// On save dicom settings
        /// </summary>
        protected override void OnSaveSettings()
        {
            // Writes the same keys as SaveSettings, except that the retry count comes from the
            // view model, and leaves persisting them to the base class.
            try
            {
                if (Logger != null)
                    Logger.Debug("Dicom: OnSaveSettings started.");

                Settings.SetDataRef<string>(Name, "station_name", _dicomPanelViewModel.StationName);
                Settings.SetDataRef<string>(Name, "institution_name", _dicomPanelViewModel.InstitutionName);

                Settings.SetDataRef<string>(Name, "local_aet", _dicomPanelViewModel.LocalAET);
                Settings.SetDataRef<string>(Name, "local_host", _dicomPanelViewModel.LocalHost);
                Settings.SetDataVal<int>(Name, "local_port", _dicomPanelViewModel.LocalPort);

                Settings.SetDataRef<string>(Name, "worklist_aet", _dicomPanelViewModel.MwlAET);
                Settings.SetDataRef<string>(Name, "worklist_host", _dicomPanelViewModel.MwlHost);
                Settings.SetDataVal<int>(Name, "worklist_port", _dicomPanelViewModel.MwlPort);

                Settings.SetDataRef<string>(Name, "storage_aet", _dicomPanelViewModel.StorageAET);
                Settings.SetDataRef<string>(Name, "storage_host", _dicomPanelViewModel.StorageHost);
                Settings.SetDataVal<int>(Name, "storage_port", _dicomPanelViewModel.StoragePort);

                Settings.SetDataRef<string>(Name, "mpps_aet", _dicomPanelViewModel.MppsAET);
                Settings.SetDataRef<string>(Name, "mpps_host", _dicomPanelViewModel.MppsHost);
                Settings.SetDataVal<int>(Name, "mpps_port", _dicomPanelViewModel.MppsPort);

                Settings.SetDataRef<string>(Name, "qr_aet", _dicomPanelViewModel.QRAET);
                Settings.SetDataRef<string>(Name, "qr_host", _dicomPanelViewModel.QRHost);
                Settings.SetDataVal<int>(Name, "qr_port", _dicomPanelViewModel.QRPort);

                Settings.SetDataVal<int>(Name, "number_of_retrials", _dicomPanelViewModel.NumberOfRetrials);
                // The same clamp as in SaveSettings, so a value out of range is corrected in the
                // view model before it is stored.
                if (_dicomPanelViewModel.RetryIntervals < _dicomPanelViewModel.MINIMUM_INTERVAL)
                {
                    _dicomPanelViewModel.RetryIntervals = _dicomPanelViewModel.MINIMUM_INTERVAL;
                }
                else if (_dicomPanelViewModel.RetryIntervals > _dicomPanelViewModel.MAXIMUM_INTERVAL)
                {
                    _dicomPanelViewModel.RetryIntervals = _dicomPanelViewModel.MAXIMUM_INTERVAL;
                }
                Settings.SetDataVal<int>(Name, "retry_intervals", _dicomPanelViewModel.RetryIntervals);

                Settings.SetDataRef<string>(Name, "HL7_host", _dicomPanelViewModel.HL7Host);
                Settings.SetDataVal<int>(Name, "HL7_port", _dicomPanelViewModel.HL7Port);
                Settings.SetDataRef<string>(Name, "HL7_version", _hl7Interface.HL7VersionStr.Replace(".", ""));

                // Added support for Storage Commitment settings
                Settings.SetDataRef<string>(Name, "storage_commitment_aet", _dicomPanelViewModel.StorageCmmtAET);
                Settings.SetDataRef<string>(Name, "storage_commitment_host", _dicomPanelViewModel.StorageCmmtHost);
                Settings.SetDataVal<int>(Name, "storage_commitment_port", _dicomPanelViewModel.StorageCmmtPort);
                Settings.SetDataVal<bool>(Name, "separate_storage_commitment", _dicomPanelViewModel.UseSeparateStorageCmmt);

                Settings.SetDataVal<bool>(Name, "use_tls", _dicomPanelViewModel.UseTLS);

                // Stored as "Yes" or "No" to match the text comparison OnInit uses.
                String boolStr = string.Empty;
                if (_dicomPanelViewModel.UseSharedAETStorageCmmt == true)
                {
                    boolStr = "Yes";
                }
                else
                {
                    boolStr = "No";
                }
                Settings.SetDataRef<string>(Name, "use_shared_aet_storage_cmmt", boolStr);

                Settings.SetDataVal<bool>(Name, "show_workflow_window", _dicomPanelViewModel.WFShowWorkflowWindowCB);
                Settings.SetDataVal<bool>(Name, "patient_selection", _dicomPanelViewModel.WFPatientSelectionCB);
                Settings.SetDataVal<bool>(Name, "worklist_selection", _dicomPanelViewModel.WFWorklistSelctionCB);
                Settings.SetDataVal<bool>(Name, "vital_signs_selection", _dicomPanelViewModel.WFVitalSignsCB);
                Settings.SetDataVal<bool>(Name, "imaging_selection", _dicomPanelViewModel.WFImagingCB);
                Settings.SetDataVal<bool>(Name, "ekg_selection", _dicomPanelViewModel.WFEKGCB);
                Settings.SetDataVal<bool>(Name, "dictation_selection", _dicomPanelViewModel.WFDictationCB);
                Settings.SetDataVal<bool>(Name, "soap_selection", _dicomPanelViewModel.WFSoapCB);
                Settings.SetDataVal<bool>(Name, "report_selection", _dicomPanelViewModel.WFGenReportCB);

                Settings.SetDataVal<bool>(Name, "no_pacs", _dicomPanelViewModel.WFNoPACSRB);
                Settings.SetDataVal<bool>(Name, "use_non_cc", _dicomPanelViewModel.WFNonCCRB);
                Settings.SetDataVal<bool>(Name, "use_webservices", _dicomPanelViewModel.WFWebservicesRB);
                Settings.SetDataVal<bool>(Name, "use_hl7", _dicomPanelViewModel.WFHL7RB);

                Settings.SetDataVal<int>(Name, "upload_speed", _dicomPanelViewModel.UploadSpeed);

                if (Logger != null)
                    Logger.Debug("Dicom: OnSaveSettings complete.");
            }
            catch (Exception ex)
            {
                if (Logger != null)
                    Logger.Error("Failed save dicom settings:" + ex.ToString());
            }
            // Called outside the try block, so the base class still saves even after a logged
            // failure here.
            base.OnSaveSettings();
        }

        #region event handlers

        // need a handler for OSD displayed show/hide
        private void DisplayOSD_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores which property changed; every PropertyChanged raised by this class
            // re-applies the OSD state from DisplayOSD.
            if (this.DisplayOSD)
            {
                // The OSD is added only when the grid does not already hold it.
                bool contain = UserInterface.WorkSpaceManagerControl.PatientInfoGrid2.Children.Contains(_patientOds);
                if (contain == false)
                {
                    UserInterface.WorkSpaceManagerControl.PatientInfoGrid2.Children.Add(_patientOds);
                }
            }
            else
            {
                UserInterface.WorkSpaceManagerControl.PatientInfoGrid2.Children.Remove(_patientOds);
            }
        }

        /// <summary>
        /// Handler for main application window closing event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Child windows are hidden first so they do not stay on screen while the closing
                // prompts are shown.
                if (_dicomPanelViewModel.loginForm.IsVisible)
                {
                    _dicomPanelViewModel.loginForm.Hide();
                }

                if (_dicomPanelViewModel.wfWin.IsVisible)
                {
                    _dicomPanelViewModel.wfWin.Hide();
                    // Focus goes back to the owner of the workflow window, as in ECGinProgress.
                    _dicomPanelViewModel.wfWin.Owner.Activate();
                    _dicomPanelViewModel.wfWin.Owner.Focus();
                }

                // Check if there are Mpps not Stored yet or Ae files not Stored yet. If there is, we should Cancel the Close.
                if (DicomItem.AffectedInstanceMPPS != null)
                {
                    // A pending MPPS instance cancels the close and shows the view model's
                    // confirmation prompt.
                    e.Cancel = true;
                    _dicomPanelViewModel.ConfirmationClosingPrompt();
                    _dicomPanelViewModel.StoreFailed = true;
                }
                else
                {
                    _dicomPanelViewModel.StoreFailed = false;

                    // With nothing pending, the user confirms: No cancels the close, and Yes ends
                    // the session before the application exits.
                    if (Utility.ShowMessageBoxWithResult(Utilities.Instance.Localize("Close_CapSure"), string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        _dicomPanelViewModel.StoreFailed = true;
                    else
                        _dicomPanelViewModel.EndSessionOnApplicationClose();
                }
                
                // The final cancel decision is StoreFailed, and the same flag is copied to the
                // session manager. After an exception, e.Cancel keeps whatever value it held at
                // that point.
                e.Cancel = _dicomPanelViewModel.StoreFailed;
                _dicomPanelViewModel.SessionManager.StoreFailed = _dicomPanelViewModel.StoreFailed;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to end session and store files: " + ex.Message);
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Test whether a program exists
        /// </summary>
        /// <param name="name">The Name of the sub-key (Program in Capsule).</param>
        /// <returns></returns>
        private bool ProgramLoaded(string name)
        {
            // Looks for the program's subkey under HKEY_LOCAL_MACHINE\Software and a fixed vendor
            // key, then under the Wow6432Node view, and checks that the executable it names exists
            // on disk.
            QuickRegistry qr = new QuickRegistry();

            bool result = false;

            if (qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false) &&
                qr.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false) &&
                name != "" &&
                qr.OpenKeyFromCurrentKey(name, false))
            {
                result = true;
            }

            // The 32-bit registry view is tried only when the first lookup failed.
            if (!result
                && qr.OpenKey("HKEY_LOCAL_MACHINE", "Software", false)
                && qr.OpenKeyFromCurrentKey("Wow6432Node", false)
                && qr.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false)
                && name != ""
                && qr.OpenKeyFromCurrentKey(name, false))
            {
                result = true;
            }

            // The Path (if present) may be stored without the trailing "\"
            string ExeName = "";
            string Path = "";
            if (result)
            {
                try
                {
                    // The ExeName value gets ".exe" appended. Failure to read either value leaves
                    // both empty, so the final check fails.
                    ExeName = (string)qr.GetValue("ExeName") + ".exe";
                    Path = (string)qr.GetValue("Path");
                }
                catch
                {
                    ExeName = "";
                    Path = "";
                }
            }
            if (ExeName == null) ExeName = "";
            if (Path == null) Path = "";

            // Adds the separator the registry value may lack: Path "C:\App" with ExeName
            // "Tool.exe" is checked as "C:\App\Tool.exe". Without a registry entry it checks "\"
            // and returns false.
            if (!Path.EndsWith("\\")) Path += "\\";

            return File.Exists(Path + ExeName);
        }

        private void NotifyPropertyChanged(String info)
        {
            // The check skips raising the event when it has no subscribers, but the constructor
            // subscribes the OSD handler.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private string GetLocalizedString(string strName)
        {
            string result = "";
            try
            {
                // Resolves the name under the "CapSure2:Translations:" prefix. Any failure returns
                // an empty string, so callers just get a blank label.
                LocExtension locExt = new LocExtension("CapSure2:Translations:" + strName);
                locExt.ResolveLocalizedValue<string>(out result);
            }
            catch
            {
                result = "";
            }

            return result;
        }

        #endregion
    }

}
