using System;
using System.IO;
using System.Threading;
using CSConfiguration;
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
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try { action(); }
            finally { Environment.CurrentDirectory = old; }
        }

        [Fact]
        public void LoggerWritesLineWithSourceAndTime() => InTempFolder(() =>
        {
            Logger.Instance.SetProjectName("LogTest");
            Logger.Instance.log(LogMsgSource.Warning, "disk low");
            string file = @"C:\ProgramData\/LANLEDEX GROUP LLC\LogTest\log.txt", text = "";
            for (int i = 0; i < 50 && !text.Contains("disk low"); i++)
            {
                Thread.Sleep(100);
                try { if (File.Exists(file)) text = File.ReadAllText(file); } catch (IOException) { }
            }
            Assert.Matches(@"^\[\d+:\d+\] \[\d\d.\d\d.\d{4} \d\d.\d\d.\d\d\.\d{3}\(UTC\)\] \[Warning\] - disk low", text);
        });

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
