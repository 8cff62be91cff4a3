/*
 * Selects a parameter set for GetParams; it is numbered 1 to 6, so the default 0 matches none.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WASDKParamSetID
    {
        WA_DeviceCommandParamsID = 1,
        WA_ErrorDataParamsID = 2,
        WA_ModuleIndexerParamsID = 3,
        WA_NetworkTransportParamsID = 4,
        WA_RecordIndexerParamsID = 5,
        WA_SessionMemoryParamsID = 6
    }
}
