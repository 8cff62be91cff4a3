using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using RenviVex;

namespace CVLWatchDog
{
    /// <summary>
    /// Keeps the programs listed in config.dat running: after StartDelay, every MonitorInterval it
    /// starts each one that is not running (found by executable name, as the hub does). For a
    /// CheckAggConnection entry, once AggStartupTimeout has passed since its start, the aggregate
    /// (the hub on 127.0.0.1:9104) must accept a connection within AggConnectionTimeout, or the
    /// program is ended and so restarted on the next round.
    /// </summary>
    class WatchDog
    {
        private static readonly WatchDog _instance = new WatchDog();
        public static WatchDog Instance { get { return _instance; } }

        private string _aggIP = "127.0.0.1";
        private int _aggPort = 9104;

        private WatchDog()
        {
        }

        /// <summary>
        /// Reads the config now and watches on a background thread; without a readable config
        /// nothing is watched.
        /// </summary>
        public void StartProcess()
        {
            ConfigData cd;
            ConfigManager cm = new ConfigManager("CVLWatchDog");
            if (!cm.ReadConfigFile(out cd))
            {
                Log(LogMsgSource.Error, "WatchDog.StartProcess() - could not read " + cm.GetConfigFilePath());
                return;
            }

            Thread t = new Thread(() => Monitor(cd));
            t.Name = "WatchDog";
            t.IsBackground = true;
            t.Start();
        }

        private void Monitor(ConfigData cd)
        {
            Thread.Sleep(Math.Max(0, cd.StartDelay));
            Dictionary<WDProcess, DateTime> started = new Dictionary<WDProcess, DateTime>();
            foreach (WDProcess p in cd.WDProcessCol)
                started[p] = DateTime.Now;

            while (true)
            {
                foreach (WDProcess p in cd.WDProcessCol)
                {
                    Process[] running = GetProcesses(p);
                    if (running.Length == 0)
                    {
                        if (StartApplication(p))
                            started[p] = DateTime.Now;
                    }
                    else if (p.CheckAggConnection
                        && (DateTime.Now - started[p]).TotalMilliseconds >= cd.AggStartupTimeout
                        && !IsAggReachable(cd.AggConnectionTimeout))
                    {
                        Log(LogMsgSource.Error, "WatchDog.Monitor() - no aggregate connection, ending " + p.File);
                        foreach (Process r in running)
                        {
                            try { r.Kill(); r.WaitForExit(1000); }
                            catch (Exception ex) { Log(LogMsgSource.Error, "WatchDog.Monitor() - kill threw exception: " + ex.Message); }
                        }
                    }
                }
                Thread.Sleep(Math.Max(1, cd.MonitorInterval));
            }
        }

        private Process[] GetProcesses(WDProcess p)
        {
            string name = p.File.EndsWith(".exe") ? p.File.Substring(0, p.File.Length - 4) : p.File;
            try
            {
                return Process.GetProcessesByName(name);
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.Error, "WatchDog.GetProcesses() threw exception: " + ex.Message);
            }
            return new Process[0];
        }

        private bool StartApplication(WDProcess p)
        {
            // As the hub does: ExeName may be given with or without ".exe".
            string fullPath = Path.Combine(p.Path, p.File.EndsWith(".exe") ? p.File : p.File + ".exe");
            try
            {
                if (File.Exists(fullPath))
                {
                    ProcessStartInfo info = new ProcessStartInfo
                    {
                        FileName = fullPath,
                        WorkingDirectory = p.Path,
                        Arguments = p.Arguments,
                        WindowStyle = p.IsHidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
                    };
                    Process.Start(info);
                    Log(LogMsgSource.Debug, "WatchDog.StartApplication() - started " + fullPath);
                    return true;
                }
                Log(LogMsgSource.Error, "WatchDog.StartApplication() - File does not exist: " + fullPath);
            }
            catch (Exception ex)
            {
                Log(LogMsgSource.Error, "WatchDog.StartApplication() threw exception: " + ex.Message);
            }
            return false;
        }

        private bool IsAggReachable(int timeout)
        {
            try
            {
                using (TcpClient c = new TcpClient())
                {
                    return c.ConnectAsync(_aggIP, _aggPort).Wait(Math.Max(1, timeout)) && c.Connected;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        private void Log(LogMsgSource src, string msg)
        {
            Logger.Instance.log(src, msg);
        }
    }
}
