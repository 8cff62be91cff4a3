/*
 * Receiver kinds with Unknown at 0 and None at 4. Unused1 to Unused6 take values 5 through 10,
 * four higher than the numbers in their names.
 */
namespace ZalsaNex
{
    public enum ClearStethRcvrEnum
    {
        Unknown         = 0,
        ClearSteth      = 1,
        ClearCast       = 2,
        Cylaro        = 3,
        None			= 4,
        Unused1         = 5,
        Unused2         = 6,
        Unused3         = 7,
        Unused4         = 8,
        Unused5         = 9,
        Unused6         = 10,
    };
}
