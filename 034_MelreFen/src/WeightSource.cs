/*
 * Values skip from 1 to 10, so 2 through 9 have no name.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WeightSource
    {
        WEIGHTSOURCE_NONE = 0,
        WEIGHTSOURCE_UNKNOWN = 1,
        TANITA = 10,
        PELOUZE = 11
    }
}
