using System.Diagnostics;
using System.IO;
using EnterpriseEmailAdapter;
using Xunit;
using ZalsaNex;

namespace HubClients.Tests
{
    public class EmailAdapterTests
    {
        [Fact]
        public void InvitationAsksHubToJoinAndStartCVLConnectThenStopsWaitingOnTheReply()
        {
            // EmailAdapter builds its hub link inside the constructor at the fixed 127.0.0.1:9104.
            var hub = new HubStandIn(9104);
            hub.OnMessage = (mhd, lc) =>
            {
                if (mhd.CommandId != CapSureRemoteCmd.StartStopEndpointReqCmd) return;
                var resp = new StartStopEndpointResp();
                resp.Init(ApplicationEndpoint.CaseCenter, ApplicationEndpoint.EncounterConnection, CapSureRemoteCmdResult.Success,
                    ApplicationEndpoint.CVLConnect, EndpointStartStopAction.Start, EndpointStartStopStatus.Unknown);
                lc.SendMessage(resp.GetXml());
            };
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<Invitation><IP>127.0.0.1</IP><Port>4433</Port><ConferenceId>77</ConferenceId></Invitation>");
            try
            {
                var sw = Stopwatch.StartNew();
                new EmailAdapter(file, null);
                Assert.True(sw.ElapsedMilliseconds < 5000);

                Assert.Equal(ApplicationEndpoint.EncounterConnection, hub.Next(CapSureRemoteCmd.SetApplicationEndpointeReqCmd).mhd.SourceEndpoint);
                var join = hub.Next(CapSureRemoteCmd.EnterpriseConnectToeNcounterServerReqCmd);
                var req = new EnterpriseConnectToeNcounterServerReq();
                req.InitfromXml(join.msg, join.mhd);
                Assert.Equal(("127.0.0.1", 4433, 77, ApplicationEndpoint.CaseCenter), (req._ip, req._port, req._conferenceId, join.mhd.DestinationEndpoint));
                var start = hub.Next(CapSureRemoteCmd.StartStopEndpointReqCmd);
                var ss = new StartStopEndpointReq();
                ss.InitfromXml(start.msg, start.mhd);
                Assert.Equal((ApplicationEndpoint.CVLConnect, EndpointStartStopAction.Start), (ss._appEndpoint, ss._action));
            }
            finally { hub.Stop(); File.Delete(file); }
        }
    }
}
