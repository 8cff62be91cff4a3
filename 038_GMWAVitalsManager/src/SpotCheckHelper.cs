using System;
using System.Runtime.InteropServices;

namespace GM_WAVitalsManager
{
    /// <summary>
    /// Managed declarations for the native spot-check library: status and error codes, the exported
    /// calls, and the callback shapes it invokes with readings.
    /// </summary>
    public class SpotCheckHelper
    {
        #region Declarations

        /// <summary>
        /// Every DllImport below resolves this file name through the normal DLL search path, so
        /// renaming the constant moves all native bindings at once.
        /// </summary>
        public const string Dllirectory = "CreativeHealthSDK.dll";

        /// <summary>
        /// Passed to SerialPortOperationOpen to choose the device protocol; other device types are
        /// rejected with CHSDK_ERR_RS232_INVALID_DEVICE_TYPE.
        /// </summary>
        public const int CHSDK_DEVICE_TYPE_PC_300SNT = 5020;  // PC-300SNT-A4 device type

        public const int CHSDK_STA_BTH_DISC_IDLE = 5200;  // Discovery module idle status.
        public const int CHSDK_STA_BTH_DISC_SCANNING = 5202;  // Discovery module scanning status.
        public const int CHSDK_STA_BTH_DISC_ERROR = 5204;  // Discovery module error status.
        public const int CHSDK_STA_BTH_PORT_IDLE = 5210;  // Virtual port idle status. According status value you can know the virtual port has been created or not.
        public const int CHSDK_STA_BTH_PORT_CONNECTING = 5212;  // Virtual port connecting status. When you call ::BluetoothVirtualPortConnect function return, the virtual port status is set to CHSDK_STA_BTH_PORT_CONNECTING.
        public const int CHSDK_STA_BTH_PORT_CONNECTED = 5214;  // Virtual port connected status. When the OnOpenPortCompleted callback function return, the virtual port status is set to CHSDK_STA_BTH_PORT_CONNECTED.
        public const int CHSDK_STA_BTH_PORT_DISCONNECTING = 5216;  // Virtual port disconnecting status. When you call ::BluetoothVirtualPortDisconnect function return, the virtual port status is set to CHSDK_STA_BTH_PORT_DISCONNECTING.
        public const int CHSDK_STA_BTH_PORT_ERROR = 5218;  // Virtual port error status.
        public const int CHSDK_STA_COM_CONN_IDLE = 5220;  // The serial port connection idle status.
        public const int CHSDK_STA_COM_CONN_CONNECTING = 5222;  // The serial port connection opening status. When you call the CreativeHealthOpen function return CHSDK_ERR_SUCCESS then status set the CHSDK_STA_COM_CONN_CONNECTING.
        public const int CHSDK_STA_COM_CONN_CONNECTED = 5224;  // The serial port connection opened status. When the callback function OnOpenSerialPort is return CHSDK_ERR_SUCCESS then status set the CHSDK_STA_COM_CONN_CONNECTED.
        public const int CHSDK_STA_COM_CONN_DISCONNECTING = 5226;  // The serial port connection closing status. When you call ::SerialPortOperationDisconnect function then status set the CHSDK_STA_COM_CONN_DISCONNECTING.

        public const int CHSDK_STA_MODULE_IDLE = 5230;  // The inspection module idle status.
        public const int CHSDK_STA_MODULE_STARTING = 5232;  // The inspection module starting status.
        public const int CHSDK_STA_MODULE_MEASURING = 5234;  // The inspection module measuring status.
        public const int CHSDK_STA_MODULE_CANCELING = 5236;  // The inspection module canceling status.

        public const int CHSDK_PULSE_FLAG_YES = 5300;  // SpO2 pulse flag YES
        public const int CHSDK_PULSE_FLAG_NO = 5302;  // Spo2 pulse flag NO

