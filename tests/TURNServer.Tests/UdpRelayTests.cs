using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TeldaVik.UDP.Clients;
using Xunit;

namespace TURNServer.Tests
{
    public class UdpRelayTests : IClassFixture<TurnServerProcess>
    {
        readonly TurnServerProcess _server;
        public UdpRelayTests(TurnServerProcess server) { _server = server; }

        UdpClient Peer()
        {
            var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            u.Client.ReceiveTimeout = 5000;
            u.Connect(IPAddress.Loopback, _server.Port);
            return u;
        }

        static string Receive(UdpClient u)
        {
            IPEndPoint from = null;
            return Encoding.ASCII.GetString(u.Receive(ref from));
        }

        [Fact]
        public void MsgGetsSenderAddressBack()
        {
            using (UdpClient u = Peer())
            {
                u.Send(Encoding.ASCII.GetBytes("msg"), 3);
                Assert.Equal(u.Client.LocalEndPoint.ToString(), Receive(u));
            }
            double rtt = -2;
            var done = new ManualResetEvent(false);
            new UDPClient_RTT_TURN("127.0.0.1", _server.Port, null).BeginGetAverage(1, 3000, (ms, token) => { rtt = ms; done.Set(); });
            Assert.True(done.WaitOne(10000));
            Assert.True(rtt >= 0);
        }
    }
}
