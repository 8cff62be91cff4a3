/*
 * Connection error codes with NoError at 0, so a default value means no error. Seq1NotFound is 1
 * and WrongReceiverType is 2. Unused3 through Unused15 fill the values in between, which keeps
 * ServerNotResponding at 16.
 */
namespace ZalsaNex
{
    public enum ClearStethConnectErrorEnum
    {
        NoError             = 0,
        Seq1NotFound        = 1,
        WrongReceiverType   = 2,
        Unused3             = 3,
        Unused4             = 4,
        Unused5             = 5,
        Unused6             = 6,
        Unused7             = 7,
        Unused8             = 8,
        Unused9             = 9,
        Unused10            = 10,
        Unused11            = 11,
        Unused12            = 12,
        Unused13            = 13,
        Unused14            = 14,
        Unused15            = 15,
        ServerNotResponding = 16
    };
}
