using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MercuryAudio;
using TURNServer.Tests;
using TeldaVik.TCP.Servers;
using Xunit;
using ZalsaNex;
using Audio = MercuryAudio.MercuryAudio;

namespace Steth.Tests
{
    // One class: the audio links share their connected flag.
    public class AudioLinkTests
    {
        static void Log(string s) { }

        static T Parse<T>(byte[] msg) where T : BaseMessage<T>, new()
        {
            var m = new T();
            m.InitfromXml(msg, MessageHeaderData.Factory.Create(msg));
            return m;
        }

        static TCPServer_Vanilla Server(int port, Action<MessageHeaderData, byte[], ILocalClient> handler)
        {
            var server = new TCPServer_Vanilla("127.0.0.1", port, 10, 4096,
                (msg, lc) => handler(MessageHeaderData.Factory.Create(msg), msg, lc), null);
            server.Start();
            return server;
        }

        // Signalling between two ends as the apps' message channel carries it: the caller's request
        // is answered by the callee on a thread; its response goes back to the caller, whose app
        // marks the audio connected once the callee's "established" message arrives. Returns the request.
        static byte[] Link(AudioConnectionUtils caller, AudioConnectionUtils callee, AudioConnectionType type)
        {
            byte[] req = null, resp = null;
            var respArrived = new ManualResetEvent(false);
            string pIP; int pPort;
            Assert.True(caller.EstablishAudioConnection(ApplicationEndpoint.CAPSURE_ENDPOINT, ApplicationEndpoint.MERCURY_ENDPOINT,
                m => req = m, type, true, out pIP, out pPort, 1024, 5));
            bool calleeOk = false;
            var calleeTask = Task.Run(() => callee.Respond2AudioConnReq(Parse<AudioConnectionReq>(req), "", 0, m =>
            {
                var cmd = MessageHeaderData.Factory.Create(m).CommandId;
                if (cmd == new AudioConnectionResp().CommandId) { resp = m; respArrived.Set(); }
                else if (cmd == new AudioConnectionEstabMsg().CommandId && Parse<AudioConnectionEstabMsg>(m)._connectionEstablished)
                    caller.AudioIsConnected = true;
            }, t => calleeOk = true, e => { }, true, 5, out pIP, out pPort));
            Assert.True(respArrived.WaitOne(5000));
            string failure = null;
            caller.Respond2AudioConnResp(Parse<AudioConnectionResp>(resp), e => failure = e);
            Assert.True(calleeTask.Wait(10000));
            Assert.Null(failure);
            Assert.True(calleeOk);
            return req;
        }

        static bool Receives(AudioConnectionUtils end, byte[] chunk)
        {
            var buf = new byte[100];
            for (int i = 0; i < 50; i++)
                if (end.Poll(100000, SelectMode.SelectRead) && end.Receive(buf, 100, SocketFlags.None) == chunk.Length
                    && buf.Take(chunk.Length).SequenceEqual(chunk))
                    return true;
            return false;
        }

        [Fact]
        public void PublicAddressFromTheRelayIsAdvertisedInTheRequest()
        {
            using (var relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                relay.Client.ReceiveTimeout = 5000;
                var answer = Task.Run(() =>
                {
                    IPEndPoint from = null;
                    if (Encoding.ASCII.GetString(relay.Receive(ref from)) == "msg")
                        relay.Send(Encoding.ASCII.GetBytes("127.0.0.2:40000"), 15, from);
                });
                var a = new UdpUtils(Log, "127.0.0.1", Log, "127.0.0.1", ((IPEndPoint)relay.Client.LocalEndPoint).Port, "", 0, false);
                byte[] req = null;
                string pIP; int pPort;
                try
                {
                    Assert.True(a.EstablishAudioConnection(ApplicationEndpoint.CAPSURE_ENDPOINT, ApplicationEndpoint.MERCURY_ENDPOINT,
                        m => req = m, AudioConnectionType.P2P, false, out pIP, out pPort, 1024, 5));
                    Assert.Equal("127.0.0.2", pIP);
                    Assert.Equal(40000, pPort);
                    Assert.Equal("127.0.0.2", Parse<AudioConnectionReq>(req)._publicIp);
                }
                finally { a.CloseSocket(); }
            }
        }

        [Fact]
        public void PeerToPeerUdpLinkCarriesAudioToTheCallee()
        {
            var a = new UdpUtils(Log, "127.0.0.1", Log, "", 0, "", 0, false);
            var b = new UdpUtils(Log, "127.0.0.1", Log, "", 0, "", 0, false);
            try
            {
                Link(a, b, AudioConnectionType.P2P);
                var chunk = new byte[] { 0x7f, 0xac, 5 };
                a.SendTo(chunk, 3, SocketFlags.None);
                Assert.True(Receives(b, chunk));
            }
            finally { a.CloseSocket(); b.CloseSocket(); }
        }

