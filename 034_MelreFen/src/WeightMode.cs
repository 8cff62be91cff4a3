/*
 * Has only two members, 0 and 1; the default is WEIGHTMODE_NONE.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WeightMode
    {
        WEIGHTMODE_NONE = 0,
        WEIGHTMODE_UNKNOWN = 1
    }
}