        public const int CHSDK_SPO2_MODE_ADULT = 5400;  // SpO2 adult mode
        public const int CHSDK_SPO2_MODE_NEONATE = 5402;  // SpO2 neonate mode
        public const int CHSDK_SPO2_MODE_ANIMAL = 5404;  // SpO2 animal mode
        public const int CHSDK_SPO2_PROBE_ON = 5418;  // SpO2 probe on
        public const int CHSDK_SPO2_PROBE_OFF = 5420;  // SpO2 probe off

        public const int CHSDK_NIBP_MODE_ADULT = 5500;  // NIBP measure adult mode
        public const int CHSDK_NIBP_MODE_NEONATE = 5502;  // NIBP measure neonate mode
        public const int CHSDK_NIBP_MODE_CHILD = 5504;  // NIBP measure child mode
        public const int CHSDK_NIBP_MODE_UNKNOW = 5506;  // NIBP measure unknow mode
        public const int CHSDK_NIBP_E_SUCCESS = 5510;

        public const int CHSDK_NIBP_E_CUFF_NOT_WRAPPED = 5511;  // Cuff not be wrapped correctly

        public const int CHSDK_NIBP_E_OVERPRESSURE_PROTECTION = 5512;  // Overpressure protection
        public const int CHSDK_NIBP_E_NO_VALID_PULSE = 5513;  // No valid pulse-wave signal detected
        public const int CHSDK_NIBP_E_EXCESSIVE_MOTION = 5514;  // Excessive motion were detected
        public const int CHSDK_NIBP_E_RESULT_FAULT = 5515;  // Result exceed the measurement range
        public const int CHSDK_NIBP_E_AIR_LEAKAGE = 5516;  // Cuff leakage
        public const int CHSDK_NIBP_E_SELF_TEST_FAIL = 5517;  // Self test fail
        public const int CHSDK_NIBP_E_PNEUMATIC_SYSTEM_FAULT = 5518;  // Inflation error
        public const int CHSDK_NIBP_E_SIGNAL_SATURATION = 5519;  // Signal saturation
        public const int CHSDK_NIBP_E_AIR_LEAKAGE_IN_SYSTEM = 5520;  // Cuff leakage in the system
        public const int CHSDK_NIBP_E_HADWARE_FAULT = 5521;  // Hardware error detected
        public const int CHSDK_NIBP_E_MEAUREMENT_TIMEOUT = 5522;  // Measurement timeout

        public const int CHSDK_NIBP_GRADE_OPTIMAL = 5530;  // NIBP grad optimal
        public const int CHSDK_NIBP_GRADE_NORMAL = 5531;  // NIBP grad normal
        public const int CHSDK_NIBP_GRADE_HIGH_NORMAL = 5532;  // NIBP grade high normal
        public const int CHSDK_NIBP_GRADE_ONE_HYPERTENSION = 5533;  // NIBP grade one hypertension
        public const int CHSDK_NIBP_GRADE_TWO_HYPERTENSION = 5534;  // NIBP grade two hyupertension
        public const int CHSDK_NIBP_GRADE_THREE_HYPERTENSION = 5535;  // NIBP grade three hypertension

        public const int CHSDK_NIBP_ACTION_START = 5540;  // Start measure NIBP
        public const int CHSDK_NIBP_ACTION_CANCEL = 5541;  // Cacel measure NIBP

        public const int CHSDK_NIBP_HEARTBEAT_YES = 5542;  // NIBP heart beat YES
        public const int CHSDK_NIBP_HEARTBEAT_NO = 5543;  // NIBP heart beat NO

        public const int CHSDK_NIBP_HEART_RATE_NORMAL = 5544;  // NIBP heart rate normal(Two times or more pulse, consistent or inconsistent)
        public const int CHSDK_NIBP_HEART_RATE_ARRHYTHMIA = 5545;  // NIBP heart rate arrhythmia(Only one pulse or two pulses which amplitude is not less than 20mmHg, but result in inconsistent)

