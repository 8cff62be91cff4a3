using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using CapSure2.SettingsPersistence;
using Xunit;

namespace CapSure2Plugins.Tests
{
    /// <summary>
    /// The service's Init(core) loads settings.xml and then asks the core for its logger. No ICore
    /// can be made under Mono (it names WPF's Application), so the tests run that loading step alone.
    /// The file lives where the app keeps it, in a private /usr/share of each test (tests/Shared/UsrShare).
    /// </summary>
    public class SettingsPersistenceTests
    {
        static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LANLEDEX GROUP LLC\CapSure2.0");
        static readonly string SettingsFile = Path.Combine(Folder, "settings.xml");
        // Off Windows the backslash stays inside the folder name, but XmlDocument.Load reads its
        // path as a URI where it is a separator: that spelling is linked to the same folder.
        static readonly string UriFolder = Folder.Replace('\\', '/');

        [DllImport("libc")]
        static extern int symlink(string target, string link);

        static void InAppFolder(Action body)
        {
            PrivateShare.Run(() =>
            {
                Directory.CreateDirectory(Folder);
                if (!Directory.Exists(UriFolder))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(UriFolder));
                    Assert.Equal(0, symlink(Folder, UriFolder));
                }
                body();
            });
        }

        static SettingsPersisteceService Load()
        {
            var service = new SettingsPersisteceService();
            typeof(SettingsPersisteceService).GetMethod("LoadPersistedData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
            return service;
        }

        [Fact]
        public void ModuleSettingsSavedToFileAreReadBackAndUnknownModuleGetsNone()
        {
            InAppFolder(() =>
            {
                File.Delete(SettingsFile);
                var service = Load();
                service.SetDataRef("CapSure2.StoreForward", "mirror_folder", "/tmp/mirror");
                service.SetDataVal<int>("CapSure2.SessionManager", "count", 3);
                service.SaveSettings();

                var reread = Load();
                Assert.Equal("/tmp/mirror", reread.GetDataRef<string>("CapSure2.StoreForward", "mirror_folder"));
                Assert.Equal(3, reread.GetDataVal<int>("CapSure2.SessionManager", "count"));
                Assert.Null(reread.GetDataRef<string>("CapSure2.Unknown", "mirror_folder"));
                Assert.Null(reread.GetDataVal<bool>("CapSure2.Unknown", "flag"));
                // 004 and 011 scan the file line by line, so each value stays on one line.
                Assert.Contains(File.ReadAllLines(SettingsFile), l => l.Trim() == "<mirror_folder>/tmp/mirror</mirror_folder>");
            });
        }

        [Fact]
        public void FirstRunWithoutTheFolderCreatesItAndSaves()
        {
            PrivateShare.Run(() =>
            {
                Assert.False(Directory.Exists(Folder));
                var service = Load();
                service.SetDataRef("CapSure2.StoreForward", "mirror_folder", "/tmp/mirror");
                service.SaveSettings();
                Assert.True(File.Exists(SettingsFile));
            });
        }

        [Fact]
        public void UnreadableFileStartsEmptyAndClearedModuleLosesItsKeys()
        {
            InAppFolder(() =>
            {
                File.WriteAllText(SettingsFile, "<capsure2><broken");
                var service = Load();
                Assert.Null(service.GetDataRef<string>("M", "k"));
                service.SetDataRef("M", "k", "v");
                service.ClearSettings("M");
                Assert.Null(service.GetDataRef<string>("M", "k"));
            });
        }

        [Fact]
        public void WindowSizeWrittenWithCommaDecimalsIsRead()
        {
            InAppFolder(() =>
            {
                File.WriteAllText(SettingsFile, "<capsure2><UI><WindowSize>1024,5;768</WindowSize></UI></capsure2>");
                Assert.Equal(new System.Windows.Size(1024.5, 768), Load().GetDataVal<System.Windows.Size>("UI", "WindowSize"));
            });
        }
    }
}
