using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZalsaNex;

namespace ClearSteth.Tests
{
    // ClearSteth.exe is a WPF program: its non-WPF classes are internal and reached here by name.
    public class ClearStethTests
    {
        static readonly Assembly App = Assembly.Load("ClearSteth");

        static double Rtt(int port)
        {
            Type t = App.GetType("TURNPrioritization.RTTClient_UDP");
            double got = -2;
            var done = new ManualResetEvent(false);
            Action<double, object> cb = (rtt, token) => { got = rtt; done.Set(); };
            t.GetMethod("BeginGetAverage").Invoke(Activator.CreateInstance(t, "127.0.0.1", port, "relay"), new object[] { 2, 500, cb });
            Assert.True(done.WaitOne(5000));
            return got;
        }

        // Relay round trip: the 3-byte probe answered by a relay gives the mean in ms; a relay that
        // stays silent gives -1.
        [Fact]
        public void UdpRelayRoundTripIsMeasuredAndSilenceGivesMinusOne()
        {
            var relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int port = ((IPEndPoint)relay.Client.LocalEndPoint).Port;
            Task.Run(() =>
            {
                try { while (true) { IPEndPoint from = null; byte[] probe = relay.Receive(ref from); relay.Send(probe, probe.Length, from); } }
                catch (Exception) { }
            });
            Assert.InRange(Rtt(port), 0, 500);
            relay.Close();
            Assert.Equal(-1, Rtt(port));
        }

        // Licence stays in force (ObleBex.LicensingHelper, shared with 038 and 053): an answer listing the
        // app whose signature does not verify leaves it unlicensed (so sending stays blocked) and runs the
        // unlicensed action, not the licensed one.
        [Fact]
        public void UnverifiedLicenceAnswerKeepsSendingBlocked()
        {
            bool licensedRan = false, unlicensedRan = false;
            ObleBex.LicensingHelper.Instance.PerformAction_if_or_when_Licensed(() => licensedRan = true);
            ObleBex.LicensingHelper.Instance.PerformAction_if_or_when_UnLicensed(() => unlicensedRan = true);
            var resp = new QueryForLicensedAppsResp();
            resp.Init(ApplicationEndpoint.GMPEncounterConnection, ApplicationEndpoint.ClearSteth, CapSureRemoteCmdResult.Success,
                new List<string> { "REPLACE_WITH_APP_ID" }, Convert.ToBase64String(new byte[128]));
            ObleBex.LicensingHelper.Instance.ProcessQueryForLicensedAppsResp(resp);
            Assert.False(ObleBex.LicensingHelper.Instance.IsLicensed());
            Assert.True(unlicensedRan);
            Assert.False(licensedRan);
        }
    }
}