        public const int CHSDK_TEMP_RESULT_NORMAL = 5600;  // normal temperature
        public const int CHSDK_TEMP_RESULT_LOW = 5602;  // temperaure is low
        public const int CHSDK_TEMP_RESULT_HIGH = 5604;  // temperature is high

        public const int CHSDK_GLU_RESULT_NORMAL = 5650;  // normal glucose
        public const int CHSDK_GLU_RESULT_LOW = 5652;  // the result is low
        public const int CHSDK_GLU_RESULT_HIGH = 5654;  // the result is high

        public const int CHSDK_GLU_UNIT_MMOL_L = 5660; // glucose unit mmol/L
        public const int CHSDK_GLU_UNIT_MG_DL = 5662; // glucose unit mg/dL

        public const int CHSDK_ECG_RESULT_NORMAL = 5730;  // Normal
        public const int CHSDK_ECG_RESULT_A_LITTLE_FAST = 5731;  // A little fast
        public const int CHSDK_ECG_RESULT_FAST = 5732;  // Fast
        public const int CHSDK_ECG_RESULT_SHORT_RUN_OF_FAST = 5733;  // Short run of fast
        public const int CHSDK_ECG_RESULT_A_LITTLE_SLOW = 5734;  // A little slow
        public const int CHSDK_ECG_RESULT_SLOW = 5735;  // Slow
        public const int CHSDK_ECG_RESULT_SHORT = 5736;  // Short
        public const int CHSDK_ECG_RESULT_IRREGULAR = 5737;  // Irregular
        public const int CHSDK_ECG_RESULT_FAST_WITH_SHORT = 5738;  // Fast wit short
        public const int CHSDK_ECG_RESULT_SLOW_WITH_SHORT = 5739;  // Slow with short
        public const int CHSDK_ECG_RESULT_SLOW_WITH_IRREGULAR = 5740;  // Slow with irregular
        public const int CHSDK_ECG_RESULT_WAVEFORM_WANDER = 5741;  // Wave feom wander
        public const int CHSDK_ECG_RESULT_FAST_WITH_WAVE_WANDER = 5742;  // Fast with wave wander
        public const int CHSDK_ECG_RESULT_SLOW_WITH_WAVE_WANDER = 5743;  // Slow with wave wander
        public const int CHSDK_ECG_RESULT_SHORT_WITH_WAVE_WANDER = 5744;  // Short with wave wander
        public const int CHSDK_ECG_RESULT_IRREGULAR_WITH_WAVE_WANDER = 5745;  // Irregular with wave wander
        public const int CHSDK_ECG_RESULT_POOR_SIGNAL = 5746;  // Poor signal

        public const int CHSDK_ECG_DATA_BIT_8 = 5748;  // 8bit data mode
        public const int CHSDK_ECG_DATA_BIT_12 = 5749;  // 12bit data mode

        public const int CHSDK_ECG_LEAD_ON = 5750;  // ECG lead on
        public const int CHSDK_ECG_LEAD_OFF = 5751;  // ECG lead off

        public const int CHSDK_ECG_ACTION_START = 5760;  // Start measure ECG
        public const int CHSDK_ECG_ACTION_CANCEL = 5761;  // Cancel measure ECG

        /// <summary>
        /// None of the imported functions return a status, so these error codes reach managed code
        /// only through callback arguments or the lookup and show calls below.
        /// </summary>
        public const int CHSDK_ERR_SUCCESS = 6000;  // Return success code.

        public const int CHSDK_ERR_INVALID_HANDLE = 6001;  // Invalid handle value.
        public const int CHSDK_ERR_INVALID_CALLBACK_FUNCTION = 6002;  // SDK callback function incorrect.
        public const int CHSDK_ERR_INVALID_PACKAGE_ID = 6003;  // Package ID error.
        public const int CHSDK_ERR_INVALID_INFORMATION_ID = 6004;  // Information ID error.

