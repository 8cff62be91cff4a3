using System.Collections.Concurrent;
using CVLConnect;
using Xunit;
using ZalsaNex;

namespace HubClients.Tests
{
    public class CVLConnectTests
    {
        [Fact]
        public void ConnectionRegistersWithHubAndHandsOnParsedMessages()
        {
            var hub = new HubStandIn();
            var got = new BlockingCollection<(byte[], MessageHeaderData)>();
            var ec = new EC_Connection((m, h) => got.Add((m, h)));
            hub.Redirect(ec);
            try
            {
                Assert.True(ec.ConnectToEncounterConnection());
                Assert.Equal(ApplicationEndpoint.EncounterConnection, hub.Next(CapSureRemoteCmd.SetApplicationEndpointeReqCmd).mhd.SourceEndpoint);

                var notif = new ConfStatusChangeNotif();
                notif.Init(ApplicationEndpoint.Enterprise, ApplicationEndpoint.EncounterConnection, "bob", "inst", 12, 34, ChangeActionEnum.ConfClosing);
                hub.Client.SendMessage(notif.GetXml());
                Assert.True(got.TryTake(out var rx, 5000));
                Assert.Equal(CapSureRemoteCmd.ConfStatusChangeNotifCmd, rx.Item2.CommandId);
                var back = new ConfStatusChangeNotif();
                back.InitfromXml(rx.Item1, rx.Item2);
                Assert.Equal((ChangeActionEnum.ConfClosing, 34, 12m), (back._changeAction, back._conferenceId, back._userId));
            }
            finally { ec.CloseSocket(); hub.Stop(); }
        }
    }
}
