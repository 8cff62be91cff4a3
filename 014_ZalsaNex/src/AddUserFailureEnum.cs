namespace ZalsaNex
{
    #region enums
    public enum AddUserFailureEnum
    {
        NoError = 0,
        UnknownError = 1,
        /// <summary>
        /// Values skip 2, so these must be compared by value, never by position.
        /// </summary>
        UserAlreadyExists = 3,          // when user GUID matches existing user
        PhysicianIDAlreadyExists = 4,   // when ID matches existing user
        ADUserGuidAlreadyExists = 5,    // when ad user GUID matches existing user
    }
    #endregion
}
