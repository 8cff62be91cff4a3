/*
 * Bridges bedside vitals devices to remote applications that talk to it over an encounter
 * connection (EC). The constructor loads settings, opens the connection with EC_MessageHandler as
 * its message callback, and starts a thread that checks the link every second and drops all
 * subscriptions when it goes down. Incoming messages pick the active device (ChangeVitalsDevice,
 * run on the dispatcher thread), add or remove subscribers, start Bluetooth or serial connections
 * and answer one-off data requests. While at least one subscriber exists, a read-cycle thread
 * polls GetVitalsData for every subscribed type about every 3 seconds, caches the results and
 * sends each subscriber a notification built by InitCRM. Shared subscriber and cache state is
 * guarded by two locks that are always taken in the order _subscribersLock, then _vitalsLock.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ZalsaNex;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows;
using ObleBex;
using RenviVex;
using System.Windows.Threading;

namespace GM_WAVitalsManager
{
    class VitalsManager
    {
        /// <summary>
        /// Public constant holding a USB vendor/product pattern in the Windows hardware-ID form.
        /// </summary>
        public const string SPOTCHECK_USB_VID_PID = "VID_067B&PID_2303";

        /// <summary>
        /// Created once in the constructor; every reply and notification leaves through its
        /// SendToRemote.
        /// </summary>
        EC_Connection _EC_Connection = null;
        /// <summary>
        /// Assigned only inside AlwaysConnectedToWASDK; nothing in this class sets it back to null.
        /// </summary>
        WA_Functions _waFunctions = null;
        /// <summary>
        /// Built, reset and nulled in ChangeVitalsDevice on the dispatcher thread; other threads
        /// read it, so ReadCycle copies it to a local before testing it.
        /// </summary>
        SC_Functions _scFunctions = null;
        /// <summary>
        /// Kept only when the VitalsRx object reports Bluetooth as available; otherwise it stays
        /// null.
        /// </summary>
        VitalsRx_Functions _rxFunctions = null;
        ConfigData _configData = null;
        ConfigManager _configManager = null;

        /// <summary>
        /// Changed only inside ChangeVitalsDevice; when setup of a new Bluetooth device fails it
        /// keeps its previous value.
        /// </summary>
        VitalsDevices m_selectedVitalsDevice = VitalsDevices.None;

        /// <summary>
        /// May be null; Log checks before calling it.
        /// </summary>
        Action<string> _logMethod = null;

        /// <summary>
        /// One entry per endpoint, holding the vitals types that endpoint asked for.
        /// </summary>
        Dictionary<ApplicationEndpoint, VitalsDataType[]> _subscribers;
        /// <summary>
        /// Latest reading per type written by ReadCycle; a null value means the last read did not
        /// succeed.
        /// </summary>
        Dictionary<VitalsDataType, VitalsData> _cachedVitals;
        /// <summary>
        /// Reference count of subscribers per type. Example: A subscribes to BloodPressure and
        /// Temperature, then B to BloodPressure, giving BloodPressure = 2 and Temperature = 1.
        /// </summary>
        Dictionary<VitalsDataType, int> _subbedVitalSet;
        /// <summary>
        /// Outer lock for subscriber changes; taken before _vitalsLock wherever both are held.
        /// </summary>
        object _subscribersLock;
        /// <summary>
        /// Guards the cache, the subscription counts and device reads during a read pass.
        /// </summary>
        object _vitalsLock;

        /// <summary>
        /// Read-cycle thread; a new one is created each time StartReadCycle runs while _isReading
        /// is false.
        /// </summary>
        Thread thReadCycle = null;
        /// <summary>
        /// Loop flag for ReadCycle, also tested inside its loops so a pass can end early.
        /// </summary>
        bool _stopReading = false;
        /// <summary>
        /// True from StartReadCycle until the ReadCycle thread leaves its loop; only that thread
        /// clears it.
        /// </summary>
        bool _isReading = false;
        /// <summary>
        /// Acts as an interruptible 3-second sleep for ReadCycle; StopReadCycle sets it to wake the
        /// thread at once.
        /// </summary>
        ManualResetEvent _sleepEvent;

        /// <summary>
        /// Runs AlwaysConnectedToWASDK while the Welch Allyn device is selected.
        /// </summary>
        Thread thWA = null;
        Thread thSC = null;
        /// <summary>
        /// ChangeVitalsDevice marshals all device switching onto this dispatcher, so switches never
        /// run at the same time.
        /// </summary>
        public Dispatcher deviceDispatcher;
        /// <summary>
        /// Endpoint that last selected a SpotCheck device; passed to SC_Functions and used for
        /// device-list and disconnect handling.
        /// </summary>
        ApplicationEndpoint scCallingEndpoint;
        /// <summary>
        /// Endpoint that last selected VitalsRx; passed to VitalsRx_Functions.
        /// </summary>
        ApplicationEndpoint rxCallingEndpoint;

        /// <summary>
        /// Written by the WA thread and by ChangeVitalsDevice; the value ResettingConnection tells
        /// the WA thread to reconnect without logging.
        /// </summary>
        volatile GM_WAStatusResult sdkStatus;

        /// <summary>
        /// Order matters: configuration must be loaded before the connection is built from its IP
        /// and port, and the message handler is attached before the keep-alive thread starts
        /// connecting.
        /// </summary>
        public VitalsManager(Action<string> logMethod, Dispatcher d)
        {
            _logMethod = logMethod;
            _subscribers = new Dictionary<ApplicationEndpoint, VitalsDataType[]>();
            _cachedVitals = new Dictionary<VitalsDataType, VitalsData>();
            _subbedVitalSet = new Dictionary<VitalsDataType, int>();
            _subscribersLock = new object();
            _vitalsLock = new object();
            _stopReading = false;
            _isReading = false;
            _sleepEvent = new ManualResetEvent(false);

            deviceDispatcher = d;

            // The name given here selects which configuration file ConfigManager works with.
            _configManager = new ConfigManager("GM_WAVitalsManager");
            LoadConfiguration();

            // EC_MessageHandler is called by the connection for each incoming message, so it can
            // run on a thread other than the dispatcher.
            _EC_Connection = new EC_Connection(_configData.EC_IP, _configData.EC_Port, EC_MessageHandler);
            // Background thread, so it does not keep the process alive on exit; it never returns
            // on its own.
            Thread thEC = new Thread(new ThreadStart(AlwaysConnectedToEncounterConnection)) { IsBackground = true };
            thEC.Start();

            // Subscribe and get-data requests are served only while LicensingHelper reports a
            // license; a licensed-apps response arriving later is passed to it in
            // EC_MessageHandler.
            LicensingHelper.Instance.CheckLicense(_EC_Connection);
        }


        /// <summary>
        /// Overwrites the first entry of the SpotCheck device list with a status text and sends the
        /// whole list to scCallingEndpoint; it needs _scFunctions to exist with a non-empty
        /// DevicesFound.
        /// </summary>
        void SendBluetoothNotAvailable()
        {
            Log("VitalsManager - Bluetooth Not Available");
            _scFunctions.DevicesFound[0] = "Bluetooth Not Available";
            SpotCheckDevicesListNotif spotCheck = new SpotCheckDevicesListNotif();
            spotCheck.Init(ApplicationEndpoint.GM_WAVitalsManager, scCallingEndpoint, _scFunctions.DevicesFound);
            byte[] respMsg = spotCheck.GetXml();
            _EC_Connection.SendToRemote(respMsg);
        }


        void Log(string message)
        {
            if (_logMethod != null)
                _logMethod(message);
        }


        /// <summary>
        /// Starts from a default ConfigData; on first run it writes the defaults, then reads the
        /// file back, so the values in use always come from the file when one can be created. If
        /// the write fails, the defaults stay in use.
        /// </summary>
        void LoadConfiguration()
        {
            _configData = new ConfigData();

            if (!_configManager.DoesConfigFileExist())
            {
                Log("VitalsManager.LoadConfiguration() - No config file. Making a new one.");
                _configManager.WriteConfigFile(_configData);
            }

            if (_configManager.DoesConfigFileExist())
            {
                Log("VitalsManager.LoadConfiguration() - Reading from config file");
                _configData = _configManager.ReadConfigFile();
            }
            else
            {
                Log("VitalsManager.LoadConfiguration() - Failed to create config file.");
            }

            Log(String.Format("VitalsManager.LoadConfiguration() EC-{0}:{1}, ReadInterval-{2}", _configData.EC_IP, _configData.EC_Port, _configData.ReadInterval));
        }


        /// <summary>
        /// Retries the connection once per second forever and logs only state changes. Example:
        /// connected, connected, down logs CONNECTED once and NOT CONNECTED once.
        /// </summary>
        void AlwaysConnectedToEncounterConnection()
        {
            bool _previouslyConnected = false;
            bool _isConnected;

            while (true)
            {
                _isConnected = _EC_Connection.ConnectToEncounterConnection();

                if (_isConnected != _previouslyConnected)
                {
                    _previouslyConnected = _isConnected;

                    if (_isConnected)
                    {
                        Log("VitalsManager - CONNECTED TO EC");
                    }
                    else
                    {
                        Log("VitalsManager - NOT CONNECTED TO EC");

                        // On a drop the read cycle is stopped and every subscription, count and
                        // cached reading is discarded, so remote applications must subscribe again
                        // after reconnecting; locks follow the usual outer-then-inner order.
                        lock (_subscribersLock)
                        {
                            StopReadCycle();

                            lock (_vitalsLock)
                            {
                                _subscribers.Clear();
                                _subbedVitalSet.Clear();
                                _cachedVitals.Clear();
                            }
                        }                        
                    }
                }

                Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// Three-state loop run once per second: create the WA object if missing, connect it to the
        /// SDK if not connected, otherwise watch whether a device is attached and force a reconnect
        /// after a long absence.
        /// </summary>
        void AlwaysConnectedToWASDK()
        {
            int iTimeout = 0;

            while (true)
            {
                if (_waFunctions == null)
                {
                    try
                    {
                        _waFunctions = new WA_Functions(Log);
                    }
                    catch (System.Exception)
                    {
                        // Construction failures are retried every pass, but the Fail status and
                        // log are set only from Unknown, so the message appears once per device
                        // selection.
                        if (sdkStatus == GM_WAStatusResult.Unknown)
                        {
                            sdkStatus = GM_WAStatusResult.Fail;
                            Log("VitalsManager - SDK NOT INSTALLED?!");
                        }
                    }
                }
                else if (!_waFunctions.IsConnectedToSDK())
                {
                    // False only on the first reconnect after a forced reset, so that
                    // reset-and-reconnect does not fill the log; the next ConnectToSDK result
                    // replaces the status, so later failures are logged again.
                    bool _power = sdkStatus != GM_WAStatusResult.ResettingConnection ? true : false;

                    if (_power)
                        Log("VitalsManager - Connecting to WA SDK...");

                    // Connects using the SDK configuration file named here.
                    sdkStatus = _waFunctions.ConnectToSDK("wasdkconfig.xml");

                    if (_power)
                    {
                        if (sdkStatus == GM_WAStatusResult.Success)
                        {
                            Log("VitalsManager - CONNECTED TO WA SDK");
                        }
                        else
                        {
                            Log("VitalsManager - NOT CONNECTED TO WA SDK - " + sdkStatus.ToString());
                        }
                    }
                }
                else if (_waFunctions.IsConnectedToSDK())
                {
                    // iTimeout counts absent-device time in 1000 steps matching the 1-second
                    // sleep. Example: absent on passes 1 to 5 raises it to 5000; on pass 6 the SDK
                    // is disconnected and marked ResettingConnection.
                    bool _isDevConnected = _waFunctions.IsDeviceConnected();

                    if (!_isDevConnected && iTimeout < 5000)
                    {
                        iTimeout += 1000;
                    }
                    else if (!_isDevConnected && iTimeout >= 5000)
                    {
                        // Disconnect errors are ignored, since the goal is only to force the next
                        // pass to reconnect.
                        try
                        {
                            _waFunctions.Disconnect();
                        }
                        catch
                        {
                            // exceptions are cool here...we're just trying to reset the device...complicated...
                        }
                        // iTimeout is not cleared here, so if the device is still absent after the
                        // reconnect, the next connected pass resets again straight away.
                        sdkStatus = GM_WAStatusResult.ResettingConnection;
                    }
                    else if (_isDevConnected)
                    {
                        // Any pass that sees the device clears the absence count.
                        iTimeout = 0;
                    }
                }

                Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// Runs synchronously on deviceDispatcher at Send priority; Invoke blocks the caller until
        /// done, so EC_MessageHandler sees the new _scFunctions or _rxFunctions right after the
        /// call. Nothing happens when dev is already selected; otherwise the old device is torn
        /// down and the new one set up.
        /// </summary>
        public void ChangeVitalsDevice(VitalsDevices dev)
        {
            deviceDispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                Log("VitalsManager - ChangeVitalsDevice called: " + dev.ToString());

                if (m_selectedVitalsDevice != dev)
                {
                    if (m_selectedVitalsDevice == VitalsDevices.WelchAllyn) // reset WA connection
                    {
                        if (thWA != null)
                        {
                            // Ends the WA polling thread; the WA object in _waFunctions itself is
                            // kept.
                            thWA.Abort();
                            thWA = null;
                        }

                    }
                    else if (m_selectedVitalsDevice == VitalsDevices.SpotCheckBT || m_selectedVitalsDevice == VitalsDevices.SpotCheckUSB) // reset SDK connection
                    {
                        // Reset under _vitalsLock because GetVitalsData, called with that lock
                        // held, uses _scFunctions.
                        lock (_vitalsLock)
                        {
                            _scFunctions.ResetAll();
                            _scFunctions = null;
                        }
                    }
                    else if (m_selectedVitalsDevice == VitalsDevices.VitalsRx)
                    {
                        _rxFunctions.ResetAll();
                        _rxFunctions = null;
                    }

                    // Status is reset to Unknown so that a failed WA construction is logged once
                    // for this selection.
                    if (dev == VitalsDevices.WelchAllyn)
                    {
                        m_selectedVitalsDevice = dev;
                        sdkStatus = GM_WAStatusResult.Unknown;
                        thWA = new Thread(new ThreadStart(AlwaysConnectedToWASDK)) { IsBackground = true };
                        thWA.Start();
                        m_selectedVitalsDevice = dev;
                    }
                    else if (dev == VitalsDevices.SpotCheckBT)
                    {
                        try
                        {
                            // SC_Functions receives scCallingEndpoint, which is why the message
                            // handler records the caller before calling this method.
                            _scFunctions = new SC_Functions(Log, dev, scCallingEndpoint, _EC_Connection);

                            // Without Bluetooth the object is dropped and the selection is not
                            // changed, even though the previous device was already torn down
                            // above.
                            if (!_scFunctions.IsBluetoothAvailable())
                            {
                                _scFunctions = null;
                            }
                            else
                            {
                                m_selectedVitalsDevice = dev;
                            }
                        }
                        catch (System.Exception)
                        {
                            // A constructor failure is recorded as Fail and the selection is left
                            // unchanged.
                            sdkStatus = GM_WAStatusResult.Fail;
                            Log("VitalsManager - SPOT CHECK NOT INSTALLED?!");
                        }
                    }
                    else if (dev == VitalsDevices.SpotCheckUSB)
                    {
                        try
                        {
                            _scFunctions = new SC_Functions(Log, dev, scCallingEndpoint, _EC_Connection);
                            m_selectedVitalsDevice = dev;
                        }
                        catch (System.Exception)
                        {
                            sdkStatus = GM_WAStatusResult.Fail;
                            Log("VitalsManager - SPOT CHECK NOT INSTALLED?!");
                        }
                    }
                    else if (dev == VitalsDevices.VitalsRx)
                    {
                        try
                        {
                            // Same pattern as SpotCheck Bluetooth: selected only when the object
                            // reports Bluetooth available.
                            _rxFunctions = new VitalsRx_Functions(Log, dev, rxCallingEndpoint, _EC_Connection);

                            if (!_rxFunctions.m_bBtAvailable)
                            {
                                _rxFunctions = null;
                            }
                            else
                            {
                                m_selectedVitalsDevice = dev;
                            }
                        }
                        catch (System.Exception)
                        {
                            sdkStatus = GM_WAStatusResult.Fail;
                            Log("VitalsManager - Bluetooth Not Available!!");
                        }
                    }
                    else
                    {
                        // None, and any other value, only records the selection.
                        m_selectedVitalsDevice = dev;
                    }

                    // Logs discovery for a SpotCheck object, pausing 100 ms on the dispatcher
                    // thread before reading its state; a nonzero SerialPort is reported as the COM
                    // port found.
                    if (_scFunctions != null)
                    {
                        Thread.Sleep(100);

                        if (dev == VitalsDevices.SpotCheckBT)
                        {
                            Log("VitalsManager - DISCOVERING Spot Check Bluetooth devices...");
                        }
                        else if (dev == VitalsDevices.SpotCheckUSB)
                        {
                            Log("VitalsManager - DISCOVERING Spot Check USB devices...");

                            if (_scFunctions.SerialPort != 0)
                            {
                                Log("VitalsManager - FOUND Spot Check USB device on COM Port " + _scFunctions.SerialPort);
                            }
                        }
                    }
                }
            }));
        }


        /// <summary>
        /// Acts only when SpotCheck Bluetooth is selected; any other selection just logs the
        /// attempt.
        /// </summary>
        void ConnectToDevice(string devAddress)
        {
            Log("ConnectToDevice - Attempting to connect to device: " + devAddress);
            if (m_selectedVitalsDevice == VitalsDevices.SpotCheckBT)
            {
                _scFunctions.BTConnect(devAddress);
            }
        }


        /// <summary>
        /// Dispatches on CommandId. The whole body sits in one try, so a failing request is logged
        /// and produces no reply rather than throwing back into the connection.
        /// </summary>
        void EC_MessageHandler(MessageHeaderData mhd, Byte[] msg)
        {
            try
            {
                // Subscribe: unlicensed requests get no reply at all. The response is addressed
                // back by swapping the endpoints and starts as Fail; it becomes Success only for a
                // non-empty type list that AddSubscriber accepts.
                if (mhd.CommandId == CapSureRemoteCmd.VitalsSubscribeReqCmd)
                {
                    if (LicensingHelper.Instance.IsLicensed())
                    {
                        VitalsSubscribeReq subReq = new VitalsSubscribeReq();
                        subReq.InitfromXml(msg, mhd);

                        VitalsSubscribeResp subResp = new VitalsSubscribeResp();
                        subResp.Init(subReq.DestinationEndpoint,
                            subReq.SourceEndpoint,
                            CapSureRemoteCmdResult.Fail);
                        if (subReq.vdTypes != null &&
                            subReq.vdTypes.Count > 0)
                        {
                            if (AddSubscriber(subReq.SourceEndpoint, subReq.vdTypes.ToArray()))
                            {
                                subResp.Init(subReq.DestinationEndpoint,
                                    subReq.SourceEndpoint,
                                    CapSureRemoteCmdResult.Success);
                            }
                        }

                        byte[] respBytes = subResp.GetXml();
                        _EC_Connection.SendToRemote(respBytes);
                    }
                    else
                    {
                        Log("EC_MessageHandler().VitalsSubscribeReqCmd - Not licensed.");
                    }
                }
                else if (mhd.CommandId == CapSureRemoteCmd.VitalsUnsubscribeReqCmd)
                {
                    VitalsUnsubscribeReq unSubReq = new VitalsUnsubscribeReq();
                    unSubReq.InitfromXml(msg, mhd);
                    VitalsUnsubscribeResp unSubResp = new VitalsUnsubscribeResp();
                    unSubResp.Init(unSubReq.DestinationEndpoint,
                        unSubReq.SourceEndpoint, CapSureRemoteCmdResult.Fail);
                    if (RemoveSubscriber(unSubReq.SourceEndpoint))
                    {
                        unSubResp.Init(unSubReq.DestinationEndpoint,
                            unSubReq.SourceEndpoint, CapSureRemoteCmdResult.Success);
                    }
                    byte[] respBytes = unSubResp.GetXml();
                    _EC_Connection.SendToRemote(respBytes);
                }
                else if (mhd.CommandId == CapSureRemoteCmd.GetVitalsDataReqCmd)
                {
                    if (LicensingHelper.Instance.IsLicensed())
                    {
                        GetVitalsDataReq gRqst = new GetVitalsDataReq();
                        gRqst.InitfromXml(msg, mhd);

                        VitalsDataNotif dataNotif = new VitalsDataNotif();
                        dataNotif.Init(gRqst.DestinationEndpoint, gRqst.SourceEndpoint);

                        if (gRqst.vdTypes != null &&
                        gRqst.vdTypes.Count > 0)
                        {
                            lock (_vitalsLock)
                            {
                                GM_WAStatusResult gsr;
                                foreach (VitalsDataType vdt in gRqst.vdTypes)
                                {
                                    VitalsData vd;
                                    if (_cachedVitals.TryGetValue(vdt, out vd) && vd != null)
                                    {
                                        InitCRM(vdt, vd, ref dataNotif);
                                    }
                                    else
                                    {
                                        gsr = GetVitalsData(vdt, out vd);
                                        if (gsr == GM_WAStatusResult.Success)
                                        {
                                            if (vd != null)
                                            {
                                                InitCRM(vdt, vd, ref dataNotif);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        byte[] respBytes = dataNotif.GetXml();
                        
                        Log("EC_MessageHandler.GetVitalsDataReqCmd:  Sending to browser --> " + respBytes.ToString());
                        
                        _EC_Connection.SendToRemote(respBytes);
                    }
                    else
                    {
                        Log("EC_MessageHandler().GetVitalsDataReqCmd - Not licensed.");
                    }
                }
                else if (mhd.CommandId == CapSureRemoteCmd.SetVitalsDeviceReqCmd)
                {
                    SetVitalsDeviceReq deviceReq = new SetVitalsDeviceReq();
                    deviceReq.InitfromXml(msg, mhd);

                    if (deviceReq.VitalsDevice == "SC")
                    {
                        Log("VitalsManager.EC_MessageHandler() - Changing vitals devivce to TotalVitals Bluetooth");
                        scCallingEndpoint = deviceReq.SourceEndpoint;
                        ChangeVitalsDevice(VitalsDevices.SpotCheckBT);

                        // Runs after the synchronous switch, so it acts on whichever SpotCheck
                        // object now exists, including one kept when the device did not change.
                        if (_scFunctions != null)
                        {
                            _scFunctions.ResetValues();
                        }
                    }
                    else if (deviceReq.VitalsDevice == "WA")
                    {
                        Log("VitalsManager.EC_MessageHandler() - Changing vitals devivce to Welch Allyn");
                        ChangeVitalsDevice(VitalsDevices.WelchAllyn);
                    }
                    else if (deviceReq.VitalsDevice == "SCUSB")
                    {
                        Log("VitalsManager.EC_MessageHandler() - Changing vitals devivce to TotalVitals USB");
                        scCallingEndpoint = deviceReq.SourceEndpoint;
                        ChangeVitalsDevice(VitalsDevices.SpotCheckUSB);

                        if (_scFunctions != null)
                        {
                            _scFunctions.ResetValues();
                        }
                        
                    }
                    else if (deviceReq.VitalsDevice == "RX")
                    {
                        Log("VitalsManager.EC_MessageHandler() - Changing vitals devivce to VitalsRx");
                        rxCallingEndpoint = deviceReq.SourceEndpoint;
                        ChangeVitalsDevice(VitalsDevices.VitalsRx);

                        // Discovery starts only if the VitalsRx object survived setup.
                        if (_rxFunctions != null)
                        {
                            _rxFunctions.StartDiscovery();
                        }
                    }
                    else if (deviceReq.VitalsDevice == "NONE")
                    {
                        Log("VitalsManager.EC_MessageHandler() - Changing vitals devivce to None");
                        ChangeVitalsDevice(VitalsDevices.None);
                    }
                }
                else if (mhd.CommandId == CapSureRemoteCmd.ConnectToBTVitalsDeviceReqCmd)
                {
                    try
                    {
                        ConnectToBTVitalsDeviceReq btConnectReq = new ConnectToBTVitalsDeviceReq();
                        btConnectReq.InitfromXml(msg, mhd);

                        if (m_selectedVitalsDevice == VitalsDevices.VitalsRx)
                        {
                            Log("VitalsManager.EC_MessageHandler() - Attempt to connect to VitalsRx");
                            _rxFunctions.ConnectToVitalsRx(btConnectReq.DeviceAddress);
                        }
                        else
                        {
                            Log("VitalsManager.EC_MessageHandler() - Attempt to connect to TotalVitals");
                            if (m_selectedVitalsDevice == VitalsDevices.SpotCheckUSB)
                            {
                                _scFunctions.SPConnect();
                            }
                            else
                            {
                                _scFunctions.BTConnect(btConnectReq.DeviceAddress);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log("VitalsManager.EC_MessageHandler() - Exception:  " + ex.Message + "   :   " + ex.StackTrace); 
                    }
                    // Values are cleared after every connect attempt, whether it succeeded or not.
                    if (_scFunctions != null)
                    {
                        _scFunctions.ResetValues();
                    }
                }
                else if (mhd.CommandId == CapSureRemoteCmd.BTVitalsDeviceDisconnectReqCmd)
                {
                    Log("VitalsManager.EC_MessageHandler() - Bluetooth device disconnect requested from " + mhd.SourceEndpoint);
                    // Removing the SpotCheck caller's subscription may stop the read cycle when it
                    // was the last one, before the Bluetooth link is dropped.
                    if (m_selectedVitalsDevice == VitalsDevices.SpotCheckBT)
                    {
                        RemoveSubscriber(scCallingEndpoint);
                        _scFunctions.BTDisconnect();
                    }
                    else if (m_selectedVitalsDevice == VitalsDevices.VitalsRx)
                    {
                        _rxFunctions.BTDisconnect();
                    }
                }
                else if (mhd.CommandId == CapSureRemoteCmd.QueryForLicensedAppsRespCmd)
                {
                    QueryForLicensedAppsResp resp = new QueryForLicensedAppsResp();
                    resp.InitfromXml(msg, mhd);
                    LicensingHelper.Instance.ProcessQueryForLicensedAppsResp(resp);
                }
                else if (mhd.CommandId == CapSureRemoteCmd.VitalsRxGetDataForUserReqCmd)
                {
                    Log("VitalsManager.EC_MessageHandler() - Request to get VitalsRx data from " + mhd.SourceEndpoint);

                    VitalsRxGetDataForUserReq rxDataReq = new VitalsRxGetDataForUserReq();
                    rxDataReq.InitfromXml(msg, mhd);

                    // Passes the requested users and type to the VitalsRx object; this handler
                    // sends no reply itself.
                    _rxFunctions.ReadVitalsRxData(rxDataReq.UserList, rxDataReq.type);
                }
                else
                {
                    // VitalsDataNotif messages are ignored silently, since this class sends them
                    // itself.
                    if (mhd.CommandId != CapSureRemoteCmd.VitalsDataNotifCmd) // ignore the reading notif -- we respond with it.
                    Log("VitalsManager.EC_MessageHandler() - Unhandled message type: " + mhd.CommandId);
                }
            }
            catch (Exception e)
            {
                Log("VitalsManager.EC_MessageHandler() threw exception:" + e.Message + ";" + e.StackTrace);
            }
        }


        /// <summary>
        /// Does nothing while a cycle is already marked as running. The event is reset before the
        /// thread starts, so its first wait really sleeps.
        /// </summary>
        void StartReadCycle()
        {
            if (!_isReading)
            {
                Log("STARTING READ CYCLE");
                _isReading = true;
                _stopReading = false;
                _sleepEvent.Reset();
                thReadCycle = new Thread(new ThreadStart(ReadCycle));
                thReadCycle.Name = "Read Cycle";
                thReadCycle.IsBackground = true;
                thReadCycle.Start();
            }
        }


        /// <summary>
        /// Sets the flag and the event so ReadCycle wakes and exits, then waits up to 5 s. Callers
        /// hold only _subscribersLock, so the thread can still take _vitalsLock to finish its pass.
        /// After a timeout the method goes on, and _isReading stays true until the old thread ends,
        /// so StartReadCycle will not start another meanwhile.
        /// </summary>
        void StopReadCycle()
        {
            if (_isReading)
            {
                Log("STOPPING READ CYCLE");
                _stopReading = true;
                _sleepEvent.Set();
                if (thReadCycle != null && thReadCycle.IsAlive)
                {
                    if (!thReadCycle.Join(5000))
                    {
                        // This happens all the time...
                        Log("JOIN TIMED OUT!!!!!");
                    }
                }

                // Cleared so that a later one-off request does not receive readings from a stopped
                // cycle.
                _cachedVitals.Clear();
                
                if (_scFunctions != null)
                {
                    _scFunctions.ResetValues();
                }
            }
        }


        /// <summary>
        /// Registers an endpoint under both locks, raises the count for each requested type and
        /// starts the read cycle on success; returns false only when Add throws.
        /// </summary>
        bool AddSubscriber(ApplicationEndpoint endpoint, VitalsDataType[] types)
        {
            bool result = false;
            lock (_subscribersLock)
            {
                lock (_vitalsLock)
                {
                    // Removing first means a repeat subscription replaces the stored type array
                    // instead of making Add throw.
                    _subscribers.Remove(endpoint);
                    try
                    {
                        _subscribers.Add(endpoint, types);

                        // save a list of vitals being read, so polling methods can stop when something is unsubscribed
                        foreach (VitalsDataType type in types)
                        {
                            if (_subbedVitalSet.ContainsKey(type))
                            {
                                _subbedVitalSet[type] = _subbedVitalSet[type] + 1;
                            }
                            else
                            {
                                _subbedVitalSet.Add(type, 1);
                            }
                        }
                        Log("ADDED SUBSCRIBER - " + endpoint);
                        result = true;
                    }
                    catch (Exception)
                    {
                        // already added.
                    }
                }
                if (result)
                {
                    // Started while still holding _subscribersLock but after releasing
                    // _vitalsLock.
                    StartReadCycle();
                }
            }

            return result;
        }


        /// <summary>
        /// Lowers the count for each of the endpoint's types and drops a type and its cached value
        /// when the count reaches zero. Continuing the earlier example: removing B makes
        /// BloodPressure 1; then removing A drops both types. Returns false for an unknown
        /// endpoint.
        /// </summary>
        bool RemoveSubscriber(ApplicationEndpoint endpoint)
        {
            bool result = false;
            lock (_subscribersLock)
            {
                bool stopReadCycle = false;
                lock (_vitalsLock)
                {                    
                    VitalsDataType[] types;
                    if (_subscribers.TryGetValue(endpoint, out types))
                    {
                        if (types != null)
                        {
                            foreach (VitalsDataType type in types)
                            {
                                // remove this from the read cycle dictionary (decrement count for this type if it's in the dict)
                                if (_subbedVitalSet.ContainsKey(type))
                                {
                                    _subbedVitalSet[type] = _subbedVitalSet[type] - 1;

                                    if (_subbedVitalSet[type] == 0)
                                    {
                                        _subbedVitalSet.Remove(type);
                                        _cachedVitals.Remove(type);
                                    }
                                }
                            }
                        }
                    }
                    result = _subscribers.Remove(endpoint);
                    if (result)
                    {
                        Log("REMOVED SUBSCRIBER - " + endpoint);

                        // Only removing the last subscriber stops the cycle, and that happens
                        // after _vitalsLock is released so the reading thread can finish its pass
                        // while StopReadCycle waits.
                        stopReadCycle = result && _subscribers.Count == 0;
                    }
                }
                if (stopReadCycle)
                {
                    StopReadCycle();
                }
            }
            return result;
        }


        /// <summary>
        /// Each pass reads only if a WA object exists or the SpotCheck serial port is connected;
        /// the 3-second wait runs either way. Under _vitalsLock it reads every subscribed type
        /// once, then sends each subscriber one notification built from the cache.
        /// </summary>
        void ReadCycle()
        {
            while (!_stopReading)
            {
                // Local copy, because ChangeVitalsDevice can null the field between the null check
                // and the call.
                SC_Functions sc = _scFunctions;
                if (_waFunctions != null || (sc != null && sc.IsSerialPortConnected()))
                {
                    lock (_vitalsLock)
                    {
                        try
                        {
                            // read and cache all types for all subscribers in a batch
                            foreach (KeyValuePair<VitalsDataType, int> kvp in _subbedVitalSet) // kvp.Value will be > 0
                            {
                                if (_stopReading)
                                {
                                    break;
                                }
                                VitalsDataType type = kvp.Key;
                                VitalsData data;
                                // A non-Success result is stored as null, so subscribers are not
                                // sent placeholder readings.
                                GM_WAStatusResult gsr = GetVitalsData(type, out data);
                                if (gsr != GM_WAStatusResult.Success)
                                {
                                    data = null;
                                }
                                if (_cachedVitals.ContainsKey(type))
                                {
                                    _cachedVitals[type] = data;
                                }
                                else
                                {
                                    _cachedVitals.Add(type, data);
                                }
                            }

                            // send notifs for all subscribers
                            foreach (KeyValuePair<ApplicationEndpoint, VitalsDataType[]> kvp in _subscribers)
                            {
                                if (_stopReading)
                                {
                                    break;
                                }

                                VitalsDataNotif dataNotif = new VitalsDataNotif();
                                // Every subscriber gets a notification marked Success each pass,
                                // even when none of its types have data.
                                dataNotif.Init(ApplicationEndpoint.GM_WAVitalsManager, kvp.Key, CapSureRemoteCmdResult.Success);

                                foreach (VitalsDataType type in kvp.Value)
                                {
                                    if (_stopReading)
                                    {
                                        break;
                                    }

                                    VitalsData data;
                                    _cachedVitals.TryGetValue(type, out data);
                                    if (data != null)
                                    {
                                        InitCRM(type, data, ref dataNotif);
                                    }
                                }

                                byte[] respBytes = dataNotif.GetXml();
                                _EC_Connection.SendToRemote(respBytes);
                            }
                        }
                        catch (Exception e)
                        {
                            Log("VitalsManager.ReadCycle() threw exception: " + e.Message + ";" + e.StackTrace);
                        }
                    }
                }

                // Returns early when StopReadCycle sets the event; otherwise the loop repeats
                // about every 3 seconds.
                _sleepEvent.WaitOne(3000);
            }

            // Cleared only here, after the loop ends, which lets StartReadCycle create a fresh
            // thread.
            _isReading = false;
        }


        /// <summary>
        /// Chooses a source by type: BloodPressure, Temperature and SPO2 use SpotCheck whenever
        /// that object exists and WA only otherwise; BMI, Height, Weight and Pain use only WA;
        /// Glucose and ECG use only SpotCheck. With no usable source it returns Unknown with an
        /// empty data object; an unrecognised type returns Fail with vd null.
        /// </summary>
        GM_WAStatusResult GetVitalsData(VitalsDataType vdt, out VitalsData vd)
        {
            vd = null;
            GM_WAStatusResult result = GM_WAStatusResult.Fail;

            switch (vdt)
            {
                case VitalsDataType.BloodPressure:
                    // An existing SpotCheck object with a disconnected serial port yields Unknown
                    // and does not fall back to WA.
                    if (_scFunctions != null)
                    {
                        BloodPressureData _bpd;
                        if (_scFunctions.IsSerialPortConnected())
                        {
                            result = _scFunctions.GetBloodPressureData(out _bpd);
                        }
                        else
                        {
                            _bpd = new BloodPressureData();
                            result = GM_WAStatusResult.Unknown;
                        }
                        vd = _bpd;
                    }
                    else if (_waFunctions != null)
                    {
                        BloodPressureData bpd;
                        result = _waFunctions.GetBloodPressureData(out bpd);

                        vd = bpd;
                    }
                    else
                    {
                        vd = new BloodPressureData();
                        result = GM_WAStatusResult.Unknown;
                    }
                    break;
                case VitalsDataType.Temperature:
                    if (_scFunctions != null)
                    {
                        TemperatureData _td;
                        if (_scFunctions.IsSerialPortConnected())
                        {
                            result = _scFunctions.GetTemperatureData(out _td);
                        }
                        else
                        {
                            _td = new TemperatureData();
                            result = GM_WAStatusResult.Unknown;
                        }
                        vd = _td;
                    }
                    else if (_waFunctions != null)
                    {
                        TemperatureData td;
                        result = _waFunctions.GetTemperatureData(out td);

                        vd = td;
                    }
                    else
                    {
                        vd = new TemperatureData();
                        result = GM_WAStatusResult.Unknown;
                    }
                    break;
                case VitalsDataType.SPO2:
                    if (_scFunctions != null)
                    {
                        SpO2Data _sd;
                        if (_scFunctions.IsSerialPortConnected())
                        {
                            result = _scFunctions.GetSpO2Data(out _sd);
                        }
                        else
                        {
                            _sd = new SpO2Data();
                            result = GM_WAStatusResult.Unknown;
                        }
                        vd = _sd;
                    }
                    else if (_waFunctions != null)
                    {
                        SpO2Data sd;
                        result = _waFunctions.GetSpO2Data(out sd);

                        vd = sd;
                    }
                    else
                    {
                        vd = new SpO2Data();
                        result = GM_WAStatusResult.Unknown;
                    }
                    break;
                case VitalsDataType.BMI:
                    if (_waFunctions != null)
                    {
                        BMIData bmid;
                        result = _waFunctions.GetBMIData(out bmid);

                        vd = bmid;
                    }
                    else
                    {
                        BMIData _bmid = new BMIData();
                        result = GM_WAStatusResult.Unknown;
                        vd = _bmid;
                    }
                    break;
                case VitalsDataType.Height:
                    if (_waFunctions != null)
                    {
                        HeightData hd;
                        result = _waFunctions.GetHeightData(out hd);
                        vd = hd;
                    }
                    else
                    {
                        HeightData _hd = new HeightData();
                        result = GM_WAStatusResult.Unknown;
                        vd = _hd;
                    }
                    break;
                case VitalsDataType.Weight:
                    if (_waFunctions != null)
                    {
                        WeightData wd;
                        result = _waFunctions.GetWeightData(out wd);
                        vd = wd;
                    }
                    else
                    {
                        WeightData _wd = new WeightData();
                        result = GM_WAStatusResult.Unknown;
                        vd = _wd;
                    }
                    break;
                case VitalsDataType.Pain:
                    if (_waFunctions != null)
                    {
                        PainData pd;
                        result = _waFunctions.GetPainData(out pd);
                        vd = pd;
                    }
                    else
                    {
                        PainData _pd = new PainData();
                        result = GM_WAStatusResult.Unknown;
                        vd = _pd;
                    }
                    break;
                case VitalsDataType.Glucose:
                    if (_scFunctions != null)
                    {
                        if (_scFunctions.IsSerialPortConnected())
                        {
                            GlucoseData gd;
                            result = _scFunctions.GetGlucoseData(out gd);
                            vd = gd;
                        }
                        else
                        {
                            GlucoseData _gd;
                            result = GM_WAStatusResult.Unknown;
                            vd = _gd = new GlucoseData();
                        }
                    }
                    else
                    {
                        GlucoseData _gd;
                        result = GM_WAStatusResult.Unknown;
                        vd = _gd = new GlucoseData();
                    }
                    break;
                case VitalsDataType.ECG:
                    if (_scFunctions != null)
                    {
                        if (_scFunctions.IsSerialPortConnected())
                        {
                            EcgData ed;
                            result = _scFunctions.GetECGData(out ed);
                            vd = ed;
                        }
                        else
                        {
                            EcgData _ed;
                            result = GM_WAStatusResult.Unknown;
                            vd = _ed = new EcgData();
                        }
                    }
                    else
                    {
                        EcgData _ed;
                        result = GM_WAStatusResult.Unknown;
                        vd = _ed = new EcgData();
                    }
                    break;
                default:
                    Log("VitalsManager.GetVitalsData() unknown VDT: " + vdt);
                    break;
            }

            return result;
        }


        /// <summary>
        /// Adds one reading to the notification. Each cast relies on vd being the data class
        /// GetVitalsData produces for the same type. Temperature is added only when Fahrenheit is
        /// above zero and Glucose only when the level is above zero, so zero readings are left out;
        /// ECG adds nothing.
        /// </summary>
        void InitCRM(VitalsDataType vdt, VitalsData vd, ref VitalsDataNotif dataNotif)
        {
            switch (vdt)
            {
                case VitalsDataType.BloodPressure:
                    BloodPressureData bpd = (BloodPressureData)vd;
                    dataNotif.Init_BloodPressure(bpd.Diastolic, bpd.HR, bpd.MAP, bpd.Systolic);
                    break;
                case VitalsDataType.Temperature:
                    TemperatureData td = (TemperatureData)vd;
                    if (td.Temperature_F > 0d)
                    {
                        dataNotif.Init_Temperature(td.Temperature_K, td.Temperature_F, td.Temperature_C);
                    }
                    break;
                case VitalsDataType.SPO2:
                    SpO2Data sd = (SpO2Data)vd;
                    dataNotif.Init_SPO2(sd.HR, sd.Sat, sd.Enabled);
                    break;
                case VitalsDataType.BMI:
                    BMIData bmid = (BMIData)vd;
                    dataNotif.Init_BMI(bmid.BodyMassIndex, bmid.HEIGHT, bmid.WEIGHT, bmid.Enabled);
                    break;
                case VitalsDataType.Height:
                    HeightData hd = (HeightData)vd;
                    dataNotif.Init_Height(hd.Height_mm, hd.Height_in, hd.Enabled, hd.HeightDefault, hd.ManualHeight);
                    break;
                case VitalsDataType.Weight:
                    WeightData wd = (WeightData)vd;
                    dataNotif.Init_Weight(wd.Stabilization, wd.Weight_KG, wd.Weight_LB, wd.Enabled, wd.WeightDefault, wd.ManualWeight);
                    break;
                case VitalsDataType.Pain:
                    PainData pd = (PainData)vd;
                    dataNotif.Init_Pain(pd.PainIndex, pd.Enabled);
                    break;
                case VitalsDataType.Glucose:
                    GlucoseData gd = (GlucoseData)vd;
                    if(gd.GlucoseLevel > 0)
                    {
                        dataNotif.Init_Glucose((float)gd.GlucoseLevel, gd.GlucoseUnits, gd.GlucoseResults, gd.Enabled);
                    }
                    break;
                case VitalsDataType.ECG:
                    // Not currently used...
                    break;
            }
        }

        /// <summary>
        /// Turns a native array of string pointers into managed strings, two per device (name, then
        /// address). Entries are read at 4-byte steps: for count 2, offsets 0, 4, 8 and 12. A zero
        /// pointer gives an array of 2 × count nulls.
        /// </summary>
        string[] PtrToStringArray(IntPtr devs, int count)
        {
            // Each Spot Check device has two strings: the device name and the address
            string[] secResult = new string[count * 2];
            if (devs != IntPtr.Zero)
            {
                for (int i = 0; i < (count * 2); i++)
                {
                    IntPtr ptr = Marshal.ReadIntPtr(devs, i * 4);
                    secResult[i] = Marshal.PtrToStringAnsi(ptr);
                }
            }

            return secResult;
        }

        /// <summary>
        /// Copies len structures laid out back to back in native memory, each Marshal.SizeOf(Wave)
        /// bytes. Example: size 8 puts entry 2 at offset 16. A zero pointer gives an array of len
        /// default entries.
        /// </summary>
        Wave[] PtrToWaveArray(IntPtr arr, int len)
        {
            Wave[] secResult = new Wave[len];
            int size = Marshal.SizeOf(typeof(Wave));
            if (arr != IntPtr.Zero)
            {
                for (int i = 0; i < (len); i++)
                {
                    // The address is computed in 64-bit arithmetic and then wrapped in a new
                    // IntPtr.
                    IntPtr temp = new IntPtr(arr.ToInt64() + (i * size)); 
                    secResult[i] = (Wave)Marshal.PtrToStructure(temp, typeof(Wave));
                }
            }

            return secResult;
        }
    }
}