        public const int CHSDK_ERR_WCL_OUT_OF_RESOURCE = 6101;  // Insufficient resource in local system
        public const int CHSDK_ERR_WCL_INTERNAL = 6102;  // Internal Winsock Communication Library error
        public const int CHSDK_ERR_WCL_NOT_IMPLEMENTED = 6103;  // Feature is not currently available.
        public const int CHSDK_ERR_WCL_FEATURE_NOT_SUPPORTED = 6104;  // Feature is not supported.
        public const int CHSDK_ERR_WCL_INVALID_ARGUMENT = 6105;  // Invalid argument used.

        public const int CHSDK_ERR_WCL_API_LOADED = 6110;  // WCL client API already loaded.
        public const int CHSDK_ERR_WCL_API_EXIST = 6111;  // WCL API already exists.
        public const int CHSDK_ERR_WCL_API_NOT_LOADED = 6112;  // WCL client API not loaded
        public const int CHSDK_ERR_WCL_TRANSPORT_NOT_AVAILABLE = 6113;  // Requested protocol or type of transport is not available
        public const int CHSDK_ERR_WCL_BLUETOOTH_API_NOT_AVAILABLE = 6114;  // Bluetooth API is not available.

        public const int CHSDK_ERR_WCL_DISCOVERY_NOT_STARTED = 6120;  // Attempt to stop discovery without Bluetooth discovery being started
        public const int CHSDK_ERR_WCL_DISCOVERY_ACTIVE = 6121;  // Bluetooth inquiry is already in progress

        public const int CHSDK_ERR_WCL_ALREADY_PAIRED = 6130;  // Device is already paired.
        public const int CHSDK_ERR_WCL_AUTHENTICATION_FAILED = 6131;  // Authentication failed.
        public const int CHSDK_ERR_WCL_CANCELLED_BY_USER = 6132;  // Authentication aborted by user.
        public const int CHSDK_ERR_WCL_ACCESS_DENIED = 6133;  // Communication permission denied. E.g. authentication will be required, but is forbidden.

        public const int CHSDK_ERR_WCL_NOT_CONNECTED = 6140;  // Not connected. Call Connect() before sending or receiving. Check if outgoing connection failed.
        public const int CHSDK_ERR_WCL_CONNECTION_ACTIVE = 6141;  // Connection already established. Attempt to establish two connections using one Connection object.
        public const int CHSDK_ERR_WCL_CONNECTION_EXISTS = 6142;  // Multiple outgoing connection is not allowed on this platform.
        public const int CHSDK_ERR_WCL_TIMEOUT = 6143;  // Connection timeout.
        public const int CHSDK_ERR_WCL_SERVICE_NOT_FOUND = 6144;  // Required service wasn't found on the remote device.
        public const int CHSDK_ERR_WCL_UNABLE_CONNECT = 6145;  // Unable to reach the remote device.
        public const int CHSDK_ERR_WCL_CONNECTION_REJECTED = 6146;  // The remote device rejected connection. E.g. service for the given channel number is not running.
        public const int CHSDK_ERR_WCL_CONNECTION_TERMINATED = 6147;  // Connection was terminated.

        /// <summary>
        /// The BluetoothDiscoveryStart timeout must stay within 0 to 60, or this code comes back.
        /// </summary>
        public const int CHSDK_ERR_WCL_INVALID_DISCOVERY_TIME = 6150;  // Invalid discovery timeout value used when starting Bluetooth discovery (must be between 0 and 60).
        public const int CHSDK_ERR_WCL_NO_AVAILABLE_LOCAL_RADIOS = 6160;  // Local Bluetooth Radio is not available.
        public const int CHSDK_ERR_WCL_INVALID_ADDRESS = 6161;  // Invalide bluetooth address value.
        public const int CHSDK_ERR_WCL_OCCUR_EXCEPTION = 6162;  // Exception occur in wcl internal bluetooth relate operation.

        public const int CHSDK_ERR_WCL_DISCOVERY_COMPLETED = 6170;  // Discovery device device successfully and report the device list through callback function.
        public const int CHSDK_ERR_WCL_START_DISCOVERY_TIMEOUT = 6171;  // Start to discover device timeout.
        public const int CHSDK_ERR_WCL_DISCOVERY_TIMEOUT = 6172;  // Discovery the device timeout, and the event flag thread not exit in WCL module.

