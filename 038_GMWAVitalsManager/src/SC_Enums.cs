namespace GM_WAVitalsManager
{
    // The native spot-check library (SpotCheckHelper) reports ints; SC_Functions compares them with
    // these names, e.g. case (int)SC_Status.VirtualPort_Connected. Each member is the library's code.

    /// <summary>
    /// Discovery, virtual port, serial port and NIBP module states.
    /// </summary>
    public enum SC_Status
    {
        Discovery_Idle = SpotCheckHelper.CHSDK_STA_BTH_DISC_IDLE,
        Discovery_Discovering = SpotCheckHelper.CHSDK_STA_BTH_DISC_SCANNING,
        Discovery_NoBluetoothSignal = SpotCheckHelper.CHSDK_STA_BTH_DISC_ERROR,
        VirtualPort_Idle = SpotCheckHelper.CHSDK_STA_BTH_PORT_IDLE,
        VirturlPort_Connecting = SpotCheckHelper.CHSDK_STA_BTH_PORT_CONNECTING,
        VirtualPort_Connected = SpotCheckHelper.CHSDK_STA_BTH_PORT_CONNECTED,
        VirturlPort_Disconnecting = SpotCheckHelper.CHSDK_STA_BTH_PORT_DISCONNECTING,
        VirturlPort_NoBluetoothSignal = SpotCheckHelper.CHSDK_STA_BTH_PORT_ERROR,
        SerialPort_Idle = SpotCheckHelper.CHSDK_STA_COM_CONN_IDLE,
        SerialPort_Connecting = SpotCheckHelper.CHSDK_STA_COM_CONN_CONNECTING,
        SerialPort_Connected = SpotCheckHelper.CHSDK_STA_COM_CONN_CONNECTED,
        SerialPort_Disconnecting = SpotCheckHelper.CHSDK_STA_COM_CONN_DISCONNECTING,
        NIBP_Idle = SpotCheckHelper.CHSDK_STA_MODULE_IDLE,
        NIBP_Measuring = SpotCheckHelper.CHSDK_STA_MODULE_MEASURING
    }

    /// <summary>
    /// NIBP modes, result codes and the stop action.
    /// </summary>
    public enum SC_NIBP
    {
        Adult = SpotCheckHelper.CHSDK_NIBP_MODE_ADULT,
        Neonate = SpotCheckHelper.CHSDK_NIBP_MODE_NEONATE,
        Child = SpotCheckHelper.CHSDK_NIBP_MODE_CHILD,
        Unknown = SpotCheckHelper.CHSDK_NIBP_MODE_UNKNOW,
        NoError = SpotCheckHelper.CHSDK_NIBP_E_SUCCESS,
        PoorBadCuffResult = SpotCheckHelper.CHSDK_NIBP_E_CUFF_NOT_WRAPPED,
        PoorOverPressureProtection = SpotCheckHelper.CHSDK_NIBP_E_OVERPRESSURE_PROTECTION,
        PoorFaultNoPulse = SpotCheckHelper.CHSDK_NIBP_E_NO_VALID_PULSE,
        PoorMotionSuspect = SpotCheckHelper.CHSDK_NIBP_E_EXCESSIVE_MOTION,
        PoorMeasureFail = SpotCheckHelper.CHSDK_NIBP_E_RESULT_FAULT,
        PoorLeak = SpotCheckHelper.CHSDK_NIBP_E_AIR_LEAKAGE,
        PoorSelfTest = SpotCheckHelper.CHSDK_NIBP_E_SELF_TEST_FAIL,
        PoorGasPath = SpotCheckHelper.CHSDK_NIBP_E_PNEUMATIC_SYSTEM_FAULT,
        SignalOverload = SpotCheckHelper.CHSDK_NIBP_E_SIGNAL_SATURATION,
        AirLeakPipeLine = SpotCheckHelper.CHSDK_NIBP_E_AIR_LEAKAGE_IN_SYSTEM,
        HardwareError = SpotCheckHelper.CHSDK_NIBP_E_HADWARE_FAULT,
        MeasureTimeout = SpotCheckHelper.CHSDK_NIBP_E_MEAUREMENT_TIMEOUT,
        StopMeasurement = SpotCheckHelper.CHSDK_NIBP_ACTION_CANCEL
    }

    /// <summary>
    /// ECG result codes, lead-off and the stop action.
    /// </summary>
    public enum SC_ECG
    {
        NoIrregularityFound = SpotCheckHelper.CHSDK_ECG_RESULT_NORMAL,
        SuspectedLittleFastBeat = SpotCheckHelper.CHSDK_ECG_RESULT_A_LITTLE_FAST,
        SuspectedFastBeat = SpotCheckHelper.CHSDK_ECG_RESULT_FAST,
        SuspectedFastRun = SpotCheckHelper.CHSDK_ECG_RESULT_SHORT_RUN_OF_FAST,
        SuspectedLittleSlowBeat = SpotCheckHelper.CHSDK_ECG_RESULT_A_LITTLE_SLOW,
        SuspectedSlowBeat = SpotCheckHelper.CHSDK_ECG_RESULT_SLOW,
        SuspectedShortBeatInterval = SpotCheckHelper.CHSDK_ECG_RESULT_SHORT,
        SuspectedIrregularBeatInterval = SpotCheckHelper.CHSDK_ECG_RESULT_IRREGULAR,
        SuspectedFastBeatShortInterval = SpotCheckHelper.CHSDK_ECG_RESULT_FAST_WITH_SHORT,
        SuspectedSlowBeatShortInterval = SpotCheckHelper.CHSDK_ECG_RESULT_SLOW_WITH_SHORT,
        SuspectedSlowBeatIrregularInterval = SpotCheckHelper.CHSDK_ECG_RESULT_SLOW_WITH_IRREGULAR,
        WaveformBaselineWander = SpotCheckHelper.CHSDK_ECG_RESULT_WAVEFORM_WANDER,
        SuspectedFastBeatBaseLineWander = SpotCheckHelper.CHSDK_ECG_RESULT_FAST_WITH_WAVE_WANDER,
        SuspectedSlowBeatBaseLineWander = SpotCheckHelper.CHSDK_ECG_RESULT_SLOW_WITH_WAVE_WANDER,
        SuspectedShortBeatIntervalBaseLineWander = SpotCheckHelper.CHSDK_ECG_RESULT_SHORT_WITH_WAVE_WANDER,
        SuspectedIrregularBeatIntervalBaseLineWander = SpotCheckHelper.CHSDK_ECG_RESULT_IRREGULAR_WITH_WAVE_WANDER,
        NoiseAndArtiface = SpotCheckHelper.CHSDK_ECG_RESULT_POOR_SIGNAL,
        LeadoffDisconnect = SpotCheckHelper.CHSDK_ECG_LEAD_OFF,
        StopMeasurement = SpotCheckHelper.CHSDK_ECG_ACTION_CANCEL
    }

    /// <summary>
    /// Glucose result status and unit.
    /// </summary>
    public enum SC_Glu
    {
        ResultStatus_OK = SpotCheckHelper.CHSDK_GLU_RESULT_NORMAL,
        ResultStatus_TooLow = SpotCheckHelper.CHSDK_GLU_RESULT_LOW,
        SampleType_mmol_L = SpotCheckHelper.CHSDK_GLU_UNIT_MMOL_L
    }

    /// <summary>
    /// Temperature result status.
    /// </summary>
    public enum SC_Temp
    {
        ResultStatus_OK = SpotCheckHelper.CHSDK_TEMP_RESULT_NORMAL,
        ResultStatus_TempTooLow = SpotCheckHelper.CHSDK_TEMP_RESULT_LOW
    }

    /// <summary>
    /// SpO2 probe state.
    /// </summary>
    public enum SC_SpO2
    {
        RealTimeData_ProbeOff = SpotCheckHelper.CHSDK_SPO2_PROBE_OFF
    }

    /// <summary>
    /// The device type SerialPortOperationOpen takes for the Bluetooth virtual port (the one type it accepts).
    /// </summary>
    public enum SC_BluetoothStatus
    {
        BT_VIRTUALPORT = SpotCheckHelper.CHSDK_DEVICE_TYPE_PC_300SNT
    }

    /// <summary>
    /// Error codes of the native library, in the order of its CHSDK_ERR_* codes.
    /// </summary>
    public enum CHErrorCode
    {
        RESERVE1 = SpotCheckHelper.CHSDK_ERR_INVALID_HANDLE,
        RESERVE2 = SpotCheckHelper.CHSDK_ERR_INVALID_CALLBACK_FUNCTION,
        RESERVE3 = SpotCheckHelper.CHSDK_ERR_INVALID_PACKAGE_ID,
        RESERVE4 = SpotCheckHelper.CHSDK_ERR_INVALID_INFORMATION_ID,
        WCL_OUTOFRESOURCERESOURCE = SpotCheckHelper.CHSDK_ERR_WCL_OUT_OF_RESOURCE,
        WCL_INTERNAL = SpotCheckHelper.CHSDK_ERR_WCL_INTERNAL,
        WCL_NOT_IMPLEMENTED = SpotCheckHelper.CHSDK_ERR_WCL_NOT_IMPLEMENTED,
        WCL_NOT_SUPPORTED = SpotCheckHelper.CHSDK_ERR_WCL_FEATURE_NOT_SUPPORTED,
        WCL_INVALID_ARGUMENT = SpotCheckHelper.CHSDK_ERR_WCL_INVALID_ARGUMENT,
        WCL_API_LOADED = SpotCheckHelper.CHSDK_ERR_WCL_API_LOADED,
        WCL_API_EXISTS = SpotCheckHelper.CHSDK_ERR_WCL_API_EXIST,
        WCL_API_NOT_LOADED = SpotCheckHelper.CHSDK_ERR_WCL_API_NOT_LOADED,
        WCL_TRANSPORT_NOT_AVAILABLE = SpotCheckHelper.CHSDK_ERR_WCL_TRANSPORT_NOT_AVAILABLE,
        WCL_BT_API_NOT_AVAILABLE = SpotCheckHelper.CHSDK_ERR_WCL_BLUETOOTH_API_NOT_AVAILABLE,
        WCL_DISCOVERY_NOT_STARTED = SpotCheckHelper.CHSDK_ERR_WCL_DISCOVERY_NOT_STARTED,
        WCL_DISCOVERY_ACTIVE = SpotCheckHelper.CHSDK_ERR_WCL_DISCOVERY_ACTIVE,
        WCL_ALREADY_PAIRED = SpotCheckHelper.CHSDK_ERR_WCL_ALREADY_PAIRED,
        WCL_AUTHENTICATION_FAILED = SpotCheckHelper.CHSDK_ERR_WCL_AUTHENTICATION_FAILED,
        WCL_CANCELLED_BY_USER = SpotCheckHelper.CHSDK_ERR_WCL_CANCELLED_BY_USER,
        WCL_ACCESS_DENIED = SpotCheckHelper.CHSDK_ERR_WCL_ACCESS_DENIED,
        WCL_NOT_CONNECTED = SpotCheckHelper.CHSDK_ERR_WCL_NOT_CONNECTED,
        WCL_CONNECTION_ACTIVE = SpotCheckHelper.CHSDK_ERR_WCL_CONNECTION_ACTIVE,
        WCL_CONNECTION_EXISTS = SpotCheckHelper.CHSDK_ERR_WCL_CONNECTION_EXISTS,
        WCL_TIMEOUT = SpotCheckHelper.CHSDK_ERR_WCL_TIMEOUT,
        WCL_SERVICE_NOT_FOUND = SpotCheckHelper.CHSDK_ERR_WCL_SERVICE_NOT_FOUND,
        WCL_UNABLE_CONNECT = SpotCheckHelper.CHSDK_ERR_WCL_UNABLE_CONNECT,
        WCL_CONNECTION_REJECTED = SpotCheckHelper.CHSDK_ERR_WCL_CONNECTION_REJECTED,
        WCL_CONNECTION_TERMINATED = SpotCheckHelper.CHSDK_ERR_WCL_CONNECTION_TERMINATED,
        WCL_INVALID_DISCOVERY_TIME = SpotCheckHelper.CHSDK_ERR_WCL_INVALID_DISCOVERY_TIME,
        WCL_NO_AVAIL_LOCAL_RADIOS = SpotCheckHelper.CHSDK_ERR_WCL_NO_AVAILABLE_LOCAL_RADIOS,
        WCL_INVALID_ADDRESS = SpotCheckHelper.CHSDK_ERR_WCL_INVALID_ADDRESS,
        WCL_EXCEPTION = SpotCheckHelper.CHSDK_ERR_WCL_OCCUR_EXCEPTION,
        WCL_DISCOVERY_COMPLETED = SpotCheckHelper.CHSDK_ERR_WCL_DISCOVERY_COMPLETED,
        WCL_STARTDISCOVERYTIMEOUT = SpotCheckHelper.CHSDK_ERR_WCL_START_DISCOVERY_TIMEOUT,
        WCL_DISCOVERYTIMEOUT = SpotCheckHelper.CHSDK_ERR_WCL_DISCOVERY_TIMEOUT,
        WCL_PORTALREADYCREATED = SpotCheckHelper.CHSDK_ERR_WCL_PORT_ALREADY_CREATE,
        WCL_PORTNOTCREATED = SpotCheckHelper.CHSDK_ERR_WCL_PORT_NOT_CREATE,
        WCL_PORTOPENING = SpotCheckHelper.CHSDK_ERR_WCL_PORT_OPENING,
        WCL_PORTOPENED = SpotCheckHelper.CHSDK_ERR_WCL_PORT_OPENED,
        WCL_PORTCLOSING = SpotCheckHelper.CHSDK_ERR_WCL_PORT_CLOSING,
        WCL_PORTCLOSED = SpotCheckHelper.CHSDK_ERR_WCL_PORT_CLOSED,
        WCL_OPENPORTTIMEOUT = SpotCheckHelper.CHSDK_ERR_WCL_OPEN_PORT_TIMEOUT,
        WCL_CLOSEPORTTIMEOUT = SpotCheckHelper.CHSDK_ERR_WCL_CLOSE_PORT_TIMEOUT,
        CH_SERIALPORT_OPENED = SpotCheckHelper.CHSDK_ERR_RS232_PORT_ALREADY_OPENED,
        CH_SERIALPORT_UNABLE_OPEN_PORT = SpotCheckHelper.CHSDK_ERR_RS232_PORT_OPEN_FAIL,
        CH_SERIALPORT_UNABLE_OPEN_PORT_HANDLE = SpotCheckHelper.CHSDK_ERR_RS232_PORT_OPEN_ERROR,
        CH_SERIALPORT_CLOSED = SpotCheckHelper.CHSDK_ERR_RS232_PORT_CLOSE_FAIL,
        CH_SERIALPORT_SET_BUFFER = SpotCheckHelper.CHSDK_ERR_RS232_SETUP_BUFF_FAIL,
        CH_SERIALPORT_CREATE_EVENT = SpotCheckHelper.CHSDK_ERR_RS232_CREATE_EVENT_FAIL,
        CH_SERIALPORT_CREATE_READ_THREAD = SpotCheckHelper.CHSDK_ERR_RS232_CREATE_READ_FAIL,
        CH_SERIALPORT_CREATE_WRITE_THREAD = SpotCheckHelper.CHSDK_ERR_RS232_CREATE_WRITE_FAIL,
        CH_SERIALPORT_INVALID_PORT = SpotCheckHelper.CHSDK_ERR_RS232_INVALID_PORT_ID,
        CH_SERIALPORT_INVALID_DEVICETYPE = SpotCheckHelper.CHSDK_ERR_RS232_INVALID_DEVICE_TYPE,
        CH_SERIALPORT_CONNECTLOST = SpotCheckHelper.CHSDK_ERR_RS232_CONNECTION_LOSE,
        CH_SERIALPORT_OPENPORT_TIMEOUT = SpotCheckHelper.CHSDK_ERR_RS232_OPEN_PORT_TIMEOUT,
        CH_SERIALPORT_CLOSE_TIMEOUT = SpotCheckHelper.CHSDK_ERR_RS232_CLOSE_PORT_TIMEOUT,
        CH_SERIALPORT_WRITE = SpotCheckHelper.CHSDK_ERR_RS232_WRITE_COMM_DATA,
        CH_SERIALPORT_POWEROFF = SpotCheckHelper.CHSDK_ERR_RS232_POWER_OFF,
        CH_SERIALPORT_DISCONNECTED = SpotCheckHelper.CHSDK_ERR_RS232_PORT_ALREADY_DISCONNECTED,
        CH_SERIALPORT_CONNECTING = SpotCheckHelper.CHSDK_ERR_RS232_PORT_IS_CONNECTING,
        CH_SERIALPORT_CONNECTED = SpotCheckHelper.CHSDK_ERR_RS232_PORT_ALREADY_CONNECTED,
        CH_SERIALPORT_DISCONNECTING = SpotCheckHelper.CHSDK_ERR_RS232_PORT_IS_DISCONNECTING,
        CH_SERIALPORT_NOT_CONNECTED = SpotCheckHelper.CHSDK_ERR_RS232_PORT_IS_NOT_CONNECTED,
        SC_NIBP_ACTION_INVALID = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_INVALID_NIBP_ACTION,
        SC_ECG_ACTION_INVALID = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_INVALID_ECG_ACTION,
        SC_NIBATTMODE_VALUE_INVALID = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_INVALID_NIBP_MODE_VALUE,
        SC_ECGBITMODE_VALUE_INVALID = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_INVALID_ECG_BIT_VALUE,
        SC_DEVVERSION_QUERYING = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_BEING_QUERIED_VERSION,
        SC_DEVVERSION_QUERY_TIMEOUT = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_QUERY_VERSION_TIMEOUT,
        SC_NIBPMODE_QUERYING = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_BEING_QUERIED_NIBP_MODE,
        SC_NIBPMODE_QUERY_TIMEOUT = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_QUERY_NIBP_MODE_TIMEOUT,
        SC_NIBPMODE_SETTING = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_BEING_SET_NIBP_MODE,
        SC_NIBPMODE_SET_TIMEOUT = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_SET_NIBP_MODE_TIMEOUT,
        SC_NIBP_IS_STARTING = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_NIBP_IS_STARTING,
        SC_NIBP_ALREADY_STARTED = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_NIBP_ALREADY_STARTED,
        SC_NIBP_IS_CANCELLING = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_NIBP_IS_CANCELING,
        SC_NIBP_ALREADY_CANCELED = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_NIBP_ALREADY_CANCELED,
        SC_NIBP_START_TIMEOUT = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_START_NIBP_TIMEOUT,
        SC_NIBP_CANCEL_TIMEOUT = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_CANCEL_NIBP_TIMEOUT,
        SC_ECG_IS_STARTING = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_ECG_IS_STARTING,
        SC_ECG_ALREADY_STARTED = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_ECG_ALREADY_STARTED,
        SC_ECG_IS_CANCELLING = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_ECG_IS_CANCELING,
        SC_ECG_ALREADY_CANCELED = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_ECG_ALREADY_CANCELED,
        SC_ECG_START_TIMEOUT = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_START_ECG_TIMEOUT,
        SC_ECG_CANCEL_TIMEOUT = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_CANCEL_ECG_TIMEOUT,
        SC_ECGBITMODE_SETTINT = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_BEING_SET_ECG_BIT,
        SC_ECGBITMODE_SET_TIMEOUT = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_SET_ECG_BIT_TIMEOUT,
        SC_ECGBITCHANGE_FAILED = SpotCheckHelper.CHSDK_ERR_SPOTCHECK_SET_ECG_BIT_FAILED
    }
}
