/*
 * Rh factor values, parsed from stored patient text by member name.
 */
namespace CapSure2.Dicom.NewPatient
{
    public enum RH
    {
        Positive,
        Negative,
        Unknown
    }
}