        /// <summary>
        /// Calling BluetoothVirtualPortOpen a second time without closing the first port produces
        /// this error instead of a new handle.
        /// </summary>
        public const int CHSDK_ERR_WCL_PORT_ALREADY_CREATE = 6180;  // When you call ::BluetoothVirtualPortOpen function repeatedly then the SDK will return the error.
        public const int CHSDK_ERR_WCL_PORT_NOT_CREATE = 6181;  // Not crete virtual port.
        public const int CHSDK_ERR_WCL_PORT_OPENING = 6182;  // Opening the port.
        public const int CHSDK_ERR_WCL_PORT_OPENED = 6183;  // Port has been opened.
        public const int CHSDK_ERR_WCL_PORT_CLOSING = 6184;  // Closing the port.
        public const int CHSDK_ERR_WCL_PORT_CLOSED = 6185;  // Port has been closed.
        public const int CHSDK_ERR_WCL_OPEN_PORT_TIMEOUT = 6186;  // Wait to open the port timeout.
        public const int CHSDK_ERR_WCL_CLOSE_PORT_TIMEOUT = 6187;  // Wait to close the port timeout.

        /// <summary>
        /// SerialPortOperationOpen with no SerialPortOperationClose before it fails again with this
        /// code.
        /// </summary>
        public const int CHSDK_ERR_RS232_PORT_ALREADY_OPENED = 6200;  // Serial port is already opened, you have call ::SerialPortOpen function repeatedly.
        public const int CHSDK_ERR_RS232_PORT_OPEN_FAIL = 6201;  // Serial port open failed for the port has been occupied or no serial device on this port.
        public const int CHSDK_ERR_RS232_PORT_OPEN_ERROR = 6202;  // The port may not exist in the specified port No.
        public const int CHSDK_ERR_RS232_PORT_CLOSE_FAIL = 6203;  // Serial port close fail.
        public const int CHSDK_ERR_RS232_SETUP_BUFF_FAIL = 6204;  // Set the serial port receive and send data buffer failed.
        public const int CHSDK_ERR_RS232_CREATE_EVENT_FAIL = 6205;  // When you open the serial port the SDK need to create two event and two thread to read and write data asynchronously, but the SDK failed to crete the event and thread, may be the system no enough resource.
        public const int CHSDK_ERR_RS232_CREATE_READ_FAIL = 6206;  // Failed to create the read event, may be the system no enough resource.
        public const int CHSDK_ERR_RS232_CREATE_WRITE_FAIL = 6207;  // Failed to create the write event, may be the system no enough resource.
        public const int CHSDK_ERR_RS232_INVALID_PORT_ID = 6210;  // Invalid port ID.
        public const int CHSDK_ERR_RS232_INVALID_DEVICE_TYPE = 6212;  // Invalid device type.
        public const int CHSDK_ERR_RS232_CONNECTION_LOSE = 6220;  // The communication interruption, may be the connecting cable broken, or the device was powered off.
        public const int CHSDK_ERR_RS232_OPEN_PORT_TIMEOUT = 6221;  // Wait to open the port timeout.
        public const int CHSDK_ERR_RS232_CLOSE_PORT_TIMEOUT = 6222;  // Wait to close the port timeout.
        public const int CHSDK_ERR_RS232_WRITE_COMM_DATA = 6223;  // Failed to write the data to the device through serial port.
        public const int CHSDK_ERR_RS232_POWER_OFF = 6224;  // Device is power off, cause the serial port connection lost.
        public const int CHSDK_ERR_RS232_PORT_ALREADY_DISCONNECTED = 6230;  // The serial port had been disconnected.
        public const int CHSDK_ERR_RS232_PORT_IS_CONNECTING = 6231;  // Serial port is connecting to device.
        public const int CHSDK_ERR_RS232_PORT_ALREADY_CONNECTED = 6232;  // Serial port already connected to device, you have call ::SerialPortOpen and ::SerialPortConnect function already.
        public const int CHSDK_ERR_RS232_PORT_IS_DISCONNECTING = 6233;  // Serial port is disconnecting.
        /// <summary>
        /// The spot-check setters need a connected serial handle, so connect and wait for the
        /// connect callback before starting NIBP or ECG.
        /// </summary>
        public const int CHSDK_ERR_RS232_PORT_IS_NOT_CONNECTED = 6234;  // Serial port is not connected to device, you have not call ::SerialPortConnect yet before you want to use it.

