using System;
using System.Globalization;
using System.IO;
using CapSure2.Core;
using Microsoft.Win32;
using WPFLocalizeExtension.Engine;
using Xunit;

namespace CapSure2.Tests
{
    public class RegistryAndLanguageTests
    {
        [Fact]
        public void HardKillDateAndProductIdAreReadFromTheInstallKey()
        {
            const string install = @"Software\LANLEDEX GROUP LLC\CapSure®2.0";
            // An installation's key and values are put back afterwards; a key the test made is removed.
            object[] saved;
            using (RegistryKey existing = Registry.LocalMachine.OpenSubKey(install))
                saved = existing == null ? null : new[] { existing.GetValue("aa123"), existing.GetValue("ProductId") };
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(install))
                {
                    key.SetValue("aa123", "001152"); // 15/01/2020
                    key.SetValue("ProductId", "CapSure2Vista");
                }
                Assert.True(Utilities.Instance.CheckHardKillDate());
                Assert.Equal("15/01/2020", Utilities.Instance.GetExpireDate());
                Assert.Equal(Utilities.CAPSURE2_VISTA_PRODUCT_ID, Utilities.Instance.GetCapSureProductId());

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(install))
                {
                    key.SetValue("aa123", "912319"); // 31/12/2099
                    key.SetValue("ProductId", "CapSure3");
                }
                Assert.False(Utilities.Instance.CheckHardKillDate());
                Assert.Equal(-1, Utilities.Instance.GetCapSureProductId());
            }
            finally
            {
                if (saved == null)
                    Registry.LocalMachine.DeleteSubKeyTree(install, false);
                else
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(install))
                    {
                        if (saved[0] == null) key.DeleteValue("aa123", false); else key.SetValue("aa123", saved[0]);
                        if (saved[1] == null) key.DeleteValue("ProductId", false); else key.SetValue("ProductId", saved[1]);
                    }
            }
        }

        [Fact]
        public void AppSettingIsReadFromAConfigFileWithComments()
        {
            // AppConfigManager reads the domain's own config file, so it runs in a domain given this one.
            string config = Path.Combine(TestSupport.TempDir(), "CapSure2.exe.config");
            File.WriteAllText(config, "<configuration>\n  <!-- licence service -->\n  <appSettings>\n    <!-- stand-in -->\n" +
                "    <add key=\"serverURL\" value=\"http://127.0.0.1:9120/LicenseService.asmx\" />\n  </appSettings>\n</configuration>\n");
            AppDomain domain = AppDomain.CreateDomain("config", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(ReadServerUrl);
                Assert.Equal("http://127.0.0.1:9120/LicenseService.asmx", domain.GetData("serverURL"));
            }
            finally { AppDomain.Unload(domain); }
        }

        static void ReadServerUrl()
        {
            AppDomain.CurrentDomain.SetData("serverURL", AppConfigManager.GetAttribute("appSettings", "serverURL"));
        }

        [Fact]
        public void TranslationsResolveInTheCultureSetOnLocalizeDictionary()
        {
            // OnStartup sets the culture of the settings language ("French" -> fr-FR); the texts are English.
            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo("fr-FR");
            Assert.Equal("License has expired", Utilities.Instance.Localize("License_has_expired"));
            Assert.Null(Utilities.Instance.Localize("No_such_key"));
        }
    }
}
