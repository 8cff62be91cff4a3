// Stand-in for the DICOM toolkit's data dictionary (Dicom.Data.DicomTag / DicomTags): only the tags the
// DICOM module (006) names, with their standard group/element numbers and VRs, plus the few the stand-in itself
// writes (file meta, image pixel module).
using System.Collections.Generic;

namespace Dicom.Data
{
    public class DicomTag
    {
        internal readonly ushort Group, Element;
        internal readonly string VR, Name;
        static readonly Dictionary<uint, DicomTag> _known = new Dictionary<uint, DicomTag>();

        internal DicomTag(ushort group, ushort element, string vr, string name)
        {
            Group = group; Element = element; VR = vr; Name = name;
            lock (_known) _known[Card] = this;
        }

        internal uint Card { get { return ((uint)Group << 16) | Element; } }

        /// <summary>Known tag for a number read from a file or the wire; an unknown one is kept with the VR given.</summary>
        internal static DicomTag Get(ushort group, ushort element, string vr)
        {
            DicomTag t;
            if (DicomTags.AccessionNumber == null) { } // makes sure the dictionary is filled
            lock (_known) if (_known.TryGetValue(((uint)group << 16) | element, out t)) return t;
            return new DicomTag(group, element, vr, "Unknown");
        }

        public override string ToString() { return string.Format("({0:X4},{1:X4}) {2}", Group, Element, Name); }
    }

