// Stand-in for nHapi's HL7 v2.5.1 model namespaces (NHapi.Model.V251.Datatype/Segment/Group/Message): the DICOM module
// (006) imports them with using lines and uses no type of them, so each namespace holds only an internal marker.
namespace NHapi.Model.V251.Datatype { internal static class NamespaceMarker { } }
namespace NHapi.Model.V251.Segment { internal static class NamespaceMarker { } }
namespace NHapi.Model.V251.Group { internal static class NamespaceMarker { } }
namespace NHapi.Model.V251.Message { internal static class NamespaceMarker { } }
