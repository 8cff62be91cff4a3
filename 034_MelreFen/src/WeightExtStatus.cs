/*
 * Has a single member, 0, which is also the default value.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WeightExtStatus
    {
        WEIGHTEXTSTATUS_NONE = 0
    }
}
