namespace ZalsaNex
{
    /// <summary>
    /// Used to expand or contract the window to be full size or small size
    /// </summary>
    public enum AlterWindowCmdEnum
    {
        /// <summary>
        /// Contract is 0 and Expand is 1, because no values are given.
        /// </summary>
        Contract,
        Expand,
        AlterWindowClose
    }
}
