using System;
using System.IO;
using System.Reflection;
using System.Threading;
using CSConfiguration;
using Microsoft.Win32;
using RenviVex;
using Xunit;

namespace Tools.Tests
{
    // Both parts write under "C:\ProgramData\", which under Mono is a folder of that name in the working folder.
    public class WorkingFolderTests
    {
        static void InTempFolder(Action action)
        {
            string old = Environment.CurrentDirectory;
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            Environment.CurrentDirectory = dir;
            try { action(); }
            finally { Environment.CurrentDirectory = old; Directory.Delete(dir, true); }
        }

        /// <summary>
        /// Runs <paramref name="run"/> in a temp working folder and an AppDomain of its own (the logger is a
        /// singleton that reads its filter once; unloading the domain ends its writer) and returns the
        /// project's log once it holds <paramref name="last"/>, or after 5 s.
        /// </summary>
        static string LogOf(string project, string last, CrossAppDomainDelegate run)
        {
            string file = @"C:\ProgramData\/LANLEDEX GROUP LLC\" + project + @"\log.txt", text = "";
            InTempFolder(() =>
            {
                AppDomain domain = AppDomain.CreateDomain(project, null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    domain.DoCallBack(run);
                    for (int i = 0; i < 50 && !text.Contains(last); i++, Thread.Sleep(100))
                        try { if (File.Exists(file)) text = File.ReadAllText(file); } catch (IOException) { }
                }
                finally { AppDomain.Unload(domain); }
            });
            return text;
        }

        [Fact]
        public void LoggerWritesLineWithSourceAndTime()
        {
            string text = LogOf("LogTest", "disk low", () =>
            {
                Logger.Instance.SetProjectName("LogTest");
                Logger.Instance.log(LogMsgSource.Warning, "disk low");
            });
            Assert.Matches(@"^\[\d+:\d+\] \[\d\d.\d\d.\d{4} \d\d.\d\d.\d\d\.\d{3}\(UTC\)\] \[Warning\] - disk low", text);
        }

        [Fact]
        public void LogFilterFromRegistryDropsSourcesBelowIt()
        {
            string text = LogOf("FilterTest", "shown", () =>
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\LANLEDEX GROUP,LLC\RenviVex"))
                {
                    object old = key.GetValue("LogFilter");
                    key.SetValue("LogFilter", "Warning");
                    Logger.Instance.SetProjectName("FilterTest"); // the filter is read as the logger is created
                    if (old == null) key.DeleteValue("LogFilter"); else key.SetValue("LogFilter", old);
                }
                Logger.Instance.log(LogMsgSource.Information, "hidden");
                Logger.Instance.log(LogMsgSource.Error, "shown");
            });
            Assert.Contains("shown", text);
            Assert.DoesNotContain("hidden", text);
        }

        /// <summary>
        /// The finalizer ("a final attempt to log") wakes the writer for one last pass. Mono runs it at exit
        /// only after it has stopped the writer, a background thread, so a short-lived program loses its
        /// last line here whatever the logger does; the finalizer is called as the runtime would, with a
        /// long log interval so that log() itself leaves the writer asleep.
        /// </summary>
        [Fact]
        public void FinalizerHasTheWriterWriteWhatIsLeft()
        {
            string text = LogOf("LastTest", "last line", () =>
            {
                Logger.LogIntervalInSeconds = 60;
                Logger.Instance.SetProjectName("LastTest");
                Logger.Instance.log("last line");
                typeof(Logger).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Logger.Instance, null);
            });
            Assert.Contains("last line", text);
        }

        [Fact]
        public void ConfigDataSavedAndReadBack() => InTempFolder(() =>
        {
            var cfg = ConfigData.Instance;
            cfg.ProjectName = "CfgTest";
            Assert.False(cfg.ReadConfigFile());
            cfg.AudioInDev = "Mic 1"; cfg.LockLevel = 0x1234; cfg.IsCVL = true; cfg.ProxyPort = 3128;
            cfg.TURNServerRequest = "http://127.0.0.1:8080/server_config.json";
            cfg.WriteConfigFile();
            Assert.True(File.Exists(@"C:\ProgramData\/LANLEDEX GROUP LLC\CfgTest\config.dat"));
            cfg.AudioInDev = ""; cfg.LockLevel = 1; cfg.IsCVL = false; cfg.ProxyPort = 0; cfg.TURNServerRequest = null;
            Assert.True(cfg.ReadConfigFile());
            Assert.Equal(("Mic 1", 0x1234, true, 3128, "http://127.0.0.1:8080/server_config.json", 9104),
                (cfg.AudioInDev, (int)cfg.LockLevel, cfg.IsCVL, cfg.ProxyPort, cfg.TURNServerRequest, cfg._ECPort));
        });
    }
}
