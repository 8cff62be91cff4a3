namespace ZalsaNex
{
    /// <summary>
    /// Enum containing actions available for a C2 captured session
    /// </summary>
    public enum C2SessionActionEnum
    {
        MoveLeft = 0,   // move beginning capture time forward
        MoveRight = 1,  // move ending capture time forward
        /// <summary>
        /// DeleteImg and ViewImg take 2 and 3 by counting on from MoveRight; the Unused members
        /// fill the range out to 15, so adding an action means renaming one of them.
        /// </summary>
        DeleteImg,      // delete capture image
        ViewImg,        // view capture image
        Unused_4,
        Unused_5,
        Unused_6,
        Unused_7,
        Unused_8,
        Unused_9,
        Unused_10,
        Unused_11,
        Unused_12,
        Unused_13,
        Unused_14,
        Unused_15,
    }
}
