/*
 * Patient sex codes F, M and O, parsed from stored text by name.
 */
namespace CapSure2.Dicom.NewPatient
{
    public enum SEX
    {
        F,
        M,
        O
    }
}
