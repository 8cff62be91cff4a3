using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TeldaVik.TCP.Clients;
using Xunit;
using ZalsaNex;

namespace TURNServer.Tests
{
    public class TcpRelayTests : IClassFixture<TurnServerProcess>
    {
        readonly TurnServerProcess _server;
        public TcpRelayTests(TurnServerProcess server) { _server = server; }

        // TCPClient_TURN.Connect waits for the link response without a timeout of its own
        internal static bool Connect(TCPClient_TURN client, int port, decimal id)
        {
            Task<bool> t = Task.Run(() => client.Connect("127.0.0.1", port, id));
            Assert.True(t.Wait(20000), "no link response");
            return t.Result;
        }

        [Fact]
        public void ListedIdLinksTwoClientsAndRelaysBetweenThem()
        {
            var atA = new BlockingCollection<CapSureRemoteCmd>();
            var a = new TCPClient_TURN(-1, (mhd, msg) => atA.Add(mhd.CommandId), null);
            var b = new TCPClient_TURN(-1, null, null);
            var c = new TCPClient_TURN(-1, null, null);
            var bReady = new ManualResetEvent(false);
            b.FarSideClientConnected += (s, e) => bReady.Set();
            try
            {
                Assert.True(Connect(a, _server.Port, 1001));
                Assert.True(Connect(b, _server.Port, 1001));
                // b's ImAlive reaches a, and a's answer reaches b
                CapSureRemoteCmd cmd;
                Assert.True(atA.TryTake(out cmd, 5000));
                Assert.Equal(CapSureRemoteCmd.ImAliveNotifCmd, cmd);
                Assert.True(bReady.WaitOne(5000));
                // the link holds two clients: a third with the same id is refused
                Assert.False(Connect(c, _server.Port, 1001));
            }
            finally { a.Disconnect(); b.Disconnect(); c.Disconnect(); }
        }

        // A linked BeginConnect after an Echo on the same client still asks for its link: an
        // unlisted id is refused.
        [Fact]
        public void LinkedBeginConnectAfterEchoStillAsksForTheLink()
        {
            var c = new TCPClient_TURN(-1, null, null);
            var linked = new BlockingCollection<bool>();
            try
            {
                Assert.True(c.Echo("127.0.0.1", _server.Port, 3000));
                Assert.True(c.BeginConnect("127.0.0.1", _server.Port, 1009,
                    r => linked.Add(r == TeldaVik.TCP.Clients.AsyncConnectionResult.Success)));
                Assert.True(linked.TryTake(out bool got, 20000));
                Assert.False(got);
            }
            finally { c.Disconnect(); }
        }
    }

    // A relay of their own: one whose link has just ended may hand a new connection receive state
    // still in use by the closed link (the process then dies under Mono).
    public class LinksFileAndProbeTests : IClassFixture<TurnServerProcess>
    {
        readonly TurnServerProcess _server;
        public LinksFileAndProbeTests(TurnServerProcess server) { _server = server; }

        // Started with links.txt, which then changes: read again once for that change, and the new
        // id is accepted.
        [Fact]
        public void ChangedLinksFileIsReloadedOnceAndItsNewIdAccepted()
        {
            var c = new TCPClient_TURN(-1, null, null);
            Assert.False(TcpRelayTests.Connect(c, _server.Port, 1003));
            File.AppendAllText(Path.Combine(_server.Dir, "links.txt"), "1003\n");
            Assert.True(SpinWait.SpinUntil(() => TcpRelayTests.Connect(c, _server.Port, 1003), 10000));
            c.Disconnect();
            Thread.Sleep(1000);
            lock (_server.Output)
                Assert.Single(_server.Output.ToString().Split('\n'), l => l.Contains("fsw_Changed"));
        }

        // The relay probe of 053 (047 TCPClient_RTT_TURN) and 015 (through the same Echo): a round
        // trip from the relay, -1 from a closed port.
        [Fact]
        public void TcpProbeGetsARoundTripFromTheRelayAndMinusOneFromAClosedPort()
        {
            Assert.InRange(Probe(_server.Port), 0, 3000);
            Assert.Equal(-1, Probe(TestSupport.FreePort()));
        }

        static double Probe(int port)
        {
            var rtt = new BlockingCollection<double>();
            new TCPClient_RTT_TURN("127.0.0.1", port, null).BeginGetAverage(2, 3000, (ms, token) => rtt.Add(ms));
            Assert.True(rtt.TryTake(out double got, 15000));
            return got;
        }
    }
}
