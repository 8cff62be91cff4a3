// Stand-in for the DICOM toolkit's HL7 types (Dicom.HL7.HL7v2, Dicom.HL7.MLLP): the DICOM module (006) names them only in
// an unused delegate, so they are type names only.
namespace Dicom.HL7
{
    public class HL7v2 { }
    public class MLLP { }
}
