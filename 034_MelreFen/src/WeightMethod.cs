/*
 * Weight method codes run from 0 to 4 with no gaps; the default 0 is WEIGHTMETHOD_NONE.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WeightMethod
    {
        WEIGHTMETHOD_NONE = 0,
        WEIGHTMETHOD_UNKNOWN = 1,
        WEIGHTMETHOD_MANUAL = 2,
        WEIGHTMETHOD_DEVICE = 3,
        WEIGHTMETHOD_REMOTE = 4
    }
}