        public const int CHSDK_ERR_SPOTCHECK_INVALID_NIBP_ACTION = 6400;  // Invalid NIBP module action
        public const int CHSDK_ERR_SPOTCHECK_INVALID_ECG_ACTION = 6401;  // Invalid ECG module action
        public const int CHSDK_ERR_SPOTCHECK_INVALID_NIBP_MODE_VALUE = 6402;  // Invalid NIBP mode value
        public const int CHSDK_ERR_SPOTCHECK_INVALID_ECG_BIT_VALUE = 6403;  // Invalid ECG bit value

        public const int CHSDK_ERR_SPOTCHECK_BEING_QUERIED_VERSION = 6410;  // Being queried the device software Version 
        public const int CHSDK_ERR_SPOTCHECK_QUERY_VERSION_TIMEOUT = 6412;  // Query software version timeout 

        public const int CHSDK_ERR_SPOTCHECK_BEING_QUERIED_NIBP_MODE = 6420;  // Being queried the NIBP mode 
        public const int CHSDK_ERR_SPOTCHECK_QUERY_NIBP_MODE_TIMEOUT = 6422;  // Query the NIBP mode timeout 
        public const int CHSDK_ERR_SPOTCHECK_BEING_SET_NIBP_MODE = 6430;  // Being Set the NIBP mode 
        public const int CHSDK_ERR_SPOTCHECK_SET_NIBP_MODE_TIMEOUT = 6432;  // Set the NIBP mode timeout 
        public const int CHSDK_ERR_SPOTCHECK_NIBP_IS_STARTING = 6440;  // NIBP module is starting
        public const int CHSDK_ERR_SPOTCHECK_NIBP_ALREADY_STARTED = 6441;  // NIBP module has already started
        public const int CHSDK_ERR_SPOTCHECK_NIBP_IS_CANCELING = 6442;  // NIBP module is cancel
        public const int CHSDK_ERR_SPOTCHECK_NIBP_ALREADY_CANCELED = 6443;  // NIBP module has already cancel
        public const int CHSDK_ERR_SPOTCHECK_START_NIBP_TIMEOUT = 6444;  // Start NIBP measure timeout 
        public const int CHSDK_ERR_SPOTCHECK_CANCEL_NIBP_TIMEOUT = 6445;  // Cancel NIBP measure timeout 
        public const int CHSDK_ERR_SPOTCHECK_ECG_IS_STARTING = 6450;  // ECG module is starting
        public const int CHSDK_ERR_SPOTCHECK_ECG_ALREADY_STARTED = 6451;  // ECG module has already started
        public const int CHSDK_ERR_SPOTCHECK_ECG_IS_CANCELING = 6452;  // ECG module is cancel
        public const int CHSDK_ERR_SPOTCHECK_ECG_ALREADY_CANCELED = 6453;  // ECG module has already cancel
        public const int CHSDK_ERR_SPOTCHECK_START_ECG_TIMEOUT = 6454;  // Start ECG measure timeout 
        public const int CHSDK_ERR_SPOTCHECK_CANCEL_ECG_TIMEOUT = 6455;  // Cancel ECG measure timeout 
        public const int CHSDK_ERR_SPOTCHECK_BEING_SET_ECG_BIT = 6460;  // Being set the ECG bit 
        public const int CHSDK_ERR_SPOTCHECK_SET_ECG_BIT_TIMEOUT = 6462;  // Set the ECG bit timeout 
        public const int CHSDK_ERR_SPOTCHECK_SET_ECG_BIT_FAILED = 6464;  // Set ECG bit error.
        #endregion

