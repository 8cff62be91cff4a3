using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Threading;
using WAConnSDK;
using Xunit;
using ZalsaNex;

namespace VitalsClients.Tests
{
    /// <summary>
    /// Stand-in for the EC hub on a free loopback port (the hub 040 forwards only to "_local"
    /// endpoints, and GM_WAVitalsManager has none): takes the vitals manager's connection, splits
    /// what it sends into messages and writes messages to it.
    /// </summary>
    public class FakeHub
    {
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        readonly ManualResetEvent _connected = new ManualResetEvent(false);
        readonly BlockingCollection<Tuple<MessageHeaderData, byte[]>> _received = new BlockingCollection<Tuple<MessageHeaderData, byte[]>>();
        public readonly List<CapSureRemoteCmd> Seen = new List<CapSureRemoteCmd>();
        NetworkStream _stream;

        public FakeHub()
        {
            _listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        void Run()
        {
            _stream = _listener.AcceptTcpClient().GetStream();
            _connected.Set();
            var buf = new List<byte>();
            byte[] b = new byte[65536];
            int n;
            while ((n = _stream.Read(b, 0, b.Length)) > 0)
            {
                buf.AddRange(b.Take(n));
                MessageHeaderData h;
                while ((h = MessageHeaderData.Factory.Create(buf.ToArray())) != null && h.MessageLength > 0 && buf.Count >= h.MessageLength)
                {
                    _received.Add(Tuple.Create(h, buf.Take(h.MessageLength).ToArray()));
                    buf.RemoveRange(0, h.MessageLength);
                }
            }
        }

        public void Send(byte[] msg)
        {
            Assert.True(_connected.WaitOne(10000));
            _stream.Write(msg, 0, msg.Length);
        }

        public Tuple<MessageHeaderData, byte[]> Next(CapSureRemoteCmd cmd)
        {
            Tuple<MessageHeaderData, byte[]> m;
            while (_received.TryTake(out m, 10000))
            {
                Seen.Add(m.Item1.CommandId);
                if (m.Item1.CommandId == cmd) return m;
            }
            throw new TimeoutException(cmd.ToString());
        }
    }

    /// <summary>
    /// 038's VitalsManager as its host starts it (on a dispatcher thread), its config file pointed
    /// at the stand-in hub.
    /// </summary>
    public class VitalsManagerFixture : IDisposable
    {
        public readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();
        public readonly FakeHub Hub = new FakeHub();
        public readonly object Manager;
        readonly string _cwd = Environment.CurrentDirectory;
        readonly Dispatcher _dispatcher;

        public VitalsManagerFixture()
        {
            // The config lives under "C:\ProgramData\" of the working folder (Mono): a temp one.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string dir = Path.Combine("C:\\ProgramData\\", @"LANLEDEX GROUP LLC\GM_WAVitalsManager");
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + @"\config.dat", "<Command><EC_IP>127.0.0.1</EC_IP><EC_Port>" + Hub.Port + "</EC_Port></Command>");

            Dispatcher d = null;
            var ready = new ManualResetEvent(false);
            new Thread(() => { d = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
            ready.WaitOne();
            Manager = Activator.CreateInstance(Type.GetType("GM_WAVitalsManager.VitalsManager, GM_WAVitalsManager", true), new Action<string>(Log.Enqueue), _dispatcher = d);
        }

        public void Dispose()
        {
            _dispatcher.InvokeShutdown();
            string dir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _cwd;
            Directory.Delete(dir, true);
        }
    }

    public class VitalsManagerTests : IClassFixture<VitalsManagerFixture>
    {
        const ApplicationEndpoint VM = ApplicationEndpoint.GM_WAVitalsManager, AGENT = ApplicationEndpoint.GMPEncounterConnection, UI = ApplicationEndpoint.VITALSMGR_REMOTE;
        readonly VitalsManagerFixture _f;
        public VitalsManagerTests(VitalsManagerFixture f) { _f = f; }

        bool Logged(string text)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                if (_f.Log.Any(s => s.Contains(text))) return true;
            return false;
        }

        [Fact]
        public void LicenceAnswerThatDoesNotVerifyLeavesSubscriptionsUnanswered()
        {
            var query = _f.Hub.Next(CapSureRemoteCmd.QueryForLicensedAppsReqCmd);
            Assert.Equal(AGENT, query.Item1.DestinationEndpoint);
            Assert.Equal(VM, query.Item1.SourceEndpoint);     // the endpoint its connection registered
            var resp = new QueryForLicensedAppsResp();
            resp.Init(AGENT, VM, CapSureRemoteCmdResult.Success, new List<string> { "any-app" }, "c2lnbmF0dXJl");
            _f.Hub.Send(resp.GetXml());

            var sub = new VitalsSubscribeReq();
            sub.Init(UI, VM, new List<VitalsDataType> { VitalsDataType.BloodPressure });
            _f.Hub.Send(sub.GetXml());
            var unsub = new VitalsUnsubscribeReq();
            unsub.Init(UI, VM);
            _f.Hub.Send(unsub.GetXml());

            var reply = _f.Hub.Next(CapSureRemoteCmd.VitalsUnsubscribeRespCmd);
            var unsubResp = new VitalsUnsubscribeResp();
            unsubResp.InitfromXml(reply.Item2, reply.Item1);
            Assert.Equal(CapSureRemoteCmdResult.Fail, unsubResp.GetStatusResult());
            Assert.Equal(UI, reply.Item1.DestinationEndpoint);
            Assert.DoesNotContain(CapSureRemoteCmd.VitalsSubscribeRespCmd, _f.Hub.Seen);
            Assert.True(Logged("VitalsSubscribeReqCmd - Not licensed."));
        }

        /// <summary>
        /// "WA" from the hub switches the device on the host's dispatcher; the SDK thread it starts
        /// connects to the SDK and takes the monitor's arrival.
        /// </summary>
        [Fact]
        public void WaDeviceRequestStartsTheSdkReader()
        {
            var req = new SetVitalsDeviceReq();
            req.Init(UI, VM, "WA");
            _f.Hub.Send(req.GetXml());
            Assert.True(Logged("CONNECTED TO WA SDK"));
            Assert.True(Logged("Device Arrived"));
            Assert.True(VitalsMonitor.Instance.Connected);
        }
    }
}
