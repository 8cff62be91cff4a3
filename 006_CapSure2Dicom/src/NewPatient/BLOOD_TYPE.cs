/*
 * Blood group values; UpdatePatientInfoFields parses stored text into these by member name.
 */
namespace CapSure2.Dicom.NewPatient
{
    public enum BLOOD_TYPE
    {
        AB,
        A,
        B,
        O,
        Unknown
    }
}
