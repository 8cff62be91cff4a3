using System.Threading;
using TeldaVik.TCP.Clients;
using ZalsaNex;
using Xunit;

namespace TeldaVik.Tests
{
    public class TcpTests
    {
        [Fact]
        public void VanillaClientAndServerExchangeMessagesAndHeartbeatsKeepTheLink()
        {
            int port = TestSupport.FreePort();
            var atServer = new ManualResetEvent(false);
            var server = Loopback.Server(port, (mhd, msg, lc) =>
            {
                if (mhd.CommandId == CapSureRemoteCmd.ImAliveNotifCmd)
                {
                    lc.SendMessage(msg);
                    return;
                }
                atServer.Set();
                var resp = new ServerAvailabilityResp();
                resp.Init(ApplicationEndpoint.DataAcquisition, ApplicationEndpoint.AdapterLayer, true);
                lc.SendMessage(resp.GetXml());
            });
            var atClient = new ManualResetEvent(false);
            var client = new TCPClient_Vanilla(1000, 100, (mhd, msg) =>
            {
                if (mhd.CommandId == CapSureRemoteCmd.ServerAvailabilityRespCmd) atClient.Set();
            }, null);
            bool dropped = false;
            client.DroppedConnection += (s, e) => dropped = true;
            try
            {
                Assert.True(client.Connect("127.0.0.1", port));
                var req = new ServerAvailabilityReq();
                req.Init(ApplicationEndpoint.AdapterLayer, ApplicationEndpoint.DataAcquisition);
                Assert.True(client.SendMessage(req.GetXml()));
                Assert.True(atServer.WaitOne(5000));
                Assert.True(atClient.WaitOne(5000));
                Thread.Sleep(1500);
                Assert.False(dropped);
                Assert.True(client.IsConnected);
            }
            finally
            {
                client.Disconnect();
                server.Stop();
            }
        }

        [Fact]
        public void VanillaClientDropsASilentServerAfterTheTimeout()
        {
            int port = TestSupport.FreePort();
            var server = Loopback.Server(port, (mhd, msg, lc) => { });
            var client = new TCPClient_Vanilla(300, 100, null, null);
            var dropped = new ManualResetEvent(false);
            client.DroppedConnection += (s, e) => dropped.Set();
            try
            {
                Assert.True(client.Connect("127.0.0.1", port));
                Assert.True(dropped.WaitOne(5000));
                Assert.False(client.IsConnected);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
