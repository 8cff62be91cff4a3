/*
 * Values repeat: the first two members are implicitly 0 and 1, so DeviceCommandSpeciesParam equals
 * ErrorDataClassIDParam, and ToString cannot tell such members apart.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WASDKParamID
    {
        DeviceCommandSpeciesParam,
        DeviceCommandArgParam,
        ErrorDataClassIDParam = 0,
        ErrorDataSourceParam = 1,
        ErrorDataExtStatusParam = 2,
        ModuleIndexerSpeciesParam = 0,
        RecordIndexerSpeciesParam = 0,
        SessionMemorySpeciesParam = 0,
        SessionMemoryIndexParam = 1
    }
}
