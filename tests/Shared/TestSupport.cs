using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace System.Runtime.CompilerServices
{
    // net48 lacks this attribute; the C# compiler honours a declaration of it in the assembly.
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

/// <summary>Compiled into every test project (tests/Directory.Build.props).</summary>
static class TestSupport
{
    /// <summary>A loopback TCP port free at the moment of the call.</summary>
    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>
    /// Makes a folder of this run under the temp folder the working folder (Mono takes "C:\ProgramData\..."
    /// as a name in it) and removes it when the test domain is unloaded or the process ends.
    /// </summary>
    public static void WorkInTemp(string name)
    {
        Environment.CurrentDirectory = RemovedAtEnd(Path.Combine(Path.GetTempPath(), name + "_" + Process.GetCurrentProcess().Id));
    }

    /// <summary>A new folder under the temp folder, removed when the test domain is unloaded or the process ends.</summary>
    public static string TempDir(string prefix = "")
    {
        return RemovedAtEnd(Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N")));
    }

    static string RemovedAtEnd(string dir)
    {
        Directory.CreateDirectory(dir);
        EventHandler remove = (s, e) => { try { Directory.Delete(dir, true); } catch (Exception) { } };
        AppDomain.CurrentDomain.ProcessExit += remove;
        AppDomain.CurrentDomain.DomainUnload += remove;
        return dir;
    }
}
