namespace ZalsaNex
{
    /// <summary>
    /// The service points to other configuration with this to get correct answer sequence
    /// We assume to make it simple at the moment that hardware is connected to the server station and the service 
    /// points to StationClientEP which may not be correct if more then one station client exists in this CS
    /// Note: system configuration is being used for version control between client application as well
    /// the "modeType" following configtype is born for this purpose.
    /// </summary>
    public enum CSConfigModeType
    {
        /// <summary>
        /// this must be default for calculation of check sum
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// normal ALTANEX mode of operation 
        /// </summary>
        ALTANEX,

        /// <summary>
        /// indicates ALTANEX_ThinkLabs mode, all other CS servers version control are forced to be in ALTANEX mode with SN users.
        /// </summary>
        ThinkLabs,

        /// <summary>
        /// indicates ALTANEX_Cylaro mode, all other CS servers version control are forced to be in ALTANEX mode with SN users.
        /// </summary>
        Cylaro,

        /// <summary>
        /// indicates that this station does not have the option to record sounds
        /// </summary>
        ListenOnly,
    }
}
