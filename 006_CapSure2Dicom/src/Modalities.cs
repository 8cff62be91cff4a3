/*
 * Modality codes OT, US and XC, plus an ALL member.
 */
namespace CapSure2.Dicom
{
    public enum Modalities
    {
        ALL,
        OT,
        US,
        XC
    }
}
