/*
 * Result codes returned by the device wrapper. Unknown is the zero default, and the other values
 * name success, specific failures or connection states.
 */
namespace GM_WAVitalsManager
{
    enum GM_WAStatusResult
    {
        Unknown = 0,

        Success,
        Fail,
        FailToConnectToSDK,
        FailNoDeviceConnectedToPC,
        FailDeviceBusy,
        FailDeviceNotOpen,

        SpotCheckDeviceNotFound,
        SpotCheckConnectionLost,
        ResettingConnection
    }
}
