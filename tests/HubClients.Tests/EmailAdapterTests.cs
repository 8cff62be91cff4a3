using System.IO;
using System.Threading.Tasks;
using EnterpriseEmailAdapter;
using Xunit;
using ZalsaNex;

namespace HubClients.Tests
{
    public class EmailAdapterTests
    {
        [Fact]
        public void InvitationAsksCaseCenterToJoinAndStartCVLConnectThenStopsWaitingOnTheReply()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<Invitation><IP>127.0.0.1</IP><Port>4433</Port><ConferenceId>77</ConferenceId></Invitation>");
            try
            {
                // CaseCenter is outside the tree: a link registered under its name answers the start request.
                using (var hub = new RealHub())
                using (var caseCenter = new HubClient(ApplicationEndpoint.CaseCenter))
                {
                    // EmailAdapter links to the hub at the fixed 127.0.0.1:9104 and waits for the reply in its constructor.
                    Task adapter = Task.Run(() => new EmailAdapter(file, null));
                    var join = caseCenter.Next<EnterpriseConnectToeNcounterServerReq>();
                    Assert.Equal(("127.0.0.1", 4433, 77, ApplicationEndpoint.EncounterConnection), (join._ip, join._port, join._conferenceId, join.SourceEndpoint));
                    var start = caseCenter.Next<StartStopEndpointReq>();
                    Assert.Equal((ApplicationEndpoint.CVLConnect, EndpointStartStopAction.Start), (start._appEndpoint, start._action));

                    var resp = new StartStopEndpointResp();
                    resp.Init(ApplicationEndpoint.CaseCenter, start.SourceEndpoint, CapSureRemoteCmdResult.Success,
                        ApplicationEndpoint.CVLConnect, EndpointStartStopAction.Start, EndpointStartStopStatus.Started);
                    caseCenter.SendToRemote(resp.GetXml());
                    Assert.True(adapter.Wait(5000));
                }
            }
            finally { File.Delete(file); }
        }
    }
}
