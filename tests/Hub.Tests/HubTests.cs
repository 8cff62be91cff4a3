using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using ObleBex;
using sydeNia.Aggregates;
using sydeNia.Configuration;
using TeldaVik.TCP.Servers;
using TeldaVik.Utilities;
using Xunit;
using ZalsaNex;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hub.Tests
{
    public class HubTests
    {
        const ApplicationEndpoint EP_A = ApplicationEndpoint.ECServer;
        const ApplicationEndpoint EP_A_LOCAL = ApplicationEndpoint.ECServer_LOCAL;
        const ApplicationEndpoint EP_B = ApplicationEndpoint.EMServer;

        [Fact]
        public void ProgramStartsHubFromConfigMain()
        {
            int port = TestSupport.FreePort();
            string dir = TempDir();
            string cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = dir;
                var mgr = new ConfigManager_Main("sydeNia");
                var cd = new ConfigData_Main { ListeningPort = port, WSPort = 0, AggType = AggregateType.CVL };
                cd.Endpoints.Add(new InstalledApplication("ECServer", "HubTestApp"));
                mgr.WriteConfigFile(cd);
                var read = (ConfigData_Main)mgr.ReadConfigFile();
                Assert.Equal(new object[] { port, 0, AggregateType.CVL, "ECServer", "HubTestApp" },
                    new object[] { read.ListeningPort, read.WSPort, read.AggType, read.Endpoints[0].Endpoint, read.Endpoints[0].RegKey });

                var main = typeof(Aggregate).Assembly.GetType("sydeNia.Program").GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
                new Thread(() => main.Invoke(null, new object[] { new string[0] })) { IsBackground = true }.Start();
                var client = new HubClient(port);
                Assert.True(Eventually(() => client.Connect2EndPoint(EP_A)));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void HubRoutesToLocalTwinOfRegisteredEndpointOnly()
        {
            int port = TestSupport.FreePort();
            StartHub(port, 0);
            var a = new HubClient(port);
            var b = new HubClient(port);
            Assert.True(a.Connect2EndPoint(EP_A));
            Assert.True(b.Connect2EndPoint(EP_B));

            // plain name and ALL stay in the hub; the _local twin reaches the client registered as EP_A
            b.SendToRemote(Request(EP_B, EP_A));
            b.SendToRemote(Request(EP_B, ApplicationEndpoint.ALL));
            Assert.True(Eventually(() => { b.SendToRemote(Request(EP_B, EP_A_LOCAL)); return a.Received.Count > 0; }));
            MessageHeaderData first = a.Received.First();
            Assert.Equal(CapSureRemoteCmd.IsEndpointRunningReqCmd, first.CommandId);
            Assert.Equal(EP_A_LOCAL, first.DestinationEndpoint);
            Assert.Empty(b.Received);
        }

        [Fact]
        public void DisconnectedClientIsRemovedAndUnreadableHeaderDropped()
        {
            var hub = new HubProbe(new ConfigData_Main { WSPort = 0 });
            var a = new FakeClient();
            var b = new FakeClient();
            hub.Connected(a);
            hub.Connected(b);
            hub.Handle(Register(EP_A), a);

            hub.Handle(Request(EP_B, EP_A_LOCAL), b);
            Assert.Single(a.Sent);
            hub.Handle(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, b);
            hub.Disconnected(a);
            Assert.True(a.Disposed);
            hub.Handle(Request(EP_B, EP_A_LOCAL), b);
            Assert.Single(a.Sent);
            Assert.Empty(b.Sent);
        }

        [Fact]
        public void StartsAndStopsInstalledEndpointFromConfigAndRegistry()
        {
            string dir = TempDir();
            File.Copy("/bin/sleep", Path.Combine(dir, "hubtestsleep.exe"));
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\LANLEDEX GROUP,LLC\HubTestApp"))
            {
                rk.SetValue("Path", dir);
                rk.SetValue("ExeName", "hubtestsleep");
            }
            try
            {
                var cd = new ConfigData_Main { WSPort = 0, BaseRegistryKey = "HKEY_CURRENT_USER" };
                cd.Endpoints.Add(new InstalledApplication("ecserver", "HubTestApp"));
                var hub = new HubProbe(cd);

                Assert.False(hub.Start(EP_B));
                Assert.True(hub.Start(EP_A_LOCAL, "30"));
                Assert.True(Eventually(() => hub.Running(EP_A)));
                Assert.True(hub.Stop(EP_A));
                Assert.False(hub.Running(EP_A));
            }
            finally { Registry.CurrentUser.DeleteSubKey(@"Software\LANLEDEX GROUP,LLC\HubTestApp"); }
        }

        [Fact]
        public void WebSocketClientGetsPongAndRoutedMessageAsJson()
        {
            int port = TestSupport.FreePort(), wsPort = TestSupport.FreePort();
            StartHub(port, wsPort);
            using (var ws = new TcpClient("127.0.0.1", wsPort))
            {
                NetworkStream s = ws.GetStream();
                s.ReadTimeout = 5000;
                byte[] hs = Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\nHost: 127.0.0.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
                s.Write(hs, 0, hs.Length);
                Assert.Contains("s3pPLMBiTxaQ9kYGzzhZRbK+xOo=", ReadHandshake(s));

                WriteFrame(s, 0x2, Register(EP_A));
                WriteFrame(s, 0x1, Encoding.UTF8.GetBytes("{\"type\":\"Ping\"}"));
                Assert.Equal("{\"type\":\"Pong\"}", Encoding.UTF8.GetString(ReadFrame(s)));

                var b = new HubClient(port);
                Assert.True(b.Connect2EndPoint(EP_B));
                b.SendToRemote(Request(EP_B, EP_A_LOCAL));
                string json = Encoding.UTF8.GetString(ReadFrame(s));
                Assert.StartsWith("{\"type\":\"CRM\", \"messageType\":\"IsEndpointRunningReq\", \"sourceEndpoint\":" + (int)EP_B, json);
                Assert.EndsWith("\"innerMessage\":{\"Endpoint\":" + (int)EP_A + "}}", json);
            }
        }

        #region helpers
        static byte[] Request(ApplicationEndpoint src, ApplicationEndpoint dst)
        {
            var req = new IsEndpointRunningReq();
            req.Init(src, dst, EP_A);
            return req.GetXml();
        }

        static byte[] Register(ApplicationEndpoint ep)
        {
            var req = new SetApplicationEndpointReq();
            req.Init(ep, ApplicationEndpoint.AGGREGATE_LOCAL, ep);
            return req.GetXml();
        }

        static void StartHub(int port, int wsPort)
        {
            Aggregate agg = Aggregate.Factory.Create(AggregateType.Normal);
            agg.Initialize((src, msg) => { }, new ConfigData_Main { ListeningPort = port, WSPort = wsPort });
            agg.Start();
        }

        static string TempDir() => TestSupport.TempDir("hubtests_");

        static bool Eventually(Func<bool> cond)
        {
            for (int i = 0; i < 50; i++)
            {
                if (cond()) return true;
                Thread.Sleep(100);
            }
            return false;
        }

        static string ReadHandshake(NetworkStream s)
        {
            var sb = new StringBuilder();
            while (!sb.ToString().EndsWith("\r\n\r\n"))
                sb.Append((char)s.ReadByte());
            return sb.ToString();
        }

        static void WriteFrame(NetworkStream s, byte opcode, byte[] payload)
        {
            var f = new List<byte> { (byte)(0x80 | opcode) };
            if (payload.Length < 126) f.Add((byte)(0x80 | payload.Length));
            else { f.Add(0x80 | 126); f.Add((byte)(payload.Length >> 8)); f.Add((byte)payload.Length); }
            byte[] mask = { 1, 2, 3, 4 };
            f.AddRange(mask);
            f.AddRange(payload.Select((x, i) => (byte)(x ^ mask[i % 4])));
            s.Write(f.ToArray(), 0, f.Count);
        }

        static byte[] ReadFrame(NetworkStream s)
        {
            byte[] h = ReadN(s, 2);
            int len = h[1] & 0x7F;
            if (len == 126) { byte[] l = ReadN(s, 2); len = (l[0] << 8) | l[1]; }
            return ReadN(s, len);
        }

        static byte[] ReadN(NetworkStream s, int n)
        {
            byte[] b = new byte[n];
            for (int got = 0; got < n; )
            {
                int r = s.Read(b, got, n - got);
                if (r <= 0) throw new IOException("closed");
                got += r;
            }
            return b;
        }
        #endregion
    }

    class HubClient : BaseClientConnection
    {
        public ConcurrentQueue<MessageHeaderData> Received = new ConcurrentQueue<MessageHeaderData>();
        public HubClient(int port) : base("HubTestClient", "127.0.0.1", port) { }
        public override void ProcessCapSureMsg(MessageHeaderData mhd, byte[] msg) { Received.Enqueue(mhd); }
    }

    /// <summary>NormalAggregate with its protected handlers opened for the tests; not started.</summary>
    class HubProbe : NormalAggregate
    {
        public HubProbe(ConfigData_Main cd) { Initialize((src, msg) => { }, cd); }
        public void Connected(ILocalClient c) { _localServer_ClientConnected(this, c); }
        public void Disconnected(ILocalClient c) { _localServer_ClientDisconnected(this, c); }
        public void Handle(byte[] msg, ILocalClient c) { HandleLocalMessage(msg, c); }
        public bool Start(ApplicationEndpoint ep, string args = "") { return StartEndpoint(ep, args); }
        public bool Stop(ApplicationEndpoint ep) { return StopEndpoint(ep); }
        public bool Running(ApplicationEndpoint ep) { return IsEndpointRunning(ep); }
    }

    class FakeClient : ILocalClient
    {
        public List<byte[]> Sent = new List<byte[]>();
        public bool Disposed;
        public Socket socket { get; set; }
        public SslStream stream { get; set; }
        public NegotiateStream negStream { get; set; }
        public string remoteEndPoint { get; set; }
        public IIdentity Identity { get; set; }
        public object Token { get; set; }
        public short MessageCheckPattern { get; set; }
        public PendingBuffer2 MessageBuilder_PB { get; set; }
        public WSMessageBuilder MessageBuilder_WS { get; set; }
        public int SendTimeout { get; set; }
        public void Dispose() { Disposed = true; }
        public void Clone(out ILocalClient clone) { clone = null; }
        public bool SendMessage(byte[] buffer) { Sent.Add(buffer); return true; }
        public void Disconnect() { }
        public void EnqueueMessageTask(Task todo) { todo.RunSynchronously(); }
    }
}
