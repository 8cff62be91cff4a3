/*
 * Drives a WPF camera-control window: button presses become PelcoReq XML messages sent through a
 * ClientConnection, and incoming call-state, far-side-permission and camera-mode messages are
 * applied back to the UI. A background thread checks the endpoint connection once a second. When
 * the connection is down, the thread starts the endpoint if needed, reconnects and re-requests
 * call state and camera mode. Settings for the two network-camera tabs are loaded from a config
 * file at startup and written back on edits. Serial ports come from the registry, and video
 * devices come from DeviceListUtility, refreshed on Windows device-change messages. Remote control
 * is gated by the shared flags _onCall, _remoteFarSideCtrlEnabled and _remoteControlEnabled, and
 * the setters marshal onto the dispatcher so non-UI threads can update controls.
 */
using ZalsaNex;
using ObleBex;
using CapSure2.Core;
using RenviVex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading;

namespace CameraControl
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Delegate signatures matching the UI setters below, so each setter can re-post itself
        /// onto the dispatcher with the same arguments when it is called off the UI thread.
        /// </summary>
        private delegate void SetLabelDelegate(Label control, String text);
        private delegate String GetTextBoxDelegate(TextBox control);
        private delegate void SetImageDelegate(Image img, String imgPath);
        private delegate void SetPathToolTipDelegate(Path p, String tip);
        private delegate void SetImageAndTooltipDelegate(Image img, String imgPath, String toolTip);
        private delegate void SetImageTooltipDelegate(Image img, String toolTip);
        private delegate void ChangeTxtbTextDelegate(TextBox txtb, String text);
        private delegate void SaveConfigFileDelegate();

        /// <summary>
        /// Same pattern for the selection, check, text, tab and visibility setters in the
        /// thread-safe region; those are posted with BeginInvoke rather than Invoke.
        /// </summary>
        private delegate void SetComboBoxItemDelegate(ComboBox cb, String selected = "");
        private delegate void UpdateDeviceListDelegate(String selected = "");
        private delegate void RadioButtonIsCheckedDelegate(RadioButton rb, bool val);
        private delegate void TextBoxTextDelegate(TextBox tb, String val);
        private delegate void PasswordBoxTextDelegate(PasswordBox pb, String val);
        private delegate void TabItemIsSelectedDelegate(TabItem ti, bool val);
        private delegate void ControlVisibilityDelegate(Control c, Visibility v);

        const int RCV_PACKET_SIZE = 18000;

        /// <summary>
        /// Pack-relative image paths that SetImage appends to the application pack URI; each *_DOWN
        /// image is shown while a button is pressed or active, and its *_UP partner in the released
        /// state.
        /// </summary>
        const String UP_DOWN =      "component/Images/Up.2.png";
        const String UP_UP =        "component/Images/Up.1.png";
        const String DOWN_DOWN =    "component/Images/Down.2.png";
        const String DOWN_UP =      "component/Images/Down.1.png";
        const String LEFT_DOWN =    "component/Images/Left.2.png";
        const String LEFT_UP =      "component/Images/Left.1.png";
        const String RIGHT_DOWN =   "component/Images/Right.2.png";
        const String RIGHT_UP =     "component/Images/Right.1.png";
        const String ZOOM_IN_DOWN = "component/Images/Plus.2.png";
        const String ZOOM_IN_UP =   "component/Images/Plus.1.png";
        const String ZOOM_OUT_DOWN ="component/Images/Minus.2.png";
        const String ZOOM_OUT_UP =  "component/Images/Minus.1.png";
        const String SLOW_DOWN =    "component/Images/Speed.1.2.png";
        const String SLOW_UP =      "component/Images/Speed.1.1.png";
        const String MEDIUM_DOWN=   "component/Images/Speed.2.2.png";
        const String MEDIUM_UP =    "component/Images/Speed.2.1.png";
        const String FAST_DOWN =    "component/Images/Speed.3.2.png";
        const String FAST_UP =      "component/Images/Speed.3.1.png";
        const String REMOTE_CONTROL_DOWN = "component/Images/Remote Control.2.png";
        const String REMOTE_CONTROL_UP =   "component/Images/Remote Control.1.png";
        const String TOGGLE_CONTROL_DOWN = "component/Images/Toggle.2.png";
        const String TOGGLE_CONTROL_UP = "component/Images/Toggle.1.png";
        /// <summary>
        /// Shown by SetImgToggleState whenever remote control is not available.
        /// </summary>
        const String TOGGLE_CONTROL_DISABLE = "component/Images/Toggle.Disable.png";

        /// <summary>
        /// Tooltip texts paired with the toggle and far-side images.
        /// </summary>
        const String TOGGLE_CONTROL_DOWN_TT = "Far-Side has allowed control";
        const String TOGGLE_CONTROL_UP_TT = "Far-Side has allowed control";
        const String TOGGLE_CONTROL_DISABLE_TT = "Far-Side has blocked control";
        const String FAR_SIDE_CONTROL_ENABLED = "component/Images/FarSideEnabled.png";
        const String FAR_SIDE_CONTROL_DISABLED = "component/Images/FarSideDisabled.png";
        const String FAR_SIDE_CONTROL_ENABLED_TT = "Far-Side control is allowed";
        const String FAR_SIDE_CONTROL_DISABLED_TT = "Far-Side control is blocked";

        const String DEFAULT_IP = "127.0.0.1";
        const int DEFAULT_PORT = 8890;

        /// <summary>
        /// Speed attached to every move and zoom command; it starts as Slow and changes only
        /// through SetCameraSpeed.
        /// </summary>
        private PelcoSpeedEnm       _cameraSpeed;
        /// <summary>
        /// True while the user has remote control switched on; while set, SendPelcoRequest
        /// readdresses move commands to the EncounterConnect endpoint. SetImgToggleState clears it
        /// on every call.
        /// </summary>
        private bool                _remoteControlEnabled;
        /// <summary>
        /// Whether the other side permits control: set true when a call starts, overwritten by
        /// far-side notifications and responses, and false outside a call.
        /// </summary>
        private bool                _remoteFarSideCtrlEnabled;
        /// <summary>
        /// Current call state from OnCallStateChange; far-side updates only change the toggle image
        /// while this is true.
        /// </summary>
        private bool                _onCall;
        private ClientConnection    _clientConnection;
        /// <summary>
        /// Local permission reported to the other side in GetPelcoFarSideCtrlResp replies and in
        /// the default far-side status notification.
        /// </summary>
        private bool                _farSideControlEnabled = true;
        /// <summary>
        /// Public request flag: when true, the next far-side status notification received during a
        /// call runs ToggleRemoteControl and clears the flag.
        /// </summary>
        public bool                 startRemoteCtrl = false;
        /// <summary>
        /// Set by Window_Closing and polled by the connection thread to leave its loop.
        /// </summary>
        private bool                _applicationExiting = false;
        /// <summary>
        /// Runs eNcounterConnectThreadHandler for the life of the window and is joined in
        /// Window_Closing.
        /// </summary>
        private System.Threading.Thread _encounterConnectionThread;
        private DeviceListUtility   _deviceListUtility;


        /// <summary>
        /// In-memory copy of the settings, refreshed from the UI and written as a whole by
        /// SaveConfigFile.
        /// </summary>
        private ConfigData configData;
        private ConfigManager configManager;


        //Process Args
        public bool args_NOMODESELECTION = false;
        /// <summary>
        /// Set only when POSITION was followed by two parseable integers; Window_Loaded then moves
        /// the window to args_POSITION_x and args_POSITION_y.
        /// </summary>
        public bool args_POSITION = false;
        public int args_POSITION_x = 0;
        public int args_POSITION_y = 0;
        /// <summary>
        /// Local screen-share state, flipped on each share click.
        /// </summary>
        public bool IsScreenSharing = false;

        /// <summary>
        /// Controls exist only after InitializeComponent, so argument handling that hides or shows
        /// them comes after it.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            Logger.Instance.SetProjectName("CameraControl");
            Logger.Instance.log(LogMsgSource.MW, "MainWindow() - CameraControl starting.");

            //Processing Args
            String[] args = Environment.GetCommandLineArgs();
            // args[0] is the executable path, so only the later entries are treated as options.
            if (args.Length > 1)
            {
                Logger.Instance.log(LogMsgSource.MW, "MainWindow() - Args:" + args.Length);
                for (int i = 1; i < args.Length; i++)
                {
                    #region switch args
                    // Options are matched case-sensitively as whole tokens; unknown ones are only
                    // logged and otherwise ignored.
                    switch (args[i])
                    {
                        // Hides the mode selector and shows the share button; the flag also
                        // suppresses the camera-mode query after connecting and every mode change
                        // sent from TabControl_SelectionChanged.
                        case "NOMODESELECTION":
                            Logger.Instance.log(LogMsgSource.MW, "MainWindow() - No config set");
                            args_NOMODESELECTION = true;
                            this.expModeSelection.Visibility = Visibility.Collapsed;
                            this.gFiller.Visibility = Visibility.Visible;
                            btnShare.Visibility = Visibility.Visible;
                            break;
                        case "POSITION":
                            //Next values is the X & Y position
                            try
                            {
                                // With "POSITION 100 200" the two following tokens give x=100 and
                                // y=200, and i skips past them. A missing or non-numeric value
                                // throws into the catch, leaves args_POSITION false and does not
                                // advance i, so those tokens are then read as unknown arguments.
                                if (args.Length >= i + 2)
                                {
                                    args_POSITION_x = Convert.ToInt32(args[i + 1]);
                                    args_POSITION_y = Convert.ToInt32(args[i + 2]);
                                    args_POSITION = true;
                                    i += 2;
                                    Logger.Instance.log(LogMsgSource.MW, "MainWindow() - Position set to: (" + args_POSITION_x + "," + args_POSITION_y + ")");
                                }
                                else
                                {
                                    throw new Exception();
                                }
                            }
                            catch
                            {
                                Logger.Instance.log(LogMsgSource.MW, "MainWindow() - Invalid POSITION argument. Expecting \"POSITION <x:int32> <y:int32>\"");
                            }
                            break;
                        default:
                            Logger.Instance.log(LogMsgSource.MW, "MainWindow() - Unknown argument:" + args[i]);
                            break;
                    }
                    #endregion
                }
            }


            // Fills the serial-port drop-down and the settings fields before the connection object
            // or its thread exist.
            PopulateCOMPortDropDown();
            PopulateValuesFromConfigFile();


            // Created before the connection thread starts, because that thread calls into it on
            // its first pass.
            _clientConnection   = new ClientConnection(this);
            _cameraSpeed        = PelcoSpeedEnm.Slow;
            // Matches the Slow default so the speed buttons start out consistent with
            // _cameraSpeed.
            SetImage(this.imgSpeedSlow, SLOW_DOWN);
            _remoteControlEnabled     = false;
            _remoteFarSideCtrlEnabled = false;

            // Shows the toggle as disabled and clears _remoteControlEnabled until a call and
            // far-side permission arrive.
            SetImgToggleState(false);
            // A background thread cannot keep the process alive on its own; Window_Closing still
            // signals it and joins it.
            _encounterConnectionThread = new System.Threading.Thread(this.eNcounterConnectThreadHandler);
            _encounterConnectionThread.IsBackground = true;
            _encounterConnectionThread.Name = "Encounter Connect Thread Handler";
            _encounterConnectionThread.Start();

            // Must exist before the first UpdateDeviceList, which reads the device list from it.
            _deviceListUtility = new DeviceListUtility();
            UpdateDeviceList();

            Logger.Instance.log(LogMsgSource.MW, "MainWindow() - Initialization complete.");

        }

        /// <summary>
        /// Unregisters the device notifications that OnSourceInitialized registered with the window
        /// handle.
        /// </summary>
        ~MainWindow()
        {
            //Cleanup
            DeviceNotification.UnregisterDeviceNotification();
        }

        /// <summary>
        /// The window handle exists only from this point, so the device notifications and the
        /// message hook are registered here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowInteropHelper helper = new WindowInteropHelper(this);
            DeviceNotification.RegisterDeviceNotification(helper.Handle);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Hook on the window's message loop that refreshes the video-device list when Windows
        /// reports a device arrival or removal. It returns zero and never sets handled, so every
        /// message continues to normal processing.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_DEVICECHANGE = 0x0219;
            if (msg == WM_DEVICECHANGE)
            {
                // For WM_DEVICECHANGE the wParam carries the event code; codes other than arrival
                // and removal fall through with no action.
                DeviceChangeEvent deviceEvent = (DeviceChangeEvent)(int)wParam;
                switch (deviceEvent)
                {
                    case DeviceChangeEvent.DeviceArrival:
                        {
                            UpdateDeviceList();
                            break;
                        }
                    case DeviceChangeEvent.DeviceRemove:
                        {
                            UpdateDeviceList();
                            break;
                        }
                }
            }

            return IntPtr.Zero;
        }

        //------------------------------------------------------------------------
        // Method:      eNcounterConnectThreadHandler
        // Parameters:  N/A
        // Return:      N/A
        // Notes:       Thread to handle connecting to eNcounterConnect.
        //------------------------------------------------------------------------
        private void eNcounterConnectThreadHandler()
        {
            Logger.Instance.log(LogMsgSource.MW, "MainWindow.eNcounterConnectThreadHandler() - starting");

            // Loops until closing. When not connected, it waits 500 ms and then calls
            // ConnectToeNcounterConnection(true), which may launch the endpoint process first.
            // Exceptions are logged so that one failed attempt does not end the thread.
            while (!_applicationExiting)
            {
                try
                {
                    if (!_clientConnection.IsConnected2EndPoint())
                    {
                        Logger.Instance.log(LogMsgSource.MW, "MainWindow.eNcounterConnectThreadHandler() - Not connected to eNcounterConnect going to wait to be sure ClearSteth does not re-start it");
                        System.Threading.Thread.Sleep(500);
                        Logger.Instance.log(LogMsgSource.MW, "MainWindow.eNcounterConnectThreadHandler() - going to re-start eNcounterConnect");
                        this.ConnectToeNcounterConnection(true);
                    }
                }
                catch (Exception e)
                {
                    Logger.Instance.log(LogMsgSource.MW, "MainWindow.eNcounterConnectThreadHandler() - Exception: " + e.Message);
                }

                //Wait before doing the check again
                if (!_applicationExiting)
                {
                    // Skipped once closing starts, so the Join in Window_Closing is not held up by
                    // a further second of sleep.
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        //------------------------------------------------------------------------
        // Method:      ConnectToeNcounterConnection
        // Parameters:  startup - true if eNcounterConnect needs to be started
        // Return:      bool - true if connected
        // Notes:       Method to connect to eNcounterConnect.
        //------------------------------------------------------------------------
        private bool ConnectToeNcounterConnection(bool startup)
        {
            // When startup is true, the endpoint is also launched if it is not running;
            // ToggleRemoteControl passes false and only tries to connect.
            bool returnValue = false;

            if (startup)
            {
                if (!_clientConnection.IsEndPointRunning())
                {
                    Logger.Instance.log(LogMsgSource.MW, "MainWindow.ConnectToeNcounterConnection() - enCounterConnect is not running, going to start it");
                    _clientConnection.StartEndPoint();
                }
            }

            // An existing connection returns true at once, without resending the setup requests
            // below.
            returnValue = _clientConnection.IsConnected2EndPoint();
            if (!returnValue)
            {
                // After a fresh connection it asks for the EncounterConnect endpoint to start,
                // asks whether a call is in progress and, unless NOMODESELECTION was given,
                // requests the current camera mode; these requests are sent without waiting for
                // replies.
                returnValue = _clientConnection.Connect2EndPoint(ApplicationEndpoint.PelcoGUI);
                if (returnValue)
                {
                    Logger.Instance.log(LogMsgSource.MW, "MainWindow.ConnectToeNcounterConnection() - ApplicationEndpoint.PelcoGUI is connected");
                    _clientConnection.SendStartStopEndpointReq_Local(ApplicationEndpoint.EncounterConnect, EndpointStartStopAction.Start);
                    _clientConnection.SendIseNcounterConnectionOnCallReq();
                    if (!this.args_NOMODESELECTION)
                    {
                        _clientConnection.SendGetCameraControlModeReq();
                    }
                }
            }

            return returnValue;
        }





        //------------------------------------------------------------------------
        // Method:      PopulateValuesFromConfigFile
        // Parameters:  N/A
        // Return:      (void)
        // Notes:       Populates values from config file if it exists. If
        //              config file doesn't exist, create config file with
        //              default values.
        //------------------------------------------------------------------------
        private void PopulateValuesFromConfigFile()
        {

            // A fresh ConfigData supplies the defaults, used both as the content of a newly
            // created file and as the fallback when the file still cannot be found.
            this.configData = new ConfigData();

            Logger.Instance.log(LogMsgSource.MW, "PopulateValuesFromConfigFile()");
            this.configManager = new ConfigManager("CameraControl");

            // if the config file doesn't exist, we need to make the initial one.
            if (!this.configManager.DoesConfigFileExist())
            {
                Logger.Instance.log(LogMsgSource.MW, "PopulateValuesFromConfigFile()- config file does not exist. Creating config file.");
                this.configManager.WriteConfigFile(this.configData);
            }
            
            // After wrtingng the initial config file, the config file will exist, so read in the file.
            if (this.configManager.DoesConfigFileExist())
            {
                Logger.Instance.log(LogMsgSource.MW, "PopulateValuesFromConfigFile()- populating data from config file.");
                // Replaces the defaults with the file's contents.
                this.configData = this.configManager.ReadConfigFile();
            }
            else
            {
                Logger.Instance.log(LogMsgSource.MW, "PopulateValuesFromConfigFile()- config file was not created.");
            }

            // Both SSH variants select the SSH radio and any other protocol selects Telnet. These
            // assignments run before the window loads, so Cisco_rbChecked's IsLoaded guard keeps
            // them from showing the connect button or saving.
            if (this.configData.Cisco_Protocol == CameraControlProtocol.SSH ||
                this.configData.Cisco_Protocol == CameraControlProtocol.CiscoSSH_WebSocket)
            {
                this.rbCiscoSSH.IsChecked = true;
                this.rbCiscoTelnet.IsChecked = false;
            }
            else
            {
                this.rbCiscoSSH.IsChecked = false;
                this.rbCiscoTelnet.IsChecked = true;
            }

            // Ports are stored as integers and shown as text; SaveConfigFile parses them back.
            this.tbCiscoIP.Text = this.configData.Cisco_IP;
            this.tbCiscoPort.Text = this.configData.Cisco_Port.ToString();
            this.tbCiscoUsername.Text = this.configData.Cisco_Username;
            this.tbCiscoPassword.Password = this.configData.Cisco_Password;
            this.tbPolycomIP.Text = this.configData.Polycom_IP;
            this.tbPolycomPort.Text = this.configData.Polycom_Port.ToString();
            this.tbPolycomUsername.Text = this.configData.Polycom_Username;
            this.tbPolycomPassword.Password = this.configData.Polycom_Password;
        }

        //------------------------------------------------------------------------
        // Method:      SaveConfigFile
        // Parameters:  N/A
        // Return:      (void)
        // Notes:       (thread-safe) Gets all data from UI and populates
        //              values in ConfigData, and calls configManager to save
        //              to config file.
        //------------------------------------------------------------------------
        private void SaveConfigFile()
        {
            // Off the UI thread the call is re-posted with BeginInvoke and returns immediately, so
            // the file is written later on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                SaveConfigFileDelegate d = new SaveConfigFileDelegate(this.SaveConfigFile);
                this.Dispatcher.BeginInvoke(d);
                return;
            }


            // Only plain SSH or Telnet is written, so a loaded CiscoSSH_WebSocket setting is saved
            // back as SSH.
            if (this.rbCiscoSSH.IsChecked.Value)
            {
                this.configData.Cisco_Protocol = CameraControlProtocol.SSH;
            }
            else
            {
                this.configData.Cisco_Protocol = CameraControlProtocol.Telnet;
            }

            this.configData.Cisco_IP = this.tbCiscoIP.Text;
            // A port that does not parse as an integer, for example "80a", is stored as -1.
            try
            {
                this.configData.Cisco_Port = Convert.ToInt32(this.tbCiscoPort.Text);
            }
            catch
            {
                this.configData.Cisco_Port = -1;
            }
            this.configData.Cisco_Username = this.tbCiscoUsername.Text;
            this.configData.Cisco_Password = this.tbCiscoPassword.Password;


            this.configData.Polycom_IP = this.tbPolycomIP.Text;
            try
            {
                this.configData.Polycom_Port = Convert.ToInt32(this.tbPolycomPort.Text);
            }
            catch
            {
                this.configData.Polycom_Port = -1;
            }
            this.configData.Polycom_Username = this.tbPolycomUsername.Text;
            this.configData.Polycom_Password = this.tbPolycomPassword.Password;

            // Writes the whole settings object, so every field is taken from the UI on each save.
            this.configManager.WriteConfigFile(this.configData);
}

        /// <summary>
        /// Reads serial-port names from HKEY_LOCAL_MACHINE\Hardware\DEVICEMAP\SERIALCOMM, where
        /// Windows lists each present serial port as a value whose data is the port name. Returns
        /// an empty list when the key cannot be opened.
        /// </summary>
        private List<String> GetComPortsfromRegistry()
        {
            List<String> ports = new List<String>();

            QuickRegistry qReg = new QuickRegistry();

            bool registryKeyFound = false;

            // Each OpenKey step must succeed; the && chain stops at the first key that cannot be
            // opened.
            if (qReg.OpenKey("HKEY_LOCAL_MACHINE", @"Hardware") && qReg.OpenKeyFromCurrentKey(@"DEVICEMAP") && qReg.OpenKeyFromCurrentKey(@"SERIALCOMM"))
            {
                registryKeyFound = true;
            }

            if (registryKeyFound == true)
            {
                String[] ValueNames = qReg.GetValueNames();
                List<String> unsortedPorts = new List<String>();
                if (ValueNames != null && ValueNames.Length > 0)
                {
                    for (int i = 0; i < ValueNames.Length; i++)
                    {
                        String comPt = "";

                        try
                        {
                            // A value whose data cannot be read as a string is logged and skipped.
                            comPt = (String)qReg.GetValue(ValueNames[i]);
                        }
                        catch (Exception e)
                        {
                            comPt = "";
                            Logger.Instance.log(LogMsgSource.MW, "MainWindow.GetComPortsfromRegistry() - Exception getting comPt: " + e.Message);
                        }

                        if (comPt != "")
                        {
                            Logger.Instance.log(LogMsgSource.MW, "MainWindow.GetComPortsfromRegistry - Add COM port to list: " + comPt);
                            unsortedPorts.Add(comPt);
                        }
                    }
                    try
                    {
                        // Plain string order, so "COM10" sorts before "COM2"; if sorting throws,
                        // the empty list created at the start is returned.
                        ports = unsortedPorts.OrderBy(s => s).ToList();
                    }
                    catch(Exception e)
                    {
                        Logger.Instance.log(LogMsgSource.MW, "MainWindow.GetComPortsfromRegistry() - Exception ordering list: " + e.Message);
                    }
                }
            }

            return ports;
        }

        /// <summary>
        /// Rebuilds the drop-down with a blank first entry followed by the sorted port names.
        /// </summary>
        private void PopulateCOMPortDropDown()
        {
            List<String> COMPorts = GetComPortsfromRegistry();

            cbComPort.Items.Clear();
            cbComPort.Items.Add("");

            if (COMPorts != null && COMPorts.Count > 0)
            {
                String prevSelection = (String)cbComPort.SelectedValue;

                foreach (String COMPort in COMPorts)
                {
                    cbComPort.Items.Add(COMPort);
                    if (prevSelection != null && prevSelection.Equals(COMPort))
                    {
                        cbComPort.SelectedValue = prevSelection;
                    }
                }
            }
            // Falls back to the blank entry, so the box always ends with a selection.
            if (cbComPort.SelectedValue == null)
            {
                cbComPort.SelectedIndex = 0;
            }
        }

        //------------------------------------------------------------------------
        // Method:      OnCallStateChange
        // Parameters:  isOnCall - true if on call
        // Return:      N/A
        // Notes:       Method to handle UI call state changes.
        //------------------------------------------------------------------------
        public void OnCallStateChange(bool isOnCall)
        {
            Logger.Instance.log(LogMsgSource.MW, "MainWindow.OnCallStateChange() - isOnCall = " + isOnCall.ToString());

            _onCall = isOnCall;
            // Starting a call assumes the other side allows control until a far-side message says
            // otherwise. Ending a call clears that permission, turns remote control off through
            // SetImgToggleState and sends Stop so any movement in progress halts.
            if (_onCall)
            {
                //Dafaults to true 
                _remoteFarSideCtrlEnabled = true;
                SetImgToggleState(this._remoteFarSideCtrlEnabled);
            }
            else
            {
                _remoteFarSideCtrlEnabled = false;
                SetImgToggleState(this._remoteFarSideCtrlEnabled);
                SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
            }
        }

        //------------------------------------------------------------------------
        // Method:      SendPelcoRequest
        // Parameters:  cmd - PelcoCommandEnm::PelcoCommandEnm from far end
        //              speed - SpeedEnm::SpeedEnm from far end
        // Return:      N/A
        // Notes:       Method to send PelcoReq message to localEndpoint.
        //------------------------------------------------------------------------
        private void SendPelcoRequest(PelcoCommandEnm cmd, PelcoSpeedEnm speed)
        {
            string strLog = string.Format("MainWindow.SendPelcoRequest() - cmd: {0}; speed: {1}", cmd.ToString(), speed.ToString());
            Logger.Instance.log(LogMsgSource.MW, strLog);

            // Addressed from PelcoGUI to EncounterConnection with no COM port; while remote
            // control is on, the destination becomes EncounterConnect instead.
            PelcoReq pReq = new PelcoReq();
            pReq.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.EncounterConnection, cmd, speed, "");
            if (_remoteControlEnabled)
            {
                pReq.DestinationEndpoint = ApplicationEndpoint.EncounterConnect;
            }
            // Serialized to XML bytes and handed to the connection for delivery.
            Byte[] data = pReq.GetXml();

            _clientConnection.SendToRemote(data);
        }

        /// <summary>
        /// Overload for port-setting commands: carries the COM port name with speed Unknown and is
        /// always addressed to EncounterConnection, whatever the remote-control state.
        /// </summary>
        private void SendPelcoRequest(PelcoCommandEnm cmd, String comPort)
        {
            String strLog = String.Format("MainWindow.SendPelcoRequest() - cmd: {0}; comPort: {1}", cmd.ToString(), comPort);
            Logger.Instance.log(LogMsgSource.MW, strLog);

            PelcoReq pReq = new PelcoReq();
            pReq.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.EncounterConnection, cmd, PelcoSpeedEnm.Unknown, comPort);
            Byte[] data = pReq.GetXml();

            _clientConnection.SendToRemote(data);
        }

        //------------------------------------------------------------------------
        // Method:      SetLabel
        // Parameters:  control - Label control
        //              text - String text
        // Return:      N/A
        // Notes:       Method to change control text. (thread-safe)
        //------------------------------------------------------------------------
        private void SetLabel(Label control, String text)
        {
            // Off the UI thread it re-enters itself through Dispatcher.Invoke, which blocks the
            // caller until the UI thread has set the text.
            if (!this.Dispatcher.CheckAccess())
            {
                SetLabelDelegate d = new SetLabelDelegate(this.SetLabel);
                control.Dispatcher.Invoke(d, new object[] { control, text });
                return;
            }

            control.Content = text;
        }

        //------------------------------------------------------------------------
        // Method:      GetTextBox
        // Parameters:  control - TextBox control
        // Return:      String - text in control
        // Notes:       Method to get text in a UI control. (thread-safe)
        //------------------------------------------------------------------------
        private String GetTextBox(TextBox control)
        {
            String retVal = "";

            // The marshalled call returns the text as an object, which is cast back to String.
            if (!this.Dispatcher.CheckAccess())
            {
                GetTextBoxDelegate d = new GetTextBoxDelegate(this.GetTextBox);
                retVal = (String)control.Dispatcher.Invoke(d, new object[] { control });
                return retVal;
            }

            retVal = control.Text;
            return retVal;
        }

        private void SetImage(Image img, String imgPath)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                SetImageDelegate d = new SetImageDelegate(this.SetImage);
                img.Dispatcher.Invoke(d, new object[] { img, imgPath });
                return;
            }

            ImageSourceConverter c = new ImageSourceConverter();

            try
            {
                String comPath = String.Format(@"pack://application:,,,/CameraControl;{0}", imgPath);
                img.Source = c.ConvertFromString(comPath) as ImageSource;
            }
            catch
            {
                //Swallow exception
            }
        }

        private void SetPathToolTip(Path p, String tip)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                SetPathToolTipDelegate d = new SetPathToolTipDelegate(this.SetPathToolTip);
                p.Dispatcher.Invoke(d, new object[] { p, tip });
                return;
            }

            // Any failure while setting the tooltip is ignored.
            try
            {
                p.ToolTip = tip;
            }
            catch
            {
                //Swallow exception
            }
        }

        /// <summary>
        /// Uses the same URI scheme as SetImage; because both assignments share one try, a failed
        /// image load also leaves the tooltip unchanged.
        /// </summary>
        private void SetImageAndTooltip(Image img, String imgPath, String toolTip)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                SetImageAndTooltipDelegate d = new SetImageAndTooltipDelegate(this.SetImageAndTooltip);
                img.Dispatcher.Invoke(d, new object[] { img, imgPath, toolTip });
                return;
            }

            ImageSourceConverter c = new ImageSourceConverter();

            try
            {
                String comPath = String.Format(@"pack://application:,,,/CameraControl;{0}", imgPath);
                img.Source = c.ConvertFromString(comPath) as ImageSource;
                img.ToolTip = toolTip;
            }
            catch
            {
                //Swallow exception
            }
        }

        /// <summary>
        /// Changes only the tooltip and keeps the current image.
        /// </summary>
        private void SetImageTooltip(Image img, String toolTip)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                SetImageTooltipDelegate d = new SetImageTooltipDelegate(this.SetImageTooltip);
                img.Dispatcher.Invoke(d, new object[] { img, toolTip });
                return;
            }

            try
            {
                img.ToolTip = toolTip;
            }
            catch
            {
                //Swallow exception
            }
        }

        /// <summary>
        /// Uses Invoke, so a caller on another thread waits until the text has been set.
        /// </summary>
        private void ChangeTxtbText(TextBox txtb, String text)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                ChangeTxtbTextDelegate d = new ChangeTxtbTextDelegate(this.ChangeTxtbText);
                txtb = (TextBox)txtb.Dispatcher.Invoke(d, new object[] { txtb, text });
                return;
            }

            txtb.Text = text;
        }

        /// <summary>
        /// Both the toggle image and the control image run ToggleRemoteControl.
        /// </summary>
        private void path_Toggle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ToggleRemoteControl();
        }

        /// <summary>
        /// Press-and-hold pattern shared by every move and zoom control: mouse down shows the
        /// pressed image and starts the motion at the current speed, and mouse up restores the
        /// image and sends Stop.
        /// </summary>
        private void path_ZoomIn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetImage(imgZoomIn, ZOOM_IN_DOWN);
            SendPelcoRequest(PelcoCommandEnm.ZoomIn, GetSpeed());
        }

        private void path_ZoomIn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SetImage(imgZoomIn, ZOOM_IN_UP);
            SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
        }

        /// <summary>
        /// If the pointer leaves with a button held, the release may not reach this element, and
        /// the camera would keep moving. Leaving with a button held therefore restores the image
        /// and sends Stop.
        /// </summary>
        private void path_ZoomIn_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed ||
                e.RightButton == MouseButtonState.Pressed)
            {
                SetImage(imgZoomIn, ZOOM_IN_UP);
                SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
            }
        }

        /// <summary>
        /// Zoom out follows the same hold-to-run pattern, with its own images.
        /// </summary>
        private void path_ZoomOut_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetImage(imgZoomOut, ZOOM_OUT_DOWN);
            SendPelcoRequest(PelcoCommandEnm.ZoomOut, GetSpeed());
        }

        private void path_ZoomOut_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SetImage(imgZoomOut, ZOOM_OUT_UP);
            SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
        }

        private void path_ZoomOut_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed ||
                e.RightButton == MouseButtonState.Pressed)
            {
                SetImage(imgZoomOut, ZOOM_OUT_UP);
                SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
            }
        }

        /// <summary>
        /// Tilt up uses the same hold-to-run pattern; the matching MouseLeave sends Stop if the
        /// pointer leaves while pressed.
        /// </summary>
        private void path_MoveUp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetImage(this.imgUp, UP_DOWN);
            SendPelcoRequest(PelcoCommandEnm.MoveUp, GetSpeed());
        }

        private void path_MoveUp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SetImage(this.imgUp, UP_UP);
            SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
        }

        private void path_MoveUp_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed ||
                e.RightButton == MouseButtonState.Pressed)
            {
                SetImage(imgUp, UP_UP);
                SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
            }
        }

        /// <summary>
        /// Tilt down, same pattern as the other direction buttons.
        /// </summary>
        private void path_MoveDown_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetImage(this.imgDown, DOWN_DOWN);
            SendPelcoRequest(PelcoCommandEnm.MoveDown, GetSpeed());
        }

        private void path_MoveDown_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SetImage(imgDown, DOWN_UP);
            SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
        }

        private void path_MoveDown_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed ||
                e.RightButton == MouseButtonState.Pressed)
            {
                SetImage(imgDown, DOWN_UP);
                SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
            }
        }

        /// <summary>
        /// Pan left, same pattern as the other direction buttons.
        /// </summary>
        private void path_MoveLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetImage(imgLeft, LEFT_DOWN);
            SendPelcoRequest(PelcoCommandEnm.MoveLeft, GetSpeed());
        }

        private void path_MoveLeft_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SetImage(imgLeft, LEFT_UP);
            SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
        }

        private void path_MoveLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed ||
                e.RightButton == MouseButtonState.Pressed)
            {
                SetImage(imgLeft, LEFT_UP);
                SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
            }
        }

        /// <summary>
        /// Pan right, same pattern as the other direction buttons.
        /// </summary>
        private void path_MoveRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetImage(imgRight, RIGHT_DOWN);
            SendPelcoRequest(PelcoCommandEnm.MoveRight, GetSpeed());
        }

        private void path_MoveRight_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SetImage(imgRight, RIGHT_UP);
            SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
        }

        private void path_MoveRight_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed ||
                e.RightButton == MouseButtonState.Pressed)
            {
                SetImage(imgRight, RIGHT_UP);
                SendPelcoRequest(PelcoCommandEnm.Stop, PelcoSpeedEnm.Unknown);
            }
        }

        /// <summary>
        /// The speed buttons only change the stored speed; a new speed applies to the next move or
        /// zoom press, not to one already running.
        /// </summary>
        private void path_SpeedSlow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetCameraSpeed(PelcoSpeedEnm.Slow);
        }

        private void path_SpeedMedium_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetCameraSpeed(PelcoSpeedEnm.Medium);
        }

        private void path_SpeedFast_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetCameraSpeed(PelcoSpeedEnm.Fast);
        }

        private void path_Control_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ToggleRemoteControl();
        }

        private PelcoSpeedEnm GetSpeed()
        {
            return _cameraSpeed;
        }

        /// <summary>
        /// Resets remote control to off in every case, then shows the toggle as available or
        /// blocked. Callers rely on this to drop an active remote-control session whenever
        /// permission is re-evaluated.
        /// </summary>
        private void SetImgToggleState(bool enabled)
        {
            _remoteControlEnabled = false;
            SetImage(this.imgRemoteControl, REMOTE_CONTROL_UP);

            if(enabled)
            {
                SetImage(this.imgToggle, TOGGLE_CONTROL_UP);
                return;
            }
            SetImage(this.imgToggle, TOGGLE_CONTROL_DISABLE);

        }

        /// <summary>
        /// Flips remote control only when a connection exists or can be made now, a call is active
        /// and the far side allows control; on such a call, the first click turns it on and the
        /// second turns it off. In every other case, control falls through to
        /// SetImgToggleState(false), which turns remote control off and shows the toggle as
        /// disabled.
        /// </summary>
        public void ToggleRemoteControl()
        {
            Logger.Instance.log(LogMsgSource.MW, "MainWindow.ToggleRemoteControl()");

            if (ConnectToeNcounterConnection(false))
            {
                if (this._onCall && this._remoteFarSideCtrlEnabled)
                {
                    if (this._remoteControlEnabled)
                    {
                        this._remoteControlEnabled = false;
                        SetImage(this.imgRemoteControl, REMOTE_CONTROL_UP);
                        SetImage(this.imgToggle, TOGGLE_CONTROL_UP);
                        return;
                    }
                    else
                    {
                        // Clears any pending deferred request, since the toggle has now happened.
                        startRemoteCtrl = false;
                        this._remoteControlEnabled = true;
                        SetImage(this.imgRemoteControl, REMOTE_CONTROL_DOWN);
                        SetImage(this.imgToggle, TOGGLE_CONTROL_DOWN);
                        return;
                    }
                }
            }

            SetImgToggleState(false);

        }

        private void SetCameraSpeed(PelcoSpeedEnm speed)
        {
            String strLog = String.Format("MainWindow.SetCameraSpeed() - speed: {0}, _cameraSpeed: {1}", speed.ToString(), _cameraSpeed.ToString());
            Logger.Instance.log(LogMsgSource.MW, strLog);

            // Releases the old speed's button before pressing the new one: Slow to Fast sets
            // imgSpeedSlow to SLOW_UP, then imgSpeedFast to FAST_DOWN. Any value other than Medium
            // or Fast, including Unknown, uses the slow button.
            switch (_cameraSpeed)
            {
                case PelcoSpeedEnm.Medium:
                    SetImage(imgSpeedMed, MEDIUM_UP);
                    break;
                case PelcoSpeedEnm.Fast:
                    SetImage(imgSpeedFast, FAST_UP);
                    break;
                default:
                    SetImage(imgSpeedSlow, SLOW_UP);
                    break;
            }

            switch (speed)
            {
                case PelcoSpeedEnm.Medium:
                    SetImage(imgSpeedMed, MEDIUM_DOWN);
                    break;
                case PelcoSpeedEnm.Fast:
                    SetImage(imgSpeedFast, FAST_DOWN);
                    break;
                default:
                    SetImage(imgSpeedSlow, SLOW_DOWN);
                    break;
            }

            _cameraSpeed = speed;
        }

        //------------------------------------------------------------------------
        // Method:      ProcessPelcoFarSideStatusNotif
        // Parameters:  farSideNotif - message from remote GUI
        // Return:      N/A
        // Notes:       Method to handle far side notification.
        //------------------------------------------------------------------------
        public void ProcessPelcoFarSideStatusNotif(PelcoFarSideStatusNotif farSideNotif)
        {
            // A null message counts as control blocked.
            if (farSideNotif != null)
            {
                _remoteFarSideCtrlEnabled = farSideNotif._enabled;
                Logger.Instance.log(LogMsgSource.MW, "MainWindow.ProcessPelcoFarSideStatusNotif() - enabled: " + farSideNotif._enabled.ToString());
            }
            else
            {
                _remoteFarSideCtrlEnabled = false;
                Logger.Instance.log(LogMsgSource.MW, "MainWindow.ProcessPelcoFarSideStatusNotif() - farSideNotif == null");
            }

            // Outside a call the flag is stored, but the toggle image is left alone.
            if(_onCall)
            {
                // This also turns off any active remote control.
                SetImgToggleState(this._remoteFarSideCtrlEnabled);

                //A command has been deferred until we know the state of the other side
                if(startRemoteCtrl)
                {
                    startRemoteCtrl = false;
                    this.ToggleRemoteControl();
                }
            }
        }

        //------------------------------------------------------------------------
        // Method:      ProcessGetCameraControlModeResp
        // Parameters:  resp - GetCameraControlModeResp
        // Return:      N/A
        // Notes:       Method to process get camera control mode response.
        //------------------------------------------------------------------------
        public void ProcessGetCameraControlModeResp(GetCameraControlModeResp resp)
        {
            // Mirrors the reported mode into the UI. Selecting a tab raises
            // TabControl_SelectionChanged, which may send the mode back as a set request, subject
            // to its own conditions.
            if (resp._mode == CameraControlMode.Pelco)
            {
                // Selecting the port raises cbComPort_SelectionChanged, which sends the
                // port-setting command once the window is loaded.
                this.SetComboBoxItem(this.cbComPort, resp._comPort);
                TabItemIsSelected(ti_iRez, true);
            }
            else if (resp._mode == CameraControlMode.Logitech)
            {
                // The reported camera name is selected in the rebuilt device list when it is
                // present.
                UpdateDeviceList(resp._cameraName);
                TabItemIsSelected(ti_Logitech, true);
            }
            else if (resp._mode == CameraControlMode.Cisco)
            {
                // A protocol other than these three leaves both radio buttons unchanged.
                if (resp._protocol == CameraControlProtocol.CiscoSSH_WebSocket ||
                    resp._protocol == CameraControlProtocol.SSH)
                {
                    RadioButtonIsChecked(this.rbCiscoSSH, true);
                }
                else if (resp._protocol == CameraControlProtocol.Telnet)
                {
                    RadioButtonIsChecked(this.rbCiscoTelnet, true);
                }
                TextBoxText(this.tbCiscoIP, resp._ipAddress);
                TextBoxText(this.tbCiscoPort, resp._port.ToString());
                TextBoxText(this.tbCiscoUsername, resp._username);
                PasswordBoxText(this.tbCiscoPassword, resp._password);
                TabItemIsSelected(ti_Cisco, true);
                // The text assignments above raise the change handlers that show the connect
                // button. Hiding it last marks the fields as matching the active mode, so later
                // tab switches resend them.
                ControlVisibility(this.btnCiscoConnect, Visibility.Hidden);
            }
            else if (resp._mode == CameraControlMode.Polycom)
            {
                TextBoxText(this.tbPolycomIP, resp._ipAddress);
                TextBoxText(this.tbPolycomPort, resp._port.ToString());
                TextBoxText(this.tbPolycomUsername, resp._username);
                PasswordBoxText(this.tbPolycomPassword, resp._password);
                TabItemIsSelected(ti_Polycom, true);
                // Same ordering as the previous branch: the button is hidden after the field
                // updates that made it visible.
                ControlVisibility(this.btnPolycomConnect, Visibility.Hidden);
            }
        }

        //------------------------------------------------------------------------
        // Method:      SendPelcoFarSideStatusNotif
        // Parameters:  status - bool
        // Return:      N/A
        // Notes:       Method to send far side notification.
        //------------------------------------------------------------------------
        private void SendPelcoFarSideStatusNotif(bool? status = null)
        {
            Logger.Instance.log(LogMsgSource.MW, "MainWindow.SendPelcoFarSideStatusNotif()");
            PelcoFarSideStatusNotif notif = new PelcoFarSideStatusNotif();
            // With no argument it reports _farSideControlEnabled; Window_Closing passes false
            // explicitly.
            notif.Init(ApplicationEndpoint.PelcoControl, ApplicationEndpoint.EncounterConnect, status == null ? this._farSideControlEnabled: (bool)status);
            Byte[] data = notif.GetXml();

            _clientConnection.SendToRemote(data);
        }

        //------------------------------------------------------------------------
        // Method:      SendGetPelcoFarSideCtrlReq
        // Parameters:  N/A
        // Return:      N/A
        // Notes:       Method to send GetPelcoFarSideCtrlReq message.
        //------------------------------------------------------------------------
        private void SendGetPelcoFarSideCtrlReq()
        {
            Logger.Instance.log(LogMsgSource.MW, "MainWindow.SendGetPelcoFarSideCtrlReq()");

            GetPelcoFarSideCtrlReq req = new GetPelcoFarSideCtrlReq();
            // Both the source and destination of this request are EncounterConnect.
            req.Init(ApplicationEndpoint.EncounterConnect, ApplicationEndpoint.EncounterConnect);
            Byte[] data = req.GetXml();

            _clientConnection.SendToRemote(data);
        }

        //------------------------------------------------------------------------
        // Method:      ProcessGetPelcoFarSideCtrlReq
        // Parameters:  farSideReq - GetPelcoFarSideCtrlReq
        // Return:      N/A
        // Notes:       Method to process get pelco far side control request.
        //------------------------------------------------------------------------
        public void ProcessGetPelcoFarSideCtrlReq(GetPelcoFarSideCtrlReq farSideReq)
        {
            Logger.Instance.log(LogMsgSource.MW, "MainWindow.ProcessGetPelcoFarSideCtrlReq()");
            // Replies with the local permission flag; a null request gets no reply.
            if (farSideReq != null)
            {
                GetPelcoFarSideCtrlResp resp = new GetPelcoFarSideCtrlResp();
                resp.Init(ApplicationEndpoint.EncounterConnect, ApplicationEndpoint.EncounterConnect, _farSideControlEnabled);

                Byte[] data = resp.GetXml();

                _clientConnection.SendToRemote(data);
            }
        }

        //------------------------------------------------------------------------
        // Method:      ProcessGetPelcoFarSideCtrlResp
        // Parameters:  farSideResp - GetPelcoFarSideCtrlResp
        // Return:      N/A
        // Notes:       Method to process get pelco far side control response.
        //------------------------------------------------------------------------
        public void ProcessGetPelcoFarSideCtrlResp(GetPelcoFarSideCtrlResp farSideResp)
        {
            Logger.Instance.log(LogMsgSource.MW, "MainWindow.ProcessGetPelcoFarSideCtrlResp()");
            // Applies the same state update as the status notification, except that a pending
            // startRemoteCtrl is not acted on here.
            if (farSideResp != null)
            {
                _remoteFarSideCtrlEnabled = farSideResp._enabled;
            }
            else
            {
                _remoteFarSideCtrlEnabled = false;
            }


            if (_onCall)
            {
                SetImgToggleState(this._remoteFarSideCtrlEnabled);
            }
        }

        //------------------------------------------------------------------------
        // Method:      cbComPort_SelectionChanged
        // Parameters:  sender - ComboBox object
        //              e - SelectionChangedEventArgs
        // Return:      N/A
        // Notes:       Event to send PelcoReq message when the com port is 
        //              changed in the drop down.
        //------------------------------------------------------------------------
        private void cbComPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The IsLoaded check skips selection changes made while the constructor fills the
            // list. The blank entry at index 0 passes the check and is sent as the port name like
            // any other entry.
            if (this.IsInitialized && this.IsLoaded && this.cbComPort.SelectedIndex > -1)
            {
                String comPort = (string)this.cbComPort.SelectedValue;
                this.SendPelcoRequest(PelcoCommandEnm.SetPelcoCOMPort_0xD, comPort);
            }
        }

        private void TitleBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, so other buttons are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Logger.Instance.log(LogMsgSource.MW, "MainWindow.imgClose_MouseDown()");
            // Close raises Window_Closing, which stops the connection thread.
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Logger.Instance.log(LogMsgSource.MW, "MainWindow.Window_Closing()");
            // Setting the flag first lets the connection loop exit. Join then blocks the UI thread
            // until the current pass, including any sleep or connection attempt, finishes.
            _applicationExiting = true;
            if (_encounterConnectionThread != null)
            {
                _encounterConnectionThread.Join();
            }
            // Tells the other side that control is now blocked before the window goes away.
            if (this._onCall)
            {
                SendPelcoFarSideStatusNotif(false);
            }
        }

        private void cbDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sends only when a device is selected and its tab is active, so the -1 reset inside
            // UpdateDeviceList and refreshes on other tabs send nothing. A refresh that reselects
            // a device on that tab does send the request again.
            if (cbDevices.SelectedIndex != -1 && ti_Logitech.IsSelected == true)
            {
                _clientConnection.SendSetCameraControlModeReq_Logitech((string)cbDevices.SelectedItem);
            }
        }

        private void cbDevices_DropDownOpened(object sender, EventArgs e)
        {
            // Refreshes the list each time it opens, keeping the current selection by name.
            UpdateDeviceList();
        }

        //-------------------------------------------------------------
        // Methods: Thread Safe methods for UI updates
        //-------------------------------------------------------------
        #region Thread_Safe Methods

        private void RadioButtonIsChecked(RadioButton rb, bool val)
        {
            // Unlike SetLabel and the image setters, the helpers in this region post with
            // BeginInvoke and return at once. A caller off the UI thread does not wait, and the
            // queued updates run in the order they were posted.
            if (!this.Dispatcher.CheckAccess())
            {
                RadioButtonIsCheckedDelegate d = new RadioButtonIsCheckedDelegate(this.RadioButtonIsChecked);
                rb.Dispatcher.BeginInvoke(d, new object[] { rb, val });
                return;
            }

            rb.IsChecked = val;
        }

        private void TextBoxText(TextBox tb, String val)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                TextBoxTextDelegate d = new TextBoxTextDelegate(this.TextBoxText);
                tb.Dispatcher.BeginInvoke(d, new object[] { tb, val });
                return;
            }

            tb.Text = val;
        }

        private void PasswordBoxText(PasswordBox pb, String val)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                PasswordBoxTextDelegate d = new PasswordBoxTextDelegate(this.PasswordBoxText);
                pb.Dispatcher.BeginInvoke(d, new object[] { pb, val });
                return;
            }

            pb.Password = val;
        }

        private void TabItemIsSelected(TabItem ti, bool val)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                TabItemIsSelectedDelegate d = new TabItemIsSelectedDelegate(this.TabItemIsSelected);
                ti.Dispatcher.BeginInvoke(d, new object[] { ti, val });
                return;
            }

            ti.IsSelected = val;
        }

        private void ControlVisibility(Control c, Visibility v)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                ControlVisibilityDelegate d = new ControlVisibilityDelegate(this.ControlVisibility);
                c.Dispatcher.BeginInvoke(d, new object[] { c, v });
                return;
            }

            c.Visibility = v;
        }

        private void UpdateDeviceList(String selected = "")
        {
            if (!this.Dispatcher.CheckAccess())
            {
                UpdateDeviceListDelegate d = new UpdateDeviceListDelegate(this.UpdateDeviceList);
                cbDevices.Dispatcher.BeginInvoke(d, new object[] { selected });
                return;
            }

            // Rebuilds the list from DeviceListUtility and restores a selection by name rather
            // than by index.
            String[] devices = _deviceListUtility.getDeviceList();

            int currentIndex = this.cbDevices.SelectedIndex;
            String currentTxt = (String)this.cbDevices.SelectedItem;

            // Clearing and resetting to -1 first means that if the previously selected device has
            // disappeared, nothing ends up selected.
            this.cbDevices.Items.Clear();
            // Reset to a non-selected state
            this.cbDevices.SelectedIndex = -1;
            this.cbDevices.Text = "";

            // An item matching either the requested name or the previous selection is selected. If
            // both names occur, the one later in the list wins: requested at index 3 and previous
            // at index 1 gives 3, and requested at 1 with previous at 3 also gives 3.
            for (int i = 0; i < devices.Length; i++)
            {
                this.cbDevices.Items.Add(devices[i]);
                if (devices[i].Equals(selected))
                {
                    this.cbDevices.SelectedIndex = i;
                }
                else if (devices[i].Equals(currentTxt))
                {
                    this.cbDevices.SelectedIndex = i;
                }
            }
        }

        private void SetComboBoxItem(ComboBox cb, String selected = "")
        {
            if (!this.Dispatcher.CheckAccess())
            {
                SetComboBoxItemDelegate d = new SetComboBoxItemDelegate(this.SetComboBoxItem);
                this.Dispatcher.BeginInvoke(d, new object[] { cb, selected });
                return;
            }

            // IndexOf gives -1 for a name not in the list, which clears the selection.
            int itemIndex = this.cbComPort.Items.IndexOf(selected);
            cb.SelectedIndex = itemIndex;
        }

        #endregion

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from the combo boxes inside the tabs, so the source
            // check keeps their changes from counting as tab switches; NOMODESELECTION disables
            // all mode changes from here.
            if(e.Source == this.tcCameraMode && !this.args_NOMODESELECTION)
            {
                // The serial-port tab sends its mode together with the selected port.
                if (ti_iRez.IsSelected == true)
                {
                    String comPort = (string)this.cbComPort.SelectedItem;
                    _clientConnection.SendSetCameraControlModeReq_Pelco(CameraControlMode.Pelco, comPort);
                }
                else if (ti_Logitech.IsSelected == true)
                {
                    _clientConnection.SendSetCameraControlModeReq_Logitech((string)cbDevices.SelectedItem);
                }
                else if (ti_Cisco.IsSelected == true && this.btnCiscoConnect.Visibility == Visibility.Hidden)
                {
                    // The network tabs send only when their connect button is hidden, meaning the
                    // fields have not been edited since they were last applied; otherwise the user
                    // must press the button.
                    int intPort = -1;
                    try
                    {
                        intPort = Convert.ToInt32(tbCiscoPort.Text);
                    }
                    catch (Exception e1)
                    {
                        Logger.Instance.log(LogMsgSource.MW, "Failed to convert Cisco Port Value");
                    }

                    // An unparseable port is sent as -1, and no request is sent when neither radio
                    // button is checked.
                    if (this.rbCiscoSSH.IsChecked.Value)
                    {
                        _clientConnection.SendSetCameraControlModeReq_CiscoSSH(tbCiscoIP.Text, intPort, tbCiscoUsername.Text, tbCiscoPassword.Password);
                    }
                    else if (rbCiscoTelnet.IsChecked.Value)
                    {
                        _clientConnection.SendSetCameraControlModeReq_CiscoTelnet(tbCiscoIP.Text, intPort, tbCiscoUsername.Text, tbCiscoPassword.Password);
                    }
                }
                else if (ti_Polycom.IsSelected == true &&
                    this.btnPolycomConnect.Visibility == Visibility.Hidden)
                {
                    int intPort = -1;
                    try
                    {
                        intPort = Convert.ToInt32(tbPolycomPort.Text);
                    }
                    catch (Exception e1)
                    {
                        Logger.Instance.log(LogMsgSource.MW, "Failed to convert Polycom Port Value");
                    }

                    _clientConnection.SendSetCameraControlModeReq_PolycomTelnet(tbPolycomIP.Text, intPort, tbPolycomUsername.Text, tbPolycomPassword.Password);
                }
            }
        }


        #region Cisco/Polycom Connection UI events
        private void Cisco_rbChecked(object sender, RoutedEventArgs e)
        {
            // Radio changes made during construction happen before load and are ignored; later
            // ones show the connect button and save the settings at once.
            if (this.IsInitialized && this.IsLoaded)
            {
                //wait for user to confirm connection settings
                btnCiscoConnect.Visibility = Visibility.Visible;
                this.SaveConfigFile();
            }
        }
        /// <summary>
        /// Any edit shows the connect button, which stays visible until the settings are applied.
        /// </summary>
        private void Cisco_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnCiscoConnect.Visibility = Visibility.Visible;
        }
        private void Cisco_PasswordChanged(object sender, RoutedEventArgs e)
        {
            btnCiscoConnect.Visibility = Visibility.Visible;
        }
        private void Polycom_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnPolycomConnect.Visibility = Visibility.Visible;
        }
        private void Polycom_PasswordChanged(object sender, RoutedEventArgs e)
        {
            btnPolycomConnect.Visibility = Visibility.Visible;
        }

        private void btnCiscoConnect_Click(object sender, RoutedEventArgs e)
        {
            // Sends the settings for the checked protocol, using -1 if the port is not an integer,
            // then hides the button so later tab switches resend these settings automatically.
            int intPort = -1;
            try
            {
                intPort = Convert.ToInt32(tbCiscoPort.Text);
            }
            catch (Exception e1)
            {
                Logger.Instance.log(LogMsgSource.MW, "Failed to convert Cisco Port Value");
            }

            if (this.rbCiscoSSH.IsChecked.Value)
            {
                _clientConnection.SendSetCameraControlModeReq_CiscoSSH(tbCiscoIP.Text, intPort, tbCiscoUsername.Text, tbCiscoPassword.Password);
            }
            else if (rbCiscoTelnet.IsChecked.Value)
            {
                _clientConnection.SendSetCameraControlModeReq_CiscoTelnet(tbCiscoIP.Text, intPort, tbCiscoUsername.Text, tbCiscoPassword.Password);
            }
            btnCiscoConnect.Visibility = Visibility.Hidden;
        }

        private void btnPolycomConnect_Click(object sender, RoutedEventArgs e)
        {
            // Same flow for the second network tab, which always uses the Telnet request; a port
            // that fails to parse is sent as -1.
            int intPort = -1;
            try
            {
                intPort = Convert.ToInt32(tbPolycomPort.Text);
            }
            catch (Exception e1)
            {
                Logger.Instance.log(LogMsgSource.MW, "Failed to convert Polycom Port Value");
            }
            _clientConnection.SendSetCameraControlModeReq_PolycomTelnet(tbPolycomIP.Text, intPort, tbPolycomUsername.Text, tbPolycomPassword.Password);
            btnPolycomConnect.Visibility = Visibility.Hidden;
        }
        #endregion
        private void tb_LostFocus(object sender, RoutedEventArgs e)
        {
            // SaveConfigFile rewrites every setting, not only the field that lost focus.
            this.SaveConfigFile();
        }

        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            // The colour reflects the state after the flip: DarkGreen when sharing turns on, Green
            // when it turns off.
            if (IsScreenSharing)
            {
                btnShare.Background = new SolidColorBrush(Colors.Green);
            }
            else
            {
                btnShare.Background = new SolidColorBrush(Colors.DarkGreen);
            }
            IsScreenSharing = !IsScreenSharing;

            // Sends a toggle command rather than the new state.
            SendPelcoRequest(PelcoCommandEnm.ToggleScreenShare, PelcoSpeedEnm.Unknown);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a fully parsed POSITION argument moves the window.
            if (args_POSITION == true)
            {
                this.Left = args_POSITION_x;
                this.Top = args_POSITION_y;
            }
        }
    }
}
