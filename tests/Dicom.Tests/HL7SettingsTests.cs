using CapSure2.Dicom;
using Xunit;

namespace Dicom.Tests
{
    // Job 2 (save/restore settings): "HL7_version" is saved as HL7VersionStr without dots and read
    // back with Enum.Parse(typeof(HL7Interface.HL7Versions), ...), as Dicom.cs does.
    public class HL7SettingsTests
    {
        [Fact]
        public void SavedVersion_ParsesBackToSameVersion()
        {
            var hl7 = HL7Interface.Instance;
            hl7.HL7Version = HL7Interface.HL7Versions.V251;
            Assert.Equal("2.5.1", hl7.HL7VersionStr);
            string saved = hl7.HL7VersionStr.Replace(".", "");
            Assert.Equal(HL7Interface.HL7Versions.V251, (HL7Interface.HL7Versions)System.Enum.Parse(typeof(HL7Interface.HL7Versions), saved));
        }
    }
}
