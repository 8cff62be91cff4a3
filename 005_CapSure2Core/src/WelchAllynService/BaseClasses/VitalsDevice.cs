namespace CapSure2.Core.WelchAllynService.BaseClasses
{
    /// <summary>
    /// Vital sign recording device
    /// Values used as index in WHL dictionary
    /// </summary>
    public enum VitalsDevice
    {
        /// <summary>
        /// No vital sign recording device connected
        /// </summary>
        NoDevice = 0,

        /// <summary>
        /// Criticare device - Intended upgrade, WHL needs to handle multiple devices properly
        /// </summary>
        Criticare = 99,

        /// <summary>
        /// Welch Allyn Meridian - MVP revplat revision supported device
        /// </summary>
        WelchAllyn = 2,

        /// <summary>
        /// Names the callers use for the values above
        /// </summary>
        NONE = NoDevice,
        ManualEntry = NoDevice,
        WELCH_WIRELESS_SPOT_PAM = WelchAllyn,
        WAVitalsSDK = WelchAllyn
    }
}
