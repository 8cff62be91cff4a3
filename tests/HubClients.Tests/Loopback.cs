using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HubClients.Tests
{
    static class Loopback
    {
        /// <summary>
        /// The clients log to C:\ProgramData\... , which Mono takes as a name in the working folder:
        /// the run works in a temp folder so none lands in the project folder.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void WorkInTemp() => TestSupport.WorkInTemp("hubclients_run");

        /// <summary>Serves one fixed body on every GET; returns the base URL.</summary>
        public static HttpListener Http(string body, out string url)
        {
            url = "http://127.0.0.1:" + TestSupport.FreePort() + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            byte[] answer = Encoding.UTF8.GetBytes(body);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = listener.GetContext();
                        ctx.Response.ContentLength64 = answer.Length;
                        ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                        ctx.Response.Close();
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>UDP peer answering each datagram with reply(datagram).</summary>
        public static UdpClient Udp(Func<byte[], byte[]> reply, out int port)
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        byte[] d = udp.Receive(ref from);
                        byte[] r = reply(d);
                        udp.Send(r, r.Length, from);
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            return udp;
        }

        /// <summary>Runs body with a fresh temp folder as working folder (C:\ paths land there).</summary>
        public static void InTempDir(Action<string> body)
        {
            string dir = Path.Combine(Path.GetTempPath(), "hubclients_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = dir;
                body(dir);
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                try { Directory.Delete(dir, true); } catch { }
            }
        }
    }
}
