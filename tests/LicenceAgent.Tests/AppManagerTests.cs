using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EvmeVik;
using VeldeVan;
using Xunit;
using ZalsaNex;

namespace LicenceAgent.Tests
{
    // 030, 048 and the hub run as the README starts them (mono <exe>) in a temp working folder.
    public class AppManagerTests
    {
        [Fact]
        public void AppManagerRunsUntilPlaceholderKeyStopsAgent()
        {
            string dir = Util.TempDir();
            using (Process p = Util.Start("GMAppManager.exe", dir))
            {
                try
                {
                    Func<string> log = () => string.Concat(Directory.GetFiles(dir, "*log*.txt", SearchOption.AllDirectories).Select(File.ReadAllText));
                    Assert.True(Util.Eventually(() => log().Contains("AppConnection failed"), 300));
                    Assert.Contains("AppConnection() - starting; projectName: GMAppManager", log());
                    Assert.False(p.HasExited);
                }
                finally { p.Kill(); }
            }
        }

        [Fact]
        public void ShowRequestAndLicenceRequestsMeetTheirReceiversThroughHub()
        {
            using (var hub = new RealHub())
            {
                var received = new BlockingCollection<byte[]>();
                var ui = new VeldeVan.EC_Connection();     // 044's hub connection, registered as ECServer
                ui.SetMessageHandler((ref byte[] msg, ref MessageHeaderData mhd) => received.Add(msg));
                Assert.True(ui.ConnectToEncounterConnection());
                var agentRequests = new BlockingCollection<byte[]>();
                var agent = new EvmeVik.EC_Connection();   // 043's hub connection, registered as GMPEncounterConnection
                agent.SetMessageHandler((ref byte[] msg, ref MessageHeaderData mhd) => agentRequests.Add(msg));
                Assert.True(agent.ConnectToEncounterConnection());

                Process show = hub.Start("GMShowAppManagerUI.exe");
                Assert.True(show.WaitForExit(30000));
                Assert.Contains("Connected and sent msg", show.StandardOutput.ReadToEnd());
                Assert.True(received.TryTake(out byte[] m, 5000));
                MessageHeaderData h = MessageHeaderData.Factory.Create(m);
                var req = new SetApplicationVisibilityReq();
                req.InitfromXml(m, h);
                Assert.Equal((CapSureRemoteCmd.SetApplicationVisibilityReqCmd, ApplicationEndpoint.CapSureMonitorUI, ApplicationVisibilityState.Visible),
                    (h.CommandId, h.SourceEndpoint, req._visibilityState));

                // 044's MainWindow.SendGetConfigDataLicenseKeyReq, answered as 043's AppConnection answers it
                var keyReq = new GetConfigDataLicenseKeyReq();
                keyReq.Init(ApplicationEndpoint.ECServer, ApplicationEndpoint.GMPEncounterConnection);
                ui.SendToRemote(keyReq.GetXml());
                Assert.True(agentRequests.TryTake(out m, 5000));
                h = MessageHeaderData.Factory.Create(m);
                Assert.Equal(CapSureRemoteCmd.GetConfigDataLicenseKeyReqCmd, h.CommandId);
                var keyResp = new GetConfigDataLicenseKeyResp();
                keyResp.Init(h.DestinationEndpoint, h.SourceEndpoint, CapSureRemoteCmdResult.Success, "KEY-1");
                agent.SendToRemote(keyResp.GetXml());
                Assert.True(received.TryTake(out m, 5000));
                keyResp = new GetConfigDataLicenseKeyResp();
                keyResp.InitfromXml(m, MessageHeaderData.Factory.Create(m));
                Assert.Equal("KEY-1", keyResp._licKey);
                ui.CloseSocket();
                agent.CloseSocket();
            }
        }

        [Fact]
        public void LicenceWarningsFollowDaysAndRepeatRule()
        {
            var lws = new LicenseWarningStatus();
            Func<LicenseStatus, int, ShowWarningNotifStatus> warn = (s, d) =>
                lws.ShowWarningNotification(new LicenseProperties { _licenseStatus = s, _productName = "GM Apps", _daysUntilExpiration = d });

            ShowWarningNotifStatus w = warn(LicenseStatus.Success, 30);
            Assert.Equal((true, "The CaltaVex license will expire in 30 days", true), (w._showWarning, w._warningMessage, w._autoCloseWarning));
            Assert.False(warn(LicenseStatus.Success, 30)._showWarning);     // not again within 23 h
            Assert.False(warn(LicenseStatus.Success, 29)._showWarning);
            Assert.Equal((true, false), (warn(LicenseStatus.Success, 15)._showWarning, warn(LicenseStatus.Success, 1)._autoCloseWarning));
            Assert.Equal("License error! Unable to connect to license server.", warn(LicenseStatus.TimeoutOnMandatoryServerPing, 0)._warningMessage);
            Assert.False(warn(LicenseStatus.TimeoutOnMandatoryServerPing, 0)._showWarning);
        }
    }
}
