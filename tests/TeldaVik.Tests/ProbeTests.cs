using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TeldaVik.TCP.Clients;
using TeldaVik.UDP.Clients;
using Xunit;

namespace TeldaVik.Tests
{
    public class ProbeTests
    {
        [Fact]
        public void RoundTripProbesGetTheirAnswersOnLoopback()
        {
            int port = TestSupport.FreePort();
            var server = Loopback.Peer(port);
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        udp.Receive(ref from);
                        byte[] answer = Encoding.ASCII.GetBytes(from.ToString());
                        udp.Send(answer, answer.Length, from);
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();
            var results = new BlockingCollection<string>();
            try
            {
                new TCPClient_RTT_eServer("127.0.0.1", port, "e").BeginGetAverage(3000,
                    (rtt, available, token) => results.Add(token + ":" + (rtt >= 0) + ":" + available));
                Assert.True(results.TryTake(out string e, 10000));
                Assert.Equal("e:True:True", e);

                int udpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
                new UDPClient_RTT_TURN("127.0.0.1", udpPort, "u").BeginGetAverage(2, 3000,
                    (rtt, token) => results.Add(token + ":" + (rtt >= 0)));
                Assert.True(results.TryTake(out string u, 10000));
                Assert.Equal("u:True", u);
            }
            finally
            {
                udp.Close();
                server.Stop();
            }
        }
    }
}
