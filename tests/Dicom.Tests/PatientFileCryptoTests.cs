using System.IO;
using CapSure2.Dicom;
using Xunit;

namespace Dicom.Tests
{
    // Job 14 (patient-file crypto): a session's .pat text is encrypted with a key derived from its
    // session folder name, so only the same folder decrypts it.
    public class PatientFileCryptoTests
    {
        [Fact]
        public void PatientText_RoundTripsInSameFolder_NotInAnother()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string file = Path.Combine(Path.Combine(root, "2026-12-13 10-00-00"), "p.pat");
            string other = Path.Combine(Path.Combine(root, "2026-12-14 10-00-00"), "p.pat");
            const string json = "{\"PatientID\":\"42\",\"LastName\":\"DOE\"}";

            string enc = Utility.EncryptPatient256(json, file);
            Assert.NotEqual(json, enc);
            Assert.Equal(json, Utility.DecryptPatient256(enc, file));
            Assert.ThrowsAny<System.Exception>(() => Assert.Equal(json, Utility.DecryptPatient256(enc, other)));
        }
    }
}
