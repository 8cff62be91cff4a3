using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SellaLin.Configuration;
using SellaLin.ServerTests;
using TeldaVik.TCP.Clients;
using Xunit;

namespace HubClients.Tests
{
    public class SellaLinTests
    {
        [Fact]
        public void TcpServerTestReportsReachableAndClosedPorts()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                Assert.Equal(AsyncConnectionResult.Success, new ServerTest_TCPServer(1, "t", "127.0.0.1", port, false, false, false).Test(null, 5000));
            }
            finally { listener.Stop(); }
            Assert.Equal(AsyncConnectionResult.Fail, new ServerTest_TCPServer(1, "t", "127.0.0.1", port, false, false, false).Test(null, 5000));
        }

        [Fact]
        public void ClearStethListFromHttpBuildsRelayTestsThatReachTheRelays()
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int tcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            int udpPort;
            using (Loopback.Udp(d => d, out udpPort))
            {
                string json = "{\"regions\":[{\"name\":\"r\",\"servers\":[" +
                    "{\"ip\":\"127.0.0.1\",\"port\":" + udpPort + ",\"type\":\"UDP\",\"name\":\"a\"}," +
                    "{\"ip\":\"127.0.0.1\",\"port\":" + tcpPort + ",\"type\":\"tcp\",\"name\":\"b\"}," +
                    "{\"ip\":\"127.0.0.1\",\"port\":1,\"type\":\"sctp\",\"name\":\"c\"}]}]}";
                var http = Loopback.Http(json, out string url);
                try
                {
                    var test = new ServerTest_ClearSteth_TURNS(2, "cs", url);
                    Assert.Equal(AsyncConnectionResult.Success, test.Test(null, 5000));
                    Assert.Equal(new[] { typeof(ServerTest_ClearSteth_UDPTURN), typeof(ServerTest_TCPServer) }, test.TURNServerTests.ConvertAll(t => t.GetType()));
                    Assert.All(test.TURNServerTests, t => Assert.Equal(AsyncConnectionResult.Success, t.Test(null, 3000)));
                }
                finally { http.Stop(); tcp.Stop(); }
            }
        }

        [Fact]
        public void WebRtcListFromHttpSendsStunBindingAndReadsTheAnswer()
        {
            byte[] request = null;
            int port;
            using (Loopback.Udp(d => { request = d; var r = (byte[])d.Clone(); r[1] = 0x01; r[0] = 0x01; return r; }, out port))
            {
                var http = Loopback.Http("{\"iceServers\":[{\"url\":\"turn:127.0.0.1:" + port + "\",\"username\":\"u\",\"credential\":\"c\"}]}", out string url);
                try
                {
                    var test = new ServerTest_WebRTC_TURNS(3, "rtc", url);
                    Assert.Equal(AsyncConnectionResult.Success, test.Test(null, 5000));
                    var turn = Assert.Single(test.TURNServerTests);
                    Assert.Equal(AsyncConnectionResult.Success, turn.Test(null, 3000));
                    Assert.Equal(new byte[] { 0, 1, 0, 0, 0x21, 0x12, 0xA4, 0x42 }, new List<byte>(request).GetRange(0, 8).ToArray());
                    Assert.Equal(20, request.Length);
                }
                finally { http.Stop(); }
            }
        }

        [Fact]
        public void FirstStartWritesTheDefaultSettings()
        {
            Loopback.InTempDir(dir =>
            {
                // As ClientWindow.OpenConfigFile finding no file.
                var mgr = new ConfigManager_Main("SellaLin");
                Assert.False(mgr.DoesConfigFileExist());
                mgr.WriteConfigFile(new ConfigData_Main());
                Assert.True(mgr.DoesConfigFileExist());
                var read = (ConfigData_Main)mgr.ReadConfigFile();
                Assert.Equal((5000, "All", 0), (read.Timeout, read.Products[0].Title, read.Products[0].Dependencies.Count));
            });
        }

        [Fact]
        public void ConfigManagerWritesAndReadsServersAndProducts()
        {
            Loopback.InTempDir(dir =>
            {
                var mgr = new ConfigManager_Main("SellaLin");
                var cd = new ConfigData_Main { Timeout = 1234, UseProxy = true, ProxyIP = "127.0.0.1", ProxyPort = 8080 };
                cd.ServerTests.Add(7, new ServerTest_TCPServer(7, "srv", "127.0.0.1", 4443, true, false, true));
                cd.ServerTests.Add(8, new ServerTest_WebRTC_TURNS(8, "rtc", "http://127.0.0.1/ice"));
                cd.Products[0].Dependencies = new List<int> { 8, 7 };
                mgr.WriteConfigFile(cd);
                Assert.True(mgr.DoesConfigFileExist());

                var read = (ConfigData_Main)mgr.ReadConfigFile();
                var tcp = (ServerTest_TCPServer)read.ServerTests[7];
                Assert.Equal(new object[] { 1234, true, "127.0.0.1", 8080, "srv", 4443, true, false, true, "http://127.0.0.1/ice", "All" },
                    new object[] { read.Timeout, read.UseProxy, read.ProxyIP, read.ProxyPort, tcp.Title, tcp.Port, tcp.EnableSSL, tcp.IgnoreCertificate, tcp.EnableADAuthentication,
                        ((ServerTest_WebRTC_TURNS)read.ServerTests[8]).URL, read.Products[0].Title });
                Assert.Equal(new[] { 8, 7 }, read.Products[0].Dependencies);
                Assert.Equal(mgr.CalculateChecksum(), read.checksum);
            });
        }

        [Fact]
        public void SavingOnAFullDiskKeepsTheOldSettings()
        {
            Loopback.InTempDir(dir =>
            {
                var mgr = new ConfigManager_Main("SellaLin");
                // the folder that holds config.dat (under Mono the backslashes are part of its name)
                string folder = Path.GetDirectoryName(Path.GetFullPath(mgr.GetFilePath()));
                Directory.CreateDirectory(folder);
                PrivateShare.OnSmallDisk(folder, "256k", () =>
                {
                    mgr.WriteConfigFile(new ConfigData_Main { Timeout = 1234 });
                    try
                    {
                        using (var fill = File.Create(Path.Combine(folder, "fill")))
                            for (byte[] b = new byte[4096]; ; fill.Flush())
                                fill.Write(b, 0, b.Length);
                    }
                    catch (IOException) { }

                    // As ClientWindow.UpdateConfigFromUI after the settings changed: a longer server list.
                    var cd = new ConfigData_Main { Timeout = 4321 };
                    for (int i = 0; i < 400; i++)
                        cd.ServerTests.Add(i, new ServerTest_TCPServer(i, "server " + i, "127.0.0.1", 4443, true, false, false));
                    mgr.WriteConfigFile(cd);
                    Assert.Equal(1234, ((ConfigData_Main)mgr.ReadConfigFile()).Timeout);
                });
            });
        }
    }
}
