/*
 * Signature for handlers that receive an HL7v2 message over MLLP and return an HL7v2 message.
 */
namespace CapSure2.Dicom.HL7Service
{
    public delegate global::Dicom.HL7.HL7v2 HL7v2MessageCallback(global::Dicom.HL7.MLLP client, global::Dicom.HL7.HL7v2 hl7);
}
