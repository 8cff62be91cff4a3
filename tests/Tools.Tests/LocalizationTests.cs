using System.IO;
using GMLocalizationLib;
using Xunit;

namespace Tools.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void CsvTableGivesTranslationAndFallsBackToEnglish()
        {
            string csv = Path.GetTempFileName();
            File.WriteAllLines(csv, new[] { "cs-Hello,Ola,Hola,Bonjour,Ciao,Hallo", "cs-bad,only,three" });
            var loc = GMLocalization.Instance;
            loc.ResetDictionary();
            Assert.True(loc.PopulateFromCSVFile(csv));
            Assert.Equal("Hola", loc.GetLocalizedString(GMLocalization.SPANISH_ID, " CS-HELLO ", "Hello"));
            Assert.Equal("Hello", loc.GetLocalizedString(42, "cs-hello", "Hello"));
            Assert.Equal("Bad", loc.GetLocalizedString(GMLocalization.FRENCH_ID, "cs-bad", "Bad"));
            File.Delete(csv);
        }

        [Fact]
        public void ExportedTranslationWithCommaLoadsBackUnchanged()
        {
            string csv = Path.GetTempFileName();
            var loc = GMLocalization.Instance;
            loc.ResetDictionary();
            loc.AddLocalizedString("cs-Wait", "Aguarde, por favor", "Espere, por favor", "Attendez", "Attendere", "Bitte warten");
            Assert.True(loc.BuildCSVFile(csv));
            loc.ResetDictionary();
            Assert.True(loc.PopulateFromCSVFile(csv));
            Assert.Equal("Espere, por favor", loc.GetLocalizedString(GMLocalization.SPANISH_ID, "cs-wait", "Please wait"));
            Assert.Equal("Bitte warten", loc.GetLocalizedString(GMLocalization.GERMAN_ID, "cs-wait", "Please wait"));
            File.Delete(csv);
        }

        [Fact]
        public void SingleLanguageTranslationIsReturnedAsGiven()
        {
            var loc = GMLocalization.Instance;
            loc.ResetDictionary();
            loc.AddLocalizedString(GMLocalization.GERMAN_ID, "cs-Yes", " Ja ");
            Assert.Equal("Ja", loc.GetLocalizedString(GMLocalization.GERMAN_ID, "cs-yes", "Yes"));
        }
    }
}
