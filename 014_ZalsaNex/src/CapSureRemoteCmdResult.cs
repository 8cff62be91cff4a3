/*
 * Seventeen result codes numbered contiguously from 0 to 16, with NoStatus at 0 so that a
 * default-initialized value reads as no status.
 */
namespace ZalsaNex
{
    public enum CapSureRemoteCmdResult
    {
        NoStatus = 0,
        Success = 1,
        Fail = 2,
        InvalidCommand = 3,
        UserNotLoggedIn = 4,
        NotOnCall = 5,
        AccessDenied = 6,
        CalleeOnCall = 7,
        SessionOpen = 8,
        SessionClosed = 9,
        SessionNotOpen = 10,
        CannotCloseActiveSocketSession = 11,
        NoEmail = 12,
        AccountLocked = 13,
        ServerNotLicensed = 14,
        MaxNumParticipants = 15,
        NoLicenseFound = 16
    }
}
