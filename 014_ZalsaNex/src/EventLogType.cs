/*
 * Log severities: Unknown is 0, Error 1, Warning 2 and Info 3.
 */
namespace ZalsaNex
{
    public enum EventLogType
    {
        Unknown = 0,
        Error   = 1,
        Warning = 2,
        Info    = 3,
    };
}
