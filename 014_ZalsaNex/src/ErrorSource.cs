/*
 * Sender is 1 and Receiver is 2, with Unknown as the zero default.
 */
namespace ZalsaNex
{
    public enum ErrorSource
    {
        Unknown  = 0,
        Sender   = 1,
        Receiver = 2
    };
}
