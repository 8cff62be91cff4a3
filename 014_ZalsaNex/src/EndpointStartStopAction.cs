/*
 * Start is 1 and Stop is 2, with Unknown as the zero default.
 */
namespace ZalsaNex
{
    public enum EndpointStartStopAction
    {
        Unknown = 0,
        Start   = 1,
        Stop    = 2
    }
}
