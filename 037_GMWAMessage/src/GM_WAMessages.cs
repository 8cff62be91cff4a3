/*
 * Enumerations shared by the message classes: GM_WAStatusResult fills each message's
 * StatusResultId, and GM_WA_Command tags both each message and the TransportMessage envelope that
 * carries it.
 */
using System.Runtime.Serialization.Formatters.Binary;
using MelreFen;

namespace GM_WAMessage
{
    public enum GM_WAStatusResult
    {
        /// <summary>
        /// NoStatus has value 0, the enum default, so a message whose status was never set reads as
        /// NoStatus.
        /// </summary>
        NoStatus,
        Success,
        Fail,
        FailToConnectToSDK,
        FailNoDeviceConnectedToPC,
        FailDeviceBusy,
        FailDeviceNotOpen,
        ServiceNotRunning,
        SDKNotInitialized,
        FAILURE_RESTART_DEVICE,
        FAILURE_DAQ_STALLED
    }



    public enum GM_WA_Command
    {
        /// <summary>
        /// Implicit values count up from InvalidCmd at 0, so each request gets an odd number and
        /// its reply the next even one (ConnectToSDKReqCmd is 1, ConnectToSDKRespCmd is 2, through
        /// PatientDataRespCmd at 26). Inserting a member renumbers everything after it, and both
        /// sides of a serialized stream must then use the same build.
        /// </summary>
        InvalidCmd,
        ConnectToSDKReqCmd,
        ConnectToSDKRespCmd,
        IsConnectedToSDKReqCmd,        
        IsConnectedToSDKRespCmd,         
        DisconnectFromSDKReqCmd,    
        DisconnectFromSDKRespCmd,         
        DeviceDataReqCmd,  
        DeviceDataRespCmd,  
        TemperatureDataReqCmd,
        TemperatureDataRespCmd,
        FirmwareDataReqCmd,    
        FirmwareDataRespCmd,  
        LocationDataReqCmd,
        LocationDataRespCmd,

        BloodPressureDataReqCmd,
        BloodPressureDataRespCmd,
        SpO2DataReqCmd,
        SpO2DataRespCmd,
        HeightDataReqCmd,
        HeightDataRespCmd,
        WeightDataReqCmd,
        WeightDataRespCmd,
        ClinicianDataReqCmd,
        ClinicianDataRespCmd,
        PatientDataReqCmd,
        PatientDataRespCmd,
        /// <summary>
        /// These three members have explicit values, so they keep their numbers whatever changes
        /// above them.
        /// </summary>
        MgmtConnectRespCmd = 5000,
        MgmtDisconnectReqCmd = 5001,
        GetVitalSignsGroupDataReq = 10000


    }
}