    public static class DicomTags
    {
        public static readonly DicomTag AccessionNumber = new DicomTag(0x0008, 0x0050, "SH", "AccessionNumber");
        public static readonly DicomTag AcquisitionContextSequence = new DicomTag(0x0040, 0x0555, "SQ", "AcquisitionContextSequence");
        public static readonly DicomTag AdditionalPatientHistory = new DicomTag(0x0010, 0x21B0, "LT", "AdditionalPatientHistory");
        public static readonly DicomTag AdmissionID = new DicomTag(0x0038, 0x0010, "LO", "AdmissionID");
        public static readonly DicomTag Allergies = new DicomTag(0x0010, 0x2110, "LO", "Allergies");
        public static readonly DicomTag AnatomicRegionSequence = new DicomTag(0x0008, 0x2218, "SQ", "AnatomicRegionSequence");
        public static readonly DicomTag BodyPartExamined = new DicomTag(0x0018, 0x0015, "CS", "BodyPartExamined");
        public static readonly DicomTag BurnedInAnnotation = new DicomTag(0x0028, 0x0301, "CS", "BurnedInAnnotation");
        public static readonly DicomTag CodeMeaning = new DicomTag(0x0008, 0x0104, "LO", "CodeMeaning");
        public static readonly DicomTag CodeValue = new DicomTag(0x0008, 0x0100, "SH", "CodeValue");
        public static readonly DicomTag CodingSchemeDesignator = new DicomTag(0x0008, 0x0102, "SH", "CodingSchemeDesignator");
        public static readonly DicomTag ConfidentialityConstraintOnPatientDataDescription = new DicomTag(0x0040, 0x3001, "LO", "ConfidentialityConstraintOnPatientDataDescription");
        public static readonly DicomTag ContentDate = new DicomTag(0x0008, 0x0023, "DA", "ContentDate");
        public static readonly DicomTag ConversionType = new DicomTag(0x0008, 0x0064, "CS", "ConversionType");
        public static readonly DicomTag CountryOfResidence = new DicomTag(0x0010, 0x2150, "LO", "CountryOfResidence");
        public static readonly DicomTag CurrentPatientLocation = new DicomTag(0x0038, 0x0300, "LO", "CurrentPatientLocation");
        public static readonly DicomTag DocumentTitle = new DicomTag(0x0042, 0x0010, "ST", "DocumentTitle");
        public static readonly DicomTag EncapsulatedDocument = new DicomTag(0x0042, 0x0011, "OB", "EncapsulatedDocument");
        public static readonly DicomTag EthnicGroup = new DicomTag(0x0010, 0x2160, "SH", "EthnicGroup");
        public static readonly DicomTag FailedSOPSequence = new DicomTag(0x0008, 0x1198, "SQ", "FailedSOPSequence");
        public static readonly DicomTag FillerOrderNumberImagingServiceRequest = new DicomTag(0x0040, 0x2017, "LO", "FillerOrderNumberImagingServiceRequest");
        public static readonly DicomTag ImageType = new DicomTag(0x0008, 0x0008, "CS", "ImageType");
        public static readonly DicomTag InstanceCreationDate = new DicomTag(0x0008, 0x0012, "DA", "InstanceCreationDate");
        public static readonly DicomTag InstanceNumber = new DicomTag(0x0020, 0x0013, "IS", "InstanceNumber");
        public static readonly DicomTag InstitutionName = new DicomTag(0x0008, 0x0080, "LO", "InstitutionName");
        public static readonly DicomTag LossyImageCompression = new DicomTag(0x0028, 0x2110, "CS", "LossyImageCompression");
        public static readonly DicomTag MIMETypeOfEncapsulatedDocument = new DicomTag(0x0042, 0x0012, "LO", "MIMETypeOfEncapsulatedDocument");
        public static readonly DicomTag Manufacturer = new DicomTag(0x0008, 0x0070, "LO", "Manufacturer");
        public static readonly DicomTag ManufacturersModelName = new DicomTag(0x0008, 0x1090, "LO", "ManufacturersModelName");
        public static readonly DicomTag MediaStorageSOPClassUID = new DicomTag(0x0002, 0x0002, "UI", "MediaStorageSOPClassUID");
        public static readonly DicomTag MediaStorageSOPInstanceUID = new DicomTag(0x0002, 0x0003, "UI", "MediaStorageSOPInstanceUID");
        public static readonly DicomTag MedicalAlerts = new DicomTag(0x0010, 0x2000, "LO", "MedicalAlerts");
        public static readonly DicomTag Modality = new DicomTag(0x0008, 0x0060, "CS", "Modality");
        public static readonly DicomTag OperatorsName = new DicomTag(0x0008, 0x1070, "PN", "OperatorsName");
        public static readonly DicomTag OtherPatientIDs = new DicomTag(0x0010, 0x1000, "LO", "OtherPatientIDs");
        public static readonly DicomTag PatientID = new DicomTag(0x0010, 0x0020, "LO", "PatientID");
        public static readonly DicomTag PatientOrientation = new DicomTag(0x0020, 0x0020, "CS", "PatientOrientation");
        public static readonly DicomTag PatientState = new DicomTag(0x0038, 0x0500, "LO", "PatientState");
        public static readonly DicomTag PatientTransportArrangements = new DicomTag(0x0040, 0x1004, "LO", "PatientTransportArrangements");
        public static readonly DicomTag PatientsAddress = new DicomTag(0x0010, 0x1040, "LO", "PatientsAddress");
        public static readonly DicomTag PatientsBirthDate = new DicomTag(0x0010, 0x0030, "DA", "PatientsBirthDate");
        public static readonly DicomTag PatientsName = new DicomTag(0x0010, 0x0010, "PN", "PatientsName");
        public static readonly DicomTag PatientsSex = new DicomTag(0x0010, 0x0040, "CS", "PatientsSex");
        public static readonly DicomTag PatientsSize = new DicomTag(0x0010, 0x1020, "DS", "PatientsSize");
        public static readonly DicomTag PatientsTelephoneNumbers = new DicomTag(0x0010, 0x2154, "SH", "PatientsTelephoneNumbers");
        public static readonly DicomTag PatientsWeight = new DicomTag(0x0010, 0x1030, "DS", "PatientsWeight");
        public static readonly DicomTag PerformedLocation = new DicomTag(0x0040, 0x0243, "SH", "PerformedLocation");
        public static readonly DicomTag PerformedProcedureStepDescription = new DicomTag(0x0040, 0x0254, "LO", "PerformedProcedureStepDescription");
        public static readonly DicomTag PerformedProcedureStepEndDate = new DicomTag(0x0040, 0x0250, "DA", "PerformedProcedureStepEndDate");
        public static readonly DicomTag PerformedProcedureStepEndTime = new DicomTag(0x0040, 0x0251, "TM", "PerformedProcedureStepEndTime");
        public static readonly DicomTag PerformedProcedureStepID = new DicomTag(0x0040, 0x0253, "SH", "PerformedProcedureStepID");
        public static readonly DicomTag PerformedProcedureStepStartDate = new DicomTag(0x0040, 0x0244, "DA", "PerformedProcedureStepStartDate");
        public static readonly DicomTag PerformedProcedureStepStartTime = new DicomTag(0x0040, 0x0245, "TM", "PerformedProcedureStepStartTime");
        public static readonly DicomTag PerformedProcedureStepStatus = new DicomTag(0x0040, 0x0252, "CS", "PerformedProcedureStepStatus");
        public static readonly DicomTag PerformedProcedureTypeDescription = new DicomTag(0x0040, 0x0255, "LO", "PerformedProcedureTypeDescription");
        public static readonly DicomTag PerformedSeriesSequence = new DicomTag(0x0040, 0x0340, "SQ", "PerformedSeriesSequence");
        public static readonly DicomTag PerformedStationAETitle = new DicomTag(0x0040, 0x0241, "AE", "PerformedStationAETitle");
        public static readonly DicomTag PerformedStationName = new DicomTag(0x0040, 0x0242, "SH", "PerformedStationName");
        public static readonly DicomTag PerformingPhysiciansName = new DicomTag(0x0008, 0x1050, "PN", "PerformingPhysiciansName");
        public static readonly DicomTag PhysiciansOfRecord = new DicomTag(0x0008, 0x1048, "PN", "PhysiciansOfRecord");
        public static readonly DicomTag PixelAspectRatio = new DicomTag(0x0028, 0x0034, "IS", "PixelAspectRatio");
        public static readonly DicomTag PlacerOrderNumberImagingServiceRequest = new DicomTag(0x0040, 0x2016, "LO", "PlacerOrderNumberImagingServiceRequest");
        public static readonly DicomTag PreMedication = new DicomTag(0x0040, 0x0012, "LO", "PreMedication");
        public static readonly DicomTag PregnancyStatus = new DicomTag(0x0010, 0x21C0, "US", "PregnancyStatus");
        public static readonly DicomTag ProcedureCodeSequence = new DicomTag(0x0008, 0x1032, "SQ", "ProcedureCodeSequence");
        public static readonly DicomTag ProtocolName = new DicomTag(0x0018, 0x1030, "LO", "ProtocolName");
        public static readonly DicomTag ReferencedImageSequence = new DicomTag(0x0008, 0x1140, "SQ", "ReferencedImageSequence");
        public static readonly DicomTag ReferencedNonImageCompositeSOPInstanceSequence = new DicomTag(0x0040, 0x0220, "SQ", "ReferencedNonImageCompositeSOPInstanceSequence");
        public static readonly DicomTag ReferencedPatientSequence = new DicomTag(0x0008, 0x1120, "SQ", "ReferencedPatientSequence");
        public static readonly DicomTag ReferencedPerformedProcedureStepSequence = new DicomTag(0x0008, 0x1111, "SQ", "ReferencedPerformedProcedureStepSequence");
        public static readonly DicomTag ReferencedSOPClassUID = new DicomTag(0x0008, 0x1150, "UI", "ReferencedSOPClassUID");
        public static readonly DicomTag ReferencedSOPInstanceUID = new DicomTag(0x0008, 0x1155, "UI", "ReferencedSOPInstanceUID");
        public static readonly DicomTag ReferencedSOPSequence = new DicomTag(0x0008, 0x1199, "SQ", "ReferencedSOPSequence");
        public static readonly DicomTag ReferencedStudySequence = new DicomTag(0x0008, 0x1110, "SQ", "ReferencedStudySequence");
        public static readonly DicomTag ReferringPhysiciansName = new DicomTag(0x0008, 0x0090, "PN", "ReferringPhysiciansName");
        public static readonly DicomTag RegionOfResidence = new DicomTag(0x0010, 0x2152, "LO", "RegionOfResidence");
        public static readonly DicomTag RequestAttributesSequence = new DicomTag(0x0040, 0x0275, "SQ", "RequestAttributesSequence");
        public static readonly DicomTag RequestedContrastAgent = new DicomTag(0x0032, 0x1070, "LO", "RequestedContrastAgent");
        public static readonly DicomTag RequestedProcedureCodeSequence = new DicomTag(0x0032, 0x1064, "SQ", "RequestedProcedureCodeSequence");
        public static readonly DicomTag RequestedProcedureDescription = new DicomTag(0x0032, 0x1060, "LO", "RequestedProcedureDescription");
        public static readonly DicomTag RequestedProcedureID = new DicomTag(0x0040, 0x1001, "SH", "RequestedProcedureID");
        public static readonly DicomTag RequestedProcedurePriority = new DicomTag(0x0040, 0x1003, "SH", "RequestedProcedurePriority");
        public static readonly DicomTag RequestingPhysician = new DicomTag(0x0032, 0x1032, "PN", "RequestingPhysician");
        public static readonly DicomTag RequestingService = new DicomTag(0x0032, 0x1033, "LO", "RequestingService");
        public static readonly DicomTag RetrieveAETitle = new DicomTag(0x0008, 0x0054, "AE", "RetrieveAETitle");
        public static readonly DicomTag SOPClassUID = new DicomTag(0x0008, 0x0016, "UI", "SOPClassUID");
        public static readonly DicomTag SOPInstanceUID = new DicomTag(0x0008, 0x0018, "UI", "SOPInstanceUID");
        public static readonly DicomTag ScheduledPerformingPhysiciansName = new DicomTag(0x0040, 0x0006, "PN", "ScheduledPerformingPhysiciansName");
        public static readonly DicomTag ScheduledProcedureStepDescription = new DicomTag(0x0040, 0x0007, "LO", "ScheduledProcedureStepDescription");
        public static readonly DicomTag ScheduledProcedureStepID = new DicomTag(0x0040, 0x0009, "SH", "ScheduledProcedureStepID");
        public static readonly DicomTag ScheduledProcedureStepLocation = new DicomTag(0x0040, 0x0011, "SH", "ScheduledProcedureStepLocation");
        public static readonly DicomTag ScheduledProcedureStepSequence = new DicomTag(0x0040, 0x0100, "SQ", "ScheduledProcedureStepSequence");
        public static readonly DicomTag ScheduledProcedureStepStartDate = new DicomTag(0x0040, 0x0002, "DA", "ScheduledProcedureStepStartDate");
        public static readonly DicomTag ScheduledProcedureStepStartTime = new DicomTag(0x0040, 0x0003, "TM", "ScheduledProcedureStepStartTime");
        public static readonly DicomTag ScheduledProcedureStepStatus = new DicomTag(0x0040, 0x0020, "CS", "ScheduledProcedureStepStatus");
        public static readonly DicomTag ScheduledProtocolCodeSequence = new DicomTag(0x0040, 0x0008, "SQ", "ScheduledProtocolCodeSequence");
        public static readonly DicomTag ScheduledStationAETitle = new DicomTag(0x0040, 0x0001, "AE", "ScheduledStationAETitle");
        public static readonly DicomTag ScheduledStationName = new DicomTag(0x0040, 0x0010, "SH", "ScheduledStationName");
        public static readonly DicomTag ScheduledStepAttributesSequence = new DicomTag(0x0040, 0x0270, "SQ", "ScheduledStepAttributesSequence");
        public static readonly DicomTag SeriesDescription = new DicomTag(0x0008, 0x103E, "LO", "SeriesDescription");
        public static readonly DicomTag SeriesInstanceUID = new DicomTag(0x0020, 0x000E, "UI", "SeriesInstanceUID");
        public static readonly DicomTag SeriesNumber = new DicomTag(0x0020, 0x0011, "IS", "SeriesNumber");
        public static readonly DicomTag SoftwareVersions = new DicomTag(0x0018, 0x1020, "LO", "SoftwareVersions");
        public static readonly DicomTag SpecialNeeds = new DicomTag(0x0038, 0x0050, "LO", "SpecialNeeds");
        public static readonly DicomTag SpecificCharacterSet = new DicomTag(0x0008, 0x0005, "CS", "SpecificCharacterSet");
        public static readonly DicomTag StationName = new DicomTag(0x0008, 0x1010, "SH", "StationName");
        public static readonly DicomTag StudyDate = new DicomTag(0x0008, 0x0020, "DA", "StudyDate");
        public static readonly DicomTag StudyDescription = new DicomTag(0x0008, 0x1030, "LO", "StudyDescription");
        public static readonly DicomTag StudyID = new DicomTag(0x0020, 0x0010, "SH", "StudyID");
        public static readonly DicomTag StudyInstanceUID = new DicomTag(0x0020, 0x000D, "UI", "StudyInstanceUID");
        public static readonly DicomTag StudyTime = new DicomTag(0x0008, 0x0030, "TM", "StudyTime");
        public static readonly DicomTag TransactionUID = new DicomTag(0x0008, 0x1195, "UI", "TransactionUID");
        public static readonly DicomTag TransferSyntaxUID = new DicomTag(0x0002, 0x0010, "UI", "TransferSyntaxUID");
        public static readonly DicomTag VisitComments = new DicomTag(0x0038, 0x4000, "LT", "VisitComments");

