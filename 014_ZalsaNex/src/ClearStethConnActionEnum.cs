/*
 * Disconnect is 1 and Connect is 2, with Unknown as the zero default.
 */
namespace ZalsaNex
{
    public enum ClearStethConnActionEnum
    {
        Unknown    = 0,
        Disconnect = 1,
        Connect    = 2
    };
}
