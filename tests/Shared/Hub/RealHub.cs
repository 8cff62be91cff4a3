using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ObleBex;
using ZalsaNex;

/// <summary>
/// The hub (040) as the README starts it: `mono sydeNia.exe` on 127.0.0.1:9104 (WebSocket 9107), in a temp folder
/// that is also the test's working folder (C:\ paths land there) and that of the programs started with Start.
/// Dispose ends those programs, puts the working folder back and removes the temp folder.
/// Compiled into the test projects that name it (tests/Shared/Hub).
/// </summary>
sealed class RealHub : IDisposable
{
    public readonly string Dir = TestSupport.TempDir("realhub_");
    readonly string _cwd = Environment.CurrentDirectory;
    readonly List<Process> _programs = new List<Process>();

    /// <summary>prepare runs in the temp folder before the hub starts (config files, registry).</summary>
    public RealHub(Action prepare = null)
    {
        Environment.CurrentDirectory = Dir;
        prepare?.Invoke();
        Process hub = Start("sydeNia.exe");
        if (!(hub.StandardOutput.ReadLine() ?? "").Contains("listening"))
        {
            Dispose();
            throw new InvalidOperationException("the hub did not start");
        }
    }

    /// <summary>Starts a program of the test's output folder under Mono, working in the temp folder.</summary>
    public Process Start(string exe)
    {
        var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\"")
            { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true };
        Process p = Process.Start(psi);
        _programs.Add(p);
        return p;
    }

    public void Dispose()
    {
        foreach (Process p in _programs)
        {
            try { p.Kill(); p.WaitForExit(5000); } catch (InvalidOperationException) { }
            p.Dispose();
        }
        Environment.CurrentDirectory = _cwd;
        Directory.Delete(Dir, true);
    }

    /// <summary>Polls every 100 ms, at most tries times.</summary>
    public static bool Eventually(Func<bool> cond, int tries = 100)
    {
        for (int i = 0; i < tries; i++)
        {
            if (cond()) return true;
            Thread.Sleep(100);
        }
        return false;
    }
}

/// <summary>A program's hub link as 036 makes it, registered as one endpoint; keeps what arrives.</summary>
sealed class HubClient : BaseClientConnection, IDisposable
{
    readonly BlockingCollection<(MessageHeaderData mhd, byte[] msg)> _received = new BlockingCollection<(MessageHeaderData, byte[])>();

    public HubClient(ApplicationEndpoint endpoint) : base("HubTestClient", "127.0.0.1", 9104)
    {
        if (!Connect2EndPoint(endpoint))
            throw new InvalidOperationException("no hub on 127.0.0.1:9104");
    }

    public override void ProcessCapSureMsg(MessageHeaderData mhd, byte[] msg) { _received.Add((mhd, msg)); }

    /// <summary>The next message of T's command within ms (others are skipped), or null.</summary>
    public T Next<T>(int ms = 10000) where T : BaseMessage<T>, new()
    {
        T t = new T();
        while (_received.TryTake(out var m, ms))
            if (m.mhd != null && m.mhd.CommandId == t.CommandId)
            {
                t.InitfromXml(m.msg, m.mhd);
                return t;
            }
        return null;
    }

    public void Dispose() { CloseSocket(); }
}
