/*
 * Shows and activates a license by trading request and response messages with a remote endpoint
 * over an EC_Connection. A background thread keeps calling the connect routine. EC_MessageHandler
 * parses each incoming reply, stores the result under a lock and signals an AutoResetEvent.
 * GetLicenseProperties, AuthenticateLicenseKey and GetMachineId2EncryptedNumericString each reset
 * their event, send a request and wait with a timeout for that signal. In the first instance only,
 * the UpdateUI thread polls the license and switches between the license view and the key-entry
 * grid through dispatcher-marshalling helpers, and it wakes WarningWindowProc through
 * _warningWindowEvent to decide whether a warning window opens, auto-closes or closes.
 */
namespace VeldeVan
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using ZalsaNex;
    using System.Threading;
    using RenviVex;
    using EvmeVik;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// How many seconds UpdateUI waits on _updateUIEvent before it rechecks the license anyway,
        /// so the view refreshes at least every 5 seconds.
        /// </summary>
        private const int UPDATEUI_SECONDS = 5;
        /// <summary>
        /// Serializes Logger calls coming from the UI thread, the message handler thread and the
        /// worker threads.
        /// </summary>
        private object logLock = new object();

        // DA-55 code starts

        private object _licPropLock = new object();
        /// <summary>
        /// Cached license data, written only by ProcessGetLicensePropertiesResp and replaced by a
        /// blank instance when stale; readers get copies from GetLicenseProperties under
        /// _licPropLock.
        /// </summary>
        private LicenseProperties _licenseProperties = new LicenseProperties();
        /// <summary>
        /// Time of the last cached update. Starting at 1970 means that before any response arrives,
        /// GetLicenseProperties sees far more than MAX_LAST_ACCESS_MIN minutes elapsed and hands
        /// out a blank LicenseProperties.
        /// </summary>
        private DateTime _dtLPLastSet = new DateTime(1970, 1, 1);
        /// <summary>
        /// Signalled when a license-properties reply has been stored; as an AutoResetEvent, each
        /// Set releases one wait.
        /// </summary>
        private AutoResetEvent _licPropRcvdEvent;

        /// <summary>
        /// Guards _authenticateLicKeyResult, which is written on the message handler thread and
        /// read by AuthenticateLicenseKey.
        /// </summary>
        private object _authLicKeyLock = new object();
        /// <summary>
        /// AuthenticateLicenseKey resets this to false before each request, so a reply that never
        /// arrives reads as a failed authentication.
        /// </summary>
        private bool _authenticateLicKeyResult = false;
        private AutoResetEvent _authLicKeyRevdEvent;

        /// <summary>
        /// Guards _machineIdEncrypted, which ProcessGetEncryptedMachineIdStrResp writes and
        /// GetMachineId2EncryptedNumericString clears and reads.
        /// </summary>
        private object _machineIdEncryptedLock = new object();
        private string _machineIdEncrypted = "";
        private AutoResetEvent _machIdEncrRevdEvent;

        // used to separate paste operations from the user typkng the license key
        private bool _bIsPasteOperation;

        /// <summary>
        /// Manual-reset so that several Set calls made before UpdateUI wakes collapse into one
        /// refresh; UpdateUI resets it after each wake.
        /// </summary>
        private ManualResetEvent _updateUIEvent;
        private Thread _thUpdateUI;

        /// <summary>
        /// Alert calls made before Window_Loaded are parked in the two fields below and replayed on
        /// load.
        /// </summary>
        private AlertWindowController _alertWindowController;
        /// <summary>
        /// Holds { show, line } of the latest deferred alert call; an earlier deferred call is
        /// overwritten.
        /// </summary>
        private object[] _delayAlertWindow_params;
        private bool _delayAlertWindow;
        /// <summary>
        /// Set by Window_Loaded; until then ShowAlertWindow and ShowDialogAlertWindow only record
        /// their arguments.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Warning window controller, driven from WarningWindowProc through ShowWarningWindow.
        /// </summary>
        private WarningWindowController _warningWindowController;
        /// <summary>
        /// Deferral fields for the warning window. _wwisLoaded is set true in the constructor, so
        /// once construction passes that point ShowWarningWindow goes to the controller directly.
        /// </summary>
        private object[] _delayWarningWindow_params;
        private bool _delayWarningWindow;
        private bool _wwisLoaded;
        /// <summary>
        /// Set by UpdateUI when the license status or days-to-expiry change, and consumed by
        /// WarningWindowProc; as an AutoResetEvent, each Set wakes at most one wait.
        /// </summary>
        private AutoResetEvent _warningWindowEvent = new AutoResetEvent(false);
        private Thread _thWarningWindow;

        /// <summary>
        /// True while the user has asked to enter a new key; it keeps UpdateUI on the key-entry
        /// grid even when the license is valid.
        /// </summary>
        private bool manuallySelectedShowLic = false;
        /// <summary>
        /// One-shot flag. The next UpdateUI pass pre-fills the current key and may warn, then
        /// clears this flag.
        /// </summary>
        private bool manuallySelectedShowLicShowWarning = false;

        // DA-55 code ends

        // EC_Connection code
        private EC_Connection _EC_Connection;
        /// <summary>
        /// Runs AlwaysConnectedToEncounterConnection for the life of the process.
        /// </summary>
        private Thread _thEC;
        /// <summary>
        /// Created with initial ownership by the first instance and kept referenced in this field
        /// for the life of the window.
        /// </summary>
        private Mutex _mutex;

        public MainWindow()
        {
            // The wait events are created before the connection thread starts, because the handler
            // signals them as soon as replies arrive.
            InitializeComponent();

            _licPropRcvdEvent = new AutoResetEvent(false);
            _authLicKeyRevdEvent = new AutoResetEvent(false);
            _machIdEncrRevdEvent = new AutoResetEvent(false);

            Logger.Instance.SetProjectName("VeldeVan", "");
            LogMessage(LogMsgSource.GMAIrisServer, "MainWindow() - GMAppManager starting.");
            _EC_Connection = new EC_Connection();
            // The handler is registered before the connect loop starts, so no reply arrives
            // without a handler.
            _EC_Connection.SetMessageHandler(EC_MessageHandler);

            // A background thread, so it does not keep the process alive after shutdown.
            _thEC = new Thread(AlwaysConnectedToEncounterConnection);
            _thEC.IsBackground = true;
            _thEC.Start();

            _alertWindowController = new AlertWindowController(Dispatcher, false);
            _warningWindowController = new WarningWindowController(Dispatcher);
            // Marks the warning window as ready at once, so WarningWindowProc's calls never take
            // the deferral path.
            _wwisLoaded = true;

            // Only the instance that created the mutex starts the polling and warning threads; a
            // second instance logs and asks the application to shut down.
            if(IsSingleInstance() == true)
            {
                _updateUIEvent = new ManualResetEvent(false);
                _thUpdateUI = new Thread(UpdateUI);
                _thUpdateUI.IsBackground = true;
                _thUpdateUI.Start();

                _thWarningWindow = new Thread(WarningWindowProc);
                _thWarningWindow.IsBackground = true;
                _thWarningWindow.Start();
            }
            else
            {
                Logger.Instance.log(LogMsgSource.Error, "MainWindow() - Exiting due to another instance of GMAppManager already running.");
                // Shutdown is requested, but the constructor still returns normally; the
                // connection thread already started is a background thread.
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Returns true only when this call created the named mutex. If OpenExisting succeeds,
        /// another process already holds the name and the result stays false. Any exception from
        /// OpenExisting is taken to mean the mutex is absent, and a new owned mutex is created.
        /// </summary>
        private bool IsSingleInstance()
        {
            bool ret = false;
            const string MUTEX_NAME = "GMAMUI{D6E1534B-C37C-4A4E-9BCA-2CED3F7E7DC8}";
            try
            {
                // throws if the mutex doesnt exist yet
                Mutex.OpenExisting(MUTEX_NAME);
            }
            catch
            {
                // if we get here then the mutex doesnt exist YET, lock it so no others may use it
                _mutex = new Mutex(true, MUTEX_NAME);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Calls ConnectToEncounterConnection, pauses one second, and repeats forever.
        /// </summary>
        public void AlwaysConnectedToEncounterConnection()
        {
            LogMessage(LogMsgSource.ThisAssembly, "AlwaysConnectedToEncounterConnection(): starting");
            while (true)
            {
                _EC_Connection.ConnectToEncounterConnection();
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Runs on whatever thread EC_Connection delivers messages on. Each reply type is parsed
        /// from XML into its response object and passed to its Process method. Command ids not
        /// listed are ignored. Any exception from parsing or processing is logged and not passed
        /// back to EC_Connection.
        /// </summary>
        private void EC_MessageHandler(ref byte[] msg, ref MessageHeaderData mhd)
        {
            try
            {
                switch (mhd.CommandId)
                {
                    case CapSureRemoteCmd.GetLicensePropertiesRespCmd:
                        GetLicensePropertiesResp glpr = new GetLicensePropertiesResp();
                        glpr.InitfromXml(msg, mhd);
                        ProcessGetLicensePropertiesResp(glpr);
                        break;

                    case CapSureRemoteCmd.GetConfigDataLicenseKeyRespCmd:
                        GetConfigDataLicenseKeyResp gcdr = new GetConfigDataLicenseKeyResp();
                        gcdr.InitfromXml(msg, mhd);
                        ProcessGetConfigDataLicenseKeyResp(gcdr);
                        break;

                    case CapSureRemoteCmd.AuthenticateLicenseKeyRespCmd:
                        AuthenticateLicenseKeyResp alkr = new AuthenticateLicenseKeyResp();
                        alkr.InitfromXml(msg, mhd);
                        ProcessAuthenticateLicenseKeyResp(alkr);
                        break;

                    case CapSureRemoteCmd.GetEncryptedMachineIdStrRespCmd:
                        GetEncryptedMachineIdStrResp gemisr = new GetEncryptedMachineIdStrResp();
                        gemisr.InitfromXml(msg, mhd);
                        ProcessGetEncryptedMachineIdStrResp(gemisr);
                        break;

                    case CapSureRemoteCmd.SetApplicationVisibilityReqCmd:
                        SetApplicationVisibilityReq savr = new SetApplicationVisibilityReq();
                        savr.InitfromXml(msg, mhd);
                        ProcessSetApplicationVisibilityReq(savr);
                        break;

                    case CapSureRemoteCmd.GetLicensePropertiesReqCmd:
                        // not supposed to receive this, ignore
                        break;

                    case CapSureRemoteCmd.GetConfigDataLicenseKeyReqCmd:
                        // not supposed to receive this, ignore
                        break;
                }
            }
            catch (Exception ex)
            {
                LogMessage(LogMsgSource.Error, "EC_MessageHandler() threw exception: " + ex.Message + ";" + ex.StackTrace);
            }

            return;
        }

        /// <summary>
        /// Casting an int to an enum does not throw in C#, so a value with no defined member, such
        /// as 99, comes back as (LicenseType)99.
        /// </summary>
        private LicenseType Int2LicenseType(int i)
        {
            LicenseType lt = LicenseType.Unknown;
            try
            {
                lt = (LicenseType)i;
            }
            catch
            {
                lt = LicenseType.Unknown;
            }
            return lt;
        }

        /// <summary>
        /// Same cast as Int2LicenseType; for example, an int with no LicenseStatus member passes
        /// through as that raw value.
        /// </summary>
        private LicenseStatus Int2LicenseStatus(int i)
        {
            LicenseStatus ls = LicenseStatus.Fail;
            try
            {
                ls = (LicenseStatus)i;
            }
            catch
            {
                ls = LicenseStatus.Fail;
            }
            return ls;
        }

        /// <summary>
        /// Copies every field of the reply into the cached properties, stamps the update time, and
        /// only then signals any waiter. A null reply sends no signal, so the waiter runs out its
        /// timeout.
        /// </summary>
        private void ProcessGetLicensePropertiesResp(GetLicensePropertiesResp resp)
        {
            if (resp != null)
            {
                lock (_licPropLock)
                {
                    // Recreates the cache if it was cleared, so the field assignments below never
                    // hit a null object.
                    if (_licenseProperties == null)
                    {
                        _licenseProperties = new LicenseProperties();
                    }
                    _licenseProperties._licenseKey = resp._licenseKey;
                    _licenseProperties._licenseType = Int2LicenseType((int)resp._licenseType);
                    _licenseProperties._productName = resp._productName;
                    _licenseProperties._licenseStatus = Int2LicenseStatus((int)resp._licenseStatus);
                    _licenseProperties._refreshInNDays = resp._refreshInNDays;
                    _licenseProperties._institutionName = resp._institutionName;
                    _licenseProperties._expirationDate = resp._expirationDate;
                    _licenseProperties._daysUntilExpiration = resp._daysUntilExpiration;
                    _licenseProperties._appCol = resp._appCol;
                    _dtLPLastSet = DateTime.Now;
                }
                // Signalled after the lock is released, so the woken GetLicenseProperties can take
                // the lock at once.
                _licPropRcvdEvent.Set();
            }
        }

        /// <summary>
        /// Fills the entry boxes with the key the server has configured, but only when all five
        /// boxes are empty. GetExistingLicKey joins five trimmed segments with dashes, so empty
        /// boxes read as "----"; any typed segment keeps the user's input.
        /// </summary>
        private void ProcessGetConfigDataLicenseKeyResp(GetConfigDataLicenseKeyResp resp)
        {
            if (resp != null)
            {
                string licKey = resp._licKey;
                string curLicKey = GetExistingLicKey();
                if (licKey != null && licKey != "")
                {
                    if (curLicKey == "----")
                    {
                        // no license key pasted, use EC's
                        PasteKey(licKey);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the server's verdict under the lock and then wakes AuthenticateLicenseKey, which
        /// reads it after its wait.
        /// </summary>
        private void ProcessAuthenticateLicenseKeyResp(AuthenticateLicenseKeyResp resp)
        {
            if (resp != null)
            {
                bool authStatus = resp._authStatus;

                lock (_authLicKeyLock)
                {
                    _authenticateLicKeyResult = authStatus;
                }
                LogMessage(LogMsgSource.ThisAssembly, "ProcessAuthenticateLicenseKeyResp() - authStatus = " + authStatus.ToString());
                _authLicKeyRevdEvent.Set();
            }
        }

        /// <summary>
        /// Stores the encrypted machine id and wakes GetMachineId2EncryptedNumericString; a null
        /// reply sends no signal, so that caller times out and returns "".
        /// </summary>
        private void ProcessGetEncryptedMachineIdStrResp(GetEncryptedMachineIdStrResp resp)
        {
            if (resp != null)
            {
                string machId = resp._machineId;
                lock (_machineIdEncryptedLock)
                {
                    _machineIdEncrypted = machId;
                }
                LogMessage(LogMsgSource.ThisAssembly, "ProcessGetEncryptedMachineIdStrResp() - machId = " + machId);
                _machIdEncrRevdEvent.Set();
            }
        }

        /// <summary>
        /// Lets the remote side show or hide this window; SetApplicationVisibility marshals the
        /// change to the UI thread.
        /// </summary>
        private void ProcessSetApplicationVisibilityReq(SetApplicationVisibilityReq req)
        {
            if (req != null)
            {
                SetApplicationVisibility(req._visibilityState);
                LogMessage(LogMsgSource.ThisAssembly, "SetApplicationVisibilityReq() - Visibility = " + req._visibilityState.ToString());
            }
        }

        /// <summary>
        /// Loops forever. Each wake from _warningWindowEvent, or each timeout, re-queries the
        /// license and asks LicenseWarningStatus whether to warn. twelveHrWait is 3 minutes and
        /// twentyfourHrWait is 24 hours, so timeoutTS1 is 23 hours 57 minutes. An auto-closing
        /// warning stays up for 3 minutes; the thread then closes it and waits the remaining 23 h
        /// 57 min, for 24 hours in all.
        /// </summary>
        private void WarningWindowProc()
        {
            int maxMin = 3;
            TimeSpan twelveHrWait = new TimeSpan(0, maxMin, 0);
            TimeSpan twentyfourHrWait = new TimeSpan(24, 0, 0);
            TimeSpan timeoutTS1 = twentyfourHrWait - twelveHrWait;
            TimeSpan timeoutTS2 = twentyfourHrWait;
            bool bAutoCloseProc = false;
            // see if we need to show the window
            LicenseWarningStatus lws = new LicenseWarningStatus();
            while (true)
            {
                // if we had shown an auto closing window and have emerged from the wait because its time is up, close it
                bool waitstatus = _warningWindowEvent.WaitOne(timeoutTS2);
                // Only a timeout that ends an auto-close period closes the window without
                // re-evaluating. For example: warning shown at 0:00, closed at 0:03, next check at
                // 24:00 unless UpdateUI signals sooner.
                if ((waitstatus == false) && (bAutoCloseProc == true))
                {
                    ShowWarningWindow(false);
                    bAutoCloseProc = false;
                    // wait for the rest of the day in the event there is no watchdog event
                    timeoutTS2 = timeoutTS1;
                    continue;
                }
                // Any other wake is a fresh evaluation, even if it interrupts an auto-close
                // period; the open window stays unless the new status changes it.
                bAutoCloseProc = false;

                LicenseProperties licprop = null;
                licprop = GetLicenseProperties();
                if (licprop != null)
                {
                    // A warning that does not auto-close gets the full 24-hour wait, so it is
                    // shown again after a day without an event.
                    ShowWarningNotifStatus wns = lws.ShowWarningNotification(licprop);
                    if (wns != null)
                    {
                        if (wns._showWarning == true)
                        {
                            // show warning window
                            ShowWarningWindow(true, wns._warningMessage);
                            if (wns._autoCloseWarning == true)
                            {
                                // set the timer for the auto close period
                                timeoutTS2 = twelveHrWait;
                                bAutoCloseProc = true;
                            }
                            else
                            {
                                // infinite duration
                                timeoutTS2 = twentyfourHrWait;
                                bAutoCloseProc = false;
                            }
                        }
                        else if (licprop._licenseStatus == LicenseStatus.Success)
                        {
                            // With no warning needed and a Success status, any warning still open
                            // is closed. timeoutTS2 keeps its previous value in this branch.
                            if (_warningWindowController != null)
                            {
                                if (_warningWindowController.IsOpen() == true)
                                {
                                    ShowWarningWindow(false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every log write from this class goes through here so that Logger calls never overlap.
        /// </summary>
        public void LogMessage(LogMsgSource src, string msg)
        {
            lock (logLock)
            {
                Logger.Instance.log(src, msg);
            }
        }

        public void SetApplicationVisibility(ApplicationVisibilityState avs)
        {
            // Only Hidden hides the window; every other state makes it visible.
            Visibility visible = Visibility.Hidden;
            if (avs == ApplicationVisibilityState.Hidden)
            {
                visible = Visibility.Hidden;
            }
            else
            {
                visible = Visibility.Visible;
            }
            SetWindowVisibility(this, visible);
        }

        /// <summary>
        /// Replays the latest alert call that arrived before load. Bad casts of the stored
        /// parameters are swallowed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = true;

            if (_delayAlertWindow == true)
            {
                if (_delayAlertWindow_params != null)
                {
                    try
                    {
                        ShowAlertWindow((bool)_delayAlertWindow_params[0], (string)_delayAlertWindow_params[1]);
                    }
                    catch { }
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled and the window only hides, so the close button and Alt+F4 never
            // end the process from here; the worker threads keep running.
            SetWindowVisibility(this, Visibility.Hidden);
            e.Cancel = true;
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetWindowVisibility(this, Visibility.Hidden);
        }

        private void TitleBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Before Window_Loaded the call is stored, not performed, and Window_Loaded replays it
        /// through this method.
        /// </summary>
        private void ShowAlertWindow(bool show, string line = "")
        {
            if (_isLoaded == true)
            {
                if (show == true)
                {
                    _alertWindowController.Show(this, line);
                }
                else
                {
                    _alertWindowController.Close();
                }
            }
            else
            {
                _delayAlertWindow = true;
                _delayAlertWindow_params = new object[] { show, line };
            }
        }

        private delegate void ShowAlertWindowDelegate(bool show, string line);
        private delegate void ShowDialogAlertWindowDelegate(bool show, string line);
        private delegate void ShowWarningWindowDelegate(bool show, string line);

        /// <summary>
        /// Modal variant of ShowAlertWindow. It shares the same deferral fields, so a call deferred
        /// from here is replayed by Window_Loaded through the non-modal ShowAlertWindow.
        /// </summary>
        private void ShowDialogAlertWindow(bool show, string line = "")
        {
            if (_isLoaded == true)
            {
                if (show == true)
                {
                    _alertWindowController.ShowDialog(this, line);
                }
                else
                {
                    _alertWindowController.Close();
                }
            }
            else
            {
                _delayAlertWindow = true;
                _delayAlertWindow_params = new object[] { show, line };
            }
        }

        /// <summary>
        /// Opens or closes the warning window with the given message; it is called from
        /// WarningWindowProc's background thread.
        /// </summary>
        private void ShowWarningWindow(bool show, string line = "")
        {
            if (_wwisLoaded == true)
            {
                if (show == true)
                {
                    _warningWindowController.Show(this, line);
                }
                else
                {
                    _warningWindowController.Close();
                }
            }
            else
            {
                _delayWarningWindow = true;
                _delayWarningWindow_params = new object[] { show, line };
            }
        }

        private delegate void GridVisibilityDelegate(Grid g, Visibility vis);
        /// <summary>
        /// On the UI thread the grid is changed directly; on any other thread the method re-enters
        /// itself through the dispatcher. BeginInvoke is asynchronous, so the caller continues
        /// before the change is applied.
        /// </summary>
        private void GridVisibility(Grid g, Visibility vis)
        {
            if (this.Dispatcher.CheckAccess() == true)
            {
                g.Visibility = vis;
            }
            else
            {
                GridVisibilityDelegate de = new GridVisibilityDelegate(GridVisibility);
                this.Dispatcher.BeginInvoke(de, new object[2] { g, vis });
            }
        }

        private delegate void SetButtonIsEnabledDelegate(Button btn, bool isEnabled);
        /// <summary>
        /// Same marshalling as GridVisibility, also asynchronous through BeginInvoke.
        /// </summary>
        private void SetButtonIsEnabled(Button btn, bool isEnabled)
        {
            if (this.Dispatcher.CheckAccess() == true)
            {
                btn.IsEnabled = isEnabled;
            }
            else
            {
                SetButtonIsEnabledDelegate de = new SetButtonIsEnabledDelegate(SetButtonIsEnabled);
                this.Dispatcher.BeginInvoke(de, new object[2] { btn, isEnabled });
            }

        }

        private delegate void ChangeLabelTextDelegate(Label lbl, string text);
        /// <summary>
        /// Uses Invoke, which blocks the calling thread until the UI thread has set the label.
        /// </summary>
        private void ChangeLabelText(Label lbl, string text)
        {
            if (this.Dispatcher.CheckAccess() == true)
            {
                lbl.Content = text;
            }
            else
            {
                ChangeLabelTextDelegate de = new ChangeLabelTextDelegate(ChangeLabelText);
                lbl = (Label)lbl.Dispatcher.Invoke(de, new object[2] { lbl, text });
            }
        }

        private delegate void SetTextBoxDelegate(TextBox tb, string text);
        /// <summary>
        /// Synchronous like ChangeLabelText. When called from a non-UI thread, the TextChanged
        /// handlers have run by the time this returns.
        /// </summary>
        private void SetTextBox(TextBox tb, string text)
        {
            if (this.Dispatcher.CheckAccess() == true)
            {
                tb.Text = text;
            }
            else
            {
                SetTextBoxDelegate de = new SetTextBoxDelegate(SetTextBox);
                tb = (TextBox)tb.Dispatcher.Invoke(de, new object[2] { tb, text });
            }
        }

        private delegate string GetTextBoxDelegate(TextBox control);
        /// <summary>
        /// Reads the text on the UI thread and returns it to the caller through Invoke's return
        /// value.
        /// </summary>
        private string GetTextBox(TextBox control)
        {
            string txt = "";
            if (this.Dispatcher.CheckAccess() == true)
            {
                txt = control.Text;
            }
            else
            {
                GetTextBoxDelegate de = new GetTextBoxDelegate(GetTextBox);
                txt = (string)control.Dispatcher.Invoke(de, new object[1] { control });
            }
            return txt;
        }

        private delegate void ChangeDateGridItemsSourceDelegate(DataGrid dg, List<DGApp> dgaCol);
        /// <summary>
        /// Replaces the grid's rows with the given list, blocking a background caller until the UI
        /// thread has done so.
        /// </summary>
        private void ChangeDateGridItemsSource(DataGrid dg, List<DGApp> dgaCol)
        {
            if (this.Dispatcher.CheckAccess() == true)
            {
                dg.ItemsSource = dgaCol;
            }
            else
            {
                ChangeDateGridItemsSourceDelegate de = new ChangeDateGridItemsSourceDelegate(ChangeDateGridItemsSource);
                dg = (DataGrid)dg.Dispatcher.Invoke(de, new object[2] { dg, dgaCol });
            }
        }

        public delegate void SetWindowVisibilityDelegate(Window win, Visibility visibility);
        /// <summary>
        /// Public and called from the message handler thread as well as UI events; background
        /// callers block until the UI thread applies the change.
        /// </summary>
        public void SetWindowVisibility(Window win, Visibility visibility)
        {
            if (this.Dispatcher.CheckAccess() == true)
            {
                win.Visibility = visibility;
            }
            else
            {
                SetWindowVisibilityDelegate de = new SetWindowVisibilityDelegate(SetWindowVisibility);
                win = (Window)win.Dispatcher.Invoke(de, new object[2] { win, visibility });
            }
        }

        // DA-55 code starts

        private string GetLicKeyTextBox(TextBox tb)
        {
            // Returns the trimmed box text, or "" for a null box, null text or any exception, so
            // GetExistingLicKey always gets five strings.
            string txt = "";
            try
            {
                if (tb != null)
                {
                    txt = GetTextBox(tb);
                    txt = (txt != null) ? txt.Trim() : "";
                }
            }
            catch
            {
                txt = "";
            }
            return txt;
        }

        private string GetExistingLicKey()
        {
            // Segments "AB", "", "CD", "", "" give "AB--CD--", and all-empty boxes give "----".
            const string fmt = "{0}-{1}-{2}-{3}-{4}";
            string ret = string.Format(fmt, new object[] { GetLicKeyTextBox(txtLicSegment1), GetLicKeyTextBox(txtLicSegment2), GetLicKeyTextBox(txtLicSegment3), GetLicKeyTextBox(txtLicSegment4), GetLicKeyTextBox(txtLicSegment5) });
            return ret;
        }

        /// <summary>
        /// Resets the event before sending so an earlier signal cannot end the wait early, then
        /// waits up to one second. Whether or not a reply came, it returns a copy of the cache, so
        /// callers read it without the lock. If the cache is more than MAX_LAST_ACCESS_MIN whole
        /// minutes old, the cache is first replaced by a blank instance.
        /// </summary>
        private LicenseProperties GetLicenseProperties()
        {
            _licPropRcvdEvent.Reset();
            SendGetLicensePropertiesReq();
            _licPropRcvdEvent.WaitOne(1000);
            LicenseProperties ret = null;
            lock (_licPropLock)
            {
                DateTime now = DateTime.Now;
                TimeSpan ts = now - _dtLPLastSet;
                double dblMin = ts.TotalMinutes;
                // Truncation means 5.9 minutes counts as 5, which does not exceed the limit of 5;
                // 6.0 minutes does.
                int iMin = Convert.ToInt32(Math.Truncate(dblMin));
                if (iMin > MAX_LAST_ACCESS_MIN)
                {
                    LogMessage(LogMsgSource.Error, "GetLicenseProperties() - not updating the _licenseProperties. Min since last update: " + iMin.ToString());
                    _licenseProperties = new LicenseProperties();
                }
                ret = new LicenseProperties(_licenseProperties);
            }

            return ret;
        }

        /// <summary>
        /// bL1P marks that a usable license has been seen once; lsL1 and daysEnd hold the previous
        /// pass's status and days to expiry, so signals to the warning thread follow changes and
        /// not every poll.
        /// </summary>
        private void UpdateUI()
        {
            bool bL1P = false;
            LicenseStatus lsL1 = LicenseStatus.Fail;
            int daysEnd = 0;

            LogMessage(LogMsgSource.ThisAssembly, "UpdateUI() - starting.");
            // The initial Set makes the first pass run at once rather than after 5 seconds.
            _updateUIEvent.Set();
            TimeSpan ts = new TimeSpan(0, 0, UPDATEUI_SECONDS);
            while (true)
            {
                // wait for new data
                bool bUpdateEvent = _updateUIEvent.WaitOne(ts);
                if (bUpdateEvent == true)
                {
                    // Reset because the event is manual-reset; without it, every later wait would
                    // return at once.
                    _updateUIEvent.Reset();
                }

                // perform the check  
                LicenseProperties lp = GetLicenseProperties();
                // Only a missing result or the plain Fail status, or the user's request, leads to
                // the entry grid; other failure statuses such as Fail_LicenseExpired still show
                // the license details.
                if (lp == null || lp._licenseStatus == LicenseStatus.Fail || manuallySelectedShowLic == true)
                {
                    GridVisibility(gShowLicense, Visibility.Collapsed);
                    GridVisibility(gAuthenticateLicense, Visibility.Visible);
                    if ((lp == null) || (lp._licenseStatus == LicenseStatus.Fail))
                    {
                        SetButtonIsEnabled(btnViewLicense, false);
                    }
                    else
                    {
                        SetButtonIsEnabled(btnViewLicense, true);
                    }
                    // Runs once after Update License Key is clicked. It pre-fills the boxes with
                    // the current key when the status is Success or TimeoutOnMandatoryServerPing,
                    // and warns if more than 5 days remain: 6 days warns, 5 does not.
                    if (manuallySelectedShowLicShowWarning == true)
                    {
                        manuallySelectedShowLicShowWarning = false;
                        // present the existing license key if this is coming from clicking update license key
                        if (lp != null)
                        {
                            bool bOK = false;
                            if (lp._licenseStatus == LicenseStatus.Success)
                            {
                                bOK = true;
                            }
                            else if (lp._licenseStatus == LicenseStatus.TimeoutOnMandatoryServerPing)
                            {
                                bOK = true;
                            }

                            if (bOK == true)
                            {
                                PasteKey(lp._licenseKey);
                                if (lp._daysUntilExpiration > 5)
                                {
                                    ShowAlertWindow(true, "Warning: Your existing license is still active.");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Asks the server for its configured key on each pass while the entry grid
                        // is shown, every 5 seconds; the reply fills the boxes only when they are
                        // empty.
                        SendGetConfigDataLicenseKeyReq();
                    }
                }
                else
                {
                    // update the warning window
                    if (bL1P == false)
                    {
                        // The first usable result always wakes the warning thread so it evaluates
                        // at once.
                        bL1P = true;
                        _warningWindowEvent.Set();
                    }
                    else
                    {
                        // check for condition where the license is stable but reaching a boundary
                        if ((lp._licenseStatus == LicenseStatus.Success) && (lp._licenseStatus == lsL1) && (lp._daysUntilExpiration != daysEnd))
                        {
                            _warningWindowEvent.Set();
                        }
                        else if ((lp._licenseStatus == LicenseStatus.Fail_MachineIdMismatch) ||
                                    (lp._licenseStatus == LicenseStatus.Fail_LicenseExpired) ||
                                    (lp._licenseStatus == LicenseStatus.Fail_LicenseNotActive) ||
                                    (lp._licenseStatus == LicenseStatus.TimeoutOnMandatoryServerPing))
                        {
                            // the failure is stable, skip warning windows
                            if (lp._licenseStatus != lsL1)
                            {
                                // letting this trip a watchdog has to be reset on a failure transition
                                _warningWindowEvent.Set();
                            }
                        }
                        else if ((lp._licenseStatus == LicenseStatus.Success) && (lp._licenseStatus != lsL1))
                        {
                            // letting this trip a watchdog has to be reset on a success transition
                            _warningWindowEvent.Set();
                        }
                    }
                    // Remembered for the next pass's change checks.
                    lsL1 = lp._licenseStatus;
                    daysEnd = lp._daysUntilExpiration;

                    GridVisibility(gAuthenticateLicense, Visibility.Collapsed);
                    GridVisibility(gShowLicense, Visibility.Visible);
                    SetButtonIsEnabled(btnViewLicense, true);
                    ChangeLabelText(lblLicenseKey, lp._licenseKey);
                    ChangeLabelText(lblProductName, lp._productName);
                    ChangeLabelText(lblLicenseStatus, lp._licenseStatusStr);
                    ChangeLabelText(lblInstitution, lp._institutionName);
                    ChangeLabelText(lblExpirationDate, lp._expirationDate);

                    // Lays the app names out two per row: ["A", "B", "C"] becomes rows (A, B) and
                    // (C, ""). A null or empty list gives the single row ("None", "").
                    List<DGApp> dgaCol = new List<DGApp>();
                    if ((lp._appCol != null) && (lp._appCol.Count > 0))
                    {
                        int appCount = 0;
                        string a1 = "";
                        string a2 = "";
                        foreach (string a in lp._appCol)
                        {
                            if (appCount == 0)
                            {
                                a1 = a;
                                a2 = "";
                            }
                            else
                            {
                                a2 = a;
                            }
                            // every time through the loop means a new app string
                            appCount++;
                            if (appCount == 2)
                            {
                                // make and add a new dgapp
                                DGApp dgap = new DGApp();
                                dgap.App1 = a1;
                                dgap.App2 = a2;
                                dgaCol.Add(dgap);

                                appCount = 0;
                            }
                        }
                        // if we are left off with appCount != 0, it needs added to dgaCol
                        if (appCount != 0)
                        {
                            DGApp dgap = new DGApp();
                            dgap.App1 = a1;
                            dgap.App2 = a2;
                            dgaCol.Add(dgap);
                        }
                    }
                    else
                    {
                        DGApp dgap = new DGApp();
                        dgap.App1 = "None";
                        dgap.App2 = "";
                        dgaCol.Add(dgap);
                    }
                    ChangeDateGridItemsSource(dgApps, dgaCol);
                }
            }
        }

        /// <summary>
        /// Age limit in minutes for cached license properties, checked in GetLicenseProperties.
        /// </summary>
        private int MAX_LAST_ACCESS_MIN = 5;

        private void txtLicSegment1_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Ctrl+V with no other modifier, and only in segment 1, flags the next text
            // change as a paste of a whole key.
            if ((Key.V == e.Key) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                _bIsPasteOperation = true;
            }
        }

        private void PasteKey(string pastedTxt)
        {
            if (pastedTxt != "")
            {
                // Acts only when the text splits into exactly five dash-separated parts. "A-B-C-D"
                // or "A-B-C-D-E-F" leaves every box unchanged.
                string[] segments = pastedTxt.Split('-');
                if (segments.Length == 5)
                {
                    SetTextBox(txtLicSegment1, segments[0].Trim());
                    SetTextBox(txtLicSegment2, segments[1].Trim());
                    SetTextBox(txtLicSegment3, segments[2].Trim());
                    SetTextBox(txtLicSegment4, segments[3].Trim());
                    SetTextBox(txtLicSegment5, segments[4].Trim());
                }
            }
        }

        private void txtLicSegment1_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (_bIsPasteOperation == true)
            {
                try
                {
                    // After the paste, segment 1 holds the whole pasted key, which PasteKey
                    // spreads across the five boxes. Setting segment 1 raises this handler again
                    // while the flag is still true; that nested call sees a single dash-free
                    // segment, so PasteKey does nothing.
                    string txt = txtLicSegment1.Text.Trim();
                    PasteKey(txt);
                }
                catch
                {
                }
                // Cleared after the split, so typing afterwards is not treated as a paste.
                _bIsPasteOperation = false;
            }
        }

        /// <summary>
        /// Clears the result and resets the event before sending, so only a reply to this request
        /// can yield true. It waits up to 15.5 seconds and returns false on timeout. When called
        /// from a button handler, it blocks the UI thread for that long.
        /// </summary>
        private bool AuthenticateLicenseKey(string licenseKey, bool validateLicKeyOnly)
        {
            bool bRet = false;
            lock (_authLicKeyLock)
            {
                _authenticateLicKeyResult = false;
            }

            _authLicKeyRevdEvent.Reset();
            SendAuthenticateLicenseKeyReq(licenseKey, validateLicKeyOnly);
            bool bWait = _authLicKeyRevdEvent.WaitOne(15500);
            LogMessage(LogMsgSource.ThisAssembly, "AuthenticateLicenseKey() - returned from _authLicKeyRevdEvent, reason: " + bWait.ToString());
            lock (_authLicKeyLock)
            {
                bRet = _authenticateLicKeyResult;
            }
            LogMessage(LogMsgSource.ThisAssembly, "AuthenticateLicenseKey() - returning result: " + bRet.ToString());
            return bRet;
        }

        /// <summary>
        /// Clears the stored id, sends the request and waits up to 3 seconds; on timeout it returns
        /// "", and on success the id from the reply.
        /// </summary>
        public string GetMachineId2EncryptedNumericString()
        {
            string res = "";
            lock(_machineIdEncryptedLock)
            {
                _machineIdEncrypted = "";
            }

            _machIdEncrRevdEvent.Reset();
            SendGetEncryptedMachineIdStrReq();
            bool bWait = _machIdEncrRevdEvent.WaitOne(3000);
            LogMessage(LogMsgSource.ThisAssembly, "GetMachineId2EncryptedNumericString() - returned from _machIdEncrRevdEvent, reason: " + bWait.ToString());

            lock (_authLicKeyLock)
            {
                if(bWait == true)
                {
                    res = _machineIdEncrypted;
                }

            }
            return res;
        }

        #region ui controls

        private void btnActivateNow_Click(object sender, RoutedEventArgs e)
        {
            LogMessage(LogMsgSource.ThisAssembly, "btnActivateNow_Click() - entered");

            try
            {
                const string fmt = "{0}-{1}-{2}-{3}-{4}";
                // Reads the boxes directly, since click handlers run on the UI thread.
                string licenseKey = string.Format(fmt, new object[] { txtLicSegment1.Text.Trim(), txtLicSegment2.Text.Trim(), txtLicSegment3.Text.Trim(), txtLicSegment4.Text.Trim(), txtLicSegment5.Text.Trim() });
                bool bSuccess = false;
                bool bOk = true;
                // first verify that we dont have a working license up in the air by sending a flag to PM to not do anything is the license is ok
                if (manuallySelectedShowLic == true)
                {
                    // In update mode the current license is checked first. For Success or any
                    // status other than TimeoutOnMandatoryServerPing, the key must pass a
                    // validate-only authentication before the real one. For
                    // TimeoutOnMandatoryServerPing, or with no properties, the real authentication
                    // runs directly.
                    LicenseProperties lp = GetLicenseProperties();
                    if (lp != null)
                    {
                        bOk = false;
                        if (lp._licenseStatus == LicenseStatus.Success)
                        {
                            bOk = true;
                        }
                        else if (lp._licenseStatus != LicenseStatus.TimeoutOnMandatoryServerPing)
                        {
                            bOk = true;
                        }

                        if (bOk == true)
                        {
                            bSuccess = AuthenticateLicenseKey(licenseKey, true);
                            if (bSuccess == true)
                            {
                                bOk = true;
                            }
                            else
                            {
                                bOk = false;
                            }
                        }
                        else
                        {
                            bOk = true;
                        }
                    }
                    else
                    {
                        bOk = true;
                    }
                }
                else
                {
                    bOk = true;
                }
                // now perform the action
                if (bOk == true)
                {
                    // Full authentication runs only if the earlier check allowed it; otherwise
                    // bSuccess stays false and the alert below is shown.
                    bSuccess = AuthenticateLicenseKey(licenseKey, false);
                }

                if (bSuccess == true)
                {
                    // Leaving update mode and waking UpdateUI shows the license grid on the next
                    // pass.
                    manuallySelectedShowLic = false;
                    manuallySelectedShowLicShowWarning = false;
                    _updateUIEvent.Set();
                }
                else
                {
                    ShowAlertWindow(true, "The license key failed to validate.");
                }
            }
            catch
            {
            }
        }

        private void btnViewLicense_Click(object sender, RoutedEventArgs e)
        {
            // Leaves update mode; the next pass shows the license grid unless the status is Fail
            // or missing.
            manuallySelectedShowLic = false;
            _updateUIEvent.Set();
        }

        private void btnGetMachineId_Click(object sender, RoutedEventArgs e)
        {
            // Opens modally with this window passed to it.
            MachineIdWnd mach = new MachineIdWnd(this);
            mach.ShowDialog();
        }

        private void btnPasteKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions from reading the clipboard or splitting its text are swallowed, so a
                // bad clipboard leaves the boxes unchanged.
                string licenseKey = Clipboard.GetText();
                PasteKey(licenseKey);
            }
            catch
            {
            }
        }

        private void btnRefreshLicense_Click(object sender, RoutedEventArgs e)
        {
            // No reply to this request is handled here; any change shows up on a later poll.
            SendCheckLicenseReq();
        }

        private void btnUpdateLicenseKey_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the entry grid at once instead of waiting for UpdateUI, then sets both
            // flags so the woken pass stays on that grid and pre-fills the key.
            GridVisibility(gShowLicense, Visibility.Collapsed);
            GridVisibility(gAuthenticateLicense, Visibility.Visible);
            SetButtonIsEnabled(btnViewLicense, true);

            manuallySelectedShowLic = true;
            manuallySelectedShowLicShowWarning = true;
            _updateUIEvent.Set();
        }
        #endregion

        #region outgoing message function
        /// <summary>
        /// Each Send method builds one message type, initialises it with the same ECServer and
        /// GMPEncounterConnection endpoints, serialises it to XML bytes and sends it over
        /// _EC_Connection. Replies come back through EC_MessageHandler.
        /// </summary>
        private void SendGetLicensePropertiesReq()
        {
            GetLicensePropertiesReq glpr = new GetLicensePropertiesReq();
            glpr.Init(ApplicationEndpoint.ECServer, ApplicationEndpoint.GMPEncounterConnection);
            byte[] buf = glpr.GetXml();
            _EC_Connection.SendToRemote(buf);
        }

        private void SendGetConfigDataLicenseKeyReq()
        {
            // Its reply is handled by ProcessGetConfigDataLicenseKeyResp, which pastes the key
            // only into empty boxes.
            GetConfigDataLicenseKeyReq gcdl = new GetConfigDataLicenseKeyReq();
            gcdl.Init(ApplicationEndpoint.ECServer, ApplicationEndpoint.GMPEncounterConnection);
            byte[] buf = gcdl.GetXml();
            _EC_Connection.SendToRemote(buf);
        }

        private void SendAuthenticateLicenseKeyReq(string licenseKey, bool validateLicKeyOnly)
        {
            AuthenticateLicenseKeyReq alkr = new AuthenticateLicenseKeyReq();
            // validateLicKeyOnly is passed through unchanged; btnActivateNow_Click sends true for
            // its preliminary check and false for the real activation.
            alkr.Init(ApplicationEndpoint.ECServer, ApplicationEndpoint.GMPEncounterConnection, licenseKey, validateLicKeyOnly);
            byte[] buf = alkr.GetXml();
            _EC_Connection.SendToRemote(buf);
        }

        private void SendCheckLicenseReq()
        {
            // Sent from the Refresh button; no reply to this message is dispatched in
            // EC_MessageHandler.
            CheckLicenseReq clr = new CheckLicenseReq();
            clr.Init(ApplicationEndpoint.ECServer, ApplicationEndpoint.GMPEncounterConnection);
            byte[] buf = clr.GetXml();
            _EC_Connection.SendToRemote(buf);
        }

        private void SendGetEncryptedMachineIdStrReq()
        {
            // Its reply is stored by ProcessGetEncryptedMachineIdStrResp and read by
            // GetMachineId2EncryptedNumericString.
            GetEncryptedMachineIdStrReq gemisr = new GetEncryptedMachineIdStrReq();
            gemisr.Init(ApplicationEndpoint.ECServer, ApplicationEndpoint.GMPEncounterConnection);
            byte[] buf = gemisr.GetXml();
            _EC_Connection.SendToRemote(buf);
        }
        #endregion
        // DA-55 code ends
    }
}