        // Through the relay (016 run as the README starts it): the scope stand-in's buffers go out
        // encrypted in chunks, arrive whole at the callee and decrypt there with the key it is sent;
        // a third end asking for the same link is refused and hears nothing.
        [Fact]
        public void UdpRelayLinkCarriesCapturedAudioToTheCalleeOnly()
        {
            using (var relay = new TurnServerProcess())
            {
                var a = new UdpUtils(Log, "127.0.0.1", Log, "127.0.0.1", relay.Port, "", 0, false);
                var b = new UdpUtils(Log, "127.0.0.1", Log, "", 0, "", 0, false);
                var c = new UdpUtils(Log, "127.0.0.1", Log, "", 0, "", 0, false);
                Audio sender = new Audio(), receiver = new Audio();
                var captured = new List<byte[]>();
                try
                {
                    byte[] req = Link(a, b, AudioConnectionType.UDP);
                    string refused = null, pIP; int pPort;
                    c.Respond2AudioConnReq(Parse<AudioConnectionReq>(req), "", 0, m => { }, t => { }, e => refused = e, true, 5, out pIP, out pPort);
                    Assert.NotNull(refused);

                    Audio._socketUtils = a;
                    sender.SetUpEncryption();
                    sender.SetSendDisplayBufferDelegate((buf, len) => { lock (captured) captured.Add(buf); });
                    sender.SetSendAudioDelegate(msg => sender.AudioSendQueue.Enqueue(msg));
                    Assert.True(sender.StartAudioIn("PCP-1", ""));
                    Assert.True(SpinWait.SpinUntil(() => sender.OutgoingAudioQueue.Count > 0, 5000));
                    sender.SendAudio();

                    // the chunks reassembled as the receiving app does (0x7F 0xAC, index, count, length)
                    var chunk = new byte[2000];
                    byte[] whole = null;
                    for (int got = 0, n = 0; whole == null || got < n; )
                    {
                        Assert.True(b.Poll(5000000, SelectMode.SelectRead));
                        int len = b.Receive(chunk, chunk.Length, SocketFlags.None);
                        if (chunk[0] != 0x7F || chunk[1] != 0xAC) continue; // the handshake's last repeats
                        n = BitConverter.ToUInt16(chunk, 4);
                        whole = whole ?? new byte[BitConverter.ToUInt16(chunk, 6)];
                        Buffer.BlockCopy(chunk, 12, whole, BitConverter.ToUInt16(chunk, 2) * Audio.MaxBufferSize, len - 12);
                        got++;
                    }
                    var msg = new BinaryMsg();
                    Assert.True(msg.InitIncomingMsg(whole));
                    Assert.Equal(CapSureRemoteCmd.MercuryAudioMsg, msg.CommandId);
                    receiver.SetUpEncryption();
                    receiver.Crypt.Key = sender.Crypt.Key;
                    receiver.Crypt.IV = sender.Crypt.IV;
                    lock (captured)
                        Assert.Equal(captured[msg._sequenceNumber], receiver.DecryptBytes(whole.Skip(BinaryMsg.HEADER_SIZE).ToArray()));
                    Assert.False(c.Poll(500000, SelectMode.SelectRead));
                }
                finally
                {
                    sender.StopAudioIn();
                    sender.TerminateAudioInQueueThread();
                    receiver.TerminateAudioInQueueThread();
                    Audio._socketUtils = null;
                    a.CloseSocket(); b.CloseSocket(); c.CloseSocket();
                }
            }
        }

        [Fact]
        public void TcpRelayLinkCarriesAudioToTheCallee()
        {
            // a relay joining the two ends that ask for the same link
            int port = TestSupport.FreePort();
            var linked = new List<ILocalClient>();
            var relay = Server(port, (mhd, msg, lc) =>
            {
                lock (linked)
                {
                    if (mhd.CommandId == CapSureRemoteCmd.TURNLinkReqCmd)
                    {
                        linked.Add(lc);
                        var r = new TURNLinkResp();
                        r.Init(CapSureRemoteCmdResult.Success);
                        lc.SendMessage(r.GetXml());
                    }
                    else
                        foreach (var other in linked.Where(o => o != lc)) other.SendMessage(msg);
                }
            });
            var a = new TcpUtils(Log, "127.0.0.1", Log, "", 0, "127.0.0.1", port, false, "", 0, false);
            var b = new TcpUtils(Log, "127.0.0.1", Log, "", 0, "127.0.0.1", port, false, "", 0, false);
            try
            {
                Link(a, b, AudioConnectionType.TCP);
                var chunk = new byte[] { 0x7f, 0xac, 6 };
                Assert.Equal(3, a.SendTo(chunk, 3, SocketFlags.None));
                Assert.True(Receives(b, chunk));
            }
            finally { a.DisconnectAudioConnection(); b.DisconnectAudioConnection(); relay.Stop(); }
        }

        [Fact]
        public void ClearCastLinksWhenTheServiceAccepts()
        {
            int port = TestSupport.FreePort();
            decimal askedId = -1;
            var clearCast = Server(port, (mhd, msg, lc) =>
            {
                if (mhd.CommandId != CapSureRemoteCmd.ClearCastLinkReqCmd) return;
                askedId = Parse<ClearCastLinkReq>(msg).id;
                var r = new ClearCastLinkResp();
                r.Init(CapSureRemoteCmdResult.Success);
                lc.SendMessage(r.GetXml());
            });
            var conn = new ClearCastConnection("127.0.0.1", port);
            try
            {
                Assert.True(conn.LinkWithClearCast(21, "header"));
                Assert.Equal(21m, askedId);
            }
            finally { conn.CloseSocket(); clearCast.Stop(); }
        }
    }
}
