/*
 * Lifecycle states of a modality performed procedure step.
 */
namespace CapSure2.Dicom.DicomLib.ModalityPerformedProcedureStep
{
    public enum MPPSStatus
    {
        IN_PROGRESS,
        COMPLETED,
        DISCONTINUED
    }
}
