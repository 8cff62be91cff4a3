/*
 * Six error-report outcomes numbered 0 to 5, with None as the zero default.
 */
namespace ZalsaNex
{
    public enum ErrorReportEnum
    {
        None              = 0,
        RequestFailedToSend  = 1,
        ResponseFailedToReceive = 2,
        NoUrlSet             = 3,
        NotLoggedIn          = 4,
        Unkown               = 5
    }
}
