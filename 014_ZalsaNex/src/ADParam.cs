namespace ZalsaNex
{
    /// <summary>
    /// This enumeration is part of GetUserInfoADParamReq/Ans message pair.
    /// Allowed parameters to retrive from Active Directory
    /// </summary>
    public enum ADParam
    {
        /// <summary>
        /// Unknown is 0, so a default or unset field means that no parameter was chosen.
        /// </summary>
        Unknown = 0,
        Guid = 1,
        Sid = 2,
        Name = 3,
        DistinguishedName = 4,
        SamAccountName = 5,
        UserPrincipalName = 6
    };
}