        // Written by the stand-in itself (file meta information, image pixel module).
        internal static readonly DicomTag FileMetaInformationVersion = new DicomTag(0x0002, 0x0001, "OB", "FileMetaInformationVersion");
        internal static readonly DicomTag ImplementationClassUID = new DicomTag(0x0002, 0x0012, "UI", "ImplementationClassUID");
        internal static readonly DicomTag SourceApplicationEntityTitle = new DicomTag(0x0002, 0x0016, "AE", "SourceApplicationEntityTitle");
        internal static readonly DicomTag SamplesPerPixel = new DicomTag(0x0028, 0x0002, "US", "SamplesPerPixel");
        internal static readonly DicomTag PhotometricInterpretation = new DicomTag(0x0028, 0x0004, "CS", "PhotometricInterpretation");
        internal static readonly DicomTag PlanarConfiguration = new DicomTag(0x0028, 0x0006, "US", "PlanarConfiguration");
        internal static readonly DicomTag NumberOfFrames = new DicomTag(0x0028, 0x0008, "IS", "NumberOfFrames");
        internal static readonly DicomTag Rows = new DicomTag(0x0028, 0x0010, "US", "Rows");
        internal static readonly DicomTag Columns = new DicomTag(0x0028, 0x0011, "US", "Columns");
        internal static readonly DicomTag BitsAllocated = new DicomTag(0x0028, 0x0100, "US", "BitsAllocated");
        internal static readonly DicomTag BitsStored = new DicomTag(0x0028, 0x0101, "US", "BitsStored");
        internal static readonly DicomTag HighBit = new DicomTag(0x0028, 0x0102, "US", "HighBit");
        internal static readonly DicomTag PixelRepresentation = new DicomTag(0x0028, 0x0103, "US", "PixelRepresentation");
        internal static readonly DicomTag PixelData = new DicomTag(0x7FE0, 0x0010, "OB", "PixelData");
    }
}
