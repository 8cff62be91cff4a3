using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using CapSure2.Core;
using CapSure2.Core.Log;
using CapSure2.Core.Session.Modules;
using CapSure2.Core.StoreForward;
using CapSure2.Core.UserInterface;
using CapSure2.Core.WelchAllynService.Interfaces;
using CapSure2.Dicom.NewPatient;
using Dicom.Data;
using Dicom.Network.Client;
using ZalsaNex;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Core slice of the panel view model: the single instance, its construction (collections,
    /// commands, windows, workers), change notification and the state the other slices share.
    /// </summary>
    public partial class DicomPanelViewModel : INotifyPropertyChanged
    {
        private static readonly DicomPanelViewModel _instance = new DicomPanelViewModel();
        public static DicomPanelViewModel Instance { get { return _instance; } }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        // Retry interval range (seconds) for the configuration and settings.
        public readonly int MINIMUM_INTERVAL = 1;
        public readonly int MAXIMUM_INTERVAL = 60;

        // Workflow window tabs, in the order of WorkflowWindow.xaml.
        public readonly int WFTab_PatientSelection = 0;
        public readonly int WFTab_PatientInfo = 1;
        public readonly int WFTab_PatientPersonal = 2;
        public readonly int WFTab_PatientMedical = 3;
        public readonly int WFTab_WorklistSelection = 4;
        public readonly int WFTab_NewWorklist = 5;
        public readonly int WFTab_VitalSigns = 6;
        public readonly int WFTab_SOAP = 7;

        #region backing fields
        private bool _worklistNotSelected, _clearEnabled, _reportGenerated, _sessionEnded, _storageCommitmentEnabled, _webServicesAvailable,
            _networkAvailable, _pacsTransferAvailable, _storeInProgress, _addPhysicianButton, _useTLS, _useSharedAETStorageCmmt,
            _useSeparateStorageCmmt, _useBackupStore;
        private string _stationName = string.Empty, _storageCommitmentStatus = string.Empty, _storageCommitmentColor = "Red",
            _webServicesStatus = string.Empty, _webserviceColor = "Red", _newPatientID = string.Empty, _newPatientOtherID = string.Empty,
            _newPatientFirstName = string.Empty, _newPatientLastName = string.Empty, _newPatientAddressLine1 = string.Empty,
            _newPatientAddressLine2 = string.Empty, _newPatientCityName = string.Empty, _newPatientStateName = string.Empty,
            _newPatientZipCode = string.Empty, _newPatientCountryName = string.Empty, _alerts = string.Empty, _knownAllergies = string.Empty,
            _newPatientEmail = string.Empty, _newPatientPhoneNumber = string.Empty, _newPatientHeight = string.Empty,
            _newPatientWeight = string.Empty, _newPatientSSN = string.Empty, _newPatientInstitution = string.Empty,
            _noFindString = string.Empty, _localAET = string.Empty, _localHost = string.Empty, _mppsAET = string.Empty,
            _mppsEcho = string.Empty, _mppsHost = string.Empty, _mwlAET = string.Empty, _mwlEcho = string.Empty, _mwlHost = string.Empty,
            _qrAET = string.Empty, _qrEcho = string.Empty, _qrHost = string.Empty, _storageAET = string.Empty, _storageEcho = string.Empty,
            _storageHost = string.Empty, _storageCmmtAET = string.Empty, _storageCmmtEcho = string.Empty, _storageCmmtHost = string.Empty,
            uploadSpeedText = string.Empty, _rootStoreFolder = string.Empty, _backupStoreFolder = string.Empty, _tlsStatus = string.Empty,
            _useTLSColor = "Red", _aetStatus = string.Empty, _HL7Echo = string.Empty, _hl7Host = string.Empty;
        private int _tabSelectedIndex, _newPatientDBID, _nonPatientUID, _localPort, _mppsPort, _mwlPort, _qrPort, _storagePort,
            _storageCmmtPort, _numberOfRetrials, _retryIntervals, verifyTimeout = 80, uploadSpeed = 2;
        private SEX _newPatientGender = SEX.O;
        private DateTime _newPatientDOB = DateTime.Today;
        private BLOOD_TYPE _newPatientBloodType;
        private RH _newPatientBloodRh;
        private ObservableCollection<WorklistQueryResponse> _worklistResponses = new ObservableCollection<WorklistQueryResponse>();
        private ObservableCollection<PatientQueryResponse> _patientResponses = new ObservableCollection<PatientQueryResponse>();
        private ObservableCollection<Patient> _patientList = new ObservableCollection<Patient>();
        private ObservableCollection<string> _authorizedPhysicians = new ObservableCollection<string>();
        private List<string> _institutionPhysicians = new List<string>();
        private List<WSPhysician> _physicians = new List<WSPhysician>();
        private List<WSPatientPhysicians> _patientPhysicians = new List<WSPatientPhysicians>();
        #endregion

        #region objects, windows, workers
        // The WPF-typed state is kept in its own object, so that the view model type also loads
        // where WPF is absent (the DICOM network classes take it as an optional parameter).
        private sealed class WpfState
        {
            public UIElement patSelBtn, wlSelBtn, vitalsBtn, ecgBtn, soapBtn, reportBtn;
            public ClosingAppModal cam;
            public CommunicationStatusODS communicationStatus;
            public Dispatcher dispMain = Dispatcher.CurrentDispatcher;
            public CloudLoginForm loginForm;
            public Brush mainWinBorder = Brushes.SteelBlue;
            public StoringModal storingModal;
            public WF_VitalSigns vitalsTab;
            public WorkflowControl wfManagement;
            public WorkflowWindow wfWin;
            public Visibility ckPatientSelection = Visibility.Hidden, ckWorklistSelection = Visibility.Hidden, ckVitalSigns = Visibility.Hidden,
                ckImaging = Visibility.Hidden, ckEKG = Visibility.Hidden, ckStethoscope = Visibility.Hidden, ckDictation = Visibility.Hidden,
                ckSOAPReport = Visibility.Hidden, ckGenerateReport = Visibility.Hidden,
                wfPatientSelection = Visibility.Collapsed, wfWorklistSelection = Visibility.Collapsed, wfVitalSigns = Visibility.Collapsed,
                wfImaging = Visibility.Collapsed, wfEKG = Visibility.Collapsed, wfStethoscope = Visibility.Collapsed, wfDictation = Visibility.Collapsed,
                wfSOAPReport = Visibility.Collapsed, wfGenerateReport = Visibility.Collapsed, workflowWindowVisibilty = Visibility.Collapsed;
        }
        private readonly WpfState _wpf = new WpfState();

        public UIElement _patSelBtn { get { return _wpf.patSelBtn; } }
        public UIElement _wlSelBtn { get { return _wpf.wlSelBtn; } }
        public UIElement _vitalsBtn { get { return _wpf.vitalsBtn; } }
        public UIElement _ecgBtn { get { return _wpf.ecgBtn; } }
        public UIElement _soapBtn { get { return _wpf.soapBtn; } }
        public UIElement _reportBtn { get { return _wpf.reportBtn; } }
        public ClosingAppModal cam { get { return _wpf.cam; } set { _wpf.cam = value; } }
        public CommunicationStatusODS communicationStatus { get { return _wpf.communicationStatus; } set { _wpf.communicationStatus = value; } }
        public Dispatcher dispMain { get { return _wpf.dispMain; } set { _wpf.dispMain = value; } }
        public CloudLoginForm loginForm { get { return _wpf.loginForm; } set { _wpf.loginForm = value; } }
        public Brush MainWinBorder { get { return _wpf.mainWinBorder; } set { _wpf.mainWinBorder = value; } }
        public StoringModal storingModal { get { return _wpf.storingModal; } set { _wpf.storingModal = value; } }
        public WF_VitalSigns vitalsTab { get { return _wpf.vitalsTab; } set { _wpf.vitalsTab = value; } }
        public WorkflowControl wfManagement { get { return _wpf.wfManagement; } set { _wpf.wfManagement = value; } }
        public WorkflowWindow wfWin { get { return _wpf.wfWin; } set { _wpf.wfWin = value; } }

        private ISessionItemBaseFactory _existingFactory;
        private bool _videoSourceConnected;
        public BackgroundWorker bwCVLTimer, bwNetworkConnectivity, bwSessionWatchdog;
        public Patient CurrentPatient;
        private bool doingWorklistSearch;
        // Letters outside a-z accepted in names (Latin-1 range, as in the patient search boxes).
        private string foreignChars = "\\u00A1\\u00BF-\\u00FF";
        private WorklistQueryResponse generatedWorklistNewPatient;
        private bool inStorageCommitTest;
        private Patient newPatient;
        #endregion

        private DicomPanelViewModel()
        {
            WorklistRequest = new WorklistQueryRequest();
            SessionList = new List<string>();
            SessionsToTransfer = new List<string>();
            FailedStorageInstances = new List<CStoreRequestInfo>();
            FailedStorageCommitmentItems = new List<DcmItemSequenceItem>();
            StorageCommitmentSopPairs = new Dictionary<DicomUID, DicomUID>();
            WFPatientName = "(" + Utility.Localize("Not_Selected") + ")";
            WFSessionName = "(" + Utility.Localize("Not_Selected") + ")";

            bwCVLTimer = new BackgroundWorker { WorkerSupportsCancellation = true };
            bwNetworkConnectivity = new BackgroundWorker { WorkerSupportsCancellation = true };
            bwSessionWatchdog = new BackgroundWorker { WorkerSupportsCancellation = true };

            _wpf.patSelBtn = WorkflowButton("Patient_Selection", () => wfManagement.btnPatientSelection);
            _wpf.wlSelBtn = WorkflowButton("Worklist_Selection", () => wfManagement.btnWorklistSelection);
            _wpf.vitalsBtn = WorkflowButton("Vital_Signs", () => wfManagement.btnVitalSigns);
            _wpf.ecgBtn = WorkflowButton("ECG", () => wfManagement.StartECG);
            _wpf.soapBtn = WorkflowButton("SOAP_Report", () => wfManagement.btnSOAP);
            _wpf.reportBtn = WorkflowButton("Generate_Report", () => wfManagement.btnGenerateReport);

            AddNewPatientCmd = new SimpleCommand { ExecuteDelegate = AddNewPatient };
            CancelClosingAppCmd = new SimpleCommand { ExecuteDelegate = CancelClosingApp };
            DiscontinueCmd = new SimpleCommand { ExecuteDelegate = DiscontinueWorklist };
            EchoMppsCmd = new SimpleCommand { ExecuteDelegate = EchoMpps };
            EchoStorageCmd = new SimpleCommand { ExecuteDelegate = EchoStorage };
            EchoStorageCmmtCmd = new SimpleCommand { ExecuteDelegate = EchoStorageCmmt };
            EchoWorklistCmd = new SimpleCommand { ExecuteDelegate = EchoWorklist };
            EchoQRCmd = new SimpleCommand { ExecuteDelegate = EchoQR };
            EndSessionAndCloseAppCmd = new SimpleCommand { ExecuteDelegate = EndSessionAndCloseApp };
            DiscontinueAndCloseAppCmd = new SimpleCommand { ExecuteDelegate = DiscontinueAndCloseApp };
            EndSessionCmd = new SimpleCommand { ExecuteDelegate = EndSession };
            NewPatientCancelCmd = new SimpleCommand { ExecuteDelegate = NewPatientCancel };
            NewPatientCmd = new SimpleCommand { ExecuteDelegate = NewPatient };
            AnonymousPatientCmd = new SimpleCommand { ExecuteDelegate = AddAnonymousPatient };
            WorklistSearchCmd = new SimpleCommand { ExecuteDelegate = x => Search() };
            WorklistSelectCmd = new SimpleCommand { ExecuteDelegate = SelectWorklist };
            WorklistClearCmd = new SimpleCommand { ExecuteDelegate = WorklistClear };
            NewWorklistCancelCmd = new SimpleCommand { ExecuteDelegate = NewWorklistCancel };
            PatientSearchCmd = new SimpleCommand { ExecuteDelegate = PatientSearch };
            PatientClearCmd = new SimpleCommand { ExecuteDelegate = PatientClear };
            CreateNewWorklistCmd = new SimpleCommand { ExecuteDelegate = CreateNewWorklist };
            GenerateReportCmd = new SimpleCommand { ExecuteDelegate = GenerateReport };
            WebServiceLoginCmd = new SimpleCommand { ExecuteDelegate = WebServiceLogin };
            AnonymousLoginCmd = new SimpleCommand { ExecuteDelegate = AnonymousLogin };
            WebServiceLoginCancelCmd = new SimpleCommand { ExecuteDelegate = WebServiceLoginCancel };
            TransferSessionsCmd = new SimpleCommand { ExecuteDelegate = TransferSessions };
            DeleteSessionCmd = new SimpleCommand { ExecuteDelegate = DeleteSession };
            HideWorkflowCmd = new SimpleCommand { ExecuteDelegate = HideWorkflow };
            StartECGCmd = new SimpleCommand { ExecuteDelegate = StartECG };
            ECGManagerClosingCmd = new SimpleCommand { ExecuteDelegate = ECGManagerClosing };
            StartStethCmd = new SimpleCommand { ExecuteDelegate = StartSteth };
            CleanUICommand = new SimpleCommand { ExecuteDelegate = CleanUI };
            SetMainVideoSourceCommand = new SimpleCommand { ExecuteDelegate = ChangeMainVideoSource };
            ChangeMainVideoSourceCommand = new SimpleCommand { ExecuteDelegate = ChangeMainVideoSource };
            AddVideoSourceCommand = new SimpleCommand { ExecuteDelegate = AddVideoSource };
            ClearVideoSourcesCommand = new SimpleCommand { ExecuteDelegate = ClearVideoSources };
            WorkflowNextCommand = new SimpleCommand { ExecuteDelegate = x => ClickWorkflowButton(wfManagement.btnNext) };
            WorkflowWorklistSelectionCommand = new SimpleCommand { ExecuteDelegate = x => ClickWorkflowButton(wfManagement.btnWorklistSelection) };
            WorkflowVitalSignsCommand = new SimpleCommand { ExecuteDelegate = x => ClickWorkflowButton(wfManagement.btnVitalSigns) };
            WorkflowImagingCommand = new SimpleCommand { ExecuteDelegate = x => ClickWorkflowButton(wfManagement.btnImaging) };
            WorkflowStartECGCommand = new SimpleCommand { ExecuteDelegate = x => ClickWorkflowButton(wfManagement.StartECG) };
            WorkflowDiscontinueWorklistCommand = new SimpleCommand { ExecuteDelegate = x => ClickWorkflowButton(wfManagement.btnDiscontinue) };
            WorkflowEndSessionCommand = new SimpleCommand { ExecuteDelegate = x => ClickWorkflowButton(wfManagement.btnEndSession) };
            SnapImageCmd = new SimpleCommand { ExecuteDelegate = SnapImage };
            SendVideoSourcesCmd = new SimpleCommand { ExecuteDelegate = SendVideoSources };
            SelectPreviousImageCommand = new SimpleCommand { ExecuteDelegate = x => OnActiveSession(s => s.SelectPreviousImage()) };
            SelectNextImageCommand = new SimpleCommand { ExecuteDelegate = x => OnActiveSession(s => s.SelectNextImage()) };
            ViewImageCommand = new SimpleCommand { ExecuteDelegate = x => OnActiveSession(s => s.ViewSelectedImage(true)) };
            DeleteImageCommand = new SimpleCommand { ExecuteDelegate = x => OnActiveSession(s => s.DeleteSelectedImage()) };
        }

        #region services
        public ICore Core { get; set; }
        public IUserInterface UserInterface { get; set; }
        public ILogger Logger { get; set; }
        public IStoreForward StoreForward { get; set; }
        public IWelchAllynService VitalsService { get; set; }
        #endregion

        /// <summary>
        /// Folder of the running program, where the optional Norrotro.dat configuration lives.
        /// </summary>
        public string CapSurePath { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>
        /// VistA builds run without the patient and web-service workflow.
        /// </summary>
        public bool IsNotVistA { get { return !Utilities.Instance.IsCapSure2Vista(); } }

        #region state properties
        public bool AtStartUp { get; set; }
        public bool AnonymousPatient { get; set; }
        public bool CalledFromNewPatient { get; set; }
        public bool PatientSelection { get; set; }
        public bool PatientSelect { get; set; }
        public bool WorklistSelect { get; set; }
        public bool DoCloseWhenDone { get; set; }
        public bool ECGPatientAdded { get; set; }
        public bool ECGManagerLoaded { get; set; }
        public bool eNcounterConnectionLoaded { get; set; }
        public bool IsSessionInProgress { get; set; }
        public bool NewPatientAdded { get; set; }
        public bool PatientAdded { get; set; }
        public bool PatientSelected { get; set; }
        public bool WorklistSelected { get; set; }
        public string DupPatientID { get; set; } = string.Empty;
        public string ScheduledStationAETForMWLFilter { get; set; } = string.Empty;
        public WorklistQueryResponse CurrentWorklist { get; set; }
        public List<CStoreRequestInfo> FailedStorageInstances { get; set; }
        public List<DcmItemSequenceItem> FailedStorageCommitmentItems { get; set; }
        // Instance UID -> SOP class UID of every file sent, for storage commitment.
        public Dictionary<DicomUID, DicomUID> StorageCommitmentSopPairs { get; set; }
        public List<string> SessionsToTransfer { get; set; }
        public string Height { get; set; }
        public string Weight { get; set; }
        public bool WFShowWorkflowWindowCB { get; set; }
        public bool WFPatientSelectionCB { get; set; }
        public bool WFWorklistSelctionCB { get; set; }
        public bool WFVitalSignsCB { get; set; }
        public bool WFImagingCB { get; set; }
        public bool WFEKGCB { get; set; }
        public bool WFDictationCB { get; set; }
        public bool WFSoapCB { get; set; }
        public bool WFGenReportCB { get; set; }

        // The saved PACS-type choices are the mode flags the configuration sets.
        public bool WFNoPACSRB { get { return NoPACSMode; } set { NoPACSMode = value; } }
        public bool WFWebservicesRB { get { return WebServicesMode; } set { WebServicesMode = value; } }
        public bool WFNonCCRB { get { return PACSOnlyMode; } set { PACSOnlyMode = value; } }
        public bool WFHL7RB { get { return HL7Mode; } set { HL7Mode = value; } }

        // The web-service login state is the one WSRInterface keeps.
        public bool LoggedIn { get { return WSRInterface.Instance.LoggedIn; } set { WSRInterface.Instance.LoggedIn = value; NotifyPropertyChanged("LoggedIn"); } }
        public bool AnonLogin { get { return WSRInterface.Instance.AnonLogin; } set { WSRInterface.Instance.AnonLogin = value; NotifyPropertyChanged("AnonLogin"); } }

        private bool _noPACSMode, _webServicesMode, _pacsOnlyMode, _hl7Mode, _connectionToMPPS, _connectionToMWL, _connectionToPACS, _connectionToQR,
            _discontinueEnabled, _ecgManagerEnabled, _showStatuses, _wfNewPatientError, _wfNewWorklistError;
        private string _pacsConnectionStatus = string.Empty, _pacsFontColor = "Red", _currentCapSureMode = string.Empty, _currentFileStoreStatus = string.Empty,
            _institutionName = string.Empty, _patientNoFind = string.Empty, _webServiceLoginName = string.Empty, _wfPatientName, _wfSessionName,
            _wfNewPatientFirstName = string.Empty, _wfNewPatientLastName = string.Empty, _wfNewPatientID = string.Empty,
            _newWorklistProcedureStepDescription = string.Empty, _newWorklistSPSModality = string.Empty, _newWorklistStartTime = string.Empty,
            _soapSubjective = string.Empty, _soapObjective = string.Empty, _soapAssessment = string.Empty, _soapPlan = string.Empty;
        private int _hl7Port, _maxStoreFiles, _currentFileCount = 1;
        private long _bytesSent;
        private DateTime _newWorklistStartDate = DateTime.Now;
        private C2StatesEnum _c2CVLState = C2StatesEnum.INITIALIZING;
        private List<string> _sessionList;

        public bool NoPACSMode { get { return _noPACSMode; } set { _noPACSMode = value; NotifyPropertyChanged("NoPACSMode"); } }
        public bool WebServicesMode { get { return _webServicesMode; } set { _webServicesMode = value; NotifyPropertyChanged("WebServicesMode"); } }
        public bool PACSOnlyMode { get { return _pacsOnlyMode; } set { _pacsOnlyMode = value; NotifyPropertyChanged("PACSOnlyMode"); } }
        public bool HL7Mode { get { return _hl7Mode; } set { _hl7Mode = value; NotifyPropertyChanged("HL7Mode"); } }
        public bool ConnectionToMPPS { get { return _connectionToMPPS; } set { _connectionToMPPS = value; NotifyPropertyChanged("ConnectionToMPPS"); } }
        public bool ConnectionToMWL { get { return _connectionToMWL; } set { _connectionToMWL = value; NotifyPropertyChanged("ConnectionToMWL"); } }
        public bool ConnectionToPACS { get { return _connectionToPACS; } set { _connectionToPACS = value; NotifyPropertyChanged("ConnectionToPACS"); } }
        public bool ConnectionToQR { get { return _connectionToQR; } set { _connectionToQR = value; NotifyPropertyChanged("ConnectionToQR"); } }
        public bool DiscontinueEnabled { get { return _discontinueEnabled; } set { _discontinueEnabled = value; NotifyPropertyChanged("DiscontinueEnabled"); } }
        public bool ECGManagerEnabled { get { return _ecgManagerEnabled; } set { _ecgManagerEnabled = value; NotifyPropertyChanged("ECGManagerEnabled"); } }
        public bool ShowStatuses { get { return _showStatuses; } set { _showStatuses = value; NotifyPropertyChanged("ShowStatuses"); } }
        public bool WFNewPatientError { get { return _wfNewPatientError; } set { _wfNewPatientError = value; NotifyPropertyChanged("WFNewPatientError"); } }
        public bool WFNewWorklistError { get { return _wfNewWorklistError; } set { _wfNewWorklistError = value; NotifyPropertyChanged("WFNewWorklistError"); } }
        public string PACSConnectionStatus { get { return _pacsConnectionStatus; } set { _pacsConnectionStatus = value; NotifyPropertyChanged("PACSConnectionStatus"); } }
        public string PACSFontColor { get { return _pacsFontColor; } set { _pacsFontColor = value; NotifyPropertyChanged("PACSFontColor"); } }
        public string CurrentCapSureMode { get { return _currentCapSureMode; } set { _currentCapSureMode = value; NotifyPropertyChanged("CurrentCapSureMode"); } }
        public string CurrentFileStoreStatus { get { return _currentFileStoreStatus; } set { _currentFileStoreStatus = value; NotifyPropertyChanged("CurrentFileStoreStatus"); } }
        public string InstitutionName { get { return _institutionName; } set { _institutionName = value; NotifyPropertyChanged("InstitutionName"); } }
        public string PatientNoFind { get { return _patientNoFind; } set { _patientNoFind = value; NotifyPropertyChanged("PatientNoFind"); } }
        public string WebServiceLoginName { get { return _webServiceLoginName; } set { _webServiceLoginName = value; NotifyPropertyChanged("WebServiceLoginName"); } }
        public string WFPatientName { get { return _wfPatientName; } set { _wfPatientName = value; NotifyPropertyChanged("WFPatientName"); } }
        public string WFSessionName { get { return _wfSessionName; } set { _wfSessionName = value; NotifyPropertyChanged("WFSessionName"); } }
        public string WFNewPatientFirstName { get { return _wfNewPatientFirstName; } set { _wfNewPatientFirstName = value; NotifyPropertyChanged("WFNewPatientFirstName"); } }
        public string WFNewPatientLastName { get { return _wfNewPatientLastName; } set { _wfNewPatientLastName = value; NotifyPropertyChanged("WFNewPatientLastName"); } }
        public string WFNewPatientID { get { return _wfNewPatientID; } set { _wfNewPatientID = value; NotifyPropertyChanged("WFNewPatientID"); } }
        public string NewWorklistProcedureStepDescription { get { return _newWorklistProcedureStepDescription; } set { _newWorklistProcedureStepDescription = value; NotifyPropertyChanged("NewWorklistProcedureStepDescription"); } }
        public string NewWorklistSPSModality { get { return _newWorklistSPSModality; } set { _newWorklistSPSModality = value; NotifyPropertyChanged("NewWorklistSPSModality"); } }
        public string NewWorklistStartTime { get { return _newWorklistStartTime; } set { _newWorklistStartTime = value; NotifyPropertyChanged("NewWorklistStartTime"); } }
        public DateTime NewWorklistStartDate { get { return _newWorklistStartDate; } set { _newWorklistStartDate = value; NotifyPropertyChanged("NewWorklistStartDate"); } }
        public string SOAPSubjective { get { return _soapSubjective; } set { _soapSubjective = value; NotifyPropertyChanged("SOAPSubjective"); } }
        public string SOAPObjective { get { return _soapObjective; } set { _soapObjective = value; NotifyPropertyChanged("SOAPObjective"); } }
        public string SOAPAssessment { get { return _soapAssessment; } set { _soapAssessment = value; NotifyPropertyChanged("SOAPAssessment"); } }
        public string SOAPPlan { get { return _soapPlan; } set { _soapPlan = value; NotifyPropertyChanged("SOAPPlan"); } }
        public int HL7Port { get { return _hl7Port; } set { _hl7Port = value; NotifyPropertyChanged("HL7Port"); } }
        public int MaxStoreFiles { get { return _maxStoreFiles; } set { _maxStoreFiles = value; NotifyPropertyChanged("MaxStoreFiles"); } }
        public int CurrentFileCount { get { return _currentFileCount; } set { _currentFileCount = value; NotifyPropertyChanged("CurrentFileCount"); } }
        public long BytesSent { get { return _bytesSent; } set { _bytesSent = value; NotifyPropertyChanged("BytesSent"); } }
        public C2StatesEnum C2CVLState { get { return _c2CVLState; } set { _c2CVLState = value; NotifyPropertyChanged("C2CVLState"); } }
        public List<string> SessionList { get { return _sessionList; } set { _sessionList = value; NotifyPropertyChanged("SessionList"); } }

        // Patient shown by the host (IDicomPatient): the form values while a patient is being
        // entered, the active session's once it runs.
        public string GetEditablePatientId { get { return NewPatientID; } }
        public string GetEditablePatientName { get { return NewPatientLastName + "^" + NewPatientFirstName; } }
        public string GetPatientId { get { return (SessionManager != null && SessionManager.ActiveSession != null) ? SessionManager.ActiveSession.PatientID : string.Empty; } }
        public string GetPatientName { get { return (SessionManager != null && SessionManager.ActiveSession != null) ? SessionManager.ActiveSession.PatientName : string.Empty; } }
        #endregion

        #region workflow steps (Visibility)
        public Visibility CKPatientSelection { get { return _wpf.ckPatientSelection; } set { _wpf.ckPatientSelection = value; NotifyPropertyChanged("CKPatientSelection"); } }
        public Visibility CKWorklistSelection { get { return _wpf.ckWorklistSelection; } set { _wpf.ckWorklistSelection = value; NotifyPropertyChanged("CKWorklistSelection"); } }
        public Visibility CKVitalSigns { get { return _wpf.ckVitalSigns; } set { _wpf.ckVitalSigns = value; NotifyPropertyChanged("CKVitalSigns"); } }
        public Visibility CKImaging { get { return _wpf.ckImaging; } set { _wpf.ckImaging = value; NotifyPropertyChanged("CKImaging"); } }
        public Visibility CKEKG { get { return _wpf.ckEKG; } set { _wpf.ckEKG = value; NotifyPropertyChanged("CKEKG"); } }
        public Visibility CKStethoscope { get { return _wpf.ckStethoscope; } set { _wpf.ckStethoscope = value; NotifyPropertyChanged("CKStethoscope"); } }
        public Visibility CKDictation { get { return _wpf.ckDictation; } set { _wpf.ckDictation = value; NotifyPropertyChanged("CKDictation"); } }
        public Visibility CKSOAPReport { get { return _wpf.ckSOAPReport; } set { _wpf.ckSOAPReport = value; NotifyPropertyChanged("CKSOAPReport"); } }
        public Visibility CKGenerateReport { get { return _wpf.ckGenerateReport; } set { _wpf.ckGenerateReport = value; NotifyPropertyChanged("CKGenerateReport"); } }
        public Visibility WFPatientSelection { get { return _wpf.wfPatientSelection; } set { _wpf.wfPatientSelection = value; NotifyPropertyChanged("WFPatientSelection"); } }
        public Visibility WFWorklistSelection { get { return _wpf.wfWorklistSelection; } set { _wpf.wfWorklistSelection = value; NotifyPropertyChanged("WFWorklistSelection"); } }
        public Visibility WFVitalSigns { get { return _wpf.wfVitalSigns; } set { _wpf.wfVitalSigns = value; NotifyPropertyChanged("WFVitalSigns"); } }
        public Visibility WFImaging { get { return _wpf.wfImaging; } set { _wpf.wfImaging = value; NotifyPropertyChanged("WFImaging"); } }
        public Visibility WFEKG { get { return _wpf.wfEKG; } set { _wpf.wfEKG = value; NotifyPropertyChanged("WFEKG"); } }
        public Visibility WFStethoscope { get { return _wpf.wfStethoscope; } set { _wpf.wfStethoscope = value; NotifyPropertyChanged("WFStethoscope"); } }
        public Visibility WFDictation { get { return _wpf.wfDictation; } set { _wpf.wfDictation = value; NotifyPropertyChanged("WFDictation"); } }
        public Visibility WFSOAPReport { get { return _wpf.wfSOAPReport; } set { _wpf.wfSOAPReport = value; NotifyPropertyChanged("WFSOAPReport"); } }
        public Visibility WFGenerateReport { get { return _wpf.wfGenerateReport; } set { _wpf.wfGenerateReport = value; NotifyPropertyChanged("WFGenerateReport"); } }
        public Visibility WorkflowWindowVisibilty { get { return _wpf.workflowWindowVisibilty; } set { _wpf.workflowWindowVisibilty = value; NotifyPropertyChanged("WorkflowWindowVisibilty"); } }
        #endregion

        /// <summary>
        /// Creates the windows that need the host's main window, then starts the periodic
        /// service test and the network watch.
        /// </summary>
        public void ViewModelStartup()
        {
            dispMain = Dispatcher.CurrentDispatcher;
            vitalsTab = new WF_VitalSigns();
            wfWin = new WorkflowWindow();
            storingModal = new StoringModal();
            storingModal.Closing += storingModal_Closing;
            loginForm = new CloudLoginForm();

            WSRInterface.Instance.timerWS = new System.Threading.Timer(TestServicesAvailability, null, 0, 30000);

            BackgroundWorker network = bwNetworkConnectivity;
            network.DoWork += delegate
            {
                while (!network.CancellationPending)
                {
                    NetworkAvailable = Utility.IsNetworkAvailable();
                    System.Threading.Thread.Sleep(5000);
                }
            };
            network.RunWorkerAsync();
        }

        public string GetLocalizedString(string key)
        {
            return Utility.Localize(key);
        }

        private UIElement WorkflowButton(string key, Func<Button> step)
        {
            Button b = new Button { Content = Utility.Localize(key) };
            b.Click += (s, e) => { if (wfManagement != null) ClickWorkflowButton(step()); };
            return b;
        }
    }
}
