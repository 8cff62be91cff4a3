/*
 * Numbers the SDK object kinds from 1 to 37 with no gaps, so the default value 0 matches no
 * member. Most kinds come as a Data and Config pair on consecutive numbers with Data first, for
 * example WA_TempDataID 33 and WA_TempConfigID 34. WA_ErrorDataID 9, WA_NetworkConfigID 14,
 * WA_LocationID 15, WA_NetworkWiFiConfigID 16 and WA_UIConfigID 35 stand alone.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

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
}
