/*
 * Command codes for Execute; the default value 0 matches no member.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WASDKCommandID
    {
        WA_SessionEraseAllCommandID = 3,
        WA_DeviceResetDeviceCommandID = 4,
        WA_DeviceSetTimeCommandID = 5
    }
}
