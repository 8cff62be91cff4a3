/*
 * Error codes spanning 0 to 15. NoError is 0 and is the default, Configuration is 1, and Unused2
 * through Unused15 take every remaining value in that range.
 */
namespace ZalsaNex
{
    public enum ClearStethErrorEnum
    {
        NoError         = 0,
        Configuration   = 1,
        Unused2         = 2,
        Unused3         = 3,
        Unused4         = 4,
        Unused5         = 5,
        Unused6         = 6,
        Unused7         = 7,
        Unused8         = 8,
        Unused9         = 9,
        Unused10        = 10,
        Unused11        = 11,
        Unused12        = 12,
        Unused13        = 13,
        Unused14        = 14,
        Unused15        = 15
    };
}
