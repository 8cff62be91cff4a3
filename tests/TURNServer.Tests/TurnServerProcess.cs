using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace TURNServer.Tests
{
    /// <summary>
    /// Starts TURNServer.exe as the README does (mono TURNServer.exe 127.0.0.1 port) in a temp
    /// working folder holding the shipped links.txt, and stops it at the end.
    /// </summary>
    public sealed class TurnServerProcess : IDisposable
    {
        public int Port;
        public readonly string Dir;
        public readonly StringBuilder Output = new StringBuilder();
        Process _proc;

        public TurnServerProcess()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Dir = Path.Combine(Path.GetTempPath(), "turn_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            File.Copy(Path.Combine(bin, "links.txt"), Path.Combine(Dir, "links.txt"));
            // a port below the ephemeral range; another one if the server can't bind it
            var rnd = new Random();
            for (int attempt = 0; attempt < 5; attempt++)
            {
                Port = rnd.Next(20000, 30000);
                var ready = new ManualResetEvent(false);
                var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "TURNServer.exe") + "\" 127.0.0.1 " + Port)
                { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                _proc = new Process { StartInfo = psi };
                DataReceivedEventHandler h = (s, e) =>
                {
                    if (e.Data == null) return;
                    lock (Output) Output.AppendLine(e.Data);
                    if (e.Data.Contains("Waiting for data")) ready.Set();
                };
                _proc.OutputDataReceived += h;
                _proc.ErrorDataReceived += h;
                _proc.Start();
                _proc.BeginOutputReadLine();
                _proc.BeginErrorReadLine();
                if (!ready.WaitOne(30000))
                    throw new Exception("TURNServer did not start: " + Output);
                lock (Output)
                    if (!Output.ToString().Contains("CreateListeningSocket() threw"))
                        return;
                try { _proc.Kill(); _proc.WaitForExit(5000); } catch { }
            }
            throw new Exception("TURNServer could not bind: " + Output);
        }

        public void Dispose()
        {
            try { _proc.Kill(); _proc.WaitForExit(5000); } catch { }
            // the logger's folder name holds backslashes, which MONO_IOMAP keeps managed code from deleting
            try { Process.Start("rm", "-rf \"" + Dir + "\"").WaitForExit(5000); } catch { }
        }
    }
}
