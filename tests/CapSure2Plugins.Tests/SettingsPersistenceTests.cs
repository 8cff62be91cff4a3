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
    /// The file lives where the app keeps it; one there before the test is put back afterwards, and
    /// the folders the test made are removed.
    /// </summary>
    public class SettingsPersistenceTests : IDisposable
    {
        static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"LANLEDEX GROUP LLC\CapSure2.0");
        static readonly string SettingsFile = Path.Combine(Folder, "settings.xml");
        // Off Windows the backslash stays inside the folder name, but XmlDocument.Load reads its
        // path as a URI where it is a separator: that spelling is linked to the same folder.
        static readonly string UriFolder = Folder.Replace('\\', '/');
        readonly string saved;
        readonly bool linked, madeFolder, madeUriParent;

        [DllImport("libc")]
        static extern int symlink(string target, string link);

        public SettingsPersistenceTests()
        {
            madeFolder = !Directory.Exists(Folder);
            Directory.CreateDirectory(Folder);
            if (!Directory.Exists(UriFolder))
            {
                madeUriParent = !Directory.Exists(Path.GetDirectoryName(UriFolder));
                Directory.CreateDirectory(Path.GetDirectoryName(UriFolder));
                linked = symlink(Folder, UriFolder) == 0;
            }
            if (File.Exists(SettingsFile))
                saved = File.ReadAllText(SettingsFile);
        }

        public void Dispose()
        {
            if (saved != null)
                File.WriteAllText(SettingsFile, saved);
            else
                File.Delete(SettingsFile);
            if (linked)
                File.Delete(UriFolder);
            if (madeUriParent)
                Directory.Delete(Path.GetDirectoryName(UriFolder));
            if (madeFolder)
                Directory.Delete(Folder, true);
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
        }

        [Fact]
        public void UnreadableFileStartsEmptyAndClearedModuleLosesItsKeys()
        {
            File.WriteAllText(SettingsFile, "<capsure2><broken");
            var service = Load();
            Assert.Null(service.GetDataRef<string>("M", "k"));
            service.SetDataRef("M", "k", "v");
            service.ClearSettings("M");
            Assert.Null(service.GetDataRef<string>("M", "k"));
        }

        [Fact]
        public void WindowSizeWrittenWithCommaDecimalsIsRead()
        {
            File.WriteAllText(SettingsFile, "<capsure2><UI><WindowSize>1024,5;768</WindowSize></UI></capsure2>");
            Assert.Equal(new System.Windows.Size(1024.5, 768), Load().GetDataVal<System.Windows.Size>("UI", "WindowSize"));
        }
    }
}
