namespace ZalsaNex
{
    /// <summary>
    /// Visibility state of an application window
    /// </summary>
    public enum ApplicationVisibilityState
    {
        /// <summary>
        /// Values are set explicitly so the wire numbers stay fixed; 4 and 5 are placeholders.
        /// </summary>
        Unknown = 0,
        Hidden = 1,
        Visible = 2,
        Minimized = 3,
        Unused4 = 4,
        Unused5 = 5,
        AboveAllWindows = 6,
    }
}
