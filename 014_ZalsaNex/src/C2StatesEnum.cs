namespace ZalsaNex
{
    /// <summary>
    /// Enum representing C2 possible states
    /// </summary>
    public enum C2StatesEnum
    {
        /// <summary>
        /// States 4 to 7 are placeholders that keep the range 0 to 7 filled.
        /// </summary>
        INITIALIZING = 0,
        READY = 1,
        INSESSION = 2,
        NOTRUNNING = 3,
        Unused_4 = 4,
        Unused_5 = 5,
        Unused_6 = 6,
        Unused_7 = 7,
    }
}
