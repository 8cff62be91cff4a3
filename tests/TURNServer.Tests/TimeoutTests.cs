using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TeldaVik.TCP.Clients;
using Xunit;

// The test classes each start a server process and wait on timeouts: run them one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TURNServer.Tests
{
    public class TimeoutTests : IClassFixture<TurnServerProcess>
    {
        readonly TurnServerProcess _server;
        public TimeoutTests(TurnServerProcess server) { _server = server; }

        [Fact]
        public void IdleUnlinkedClientAndIdleLinkAreClosedAfterTimeout()
        {
            var a = new TCPClient_TURN(-1, null, null);
            var b = new TCPClient_TURN(-1, null, null);
            var aDropped = new ManualResetEvent(false);
            var bDropped = new ManualResetEvent(false);
            a.DroppedConnection += (s, e) => aDropped.Set();
            b.DroppedConnection += (s, e) => bDropped.Set();
            using (var idle = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                idle.Connect(IPAddress.Loopback, _server.Port);
                var idleTime = Stopwatch.StartNew();
                Assert.True(TcpRelayTests.Connect(a, _server.Port, 1002));
                Assert.True(TcpRelayTests.Connect(b, _server.Port, 1002));
                var linkTime = Stopwatch.StartNew();
                idle.ReceiveTimeout = 30000;
                Assert.Equal(0, idle.Receive(new byte[16]));
                Assert.InRange(idleTime.Elapsed.TotalSeconds, 14, 25);
                Assert.True(aDropped.WaitOne(15000));
                Assert.True(bDropped.WaitOne(1000));
                Assert.InRange(linkTime.Elapsed.TotalSeconds, 14, 30);
            }
        }
    }
}
