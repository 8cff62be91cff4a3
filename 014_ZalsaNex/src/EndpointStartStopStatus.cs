/*
 * Six statuses numbered 0 to 5, with Unknown as the zero default value.
 */
namespace ZalsaNex
{
    public enum EndpointStartStopStatus
    {
        Unknown        = 0,
        Error          = 1,
        AlreadyRunning = 2,
        NotRunning     = 3,
        Started        = 4,
        Stopped        = 5,
    };
}
