using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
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
        const ApplicationEndpoint EP_B = ApplicationEndpoint.EMServer;

        [Fact]
        public void StartStopRequestToHubRunsTheProgramOfConfigAndRegistry()
        {
            const string KEY = @"Software\LANLEDEX GROUP,LLC\HubTestApp";
            try
            {
                using (var hub = new RealHub(() =>
                {
                    File.Copy("/bin/sleep", "hubtestsleep.exe");
                    using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(KEY))
                    {
                        rk.SetValue("Path", Environment.CurrentDirectory);
                        rk.SetValue("ExeName", "hubtestsleep");
                    }
                    var cd = new ConfigData_Main();
                    cd.Endpoints.Add(new InstalledApplication("EncounterConnect", "HubTestApp"));
                    new ConfigManager_Main("sydeNia").WriteConfigFile(cd);
                }))
                using (var pad = new HubClient(ApplicationEndpoint.PelcoGUI))
                {
                    Func<ApplicationEndpoint, EndpointStartStopAction, StartStopEndpointResp> ask = (ep, action) =>
                    {
                        // 002's ClientConnection.SendStartStopEndpointReq_Local, with an argument for sleep
                        var req = new StartStopEndpointReq();
                        req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.AGGREGATE_LOCAL, ep, action, "30");
                        pad.SendToRemote(req.GetXml());
                        return pad.Next<StartStopEndpointResp>();
                    };
                    StartStopEndpointResp resp = ask(ApplicationEndpoint.EncounterConnect, EndpointStartStopAction.Start);
                    Assert.Equal((CapSureRemoteCmdResult.Success, EndpointStartStopStatus.Started), (resp.StatusResultId, resp._startStopStatus));
                    Assert.NotEmpty(Process.GetProcessesByName("hubtestsleep"));
                    resp = ask(ApplicationEndpoint.EncounterConnect, EndpointStartStopAction.Stop);
                    Assert.Equal((CapSureRemoteCmdResult.Success, EndpointStartStopStatus.Stopped), (resp.StatusResultId, resp._startStopStatus));
                    Assert.True(RealHub.Eventually(() => Process.GetProcessesByName("hubtestsleep").Length == 0));
                    resp = ask(ApplicationEndpoint.CaseCenter, EndpointStartStopAction.Start);
                    Assert.Equal((CapSureRemoteCmdResult.Fail, EndpointStartStopStatus.Error), (resp.StatusResultId, resp._startStopStatus));
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKey(KEY, false);
            }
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

            hub.Handle(Request(EP_B, EP_A), b);
            Assert.Single(a.Sent);
            hub.Handle(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, b);
            hub.Disconnected(a);
            Assert.True(a.Disposed);
            hub.Handle(Request(EP_B, EP_A), b);
            Assert.Single(a.Sent);
            Assert.Empty(b.Sent);
        }

        [Fact]
        public void WebSocketClientGetsPongAndRoutedMessageAsJsonTextAfterBinaryFrame()
        {
            using (var hub = new RealHub())
            using (var ws = new TcpClient("127.0.0.1", 9107))
            {
                NetworkStream s = ws.GetStream();
                s.ReadTimeout = 5000;
                byte[] hs = Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\nHost: 127.0.0.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
                s.Write(hs, 0, hs.Length);
                Assert.Contains("s3pPLMBiTxaQ9kYGzzhZRbK+xOo=", ReadHandshake(s));

                WriteFrame(s, 0x1, Encoding.UTF8.GetBytes("{\"type\":\"Ping\"}"));
                Assert.Equal("{\"type\":\"Pong\"}", Encoding.UTF8.GetString(ReadFrame(s, out _)));
                WriteFrame(s, 0x2, Register(EP_A));

                using (var b = new HubClient(EP_B))
                {
                    Assert.True(RealHub.Eventually(() => { b.SendToRemote(Request(EP_B, EP_A)); return ws.Available > 0; }));
                    string json = Encoding.UTF8.GetString(ReadFrame(s, out byte head));
                    Assert.Equal(0x81, head);
                    Assert.StartsWith("{\"type\":\"CRM\", \"messageType\":\"IsEndpointRunningReq\", \"sourceEndpoint\":" + (int)EP_B, json);
                    Assert.EndsWith("\"innerMessage\":{\"Endpoint\":" + (int)EP_A + "}}", json);
                }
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

        static byte[] ReadFrame(NetworkStream s, out byte head)
        {
            byte[] h = ReadN(s, 2);
            head = h[0];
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

    /// <summary>NormalAggregate with its protected handlers opened for the tests; not started.</summary>
    class HubProbe : NormalAggregate
    {
        public HubProbe(ConfigData_Main cd) { Initialize((src, msg) => { }, cd); }
        public void Connected(ILocalClient c) { _localServer_ClientConnected(this, c); }
        public void Disconnected(ILocalClient c) { _localServer_ClientDisconnected(this, c); }
        public void Handle(byte[] msg, ILocalClient c) { HandleLocalMessage(msg, c); }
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
