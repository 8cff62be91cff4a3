/*
 * Equalizer settings numbered 0 to 10. Bell is 3 and Diaphragm is 4 here, unlike EQType, so a raw
 * value means a different setting in each enum.
 */
namespace ZalsaNex
{
    public enum ClearStethEqEnum
    {
        Unknown         = 0,
        HideEqualizer   = 1,
        Extended        = 2,
        Bell            = 3,
        Diaphragm       = 4,
        Unused5         = 5,
        Unused6         = 6,
        Unused7         = 7,
        Unused8         = 8,
        Unused9         = 9,
        Unused10        = 10
    };
}
