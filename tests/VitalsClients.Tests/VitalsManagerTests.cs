using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using WAConnSDK;
using Xunit;
using ZalsaNex;

namespace VitalsClients.Tests
{
    /// <summary>
    /// The real hub with the licence agent's and the vitals UI's endpoints, and 038's VitalsManager as its
    /// host starts it (on a dispatcher thread) in the hub's folder, where it writes its default config
    /// (hub 127.0.0.1:9104) and joins the hub as GM_WAVitalsManager.
    /// </summary>
    public class VitalsManagerFixture : IDisposable
    {
        public readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();
        internal readonly RealHub Hub = new RealHub();
        internal readonly HubClient Agent = new HubClient(ApplicationEndpoint.GMPEncounterConnection), Ui = new HubClient(ApplicationEndpoint.VITALSMGR_REMOTE);
        readonly Dispatcher _dispatcher;

        public VitalsManagerFixture()
        {
            Dispatcher d = null;
            var ready = new ManualResetEvent(false);
            new Thread(() => { d = Dispatcher.CurrentDispatcher; ready.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
            ready.WaitOne();
            Activator.CreateInstance(Type.GetType("GM_WAVitalsManager.VitalsManager, GM_WAVitalsManager", true), new Action<string>(Log.Enqueue), _dispatcher = d);
        }

        public void Dispose()
        {
            _dispatcher.InvokeShutdown();
            Agent.Dispose();
            Ui.Dispose();
            Hub.Dispose();
        }
    }

    public class VitalsManagerTests : IClassFixture<VitalsManagerFixture>
    {
        const ApplicationEndpoint VM = ApplicationEndpoint.GM_WAVitalsManager, AGENT = ApplicationEndpoint.GMPEncounterConnection, UI = ApplicationEndpoint.VITALSMGR_REMOTE;
        readonly VitalsManagerFixture _f;
        public VitalsManagerTests(VitalsManagerFixture f) { _f = f; }

        bool Logged(string text)
        {
            return RealHub.Eventually(() => _f.Log.Any(s => s.Contains(text)));
        }

        [Fact]
        public void LicenceAnswerThatDoesNotVerifyLeavesSubscriptionsUnanswered()
        {
            var query = _f.Agent.Next<QueryForLicensedAppsReq>();
            Assert.Equal(VM, query.SourceEndpoint);     // the endpoint its connection registered
            var resp = new QueryForLicensedAppsResp();
            resp.Init(AGENT, VM, CapSureRemoteCmdResult.Success, new List<string> { "any-app" }, "c2lnbmF0dXJl");
            _f.Agent.SendToRemote(resp.GetXml());

            var sub = new VitalsSubscribeReq();
            sub.Init(UI, VM, new List<VitalsDataType> { VitalsDataType.BloodPressure });
            _f.Ui.SendToRemote(sub.GetXml());
            Assert.True(Logged("VitalsSubscribeReqCmd - Not licensed."));
            var unsub = new VitalsUnsubscribeReq();
            unsub.Init(UI, VM);
            _f.Ui.SendToRemote(unsub.GetXml());
            Assert.Equal(CapSureRemoteCmdResult.Fail, _f.Ui.Next<VitalsUnsubscribeResp>().GetStatusResult());
        }

        /// <summary>
        /// "WA" through the hub switches the device on the host's dispatcher; the SDK thread it starts
        /// connects to the SDK and takes the monitor's arrival.
        /// </summary>
        [Fact]
        public void WaDeviceRequestStartsTheSdkReader()
        {
            var req = new SetVitalsDeviceReq();
            req.Init(UI, VM, "WA");
            _f.Ui.SendToRemote(req.GetXml());
            Assert.True(Logged("CONNECTED TO WA SDK"));
            Assert.True(Logged("Device Arrived"));
            Assert.True(VitalsMonitor.Instance.Connected);
        }
    }
}
