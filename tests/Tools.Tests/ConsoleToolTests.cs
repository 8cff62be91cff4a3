using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tools.Tests
{
    // The console tools run as the README starts them (mono <exe>) in a temp working folder.
    public class ConsoleToolTests
    {
        static string NewDir() => TestSupport.TempDir();

        static string Run(string exe, string dir, string args = "", string eventLog = null)
        {
            var psi = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe)}\" {args}")
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            if (eventLog != null) psi.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + eventLog;
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(30000));
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        [Fact]
        public void BackupAllConfigFilesBacksUpConfigAndMigratesE3Config()
        {
            // Under Mono the Windows root is a folder of that literal name; "\config.dat" joins into the file name.
            string dir = NewDir(), root = Path.Combine(dir, @"C:\ProgramData\LANLEDEX GROUP LLC");
            Directory.CreateDirectory(Path.Combine(root, "ClearSteth"));
            Directory.CreateDirectory(Path.Combine(root, "EncounterConnection"));
            File.WriteAllText(root + @"/ClearSteth\config.dat", "cfg");
            File.WriteAllText(root + @"/EncounterConnection\e3_config.dat", "e3");
            string output = Run("BackupAllConfigFiles.exe", dir);
            Assert.Contains("Backed up:", output);
            Assert.Contains("Migrated:", output);
            Assert.Equal("cfg", File.ReadAllText(root + @"/ClearSteth\_prevconfig.dat"));
            Assert.Equal("e3", File.ReadAllText(root + @"\sydeNia\e3_config.dat"));
            Assert.False(File.Exists(root + @"/EncounterConnection\e3_config.dat"));
        }

        [Fact]
        public void SaveC3ConfigOverwritesTheBackup()
        {
            // CommonApplicationData is /usr/share under Mono (fixed there); the rest of the path is one file name.
            string share = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string src = Path.Combine(share, @"LanleDex Group LLC\sydeNia\e3_config.dat");
            string prev = Path.Combine(share, @"LanleDex Group LLC\sydeNia\e3_config_prev.dat");
            PrivateShare.Run(() =>
            {
                File.WriteAllText(src, "new");
                File.WriteAllText(prev, "old");
                Run("SaveC3Config.exe", NewDir());
                Assert.Equal("new", File.ReadAllText(prev));
            });
        }

        [Fact]
        public void EventSourceToolRegistersOnlyASingleArgument()
        {
            // Mono's file-backed event log makes the registration visible.
            string log = NewDir();
            Run("EventSourceTool.exe", log, "One Two", log);
            Assert.Empty(Directory.GetDirectories(log));
            Run("EventSourceTool.exe", log, "GMTestSource", log);
            Assert.True(Directory.Exists(Path.Combine(log, "GMTestSource", "GMTestSource")));
        }
    }
}
