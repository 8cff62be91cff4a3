using System;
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
}
