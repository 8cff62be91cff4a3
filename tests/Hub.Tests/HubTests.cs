using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Microsoft.Win32;
using sydeNia.Configuration;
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
            using (var hub = new RealHub())
            using (var b = new HubClient(EP_B))
            {
                using (var a = new HubClient(EP_A))
                    Assert.True(RealHub.Eventually(() => { b.SendToRemote(Request(EP_B, EP_A)); return a.Next<IsEndpointRunningReq>(100) != null; }));
                // a header the hub can't read: it drops that connection
                using (var raw = new TcpClient("127.0.0.1", 9104))
                {
                    NetworkStream s = raw.GetStream();
                    s.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 8);
                    s.ReadTimeout = 5000;
                    Assert.Equal(0, s.Read(new byte[1], 0, 1));
                }
                // b, a and the raw client came, a and the raw client went: the hub's log counts b alone
                string log = Path.Combine(hub.Dir, @"C:\ProgramData\/LANLEDEX GROUP LLC\sydeNia\log.txt");
                Func<string[]> counts = () => File.Exists(log) ? File.ReadAllLines(log).Where(l => l.Contains("Total clients:")).ToArray() : new string[0];
                Assert.True(RealHub.Eventually(() => counts().Length == 5));
                Assert.EndsWith("Total clients: 1", counts().Last());
            }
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
}
