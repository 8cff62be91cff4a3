using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CVLWatchDog;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;
using ZalsaNex;

namespace HubClients.Tests
{
    public class CVLWatchDogTests
    {
        const string Company = @"Software\LANLEDEX GROUP,LLC\";
        const string Host = "class H { static void Main(string[] a) { var t = System.Type.GetType(\"CVLWatchDog.WatchDog, CVLWatchDog\"); object w = t.GetProperty(\"Instance\").GetValue(null);" +
            " t.GetField(\"_aggPort\", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(w, int.Parse(a[0]));" +
            " t.GetMethod(\"StartProcess\").Invoke(w, null); System.Console.ReadLine(); } }";

        static void WriteConfig(string xml, string dir = "")
        {
            string path = Path.Combine(dir, new ConfigManager("CVLWatchDog").GetConfigFilePath());
            Directory.CreateDirectory(path.Substring(0, path.Length - @"\config.dat".Length));
            File.WriteAllText(path, xml);
        }

        static string Proc(string ep, string key, string extra) =>
            "<Process><EpName>" + ep + "</EpName><RegKey>" + key + "</RegKey>" + extra + "</Process>";

        [Fact]
        public void ConfigListsProcessesFoundInRegistryAndRejectsIncompleteEntries()
        {
            string key = "WDTest" + Guid.NewGuid().ToString("N");
            using (var rk = Registry.LocalMachine.CreateSubKey(Company + key))
            {
                rk.SetValue("Path", "/opt/app");
                rk.SetValue("ExeName", "App.exe");
            }
            try
            {
                Loopback.InTempDir(dir =>
                {
                    WriteConfig("<Command><MonitorInterval>500</MonitorInterval><StartDelay>7</StartDelay><AggStartupTimeout>9</AggStartupTimeout><AggConnectionTimeout>11</AggConnectionTimeout>" +
                        Proc(((int)ApplicationEndpoint.CVLConnect).ToString(), key, "<IsHidden> TRUE </IsHidden><Arguments>-a</Arguments><CheckAggConnection>true</CheckAggConnection>") +
                        Proc("12", "NoSuchKey" + key, "<Arguments/>") + Proc("x", key, "<Arguments/>") + "</Command>");
                    Assert.True(new ConfigManager("CVLWatchDog").ReadConfigFile(out ConfigData cd));
                    var p = Assert.Single(cd.WDProcessCol);
                    Assert.Equal(new object[] { 500, 7, 9, 11, ApplicationEndpoint.CVLConnect, "App.exe", "/opt/app", true, "-a", true },
                        new object[] { cd.MonitorInterval, cd.StartDelay, cd.AggStartupTimeout, cd.AggConnectionTimeout, p.Endpoint, p.File, p.Path, p.IsHidden, p.Arguments, p.CheckAggConnection });

                    WriteConfig("<Command><MonitorInterval>500</MonitorInterval>" + Proc("1", key, "") + "</Command>");
                    Assert.True(new ConfigManager("CVLWatchDog").ReadConfigFile(out cd));
                    Assert.Equal("", Assert.Single(cd.WDProcessCol).Arguments);
                });
            }
            finally { Registry.LocalMachine.DeleteSubKey(Company + key); }
        }

        [Fact]
        public void WatchDogRestartsProgramAndEndsItWhenTheAggregateIsUnreachable()
        {
            string key = "WDTest" + Guid.NewGuid().ToString("N");
            string exe = "wd" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string bin = Path.Combine(Path.GetTempPath(), key);
            Directory.CreateDirectory(bin);
            File.Copy("/bin/sleep", Path.Combine(bin, exe + ".exe"));
            using (var rk = Registry.LocalMachine.CreateSubKey(Company + key))
            {
                rk.SetValue("Path", bin);
                rk.SetValue("ExeName", exe);
            }
            var agg = new TcpListener(IPAddress.Loopback, 0);
            agg.Start();
            WriteConfig("<Command><MonitorInterval>100</MonitorInterval><StartDelay>0</StartDelay><AggStartupTimeout>0</AggStartupTimeout><AggConnectionTimeout>300</AggConnectionTimeout>" +
                Proc("1", key, "<Arguments>20</Arguments><CheckAggConnection>true</CheckAggConnection>") + "</Command>", bin);
            // The watchdog runs in a process of its own, which ends it (no thread of it stays in the test run):
            // a host compiled here does what the app's window does, its aggregate port set to the test's listener.
            string host = Path.Combine(bin, "host.exe");
            Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters(new string[0], host) { GenerateExecutable = true }, Host).Errors);
            var psi = new ProcessStartInfo("mono", $"\"{host}\" {((IPEndPoint)agg.LocalEndpoint).Port}") { WorkingDirectory = bin, UseShellExecute = false, RedirectStandardInput = true };
            psi.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
            Process watchDog = Process.Start(psi);
            Func<int> pid = () => Process.GetProcessesByName(exe).Select(p => p.Id).FirstOrDefault();
            Func<Func<bool>, bool> waitFor = cond => { for (int i = 0; i < 100; i++) { if (cond()) return true; Thread.Sleep(100); } return false; };
            try
            {
                Assert.True(waitFor(() => pid() != 0));
                int first = pid();
                Process.GetProcessById(first).Kill();
                Assert.True(waitFor(() => { int n = pid(); return n != 0 && n != first; }));
                int second = pid();
                Thread.Sleep(500);
                Assert.Equal(second, pid());

                agg.Stop();
                Assert.True(waitFor(() => { int n = pid(); return n != 0 && n != second; }));
            }
            finally
            {
                if (!watchDog.HasExited) watchDog.Kill();
                watchDog.WaitForExit();
                foreach (var p in Process.GetProcessesByName(exe)) p.Kill();
                agg.Stop();
                Registry.LocalMachine.DeleteSubKey(Company + key);
                Directory.Delete(bin, true);
            }
        }
    }
}
