/*
 * Drives a vitals device through SpotCheckHelper, reaching it either by Bluetooth discovery plus a
 * virtual serial port or by a USB serial port found through WMI, and reports its state to a remote
 * endpoint as XML messages sent over the EC_Connection. The constructor opens the SpotCheckHelper
 * Bluetooth and serial handles, registers callbacks, then starts a background thread that polls
 * SpotCheckHelper and sleeps 50 ms between passes, logging and notifying when a polled status
 * differs from the value cached in the m_n fields. Measurement callbacks write into the shared
 * data objects, and the public Get...Data methods copy those objects out with a result code. A
 * Bluetooth connection runs from the discovery timer or BTDiscovery to BTConnect, then the
 * open-port callback, then SPConnect. USB plug and unplug events rescan or drop the COM port, and
 * ResetAll tears the pieces down in this order: disconnect, timers and watchers, thread, handles.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using System.Linq;
using InTheHand.Net.Bluetooth;
using System.IO.Ports;
using ZalsaNex;

namespace GM_WAVitalsManager
{
    /// <summary>
    /// Instance members are touched from several threads: the constructor's thread runs the
    /// dispatcher timer ticks, the monitor thread polls and updates the cached m_n status fields,
    /// SpotCheckHelper delivers the registered callbacks, and ManagementEventWatcher raises the USB
    /// events on its own threads.
    /// </summary>
    internal class SC_Functions
    {
        #region Constants
        public const int SpO2_Data_Top_Limit = 127;
        public const int ECG_Data_Top_Limit_8_Bit = 255;
        /// <summary>
        /// 128 is the middle of the 0–255 range set by ECG_Data_Top_Limit_8_Bit, and 2048 is half
        /// of the 4096 codes a 12-bit sample can take, so each baseline sits at mid-scale for its
        /// sample width.
        /// </summary>
        public const int Base_Line_Data_8_Bit = 128;
        public const int Base_Line_Data_12_Bit = 2048;
        public const int Canvas_Count_of_Voltage = 6;
        /// <summary>
        /// Millimetres per inch; dividing a DPI value by it gives pixels per millimetre, for
        /// example 96 / 25.4 ≈ 3.78.
        /// </summary>
        public const double DPI_One_Inch_to_mm = 25.4;
        public const int Sampling_Frequency = 150;             // SpO2 and ECG sampling frequency
        /// <summary>
        /// Together with Sampling_Frequency this fixes the trace spacing: 25 mm/s divided by 150
        /// samples/s is about 0.167 mm of trace per sample.
        /// </summary>
        public const double Wave_Speed = 25;                   // The scan speed of the wave, the unit is mm/s.
        /// <summary>
        /// Matched as a substring of Win32_PnPEntity.DeviceID by GetUSBDeviceAddress, through a WQL
        /// LIKE pattern wrapped in % wildcards.
        /// </summary>
        public const string SPOTCHECK_USB_VID_PID = "VID_067B&PID_2303";
        #endregion

        #region Enums
        /// <summary>
        /// Coarse connection state exposed through Status; the discovery tick, BTDiscovery,
        /// BTConnect, OnDiscoveryCompleted and OnException write it, and the monitor thread writes
        /// Discovering when SpotCheckHelper reports a discovery under way.
        /// </summary>
        public enum BluetoothStatus
        {
            NotConnected,
            Discovering,
            DevicesFound,
            ConnectingDevice,
            ConnectingSerial,
            Connected,
            ConnectionLost,
            ConnectionFailed
        };
        #endregion
        #region Private Variables
        /// <summary>
        /// Written by CheckIsBluetoothAvailable and by the monitor thread as virtual-port states
        /// arrive, and read by the timer tick, BTDiscovery, BTDisconnect and the monitor thread's
        /// disconnect handling; volatile so a reader on one thread sees the latest write made on
        /// another.
        /// </summary>
        private volatile bool m_bBtAvailable;
        /// <summary>
        /// The device reported to the remote side: BTConnect fills devAddr, the SetSelectedDevice
        /// methods fill the rest, and an empty devAddr makes each Get...Data method return
        /// FailNoDeviceConnectedToPC.
        /// </summary>
        private DeviceInfo selectedDevice;
        /// <summary>
        /// Static, so every SC_Functions instance reads and writes the same value through Status.
        /// </summary>
        static BluetoothStatus status;
        /// <summary>
        /// thBt runs TotalVitalsMonitorThread; ResetAll aborts it and clears the reference.
        /// </summary>
        private Thread thBt,
            thDiscovery;
        private bool _isDiscovering;
        #endregion

        #region Public Variables
        //wave
        public double dX = 0;
        public double dStep = 0;
        /// <summary>
        /// Both start at 1 and are replaced by the values OnGetECGGain12Bit receives.
        /// </summary>
        public int m_nADValue = 1;
        public int m_nGain12Bit = 1;
        /// <summary>
        /// SpotCheckHelper handles for the Bluetooth virtual port and the serial-port operation,
        /// created in InitializeSpotCheck and passed to the status, connect and disconnect calls;
        /// ResetAll closes them and sets both to IntPtr.Zero.
        /// </summary>
        public IntPtr hBluetooth;
        public IntPtr hSerial;
        //Status
        public int m_nDiscSta = 0;
        /// <summary>
        /// Last values polled by the monitor thread, all starting at 0; the loop compares each new
        /// poll with these to detect a change, and the Is... query methods read them, so they trail
        /// SpotCheckHelper by up to one polling pass.
        /// </summary>
        public int m_nVirPortSta = 0;
        public int m_nSerialSta = 0;
        public int m_nNIBPSta = 0;
        public int m_nECGSta = 0;
        public int m_nNIBPMode = 0;
        public int m_nPower = 0;
        #endregion

        #region Private Properties
        private IntPtr hComPort = new IntPtr();
        private int deviceCnt;
        /// <summary>
        /// COM port number in use, with 0 meaning none. OnOpenPortCompleted sets it on the
        /// Bluetooth path and GetUSBDeviceAddress on the USB path; USBRemoved and ResetAll clear
        /// it, and SPConnect passes it to SerialPortOperationConnect.
        /// </summary>
        public int SerialPort = 0;
        /// <summary>
        /// btDeviceConnected is cleared by OnException and ResetAll; bECGStart latches true on the
        /// first ECG realtime packet and nothing in this class clears it.
        /// </summary>
        public bool btDeviceConnected = false,
            bECGStart = false;
        private int nCOMID = -1;
        /// <summary>
        /// Passed to BluetoothDiscoveryStart by both the timer tick and BTDiscovery.
        /// </summary>
        private int nBTTimeout = 20;
        /// <summary>
        /// Set when the virtual port reports Disconnecting; the next Idle report clears it and
        /// restarts the discovery timer that BTConnect stopped.
        /// </summary>
        private bool btDisconnecting = false;
        //bluetooth device peripheral - endpoint
        public ApplicationEndpoint scCallingEndpoint;
        public EC_Connection _EC_Connection;
        /// <summary>
        /// WMI watchers for USB insertion and removal, created only for SpotCheckUSB; ResetAll
        /// stops and disposes whichever are non-null.
        /// </summary>
        private ManagementEventWatcher _managementEventWatcher1 = null, _managementEventWatcher2 = null;
        /// <summary>
        /// Ten slots with two uses: discovered device addresses, and single status messages written
        /// into slot 0 before the whole array is sent in a SpotCheckDevicesListNotif. Several paths
        /// replace it with a fresh ten-slot array before refilling it.
        /// </summary>
        private string[] _discoveredDevices = new string[10];
        private Action<String> _logMethod;
        //data
        public SpO2Data spo2Data = new SpO2Data();
        /// <summary>
        /// Latest measurement values, written by the callbacks and copied out by the Get...Data
        /// methods; ResetValues and the stop-measurement callbacks replace them with new instances.
        /// </summary>
        public BloodPressureData nibpData = new BloodPressureData();
        public TemperatureData tempData = new TemperatureData();
        public GlucoseData glucoseData = new GlucoseData();
        public EcgData ecgData = new EcgData();
        //
        public DispatcherTimer StatusTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(20), IsEnabled = true };
        /// <summary>
        /// Selects the USB path or the Bluetooth path in the constructor and in the monitor
        /// thread's disconnect handling; ResetAll sets it back to None.
        /// </summary>
        public VitalsDevices deviceType = VitalsDevices.None;
        /// <summary>
        /// Triggers periodic Bluetooth discovery: it fires first with a zero interval and then
        /// every ten seconds, BTConnect and ResetAll stop it, and a completed virtual-port
        /// disconnect restarts it.
        /// </summary>
        private DispatcherTimer discoveryTimer = new DispatcherTimer();
        #endregion

        #region Constructor
        /// <summary>
        /// Sets up one device session. For SpotCheckBT, a missing radio ends construction early, so
        /// no handles are opened, no discovery timer runs and no monitor thread starts. Otherwise
        /// SpotCheckHelper is initialised, then either USB watching or timed discovery is set up,
        /// and last the monitor thread starts. The constructor itself never asks for a connection.
        /// </summary>
        public SC_Functions(Action<String> logMethod, VitalsDevices dev, ApplicationEndpoint callingEP, EC_Connection ec)
        {
            _logMethod = logMethod;
            scCallingEndpoint = callingEP;
            _EC_Connection = ec;
            deviceType = dev;

            m_bBtAvailable = false;
            btDeviceConnected = false;
            status = BluetoothStatus.NotConnected;
            _isDiscovering = false;

            //initialize the spotcheck
            if (dev == VitalsDevices.SpotCheckBT)
            {
                // CheckIsBluetoothAvailable has already told the remote endpoint when it finds no
                // radio, and an exception during the check also ends up here; either way nothing
                // below runs.
                if (!BT_Initialization())
                    return;
            }
            // Runs for every device type that gets this far, so the USB path also opens the
            // Bluetooth virtual-port handle alongside the serial handle.
            InitializeSpotCheck();

            //Check for plugging in of USB cables
            if (dev == VitalsDevices.SpotCheckUSB)
            {
                // Sets SerialPort from a device already plugged in before the watchers start, so a
                // device present at start-up is known without an insertion event.
                GetUSBDeviceAddress();
                AddInsertUSBHandler();
                AddRemoveUSBHandler();
            }
            else
            {
                // Non-USB sessions have no WMI watchers; the nulls let ResetAll skip them.
                _managementEventWatcher1 = null;
                _managementEventWatcher2 = null;
                discoveryTimer.Tick += new EventHandler(discoveryTimer_Tick);
                // A zero interval makes the first tick, and with it the first discovery attempt,
                // come as soon as the dispatcher runs the timer; the tick handler then raises the
                // interval to ten seconds.
                discoveryTimer.Interval = new TimeSpan(0, 0, 0);
                discoveryTimer.Start();
            }

            //Start worker thread
            thBt = new Thread(new ThreadStart(TotalVitalsMonitorThread));
            // The loop never exits by itself, and a background thread does not keep the process
            // alive when the foreground threads end.
            thBt.IsBackground = true;
            thBt.Start();
        }

        /// <summary>
        /// Wraps the radio check so that an exception from the Bluetooth stack is handled the same
        /// way as having no radio.
        /// </summary>
        private bool BT_Initialization()
        {
            try
            {
                if (!CheckIsBluetoothAvailable())
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// BluetoothRadio.PrimaryRadio is null when no local radio is found; the result is recorded
        /// in m_bBtAvailable, and on failure the remote side gets the message before false is
        /// returned.
        /// </summary>
        private bool CheckIsBluetoothAvailable()
        {
            if (BluetoothRadio.PrimaryRadio == null)
            {
                Log("VitalsManager - Bluetooth Not Available");
                m_bBtAvailable = false;
                // Overwrites only slot 0 of the current list, so any addresses in later slots go
                // out along with the message.
                DevicesFound[0] = "Bluetooth Not Available";
                SpotCheckDevicesListNotif scnotif = new SpotCheckDevicesListNotif();
                scnotif.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, DevicesFound);
                byte[] req = scnotif.GetXml();
                _EC_Connection.SendToRemote(req);
                return false;
            }

            m_bBtAvailable = true;
            return true;
        }
        #endregion
        /**************************************************************************
        *** Bluetooth Discovery Timer Tick
        **************************************************************************/
        private void discoveryTimer_Tick(object sender, EventArgs e)
        {
            // Set discovery interval to 10 seconds
            ((DispatcherTimer)sender).Interval = new TimeSpan(0, 0, 10);
            //If there is no device connected, start the discovery.
            if (IsBluetoothAvailable() && (m_nDiscSta == (int)SC_Status.Discovery_Idle))
            {
                // Starts discovery only when Bluetooth is available and the discovery status last
                // polled by the monitor thread is idle, so a tick during a running search does
                // nothing; the device list is replaced before SpotCheckHelper is asked to search.
                Log("BTDiscovery(): Starting discovery");
                _discoveredDevices = new string[10];
                status = BluetoothStatus.Discovering;
                SpotCheckHelper.BluetoothDiscoveryStart(nBTTimeout);
            }
        }



        /**************************************************************************
        *** Monitors state of Total Vitals Device
        **************************************************************************/
        private void TotalVitalsMonitorThread()
        {
            // Runs until ResetAll aborts the thread. Each pass polls virtual-port, discovery and
            // serial status, then reads the device details while the serial port is connected or
            // runs the disconnect handling otherwise, and then sleeps.
            while (true)
            {
                // The out-values start at 0 on each pass, so a status call that leaves its
                // argument untouched reads as 0.
                int nResult = 0;
                int nPortStatus = 0;
                int nSerialConnectStatus = 0;
                int nNIBPStatus = 0;
                int nECGStatus = 0;
                int nNIBPMode = 0;
                int nPower = 0;
                bool connection = false;
                // serialBecameIdle marks only the pass on which the serial status changes to Idle;
                // the Bluetooth disconnect branch below relies on it to act once per disconnect
                // and not on every later pass.
                bool serialBecameIdle = false;

                // Get BT status
                SpotCheckHelper.BluetoothVirtualPortGetStatus(hBluetooth, ref nPortStatus);

                //VPort State
                if (m_nVirPortSta != nPortStatus)
                {
                    connection = (m_nVirPortSta == (int)SC_Status.VirturlPort_NoBluetoothSignal) &&
                        (nPortStatus == (int)SC_Status.VirtualPort_Idle);
                    m_nVirPortSta = nPortStatus;

                    // Each case reacts to a newly seen virtual-port state; the Disconnecting and
                    // Idle cases work as a pair to restart discovery after a disconnect.
                    switch (m_nVirPortSta)
                    {
                        case (int)SC_Status.VirturlPort_Connecting:
                            Log("TotalVitalsMonitorThread - Bluetooth Virtual Port Status: Connecting");
                            DevicesFound[0] = "Connecting To Bluetooth...";
                            SpotCheckDevicesListNotif scnotif = new SpotCheckDevicesListNotif();
                            scnotif.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, DevicesFound);
                            byte[] req = scnotif.GetXml();
                            _EC_Connection.SendToRemote(req);
                            // Connecting marks Bluetooth available again, undoing an earlier
                            // NoBluetoothSignal.
                            m_bBtAvailable = true;
                            break;
                        case (int)SC_Status.VirtualPort_Connected:
                            Log("TotalVitalsMonitorThread - Bluetooth Virtual Port Status: Connected");
                            break;
                        case (int)SC_Status.VirturlPort_Disconnecting:
                            Log("TotalVitalsMonitorThread - Bluetooth Virtual Port Status: Disconnecting");
                            // Remembered so that only the Idle that follows a disconnect, and not
                            // an Idle seen at start-up, restarts the discovery timer.
                            btDisconnecting = true;
                            break;
                        case (int)SC_Status.VirturlPort_NoBluetoothSignal:
                            Log("TotalVitalsMonitorThread - Bluetooth Virtual Port Status: Error - No Bluetooth Signal");
                            // Clearing availability stops the timer tick and BTDiscovery from
                            // starting a search until a Connecting or Idle report sets it again.
                            m_bBtAvailable = false;
                            SendBluetoothNotAvailable();
                            break;
                        case (int)SC_Status.VirtualPort_Idle:
                            Log("TotalVitalsMonitorThread - Bluetooth Virtual Port Status: Idle");
                            if (btDisconnecting)
                            {
                                btDisconnecting = false;
                                // BTConnect stops the timer, so this is where periodic discovery
                                // resumes once a Bluetooth connection has been torn down.
                                discoveryTimer.Start();
                            }
                            m_bBtAvailable = true;
                            break;
                        default:
                            break;
                    }
                }

                //Discover Port Status
                SpotCheckHelper.BluetoothDiscoveryGetStatus(ref nResult);
                // Discovery changes are logged; Discovering also sets Status and shows
                // "Discovering ..." in slot 0 of the list sent to the remote side, and the Idle
                // value is what the tick and BTDiscovery wait for before starting another search.
                if (m_nDiscSta != nResult)
                {
                    m_nDiscSta = nResult;
                    switch (m_nDiscSta)
                    {
                        case (int)SC_Status.Discovery_Discovering:
                            Log("TotalVitalsMonitorThread - Bluetooth Discovery Status: Discovering");
                            status = BluetoothStatus.Discovering;

                            DevicesFound[0] = "Discovering ...";
                            SpotCheckDevicesListNotif scnotif = new SpotCheckDevicesListNotif();
                            scnotif.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, DevicesFound);
                            byte[] req = scnotif.GetXml();
                            _EC_Connection.SendToRemote(req);
                            break;
                        case (int)SC_Status.Discovery_NoBluetoothSignal:
                            Log("TotalVitalsMonitorThread - Bluetooth Discovery Status: Error - No Bluetooth Signal");
                            break;
                        case (int)SC_Status.Discovery_Idle:
                            Log("TotalVitalsMonitorThread - Bluetooth Discovery Status: Idle");
                            break;
                        default:
                            break;
                    }
                }

                //Serial Connect Status
                SpotCheckHelper.SerialPortOperationGetStatus(hSerial, ref nSerialConnectStatus);
                // bSerialIdle records whether the cached status was 0 before this poll updates it;
                // both disconnect branches require it false, so they act only after a real serial
                // status has been seen.
                bool bSerialIdle = (m_nSerialSta == 0);
                if (m_nSerialSta != nSerialConnectStatus)
                {
                    // True only when this poll moves the serial status to Idle.
                    serialBecameIdle = (nSerialConnectStatus == (int)SC_Status.SerialPort_Idle);
                    m_nSerialSta = nSerialConnectStatus;

                    switch (m_nSerialSta)
                    {
                        case (int)SC_Status.SerialPort_Connecting:
                            Log("TotalVitalsMonitorThread - Serial Port Status: Connecting");
                            DevicesFound[0] = "Connecting ...";
                            SpotCheckDevicesListNotif scnotif = new SpotCheckDevicesListNotif();
                            scnotif.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, DevicesFound);
                            byte[] req = scnotif.GetXml();
                            _EC_Connection.SendToRemote(req);
                            break;
                        case (int)SC_Status.SerialPort_Connected:
                            Log("TotalVitalsMonitorThread - Serial Port Status: Connected");

                            ConnectToBTVitalsDeviceResp conn = new ConnectToBTVitalsDeviceResp();
                            // The connected response carries the current GetDeviceInfo fields, so
                            // the address, ID, revisions and battery level set on selectedDevice
                            // before the serial link completes are what the remote side receives.
                            conn.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, CapSureRemoteCmdResult.Success, true, GetDeviceInfo.devAddr, GetDeviceInfo.devID, GetDeviceInfo.hwRev, GetDeviceInfo.swRev, GetDeviceInfo.batteryLevel);
                            byte[] reqConn = conn.GetXml();
                            _EC_Connection.SendToRemote(reqConn);
                            break;
                        case (int)SC_Status.SerialPort_Disconnecting:
                            Log("TotalVitalsMonitorThread - Serial Port Status: Disconnecting");

                            ConnectToBTVitalsDeviceResp conn2 = new ConnectToBTVitalsDeviceResp();
                            // The disconnecting response sends the connected flag false with empty
                            // identity strings and a battery level of 0.
                            conn2.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, CapSureRemoteCmdResult.Success, false, "", "", "", "", 0);
                            byte[] reqConn2 = conn2.GetXml();
                            _EC_Connection.SendToRemote(reqConn2);
                            break;
                        case (int)SC_Status.SerialPort_Idle:
                            Log("TotalVitalsMonitorThread - Serial Port Status: Idle");
                            break;
                        default:
                            break;
                    }
                }
                // Device details are polled only while the serial link is connected; otherwise the
                // cached device values are zeroed and a dropped link is handled.
                if (m_nSerialSta == (int)SC_Status.SerialPort_Connected)
                {
                    //NIBP Status       
                    SpotCheckHelper.SpotCheckGetStatus(hSerial, ref nNIBPStatus, ref nECGStatus);
                    // NIBP and ECG states come back together from one SpotCheckGetStatus call, and
                    // each is logged only when it differs from its cached value.
                    if (m_nNIBPSta != nNIBPStatus)
                    {
                        m_nNIBPSta = nNIBPStatus;
                        switch (m_nNIBPSta)
                        {
                            case (int)SC_Status.NIBP_Idle:
                                Log("TotalVitalsMonitorThread - NIBP Status: Idle");
                                break;
                            case (int)SC_Status.NIBP_Measuring:
                                Log("TotalVitalsMonitorThread - NIBP Status: Measuring");
                                break;
                            default:
                                break;
                        }
                    }

                    //ECG Status       
                    if (m_nECGSta != nECGStatus)
                    {
                        // The ECG state from the same call is cached and logged on change in the
                        // same way.
                        m_nECGSta = nECGStatus;
                        switch (m_nECGSta)
                        {
                            case (int)SC_Status.NIBP_Idle:
                                Log("TotalVitalsMonitorThread - ECG Status: Idle");
                                break;
                            case (int)SC_Status.NIBP_Measuring:
                                Log("TotalVitalsMonitorThread - NIBP Status: Measuring");
                                break;
                            default:
                                break;
                        }
                    }

                    //Get NIBP Mode
                    SpotCheckHelper.SpotCheckGetNIBPMode(hSerial, ref nNIBPMode);
                    // The NIBP mode is read on every connected pass and logged when it changes to
                    // Adult, Neonate, Child or Unknown.
                    if (m_nNIBPMode != nNIBPMode)
                    {
                        m_nNIBPMode = nNIBPMode;
                        switch (m_nNIBPMode)
                        {
                            case (int)SC_NIBP.Adult:
                                Log("TotalVitalsMonitorThread - NIBP Mode Changed: Adult");
                                break;
                            case (int)SC_NIBP.Neonate:
                                Log("TotalVitalsMonitorThread - NIBP Mode Changed: Neonate");
                                break;
                            case (int)SC_NIBP.Child:
                                Log("TotalVitalsMonitorThread - NIBP Mode Changed: Child");
                                break;
                            case (int)SC_NIBP.Unknown:
                                Log("TotalVitalsMonitorThread - NIBP Mode Changed: Unknown");
                                break;
                            default:
                                break;
                        }
                    }

                    //Get Power Level
                    SpotCheckHelper.SpotCheckGetDevicePower(hSerial, ref nPower);
                    if (m_nPower != nPower)
                    {
                        m_nPower = nPower;
                        // A negative battery reading is logged as empty; zero and above are logged
                        // as the number received.
                        if (m_nPower >= 0)
                            Log("TotalVitalsMonitorThread - Battery Level: " + m_nPower);
                        else
                            Log("TotalVitalsMonitorThread - Battery Level: Emtpy");
                    }
                }
                else
                {
                    #region Device Disconnect
                    // Zeroing the cached device values means that after a reconnect the first
                    // connected pass sees any nonzero value as changed and logs it again.
                    m_nNIBPSta = 0;
                    m_nECGSta = 0;
                    m_nNIBPMode = 0;
                    m_nPower = 0;
                    //USB Handling
                    if ((deviceType == VitalsDevices.SpotCheckUSB) && (SerialPort > 0) && !bSerialIdle && (m_nSerialSta == (int)SC_Status.SerialPort_Idle))
                    {
                        // USB link dropped: a COM port is known, the previous serial status was a
                        // real value and the new one is Idle. The remote side is told the device
                        // disconnected, measurements are cleared, and SPConnect at once asks
                        // SpotCheckHelper to reconnect on the same COM port.
                        BTVitalsDeviceDisconnectResp btdisconnect = new BTVitalsDeviceDisconnectResp();
                        btdisconnect.Init(ApplicationEndpoint.BTVITALSDEVICE_REMOTE, scCallingEndpoint);
                        byte[] req = btdisconnect.GetXml();
                        _EC_Connection.SendToRemote(req);
                        Log("TotalVitalsMonitorThread - TotalVitals device disconnected");
                        ResetValues();
                        SPConnect();
                    }
                    //Not USB - Handle it like the bluetooth device that it is
                    else if (m_bBtAvailable && ((SerialPort > 0) && !bSerialIdle))
                    {
                        // Bluetooth link dropped: acts only on the pass where the serial status
                        // has just become Idle, tearing down the virtual port with BTDisconnect
                        // before notifying the remote side and clearing measurements; no reconnect
                        // is attempted here.
                        if (serialBecameIdle)
                        {
                            BTDisconnect();
                            BTVitalsDeviceDisconnectResp btdisconnect = new BTVitalsDeviceDisconnectResp();
                            btdisconnect.Init(ApplicationEndpoint.BTVITALSDEVICE_REMOTE, scCallingEndpoint);
                            byte[] req = btdisconnect.GetXml();
                            _EC_Connection.SendToRemote(req);
                            Log("TotalVitalsMonitorThread - TotalVitals device disconnected");
                            ResetValues();
                        }
                    }
                    #endregion
                }
                // Sets the polling period, so a status change is seen up to about 50 ms plus the
                // time of one pass after it happens.
                Thread.Sleep(50);
            }
        }

        /**************************************************************************
        *** Bluetooth Not Available
        **************************************************************************/
        private void SendBluetoothNotAvailable()
        {
            // Same notification that CheckIsBluetoothAvailable sends, used by the monitor thread
            // when the virtual port loses its signal.
            Log("VitalsManager - Bluetooth Not Available");
            DevicesFound[0] = "Bluetooth Not Available";
            SpotCheckDevicesListNotif scnotif = new SpotCheckDevicesListNotif();
            scnotif.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, DevicesFound);
            byte[] req = scnotif.GetXml();
            _EC_Connection.SendToRemote(req);
        }

        /**************************************************************************
        *** Cleanup all Bluetooth communication and stop the monitor thread
        **************************************************************************/
        public void ResetAll()
        {
            // Ends the session. BTDisconnect runs first, while the handles are still open;
            // discovery and USB watching stop next; the monitor thread is aborted before the
            // handles are closed, so its loop stops polling them; last, the port number, connected
            // flag and device type are cleared.
            BTDisconnect();

            discoveryTimer.Stop();
            if (_managementEventWatcher1 != null)
            {
                _managementEventWatcher1.Stop();
                _managementEventWatcher1.Dispose();
                _managementEventWatcher1 = null;
            }
            if (_managementEventWatcher2 != null)
            {
                _managementEventWatcher2.Stop();
                _managementEventWatcher2.Dispose();
                _managementEventWatcher2 = null;
            }

            if (thBt != null)
            {
                thBt.Abort();
                thBt = null;
            }
            // CloseBT runs when either handle is non-zero and closes both; zeroing them afterwards
            // makes a second ResetAll skip the close.
            if (hSerial != IntPtr.Zero || hBluetooth != IntPtr.Zero)
            {
                CloseBT();
                hSerial = IntPtr.Zero;
                hBluetooth = IntPtr.Zero;
            }
            SerialPort = 0;
            btDeviceConnected = false;
            deviceType = VitalsDevices.None;
        }

        /**************************************************************************
        *** Log the message
        **************************************************************************/
        private void Log(String message)
        {
            // With no log delegate supplied, messages are dropped.
            if (_logMethod != null)
            {
                _logMethod(message);
            }
        }

        /**************************************************************************
        *** Passes the bluetooth availablility
        **************************************************************************/
        public bool IsBluetoothAvailable()
        {
            return m_bBtAvailable;
        }

        /**************************************************************************
        *** Passes the bluetooth device connection status
        **************************************************************************/
        public bool IsBtDeviceConnected()
        {
            // These queries read the statuses cached by the monitor thread rather than asking
            // SpotCheckHelper, so they reflect the last poll.
            return m_nVirPortSta == (int)SC_Status.VirtualPort_Connected;
        }

        /**************************************************************************
        *** Passes the serial port status
        **************************************************************************/
        public bool IsSerialPortConnected()
        {
            return m_nSerialSta == (int)SC_Status.SerialPort_Connected;
        }

        /**************************************************************************
        *** Passes the discovery status
        **************************************************************************/
        public bool IsDiscovering()
        {
            return m_nDiscSta == (int)SC_Status.Discovery_Discovering;
        }

        /**************************************************************************
        *** Passes the current device address property 
        **************************************************************************/
        public DeviceInfo GetDeviceInfo
        {
            // Exposes selectedDevice; the monitor thread reads it to fill the connected response
            // sent to the remote endpoint.
            get { return selectedDevice; }
            set { selectedDevice = value; }
        }

        /**************************************************************************
        *** Passes the status property 
        **************************************************************************/
        public BluetoothStatus Status
        {
            // Backed by the static status field, so setting it on one instance changes it for all
            // instances.
            get { return status; }
            set { status = value; }
        }

        /**************************************************************************
        *** Passes the current devices found
        **************************************************************************/
        public string[] DevicesFound
        {
            // Returns the live array held in the field; the setter replaces the array that later
            // notifications send.
            get { return _discoveredDevices; }
            set { _discoveredDevices = value; }
        }

        /**************************************************************************
        *** Sets the selectedDevice ID
        **************************************************************************/
        public void SetSelectedDeviceID(string devId)
        {
            // The ID, battery and revision setters fill the selectedDevice fields that the monitor
            // thread sends in its connected response.
            selectedDevice.devID = devId;
        }

        /**************************************************************************
        *** Sets the selectedDevice Battery
        **************************************************************************/
        public void SetSelectedDeviceBattery(int battery)
        {
            selectedDevice.batteryLevel = battery;
        }

        /**************************************************************************
        *** Sets the selectedDevice HwRev
        **************************************************************************/
        public void SetSelectedDeviceHwRev(string hwRev)
        {
            selectedDevice.hwRev = hwRev;
        }

        /**************************************************************************
        *** Sets the selectedDevice SwRev
        **************************************************************************/
        public void SetSelectedDeviceSwRev(string swRev)
        {
            selectedDevice.swRev = swRev;
        }

        /**************************************************************************
        *** Opens the ports and registers the Spot Check callbacks
        **************************************************************************/
        public void InitializeSpotCheck()
        {
            // Registers the exception and discovery callbacks, opens the virtual-port handle and
            // registers its open-port callback, then opens the serial handle and registers the
            // connect callback and the twelve measurement callbacks on it. Each registration that
            // takes a handle needs that handle opened first, which fixes this order.
            Log("Initializing Spot Check");

            FuncOnException = new SpotCheckHelper.OnException(OnException);
            FuncOnDiscoveryCompleted = new SpotCheckHelper.OnDiscoveryCompleted(OnDiscoveryCompleted);
            SpotCheckHelper.CreativeHealthRegisterExceptionCallback(FuncOnException);
            SpotCheckHelper.BluetoothDiscoveryRegisterCompletedCallBack(FuncOnDiscoveryCompleted);

            //Bluetooth port open
            hBluetooth = SpotCheckHelper.BluetoothVirtualPortOpen();
            // This callback later supplies the COM number after BTConnect, passing control to
            // OnOpenPortCompleted.
            FuncOnOpenPortCompleted = new SpotCheckHelper.OnOpenPortCompleted(OnOpenPortCompleted);
            SpotCheckHelper.BluetoothVirtualPortRegisterConnectCallBack(hBluetooth, FuncOnOpenPortCompleted);

            //serial port open
            hSerial = SpotCheckHelper.SerialPortOperationOpen((int)SC_BluetoothStatus.BT_VIRTUALPORT);
            // Opened with the BT_VIRTUALPORT type for every device type; the concrete COM number
            // is given later to SerialPortOperationConnect by SPConnect.
            FuncOnConnectPortCompleted = new SpotCheckHelper.OnConnectPortCompleted(OnConnectPortCompleted);
            FuncOnGetSpO2Param = new SpotCheckHelper.OnGetSpO2Param(OnGetSpO2Param);
            FuncOnGetSpO2Wave = new SpotCheckHelper.OnGetSpO2Wave(OnGetSpO2Wave);
            FuncOnGetNIBPRealtime = new SpotCheckHelper.OnGetNIBPRealtime(OnGetNIBPRealtime);
            FuncOnGetNIBPResult = new SpotCheckHelper.OnGetNIBPResult(OnGetNIBPResult);
            FuncOnGetECGRealtime = new SpotCheckHelper.OnGetECGRealtime(OnGetECGRealtime);
            FuncOnGetECGResult = new SpotCheckHelper.OnGetECGResult(OnGetECGResult);
            FuncOnGetTemperature = new SpotCheckHelper.OnGetTemperature(OnGetTemperature);
            FuncOnGetGlucose = new SpotCheckHelper.OnGetGlucose(OnGetGlucose);
            FuncOnGetNIBPAction = new SpotCheckHelper.OnGetNIBPAction(OnGetNIBPAction);
            FuncOnGetECGAction = new SpotCheckHelper.OnGetECGAction(OnGetECGAction);
            FuncOnGetECGBitReply = new SpotCheckHelper.OnGetECGBitReply(OnGetECGBitReply);
            FuncOnGetECGGain12Bit = new SpotCheckHelper.OnGetECGGain12Bit(OnGetECGGain12Bit);
            // The connect and measurement callbacks are bound to hSerial, so they follow whichever
            // port SPConnect later connects that handle to.
            SpotCheckHelper.SerialPortOperationRegisterConnectCallback(hSerial, FuncOnConnectPortCompleted);

            //device register
            SpotCheckHelper.SpotCheckRegisterSpO2ParamCallBack(hSerial, FuncOnGetSpO2Param);
            SpotCheckHelper.SpotCheckRegisterSpO2WaveCallBack(hSerial, FuncOnGetSpO2Wave);
            SpotCheckHelper.SpotCheckRegisterNIBPRealTimeCallBack(hSerial, FuncOnGetNIBPRealtime);
            SpotCheckHelper.SpotCheckRegisterNIBPResultCallBack(hSerial, FuncOnGetNIBPResult);
            SpotCheckHelper.SpotCheckRegisterECGRealTimeCallBack(hSerial, FuncOnGetECGRealtime);
            SpotCheckHelper.SpotCheckRegisterECGResultCallBack(hSerial, FuncOnGetECGResult);
            SpotCheckHelper.SpotCheckRegisterTemperatureCallBack(hSerial, FuncOnGetTemperature);
            SpotCheckHelper.SpotCheckRegisterGlucoseCallBack(hSerial, FuncOnGetGlucose);
            SpotCheckHelper.SpotCheckRegisterNIBPActionCallBack(hSerial, FuncOnGetNIBPAction);
            SpotCheckHelper.SpotCheckRegisterECGActionCallBack(hSerial, FuncOnGetECGAction);
            SpotCheckHelper.SpotCheckRegisterECGBitCallBack(hSerial, FuncOnGetECGBitReply);
            SpotCheckHelper.SpotCheckRegisterECGGainCallBack(hSerial, FuncOnGetECGGain12Bit);
        }


        /**************************************************************************
        *** Get out the Temperature Data
        **************************************************************************/
        public GM_WAStatusResult GetTemperatureData(out TemperatureData tData)
        {
            // Copies the cached temperature into a new object. The result is Success only when
            // TempResultStatus is empty, as OnGetTemperature leaves it after a good reading; a
            // too-low or too-high result gives Fail with that text and zero temperatures.
            tData = new TemperatureData();

            // With no selected device address the caller gets a new default object and
            // FailNoDeviceConnectedToPC; the other getters check the same way.
            if (selectedDevice.devAddr == string.Empty)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult retRes = GM_WAStatusResult.Fail;

            try
            {
                tData.Temperature_F = tempData.Temperature_F;
                tData.Temperature_C = tempData.Temperature_C;
                tData.TempResultStatus = tempData.TempResultStatus;

                if (tempData.TempResultStatus == string.Empty)
                    retRes = GM_WAStatusResult.Success;
                else
                    retRes = GM_WAStatusResult.Fail;
            }
            catch (COMException)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            return retRes;
        }

        /**************************************************************************
        *** Get out the SPO2 Data
        **************************************************************************/
        public GM_WAStatusResult GetSpO2Data(out SpO2Data sData)
        {
            // Unlike the other getters, this one returns Success whenever a device address is set,
            // whatever the readings; Enabled is derived as the opposite of LeadOff.
            sData = new SpO2Data();

            if (selectedDevice.devAddr == string.Empty)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult retRes = GM_WAStatusResult.Fail;

            try
            {
                sData.LeadOff = spo2Data.LeadOff;
                sData.Enabled = !spo2Data.LeadOff;
                sData.HR = spo2Data.HR;
                sData.Sat = spo2Data.Sat;
                sData.BloodPerfusionIndex = spo2Data.BloodPerfusionIndex;
                sData.WaveArrayLength = spo2Data.WaveArrayLength;
                sData.SpO2Wave = spo2Data.SpO2Wave;

                retRes = GM_WAStatusResult.Success;
            }
            catch (COMException)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            return retRes;
        }

        /**************************************************************************
        *** Get out the NIBP Data
        **************************************************************************/
        public GM_WAStatusResult GetBloodPressureData(out BloodPressureData bpData)
        {
            // Success only when NIBPError holds the text GetNIBPResultString gives for NoError,
            // which OnGetNIBPResult stores after a good measurement; realtime updates change only
            // Systolic, so during a measurement the previous result's status still decides the
            // outcome.
            bpData = new BloodPressureData();

            if (selectedDevice.devAddr == string.Empty)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult retRes = GM_WAStatusResult.Fail;

            try
            {
                bpData.Systolic = nibpData.Systolic;
                bpData.Diastolic = nibpData.Diastolic;
                bpData.HR = nibpData.HR;
                bpData.MAP = nibpData.MAP;
                bpData.NIBPError = nibpData.NIBPError;

                if (nibpData.NIBPError == GetNIBPResultString((int)SC_NIBP.NoError))
                    retRes = GM_WAStatusResult.Success;
                else
                    retRes = GM_WAStatusResult.Fail;
            }
            catch (COMException)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            return retRes;
        }

        /**************************************************************************
        *** Get out the Glucose Data
        **************************************************************************/
        public GM_WAStatusResult GetGlucoseData(out GlucoseData gData)
        {
            // Success when GlucoseResults is empty, as OnGetGlucose leaves it after a good
            // reading; otherwise GlucoseResults holds the too-low or too-high text.
            gData = new GlucoseData();

            if (selectedDevice.devAddr == string.Empty)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult retRes = GM_WAStatusResult.Fail;

            try
            {
                gData.GlucoseLevel = glucoseData.GlucoseLevel;
                gData.GlucoseUnits = glucoseData.GlucoseUnits;
                gData.GlucoseResults = glucoseData.GlucoseResults;

                if (glucoseData.GlucoseResults == string.Empty)
                    retRes = GM_WAStatusResult.Success;
                else
                    retRes = GM_WAStatusResult.Fail;
            }
            catch (COMException)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            return retRes;
        }

        /**************************************************************************
        *** Get out the ECG Data
        **************************************************************************/
        public GM_WAStatusResult GetECGData(out EcgData eData)
        {
            // Success only when the stored result text equals the text for NoIrregularityFound; a
            // suspected irregularity, wander or noise result gives Fail even though the readings
            // are still copied out.
            eData = new EcgData();

            if (selectedDevice.devAddr == string.Empty)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult retRes = GM_WAStatusResult.Fail;

            try
            {
                eData.HR = ecgData.HR;
                eData.LeadOff = ecgData.LeadOff;
                eData.DataLength = ecgData.DataLength;
                eData.EcgWave = ecgData.EcgWave;
                eData.EcgResult = ecgData.EcgResult;

                if (ecgData.EcgResult == GetECGResultString((int)SC_ECG.NoIrregularityFound))
                    retRes = GM_WAStatusResult.Success;
                else
                    retRes = GM_WAStatusResult.Fail;
            }
            catch (COMException)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                retRes = GM_WAStatusResult.Fail;
            }
            return retRes;
        }


        /**************************************************************************
        *** Reset all statuses
        **************************************************************************/
        public void ResetSpotCheckVariables()
        {
            // Zeroes the cached statuses; on the next pass each polled status that is not 0
            // differs from the cache, so its log lines and notifications run again.
            m_nDiscSta = 0;
            m_nVirPortSta = 0;
            m_nSerialSta = 0;
            m_nNIBPSta = 0;
            m_nECGSta = 0;
            m_nNIBPMode = 0;
            m_nPower = 0;
        }

        #region Methods
        private void CloseBT()
        {
            // Closes the serial handle first, then the virtual-port handle, the reverse of the
            // order InitializeSpotCheck opened them.
            SpotCheckHelper.SerialPortOperationClose(hSerial);
            SpotCheckHelper.BluetoothVirtualPortClose(hBluetooth);
        }

        /**************************************************************************
        *** Bluetooth Discovery
        **************************************************************************/
        public void BTDiscovery()
        {
            // Starts a manual discovery: drops any serial link and virtual-port connection, then
            // searches only if the cached statuses show no serial link and idle discovery. The
            // selected address and ID are cleared, so the Get...Data methods report no device
            // until BTConnect sets a new address.
            if (IsSerialPortConnected())
            {
                BTDisconnect();
                // The checks below use statuses that the monitor thread refreshes once per 50 ms
                // pass, so this 200 ms pause gives it about four passes to record the disconnect.
                Thread.Sleep(200);
            }

            if (IsBluetoothAvailable())
            {
                if (m_nVirPortSta != (int)SC_Status.VirtualPort_Idle)
                {
                    SpotCheckHelper.BluetoothVirtualPortDisconnect(hBluetooth);
                    Thread.Sleep(200);
                }
            }

            //If there is no device connected, start the discovery.
            if (IsBluetoothAvailable())
            {
                // If the disconnect has not been recorded yet, discovery is skipped with a log
                // line and not retried here.
                if (!IsSerialPortConnected() && (m_nDiscSta == (int)SC_Status.Discovery_Idle))
                {
                    _discoveredDevices = new string[10];
                    selectedDevice.devAddr = String.Empty;
                    selectedDevice.devID = String.Empty;
                    status = BluetoothStatus.Discovering;
                    SpotCheckHelper.BluetoothDiscoveryStart(nBTTimeout);
                    Log("BTDiscovery(): Starting discovery");
                }
                else
                    Log("BTDiscovery(): Can't call Discover because still connected");
            }
        }

        /**************************************************************************
        *** Bluetooth Connect
        **************************************************************************/
        public void BTConnect(String devAddr)
        {
            // Connects to one discovered address. Stopping the timer keeps a periodic search from
            // starting during the connection; OnOpenPortCompleted then receives the COM number and
            // continues with SPConnect.
            Log("BTConnect(): Stopping Discovery");
            discoveryTimer.Stop();

            Log("BTConnect(): Connecting to " + devAddr);
            selectedDevice.devAddr = devAddr;
            status = BluetoothStatus.ConnectingDevice;
            SpotCheckHelper.BluetoothVirtualPortConnect(hBluetooth, devAddr);
        }

        /**************************************************************************
        *** Bluetooth Disconnect
        **************************************************************************/
        public void BTDisconnect()
        {
            Log("BTDisconnect(): Disconnecting from Bluetooth device");
            // The serial link is dropped first, and only when connected; the virtual port is then
            // disconnected unless it is already Idle or Disconnecting, so a second request is not
            // sent while one is under way. With Bluetooth unavailable the virtual port is left
            // alone.
            if (m_nSerialSta == (int)SC_Status.SerialPort_Connected)
                SpotCheckHelper.SerialPortOperationDisconnect(hSerial);
            if (IsBluetoothAvailable())
            {
                if (m_nVirPortSta != (int)SC_Status.VirtualPort_Idle && m_nVirPortSta != (int)SC_Status.VirturlPort_Disconnecting)
                    SpotCheckHelper.BluetoothVirtualPortDisconnect(hBluetooth);
            }
        }

        /**************************************************************************
        *** Serial Port Connect
        **************************************************************************/
        public void SPConnect()
        {
            // Connects only from Idle, so calls from OnOpenPortCompleted, USBAdded and the USB
            // reconnect branch do nothing while a connection is under way or already up.
            if (m_nSerialSta == (int)SC_Status.SerialPort_Idle)
            {
                Log("SPConnect(): Attempting to connect to port: COM" + SerialPort.ToString());
                SpotCheckHelper.SerialPortOperationConnect(hSerial, SerialPort);
            }
        }

        #endregion

        #region CallBack Functions

        /**************************************************************************
        *** On Exception
        **************************************************************************/
        private void OnException(IntPtr hSender, int nException)
        {
            // Three codes get their own handling: 6224 and 6220 clear btDeviceConnected and set
            // Status to NotConnected or ConnectionLost respectively, and 6171 puts "Discovery
            // Timeout" in slot 0 and sends the list; any other code is logged with its text from
            // GetErrorString.
            if (nException == 6224)
            {
                Log("TotalVitals: Power Off status received.");
                btDeviceConnected = false;
                status = BluetoothStatus.NotConnected;
            }
            else if (nException == 6220)
            {
                Log("TotalVitals: Connection Lost status received.");
                btDeviceConnected = false;
                status = BluetoothStatus.ConnectionLost;
            }
            else if (nException == 6171)
            {
                Log("VitalsManager - Discovery Timed Out");
                DevicesFound[0] = "Discovery Timeout";
                SpotCheckDevicesListNotif scnotif = new SpotCheckDevicesListNotif();
                scnotif.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, DevicesFound);
                byte[] req = scnotif.GetXml();
                _EC_Connection.SendToRemote(req);
            }
            else
            {
                Log("TotalVitals: Error returned -->> " + nException.ToString() + ":  " + GetErrorString(nException));
            }
        }

        /**************************************************************************
        *** On Discovery Completed
        **************************************************************************/
        private void OnDiscoveryCompleted(int nCount, SpotCheckHelper.CHSDK_BLUETOOTH_DEVICE[] devices)
        {
            // Rebuilds the ten-slot list, keeping only devices whose ANSI name starts with "PC_3"
            // and storing their addresses. For example, nCount 12 with 11 matching names stores
            // the first 10 and drops the last; a result with no match sends "No Spot Check Devices
            // Found" instead of a list.
            int i = 0;
            int foundCount = 0;
            _discoveredDevices = new string[10];

            // An empty result sets NotConnected; a non-empty result sets DevicesFound only when at
            // least one name matches, and otherwise Status keeps its previous value.
            if (nCount == 0)
            {
                Status = BluetoothStatus.NotConnected;
            }
            else
            {
                for (i = 0; i < nCount; i++)
                {
                    // Filling stops once all ten slots hold addresses, though the loop still walks
                    // the remaining entries.
                    if (foundCount < _discoveredDevices.Length)
                    {
                        string name = Marshal.PtrToStringAnsi(devices[i].Name);
                        if (!String.IsNullOrEmpty(name) && name.StartsWith("PC_3"))
                        {
                            DevicesFound[foundCount++] = Marshal.PtrToStringAnsi(devices[i].Address);
                            Status = BluetoothStatus.DevicesFound;
                        }
                    }
                }
            }

            if (foundCount > 0)
            {
                Log("OnDiscoveryCompleted - Discoverd " + foundCount.ToString() + " devices");

                //Send the found devices to the remote endpoint
                SpotCheckDevicesListNotif scnotif = new SpotCheckDevicesListNotif();
                scnotif.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, DevicesFound);
                byte[] req = scnotif.GetXml();
                _EC_Connection.SendToRemote(req);
            }
            else
            {
                if (foundCount == 0)
                {
                    Log("OnDiscoveryCompleted - No Spot Check devices discovered");
                    DevicesFound[0] = "No Spot Check Devices Found";
                    SpotCheckDevicesListNotif scnotif = new SpotCheckDevicesListNotif();
                    scnotif.Init(ApplicationEndpoint.VITALSMGR_REMOTE, scCallingEndpoint, DevicesFound);
                    byte[] req = scnotif.GetXml();
                    _EC_Connection.SendToRemote(req);
                }
            }
        }

        /**************************************************************************
        *** On Open Port Completed
        **************************************************************************/
        private void OnOpenPortCompleted(IntPtr hSender, int nPortNumber)
        {
            // Continues BTConnect once the virtual port is open: the reported number becomes
            // SerialPort and SPConnect starts the serial link. If the serial status is not Idle
            // the port is not used and devAddr is cleared, so the Get...Data methods report no
            // device.
            if (m_nSerialSta == (int)SC_Status.SerialPort_Idle)
            {
                Log("OnOpenPortCompleted->  Callback Received");
                SerialPort = nPortNumber;
                SPConnect();
            }
            else
            {
                selectedDevice.devAddr = "";
            }
        }

        /**************************************************************************
        *** On Connect Port Completed
        **************************************************************************/
        public void OnConnectPortCompleted(IntPtr hSender)
        {
            // Only logs; the monitor thread's serial status poll is what sends the connected
            // response.
            Log("OnConnectSerialPortCompleted->  Callback Received");
        }

        /**************************************************************************
        *** On Get SP02 Parm
        **************************************************************************/
        private void OnGetSpO2Param(IntPtr hSender, int nMode, int nProbeOff, int nSpO2, int nPR, Double dPI, double dPower)
        {
            // Saturation, pulse rate and perfusion index are stored as given, while nMode and
            // dPower are not kept; LeadOff is true only for the probe-off code.
            spo2Data.LeadOff = nProbeOff == (int)SC_SpO2.RealTimeData_ProbeOff ? true : false;
            spo2Data.Sat = nSpO2;
            spo2Data.HR = nPR;
            spo2Data.BloodPerfusionIndex = dPI;
        }

        /**************************************************************************
        *** On Get SP02 Wave
        **************************************************************************/
        private void OnGetSpO2Wave(IntPtr hSender, int nLen, SpotCheckHelper.CHSDK_WAVE[] arrWave)
        {
        }

        /**************************************************************************
        *** On Get NIBP Realtime
        **************************************************************************/
        private void OnGetNIBPRealtime(IntPtr hSender, int nHeartBeat, int nNIBP)
        {
            // Only Systolic changes here, so Diastolic, MAP, HR and NIBPError keep the previous
            // result until OnGetNIBPResult runs.
            nibpData.Systolic = nNIBP;
        }

        /**************************************************************************
        *** On Get NIBP Result
        **************************************************************************/
        private void OnGetNIBPResult(IntPtr hSender, int nHR, int nPulse, int nMAP, int nSYS, int nDIA, int nGrade, int nBPErr)
        {
            // A result with an error code discards every stored blood-pressure value instead of
            // keeping the readings next to an error text.
            if (nBPErr == (int)SC_NIBP.NoError)
            {
                nibpData.Systolic = nSYS;
                nibpData.Diastolic = nDIA;
                nibpData.MAP = nMAP;
                nibpData.HR = nPulse;
                nibpData.NIBPError = GetNIBPResultString(nBPErr);
            }
            else
                nibpData = new BloodPressureData();
        }

        /**************************************************************************
        *** On Get ECG Realtime
        **************************************************************************/
        private void OnGetECGRealtime(IntPtr hSender, int nLeadoff, int nHR, int nBit, int nLen, SpotCheckHelper.CHSDK_WAVE[] arrWave)
        {
            // bECGStart latches on the first realtime packet; each packet replaces the lead-off
            // flag, length, heart rate and wave array, and nBit is not stored.
            if (bECGStart == false)
            {
                bECGStart = true;
            }
            ecgData.LeadOff = nLeadoff == (int)SC_ECG.LeadoffDisconnect ? true : false;
            ecgData.DataLength = nLen;
            ecgData.HR = nHR;
            ecgData.EcgWave = arrWave;
        }

        /**************************************************************************
        *** On Get ECG Result
        **************************************************************************/
        private void OnGetECGResult(IntPtr hSender, int nResult, int nHR)
        {
            // The result code becomes display text here, and GetECGData compares against that text
            // to decide Success.
            ecgData.EcgResult = GetECGResultString(nResult);
            ecgData.HR = nHR;
        }

        /**************************************************************************
        *** On Get Temperature
        **************************************************************************/
        private void OnGetTemperature(IntPtr hSender, double dTmp, int nResultStatus, int nManualStart, int nProbeOff, int nTmpStatus)
        {
            double dTemp = 0.0;
            double dTempF = 0.0;
            //measure successfully
            if (nResultStatus == (int)SC_Temp.ResultStatus_OK)
            {
                dTemp = dTmp;
                tempData.Temperature_C = (float)dTemp;
                // Celsius to Fahrenheit, for example 37.0 °C gives 37.0 × 1.8 + 32 = 98.6 °F; both
                // values are then narrowed to float.
                dTempF = dTemp * 1.8 + 32;
                tempData.Temperature_F = (float)dTempF;

                tempData.TempResultStatus = string.Empty;
            }
            else
            {
                // For any status other than OK the temperatures are zeroed; TempTooLow gives the
                // too-low text and every other code the too-high text.
                tempData.Temperature_C = 0;
                tempData.Temperature_F = 0;

                if (nResultStatus == (int)SC_Temp.ResultStatus_TempTooLow)
                    tempData.TempResultStatus = "Temperature too low";
                else
                    tempData.TempResultStatus = "Temperature too high";
            }
        }

        /**************************************************************************
        *** On Get Glucose
        **************************************************************************/
        private void OnGetGlucose(IntPtr hSender, double dGlu, int nResultStatus, int nUnit)
        {
            //measure successfully

            if (nResultStatus == (int)SC_Glu.ResultStatus_OK)
            {
                glucoseData.GlucoseLevel = dGlu;
                // Only the mmol/L sample type is labelled mmol/L; any other unit code is labelled
                // mg/dL.
                glucoseData.GlucoseUnits = ((nUnit == (int)SC_Glu.SampleType_mmol_L) ? "mmol/L" : "mg/dL");
                glucoseData.GlucoseResults = String.Empty;
                Log("OnGetGlucose:  Level = " + glucoseData.GlucoseLevel.ToString() + "  Units " + glucoseData.GlucoseUnits);
            }
            else
            {
                // Same pattern as temperature: zero level, empty units, the too-low text only for
                // TooLow and the too-high text for every other code.
                glucoseData.GlucoseLevel = 0;
                glucoseData.GlucoseUnits = String.Empty;

                if (nResultStatus == (int)SC_Glu.ResultStatus_TooLow)
                    glucoseData.GlucoseResults = "Glucose level too low";
                else
                    glucoseData.GlucoseResults = "Glucose level too high";
            }
        }

        /**************************************************************************
        *** On Get NIBP Action
        **************************************************************************/
        private void OnGetNIBPAction(IntPtr hSender, int nAction)
        {
            // Only StopMeasurement is handled: it replaces the NIBP data with a new object, so a
            // stopped measurement leaves no partial values behind.
            if (nAction == (int)SC_NIBP.StopMeasurement)
            {
                nibpData = new BloodPressureData();
            }
        }

        /**************************************************************************
        *** On Get ECG Action
        **************************************************************************/
        private void OnGetECGAction(IntPtr hSender, int nAction)
        {
            // StopMeasurement clears the ECG data the same way; other actions are ignored.
            if (nAction == (int)SC_ECG.StopMeasurement)
            {
                ecgData = new EcgData();
            }
        }

        private void OnGetECGBitReply(IntPtr hSender, int nBit)
        {

        }

        /// <summary>
        /// Overwrites the public m_nADValue and m_nGain12Bit with each report received.
        /// </summary>
        private void OnGetECGGain12Bit(IntPtr hSender, int nADValue, int nGain)
        {
            m_nADValue = nADValue;
            m_nGain12Bit = nGain;
        }
        #endregion

        /**************************************************************************
        *** Reset all measurement data
        **************************************************************************/
        public void ResetValues()
        {
            // Replaces all five measurement objects with new ones; the monitor thread calls this
            // when a link drops, so readings from before the disconnect are not returned
            // afterwards.
            spo2Data = new SpO2Data();
            nibpData = new BloodPressureData();
            tempData = new TemperatureData();
            glucoseData = new GlucoseData();
            ecgData = new EcgData();
        }

        #region Declare Event Functions
        /// <summary>
        /// Static, so the delegates stay referenced for the process lifetime; a callback delegate
        /// handed to unmanaged code has to stay reachable, or the garbage collector may reclaim it
        /// while it is still being called. Because they are static, a second instance's
        /// InitializeSpotCheck replaces these references.
        /// </summary>
        public static SpotCheckHelper.OnException FuncOnException = null;
        public static SpotCheckHelper.OnDiscoveryCompleted FuncOnDiscoveryCompleted = null;
        public static SpotCheckHelper.OnOpenPortCompleted FuncOnOpenPortCompleted = null;
        public static SpotCheckHelper.OnConnectPortCompleted FuncOnConnectPortCompleted = null;
        public static SpotCheckHelper.OnGetSpO2Param FuncOnGetSpO2Param = null;
        public static SpotCheckHelper.OnGetSpO2Wave FuncOnGetSpO2Wave = null;
        public static SpotCheckHelper.OnGetNIBPRealtime FuncOnGetNIBPRealtime = null;
        public static SpotCheckHelper.OnGetNIBPResult FuncOnGetNIBPResult = null;
        public static SpotCheckHelper.OnGetECGRealtime FuncOnGetECGRealtime = null;
        public static SpotCheckHelper.OnGetECGResult FuncOnGetECGResult = null;
        public static SpotCheckHelper.OnGetTemperature FuncOnGetTemperature = null;
        public static SpotCheckHelper.OnGetGlucose FuncOnGetGlucose = null;
        public static SpotCheckHelper.OnGetNIBPAction FuncOnGetNIBPAction = null;
        public static SpotCheckHelper.OnGetECGAction FuncOnGetECGAction = null;
        public static SpotCheckHelper.OnGetECGBitReply FuncOnGetECGBitReply = null;
        public static SpotCheckHelper.OnGetECGGain12Bit FuncOnGetECGGain12Bit = null;
        #endregion

        #region Helper Methods
        /// <summary>
        /// Maps an NIBP error code to display text; a code with no case gives the invalid-code
        /// text.
        /// </summary>
        private string GetNIBPResultString(int nResult)
        {
            string strError = "";

            switch (nResult)
            {
                case (int)SC_NIBP.PoorBadCuffResult:
                    strError = "The cuff is not well-wrapped.";
                    break;
                case (int)SC_NIBP.PoorOverPressureProtection:
                    strError = "Overpressure protection occurred.";
                    break;
                case (int)SC_NIBP.PoorFaultNoPulse:
                    strError = "No valid pulse is detected.";
                    break;
                case (int)SC_NIBP.PoorMotionSuspect:
                    strError = "Excessive motion during measurement.";
                    break;
                case (int)SC_NIBP.PoorMeasureFail:
                    strError = "The measurement result is fault.";
                    break;
                case (int)SC_NIBP.PoorLeak:
                    strError = "Air leakage.";
                    break;
                case (int)SC_NIBP.PoorSelfTest:
                    strError = "Self-test fail (might caused by BP hardware failure).";
                    break;
                case (int)SC_NIBP.PoorGasPath:
                    strError = "Pneumatic system error (might caused by valve disfunction).";
                    break;
                case (int)SC_NIBP.SignalOverload:
                    strError = "Signal saturation (might caused by excessive motion or over load).";
                    break;
                case (int)SC_NIBP.AirLeakPipeLine:
                    strError = "Air leakage (in pneumatic system).";
                    break;
                case (int)SC_NIBP.HardwareError:
                    strError = "Hardware fault (of BP module).";
                    break;
                case (int)SC_NIBP.MeasureTimeout:
                    strError = "Measurement timeout (the time limit is 120 seconds for adult with high BP (>200mmHg), 90 seconds for adult with normal BP or neonate).";
                    break;
                default:
                    strError = "The invalid NIBP result code.";
                    break;
            }

            return strError;
        }

        /**************************************************************************
        *** Helper method to determine ECG String Output
        **************************************************************************/
        private string GetECGResultString(int nResult)
        {
            // Maps an ECG analysis code to display text; an unknown code gives the invalid-code
            // text, which GetECGData treats as Fail like any other result that is not the normal
            // one.
            string strEcgResult = "";

            switch (nResult)
            {
                case (int)SC_ECG.NoIrregularityFound:
                    strEcgResult = "No irregular rhythm found.";
                    break;
                case (int)SC_ECG.SuspectedLittleFastBeat: //little fast beat
                    strEcgResult = "Suspected a little fast beat.";
                    break;
                case (int)SC_ECG.SuspectedFastBeat://fast beat
                    strEcgResult = "Suspected fast beat.";
                    break;
                case (int)SC_ECG.SuspectedFastRun: //fast run
                    strEcgResult = "Suspected short run of fast beat.";
                    break;
                case (int)SC_ECG.SuspectedLittleSlowBeat://little slow beat
                    strEcgResult = "Suspected a little slow beat.";
                    break;
                case (int)SC_ECG.SuspectedSlowBeat://slow beat
                    strEcgResult = "Suspected slow beat.";
                    break;
                case (int)SC_ECG.SuspectedShortBeatInterval://short beat interval
                    strEcgResult = "Suspected short beat interval.";
                    break;
                case (int)SC_ECG.SuspectedIrregularBeatInterval://irregular beat interval
                    strEcgResult = "Suspected irregular beat interval.";
                    break;
                case (int)SC_ECG.SuspectedFastBeatShortInterval://fast beat with short beat interval
                    strEcgResult = "Suspected fast beat with short beat interval.";
                    break;
                case (int)SC_ECG.SuspectedSlowBeatShortInterval://slow beat with short beat interval
                    strEcgResult = "Suspected slow beat with short beat interval.";
                    break;
                case (int)SC_ECG.SuspectedSlowBeatIrregularInterval://slow beat with irregular beat interval
                    strEcgResult = "Suspected slow beat with irregular beat interval.";
                    break;
                case (int)SC_ECG.WaveformBaselineWander: //baseline wander
                    strEcgResult = "Waveform baseline wander, Measure again.";
                    break;
                case (int)SC_ECG.SuspectedFastBeatBaseLineWander://fast beat with baseline wander
                    strEcgResult = "Suspected fast beat with baseline wander.";
                    break;
                case (int)SC_ECG.SuspectedSlowBeatBaseLineWander://slow beat with baseline wander
                    strEcgResult = "Suspected slow beat with baseline wander.";
                    break;
                case (int)SC_ECG.SuspectedShortBeatIntervalBaseLineWander://short beat interval with baseline wander
                    strEcgResult = "Suspected short beat interval with baseline wander.";
                    break;
                case (int)SC_ECG.SuspectedIrregularBeatIntervalBaseLineWander://irregular beat interval with baseline wander
                    strEcgResult = "Suspected irregular beat interval with baseline wander.";
                    break;
                case (int)SC_ECG.NoiseAndArtiface: //Noise and artifacts
                    strEcgResult = "Poor Signal, please try again.";
                    break;
                default:
                    strEcgResult = "The invalid ECG result code.";
                    break;
            }

            return strEcgResult;
        }

        /**************************************************************************
        *** Helper method to watch for USB devices being plugged in
        **************************************************************************/
        private void AddInsertUSBHandler()
        {
            // Subscribes to WMI creation events for Win32_USBControllerDevice in root\CIMV2, which
            // fire for any USB device attached, not only the vitals device; USBAdded then decides
            // whether a matching port exists.
            WqlEventQuery insertQuery;
            ManagementScope managementScope = new ManagementScope("root\\CIMV2");
            managementScope.Options.EnablePrivileges = true;

            try
            {
                insertQuery = new WqlEventQuery();
                insertQuery.EventClassName = "__InstanceCreationEvent";
                // A three-second WITHIN interval makes WMI poll for new instances every three
                // seconds, so a plug-in can be reported up to about three seconds late.
                insertQuery.WithinInterval = new TimeSpan(0, 0, 3);
                insertQuery.Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'";
                _managementEventWatcher1 = new ManagementEventWatcher(managementScope, insertQuery);
                _managementEventWatcher1.EventArrived += new EventArrivedEventHandler(USBAdded);
                _managementEventWatcher1.Start();
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex.ToString());
                // A failure is logged and any partly created watcher stopped; the session carries
                // on without insertion events.
                if (_managementEventWatcher1 != null)
                    _managementEventWatcher1.Stop();
            }
        }

        /**************************************************************************
        *** Helper method to watch for USB devices being removed
        **************************************************************************/
        private void AddRemoveUSBHandler()
        {
            // Mirror of the insertion watcher using deletion events, with the same three-second
            // polling and the same error handling.
            WqlEventQuery insertQuery;
            ManagementScope managementScope = new ManagementScope("root\\CIMV2");
            managementScope.Options.EnablePrivileges = true;

            try
            {
                insertQuery = new WqlEventQuery();
                insertQuery.EventClassName = "__InstanceDeletionEvent";
                insertQuery.WithinInterval = new TimeSpan(0, 0, 3);
                insertQuery.Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'";
                _managementEventWatcher2 = new ManagementEventWatcher(managementScope, insertQuery);
                _managementEventWatcher2.EventArrived += new EventArrivedEventHandler(USBRemoved);
                _managementEventWatcher2.Start();
            }
            catch (Exception ex)
            {
                Log("Exception: " + ex.ToString());
                if (_managementEventWatcher2 != null)
                    _managementEventWatcher2.Stop();
            }
        }

        /// <summary>
        /// Rescans for the highest matching COM port and connects if one is found and the serial
        /// link is not up; it runs on a WMI event thread, not on the dispatcher.
        /// </summary>
        private void USBAdded(object sender, EventArgs e)
        {
            GetUSBDeviceAddress();
            if ((SerialPort > 0) && !IsSerialPortConnected())
                SPConnect();
        }

        /// <summary>
        /// Fires for the removal of any USB device; when a COM port is known the link is
        /// disconnected and SerialPort cleared, so a later insertion has to find the port again
        /// through GetUSBDeviceAddress.
        /// </summary>
        private void USBRemoved(object sender, EventArgs e)
        {
            if (SerialPort > 0)
            {
                BTDisconnect();
                SerialPort = 0;
            }
        }

        public void GetUSBDeviceAddress()
        {
            // Finds Win32_PnPEntity entries whose DeviceID contains SPOTCHECK_USB_VID_PID, takes a
            // COM number from each Name and keeps the highest; SerialPort becomes 0 when nothing
            // matches or parses.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher
                        ("root\\cimv2", "SELECT * FROM Win32_PnPEntity WHERE DeviceID Like '%" + SPOTCHECK_USB_VID_PID + "%'");

            int maxCOM = 0;
            foreach (ManagementObject mObject in searcher.Get())
            {
                string name = mObject["Name"].ToString();
                string[] deviceInfo = name.Split('(');
                // Names with no opening parenthesis carry no port number and are skipped.
                if (deviceInfo.Length < 2)
                    continue;
                string nums = "";
                // Skips the first three characters after the parenthesis and drops the last one:
                // for a name ending in "(COM12)" the text after "(" is "COM12)", indices 3 and 4
                // give "12", and TryParse yields 12.
                for (int i = 3; i < (deviceInfo[1].Length - 1); i++)
                {
                    nums += deviceInfo[1][i];
                }
                int devNumber;
                // Text that does not parse is ignored, and when several ports match the larger
                // number wins, for example COM3 and COM12 give 12.
                if ((Int32.TryParse(nums, out devNumber)) && devNumber > maxCOM)
                    maxCOM = devNumber;
            }

            SerialPort = maxCOM;
        }
        #endregion

        /**************************************************************************
        *** Helper method to determine Spot Check Error String
        **************************************************************************/
        private string GetErrorString(int errCode)
        {
            // Turns an error code into a log message; a code with no case keeps its number in the
            // text, as "Unknown Code Received: " followed by the code.
            string err = "";
            switch (errCode)
            {
                case (int)CHErrorCode.RESERVE1:
                    err = "Invalid Handle";
                    break;
                case (int)CHErrorCode.RESERVE2:
                    err = "Invalid Callback Function";
                    break;
                case (int)CHErrorCode.RESERVE3:
                    err = "Invalid Package ID";
                    break;
                case (int)CHErrorCode.RESERVE4:
                    err = "Invalid Information ID";
                    break;
                case (int)CHErrorCode.WCL_OUTOFRESOURCERESOURCE:
                    err = "WCL Out Of Resource";
                    break;
                case (int)CHErrorCode.WCL_INTERNAL:
                    err = "WCL Internal";
                    break;
                case (int)CHErrorCode.WCL_NOT_IMPLEMENTED:
                    err = "WCL Not Implemented";
                    break;
                case (int)CHErrorCode.WCL_NOT_SUPPORTED:
                    err = "WCL Feature Not Supported";
                    break;
                case (int)CHErrorCode.WCL_INVALID_ARGUMENT:
                    err = "WCL Invalid Argument";
                    break;
                case (int)CHErrorCode.WCL_API_LOADED:
                    err = "WCL API Loaded";
                    break;
                case (int)CHErrorCode.WCL_API_EXISTS:
                    err = "WCL API Exist";
                    break;
                case (int)CHErrorCode.WCL_API_NOT_LOADED:
                    err = "WCL API Not Loaded";
                    break;
                case (int)CHErrorCode.WCL_TRANSPORT_NOT_AVAILABLE:
                    err = "WCL Transport Not Available";
                    break;
                case (int)CHErrorCode.WCL_BT_API_NOT_AVAILABLE:
                    err = "WCL Bluetooth API Not Available";
                    break;
                case (int)CHErrorCode.WCL_DISCOVERY_NOT_STARTED:
                    err = "WCL Discovery Not Started";
                    break;
                case (int)CHErrorCode.WCL_DISCOVERY_ACTIVE:
                    err = "WCL Discovery Active";
                    break;
                case (int)CHErrorCode.WCL_ALREADY_PAIRED:
                    err = "WCL Already Paired";
                    break;
                case (int)CHErrorCode.WCL_AUTHENTICATION_FAILED:
                    err = "WCL Authentication Failed";
                    break;
                case (int)CHErrorCode.WCL_CANCELLED_BY_USER:
                    err = "WCL Cancelled By User";
                    break;
                case (int)CHErrorCode.WCL_ACCESS_DENIED:
                    err = "WCL Access Denied";
                    break;
                case (int)CHErrorCode.WCL_NOT_CONNECTED:
                    err = "WCL Not Connected";
                    break;
                case (int)CHErrorCode.WCL_CONNECTION_ACTIVE:
                    err = "WCL Connection Active";
                    break;
                case (int)CHErrorCode.WCL_CONNECTION_EXISTS:
                    err = "WCL Connection Exists";
                    break;
                case (int)CHErrorCode.WCL_TIMEOUT:
                    err = "WCL Timeout";
                    break;
                case (int)CHErrorCode.WCL_SERVICE_NOT_FOUND:
                    err = "WCL Service Not Found";
                    break;
                case (int)CHErrorCode.WCL_UNABLE_CONNECT:
                    err = "WCL Unable Connect";
                    break;
                case (int)CHErrorCode.WCL_CONNECTION_REJECTED:
                    err = "WCL Connection Rejected";
                    break;
                case (int)CHErrorCode.WCL_CONNECTION_TERMINATED:
                    err = "WCL Connection Terminated";
                    break;
                case (int)CHErrorCode.WCL_INVALID_DISCOVERY_TIME:
                    err = "WCL Invalid Discovery Time";
                    break;
                case (int)CHErrorCode.WCL_NO_AVAIL_LOCAL_RADIOS:
                    err = "WCL No Available Local Radios";
                    break;
                case (int)CHErrorCode.WCL_INVALID_ADDRESS:
                    err = "WCL Invalid Address";
                    break;
                case (int)CHErrorCode.WCL_EXCEPTION:
                    err = "WCL Occur Exception";
                    break;
                case (int)CHErrorCode.WCL_DISCOVERY_COMPLETED:
                    err = "WCL Discovery Completed";
                    break;
                case (int)CHErrorCode.WCL_STARTDISCOVERYTIMEOUT:
                    err = "WCL Start Discovery Timeout";
                    break;
                case (int)CHErrorCode.WCL_DISCOVERYTIMEOUT:
                    err = "WCL Discovery Timeout";
                    break;
                case (int)CHErrorCode.WCL_PORTALREADYCREATED:
                    err = "WCL Port Already Created";
                    break;
                case (int)CHErrorCode.WCL_PORTNOTCREATED:
                    err = "WCL Port Not Created";
                    break;
                case (int)CHErrorCode.WCL_PORTOPENING:
                    err = "WCL Port Opening";
                    break;
                case (int)CHErrorCode.WCL_PORTOPENED:
                    err = "WCL Port Opened";
                    break;
                case (int)CHErrorCode.WCL_PORTCLOSING:
                    err = "WCL Port Closing";
                    break;
                case (int)CHErrorCode.WCL_PORTCLOSED:
                    err = "WCL Port Closed";
                    break;
                case (int)CHErrorCode.WCL_OPENPORTTIMEOUT:
                    err = "WCL Open Port Timeout";
                    break;
                case (int)CHErrorCode.WCL_CLOSEPORTTIMEOUT:
                    err = "WCL Close Port Timeout";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_OPENED:
                    err = "RS232 Port Already Opened";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_UNABLE_OPEN_PORT:
                    err = "RS232 Port Open Fail";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_UNABLE_OPEN_PORT_HANDLE:
                    err = "RS232 Port Open Error";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_CLOSED:
                    err = "RS232 Port Close Fail";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_SET_BUFFER:
                    err = "RS232 Setup Buffer Fail";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_CREATE_EVENT:
                    err = "RS232 Create Event Fail";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_CREATE_READ_THREAD:
                    err = "RS232 Create Read Fail";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_CREATE_WRITE_THREAD:
                    err = "RS232 Create Write Fail";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_INVALID_PORT:
                    err = "RS232 Invalid Port ID";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_INVALID_DEVICETYPE:
                    err = "RS232 Invalid Device Type";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_CONNECTLOST:
                    err = "RS232 Connection Lost";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_OPENPORT_TIMEOUT:
                    err = "RS232 Open Port Timeout";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_CLOSE_TIMEOUT:
                    err = "RS232 Close Port Timeout";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_WRITE:
                    err = "RS232 Write Comm Data";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_POWEROFF:
                    err = "RS232 Power Off";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_DISCONNECTED:
                    err = "RS232 Port Already Disconnected";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_CONNECTING:
                    err = "RS232 Port Is Connecting";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_CONNECTED:
                    err = "RS232 Port Already Connected";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_DISCONNECTING:
                    err = "RS232 Port Is Disconnecting";
                    break;
                case (int)CHErrorCode.CH_SERIALPORT_NOT_CONNECTED:
                    err = "RS232 Port Is Not Connected";
                    break;
                case (int)CHErrorCode.SC_NIBP_ACTION_INVALID:
                    err = "Spotcheck Invalid NIBP Action";
                    break;
                case (int)CHErrorCode.SC_ECG_ACTION_INVALID:
                    err = "Spotcheck Invalid ECG Action";
                    break;
                case (int)CHErrorCode.SC_NIBATTMODE_VALUE_INVALID:
                    err = "Spotcheck Invalid NIBP Mode Value";
                    break;
                case (int)CHErrorCode.SC_ECGBITMODE_VALUE_INVALID:
                    err = "Spotcheck Invalid ECG Bit Value";
                    break;
                case (int)CHErrorCode.SC_DEVVERSION_QUERYING:
                    err = "Spotcheck Being Queried Version";
                    break;
                case (int)CHErrorCode.SC_DEVVERSION_QUERY_TIMEOUT:
                    err = "Spotcheck Query Version Timeout";
                    break;
                case (int)CHErrorCode.SC_NIBPMODE_QUERYING:
                    err = "Spotcheck Being Queried NIBP Mode";
                    break;
                case (int)CHErrorCode.SC_NIBPMODE_QUERY_TIMEOUT:
                    err = "Spotcheck Query NIBP Mode Timeout";
                    break;
                case (int)CHErrorCode.SC_NIBPMODE_SETTING:
                    err = "Spotcheck Being Set NIBP Mode";
                    break;
                case (int)CHErrorCode.SC_NIBPMODE_SET_TIMEOUT:
                    err = "Spotcheck Set NIBP Mode Timeout";
                    break;
                case (int)CHErrorCode.SC_NIBP_IS_STARTING:
                    err = "Spotcheck NIBP Is Starting";
                    break;
                case (int)CHErrorCode.SC_NIBP_ALREADY_STARTED:
                    err = "Spotcheck NIBP Already Started";
                    break;
                case (int)CHErrorCode.SC_NIBP_IS_CANCELLING:
                    err = "Spotcheck NIBP Ic Canceling";
                    break;
                case (int)CHErrorCode.SC_NIBP_ALREADY_CANCELED:
                    err = "Spotcheck NIBP Already Canceled";
                    break;
                case (int)CHErrorCode.SC_NIBP_START_TIMEOUT:
                    err = "Spotcheck Start NIBP Timeout";
                    break;
                case (int)CHErrorCode.SC_NIBP_CANCEL_TIMEOUT:
                    err = "Spotcheck Cancel NIBP Timeout";
                    break;
                case (int)CHErrorCode.SC_ECG_IS_STARTING:
                    err = "Spotcheck ECG Is Starting";
                    break;
                case (int)CHErrorCode.SC_ECG_ALREADY_STARTED:
                    err = "Spotcheck ECG Already Started";
                    break;
                case (int)CHErrorCode.SC_ECG_IS_CANCELLING:
                    err = "Spotcheck ECG Is Canceling";
                    break;
                case (int)CHErrorCode.SC_ECG_ALREADY_CANCELED:
                    err = "Spotcheck ECG Already Canceled";
                    break;
                case (int)CHErrorCode.SC_ECG_START_TIMEOUT:
                    err = "Spotcheck Start ECG Timeout";
                    break;
                case (int)CHErrorCode.SC_ECG_CANCEL_TIMEOUT:
                    err = "Spotcheck Cancel ECG Timeout";
                    break;
                case (int)CHErrorCode.SC_ECGBITMODE_SETTINT:
                    err = "Spotcheck Being Set ECG Bit";
                    break;
                case (int)CHErrorCode.SC_ECGBITMODE_SET_TIMEOUT:
                    err = "Spotcheck Set ECG Bit Timeout";
                    break;
                case (int)CHErrorCode.SC_ECGBITCHANGE_FAILED:
                    err = "Spotcheck Set ECG Bit Failed";
                    break;
                default:
                    err = "Unknown Code Received: " + errCode.ToString();
                    break;
            }
            return err;
        }

        /**************************************************************************
        *** Helper method to determine Array of Strings
        **************************************************************************/
        private string[] PtrToStringArray(IntPtr devs, int count)
        {
            // Reads count × 2 pointer slots from devs and turns each into an ANSI string; with a
            // zero pointer the result is an array of count × 2 nulls.
            string[] stringArray = new string[count * 2];

            if (devs != IntPtr.Zero)
            {
                for (int i = 0; i < count * 2; i++)
                {
                    IntPtr iPtr = Marshal.ReadIntPtr(devs, 4 * i);
                    stringArray[i] = Marshal.PtrToStringAnsi(iPtr);

                }
            }
            return stringArray;
        }

        /**************************************************************************
        *** Helper method to determine Wave Array
        **************************************************************************/
        private Wave[] PtrToWaveArray(IntPtr arr, int len)
        {
            // Walks len structures laid out back to back, one Wave size apart, marshalling each
            // into the result; with a zero pointer the array is returned as created.
            Wave[] data = new Wave[len];
            int size = Marshal.SizeOf(typeof(Wave));

            if (arr != IntPtr.Zero)
            {
                for (int i = 0; i < len; i++)
                {
                    IntPtr ins = new IntPtr((arr.ToInt64() + (i * size)));
                    data[i] = (Wave)Marshal.PtrToStructure(ins, typeof(Wave));
                }
            }
            return data;
        }
    }
}
