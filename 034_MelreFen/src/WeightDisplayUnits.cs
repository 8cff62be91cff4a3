/*
 * Display units for weight; the default value 0 selects UNITS_LBS.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WeightDisplayUnits
    {
        UNITS_LBS = 0,
        UNITS_KG = 1
    }
}
