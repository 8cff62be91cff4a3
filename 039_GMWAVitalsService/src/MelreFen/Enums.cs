/*
 * Declares the numeric codes exchanged with a COM component: object kinds, weight-reading
 * attributes, parameter sets and the parameters within them. Every enum here carries
 * TypeIdentifier with the same scope GUID, so the runtime treats it as equivalent to a same-named
 * type embedded in another assembly. Only the numbers cross the interop boundary, so each value
 * must match the component's.
 */
using System.Runtime.InteropServices;

namespace MelreFen
{
    /// <summary>
    /// Values start at 1, so default(WASDKObjectID), which is 0, names no member. Most IDs come in
    /// Data/Config pairs with Config one above Data, such as NIBP at 17 and 18. Error, Network,
    /// Location, NetworkWiFi and UI have a single entry.
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.WASDKObjectID")]
    public enum WASDKObjectID
    {
        WA_BatteryDataID = 1,
        WA_BatteryConfigID = 2,
        WA_BMIDataID = 3,
        WA_BMIConfigID = 4,
        WA_ClinicianDataID = 5,
        WA_ClinicianConfigID = 6,
        WA_DeviceDataID = 7,
        WA_DeviceConfigID = 8,
        WA_ErrorDataID = 9,
        WA_HeightDataID = 10,
        WA_HeightConfigID = 11,
        WA_ModuleDataID = 12,
        WA_ModuleConfigID = 13,
        WA_NetworkConfigID = 14,
        WA_LocationID = 15,
        WA_NetworkWiFiConfigID = 16,
        WA_NIBPDataID = 17,
        WA_NIBPConfigID = 18,
        WA_PainDataID = 19,
        WA_PainConfigID = 20,
        WA_PatientDataID = 21,
        WA_PatientConfigID = 22,
        WA_PrinterDataID = 23,
        WA_PrinterConfigID = 24,
        WA_RecordDataID = 25,
        WA_RecordConfigID = 26,
        WA_RespDataID = 27,
        WA_RespConfigID = 28,
        WA_SessionDataID = 29,
        WA_SessionConfigID = 30,
        WA_SpO2DataID = 31,
        WA_SpO2ConfigID = 32,
        WA_TempDataID = 33,
        WA_TempConfigID = 34,
        WA_UIConfigID = 35,
        WA_WeightDataID = 36,
        WA_WeightConfigID = 37
    }

    /// <summary>
    /// Values 2 through 9 are unassigned and the two named sources take 10 and 11. Casting any
    /// other number gives an unnamed value, not an error.
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.WeightSource")]
    public enum WeightSource
    {
        WEIGHTSOURCE_NONE = 0,
        WEIGHTSOURCE_UNKNOWN = 1,
        TANITA = 10,
        PELOUZE = 11
    }

    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.WeightMode")]
    public enum WeightMode
    {
        WEIGHTMODE_NONE = 0,
        WEIGHTMODE_UNKNOWN = 1
    }

    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.WeightMethod")]
    public enum WeightMethod
    {
        WEIGHTMETHOD_NONE = 0,
        WEIGHTMETHOD_UNKNOWN = 1,
        WEIGHTMETHOD_MANUAL = 2,
        WEIGHTMETHOD_DEVICE = 3,
        WEIGHTMETHOD_REMOTE = 4
    }

    /// <summary>
    /// Only zero is named here, though any other number still casts to this type.
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.WeightExtStatus")]
    public enum WeightExtStatus
    {
        WEIGHTEXTSTATUS_NONE = 0
    }

    /// <summary>
    /// UNITS_LBS is 0, so an unset field of this type reads as pounds.
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.WeightDisplayUnits")]
    public enum WeightDisplayUnits
    {
        UNITS_LBS = 0,
        UNITS_KG = 1
    }

    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.WASDKParamSetID")]
    public enum WASDKParamSetID
    {
       WA_DeviceCommandParamsID = 1,
       WA_ErrorDataParamsID = 2,
       WA_ModuleIndexerParamsID = 3,
       WA_NetworkTransportParamsID = 4,
       WA_RecordIndexerParamsID = 5,
       WA_SessionMemoryParamsID = 6
    }

    /// <summary>
    /// Values repeat across sets. For example, DeviceCommandSpeciesParam and ErrorDataClassIDParam
    /// are both 0, so a value names a parameter only together with its WASDKParamSetID, and
    /// ToString on a shared value may return any name holding it.
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.WASDKParamID")]
    public enum WASDKParamID
    {
        DeviceCommandSpeciesParam = 0,
        DeviceCommandArgParam = 1,
        ErrorDataClassIDParam = 0,
        ErrorDataSourceParam = 1,
        ErrorDataExtStatusParam = 2,
        ModuleIndexerSpeciesParam = 0,
        RecordIndexerSpeciesParam = 0,
        SessionMemorySpeciesParam = 0,
        SessionMemoryIndexParam = 1

    }
}