        /// <summary>
        /// Every import uses StdCall; a calling convention that does not match the native export
        /// unbalances the stack on each call.
        /// </summary>
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void CreativeHealthGetVersion(ref string SDKVer);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void CreativeHealthRegisterExceptionCallback(OnException func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void CreativeHealthShowError(Int32 nErr);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void CreativeHealthGetErrorString(Int32 nErr, ref string sErr);

        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void BluetoothDiscoveryRegisterCompletedCallBack(OnDiscoveryCompleted func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void BluetoothDiscoveryGetStatus(ref Int32 nDiscSta);
        /// <summary>
        /// The timeout must lie between 0 and 60, per CHSDK_ERR_WCL_INVALID_DISCOVERY_TIME; the
        /// result arrives through the OnDiscoveryCompleted callback, not through a return value.
        /// </summary>
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void BluetoothDiscoveryStart(Int32 nTimeout);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void BluetoothDiscoveryRefresh(string devAddr, ref string devName);

        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr BluetoothVirtualPortOpen();
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void BluetoothVirtualPortRegisterConnectCallBack(IntPtr hBluetooth, OnOpenPortCompleted func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void BluetoothVirtualPortGetStatus(IntPtr hBluetooth, ref Int32 nVirlSta);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void BluetoothVirtualPortConnect(IntPtr hBluetooth, string devAddr);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void BluetoothVirtualPortDisconnect(IntPtr hBluetooth);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void BluetoothVirtualPortClose(IntPtr hBluetooth);
        
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr SerialPortOperationOpen(Int32 nDeviceType);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SerialPortOperationRegisterConnectCallback(IntPtr hSerial, OnConnectPortCompleted func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SerialPortOperationGetStatus(IntPtr hSerial, ref Int32 nConnSta);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SerialPortOperationConnect(IntPtr hSerial, Int32 nPortNumber);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SerialPortOperationDisconnect(IntPtr hSerial);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SerialPortOperationClose(IntPtr hSerial);

        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterSpO2ParamCallBack(IntPtr hSerial, OnGetSpO2Param func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterSpO2WaveCallBack(IntPtr hSerial, OnGetSpO2Wave func);

        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterNIBPRealTimeCallBack(IntPtr hSerial, OnGetNIBPRealtime func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterNIBPResultCallBack(IntPtr hSerial, OnGetNIBPResult func);

        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterECGRealTimeCallBack(IntPtr hSerial, OnGetECGRealtime func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterECGResultCallBack(IntPtr hSerial, OnGetECGResult func);

        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterTemperatureCallBack(IntPtr hSerial, OnGetTemperature func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterGlucoseCallBack(IntPtr hSerial, OnGetGlucose func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterNIBPActionCallBack(IntPtr hSerial, OnGetNIBPAction func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterECGActionCallBack(IntPtr hSerial, OnGetECGAction func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterECGBitCallBack(IntPtr hSerial, OnGetECGBitReply func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckRegisterECGGainCallBack(IntPtr hSerial, OnGetECGGain12Bit func);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckGetStatus(IntPtr hSerial, ref Int32 nNIBPSta, ref Int32 nECGSta);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckGetDeviceInfo(IntPtr hSerial, ref String devSWVer, ref String devHWVer, ref String devID);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckGetDevicePower(IntPtr hSerial, ref Int32 nPower);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckSetNIBPAction(IntPtr hSerial, Int32 nAction);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckSetNIBPMode(IntPtr hSerial, Int32 nMode);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckGetNIBPMode(IntPtr hSerial, ref Int32 nMode);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckSetECGAction(IntPtr hSerial, Int32 nAction);
        [DllImport(Dllirectory, CallingConvention = CallingConvention.StdCall)]
        public static extern void SpotCheckSetECGBit(IntPtr hSerial, Int32 nBit);

        /// <summary>
        /// Sequential layout of eight UInt16 fields, 16 bytes in all, matching the Win32 SYSTEMTIME
        /// field order, so the fields must not be reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public UInt16 wYear;
            public UInt16 wMonth;
            public UInt16 wDayOfWeek;
            public UInt16 wDay;
            public UInt16 wHour;
            public UInt16 wMinute;
            public UInt16 wSecond;
            public UInt16 wMilliseconds;
        };

        /// <summary>
        /// Both fields are pointers to native char buffers; read them with Marshal.PtrToStringAnsi,
        /// because they are not managed strings.
        /// </summary>
        public struct CHSDK_BLUETOOTH_DEVICE
        {
            public System.IntPtr Name;  // char szName[32];
            public System.IntPtr Address; // char szAddress[18];
        }

        /// <summary>
        /// One waveform sample as a flag and value pair; the waveform callbacks pass arrays of
        /// these.
        /// </summary>
        public struct CHSDK_WAVE
        {
            public Int32 nFlag;
            public Int32 nData;
        }

        // BluetootRadioDiscovery callback
        public delegate void OnDiscoveryCompleted(Int32 nCount, [MarshalAs(UnmanagedType.LPArray, SizeConst = 32)]CHSDK_BLUETOOTH_DEVICE[] devices);
        /// <summary>
        /// Per the status comments above, the virtual port reaches CONNECTED once this callback
        /// returns.
        /// </summary>
        public delegate void OnOpenPortCompleted(IntPtr hSender, Int32 nPortNumber);
        public delegate void OnException(IntPtr hSender, Int32 nException);
        public delegate void OnConnectPortCompleted(IntPtr hSender);

        public delegate void OnGetECGAction(IntPtr hSender, Int32 nAction);
        public delegate void OnGetECGBitReply(IntPtr hSender, Int32 nBit);
        public delegate void OnGetECGGain12Bit(IntPtr hSender, Int32 nADValue, Int32 nGain);
        /// <summary>
        /// The array is marshalled with a fixed 50 elements whatever the count, so only the first
        /// nLen entries hold samples.
        /// </summary>
        public delegate void OnGetECGRealtime(IntPtr hSender, Int32 nLeadoff, Int32 nHR, Int32 nBit, Int32 nLen, [MarshalAs(UnmanagedType.LPArray, SizeConst = 50)]CHSDK_WAVE[] arrWave);
        public delegate void OnGetECGResult(IntPtr hSender, Int32 nResult, Int32 nHR);
        public delegate void OnGetGlucose(IntPtr hSender, double dGlu, Int32 nResultStatus, Int32 nUnit);
        public delegate void OnGetNIBPAction(IntPtr hSender, Int32 nAction);
        public delegate void OnGetNIBPRealtime(IntPtr hSender, Int32 nHeartBeat, Int32 nNIBP);
        public delegate void OnGetNIBPResult(IntPtr hSender, Int32 nHR, Int32 nPulse, Int32 nMAP, Int32 nSYS, Int32 nDIA, Int32 nGrade, Int32 nBPErr);
        public delegate void OnGetSpO2Param(IntPtr hSender, Int32 nMode, Int32 nProbeOff, Int32 nSpO2, Int32 nPR, double dPI, double dPower);
        /// <summary>
        /// The marshaller always makes a 5-element array, so read just the first nLen samples.
        /// </summary>
        public delegate void OnGetSpO2Wave(IntPtr hSender, Int32 nLen, [MarshalAs(UnmanagedType.LPArray, SizeConst = 5)]CHSDK_WAVE[] arrWave);
        public delegate void OnGetTemperature(IntPtr hSender, double dTmp, Int32 nResultStatus, Int32 nManualStart, Int32 nProbeOff, Int32 nTmpStatus);

    }
}
