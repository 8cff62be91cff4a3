using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LicenceAgent.Tests
{
    static class Util
    {
        public static string TempDir() => TestSupport.TempDir("licagent_");

        /// <summary>Polls every 100 ms, at most tries times.</summary>
        public static bool Eventually(Func<bool> cond, int tries)
        {
            for (int i = 0; i < tries; i++)
            {
                if (cond()) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public static Process Start(string exe, string dir)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\"")
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
            return Process.Start(psi);
        }
    }
}
