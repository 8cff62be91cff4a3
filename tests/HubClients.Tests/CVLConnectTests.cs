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
            var got = new BlockingCollection<(byte[], MessageHeaderData)>();
            var ec = new EC_Connection((m, h) => got.Add((m, h)));
            using (var hub = new RealHub())
            using (var enterprise = new HubClient(ApplicationEndpoint.Enterprise))
            {
                try
                {
                    Assert.True(ec.ConnectToEncounterConnection());
                    var notif = new ConfStatusChangeNotif();
                    notif.Init(ApplicationEndpoint.Enterprise, ApplicationEndpoint.EncounterConnection, "bob", "inst", 12, 34, ChangeActionEnum.ConfClosing);
                    (byte[], MessageHeaderData) rx = default;
                    Assert.True(RealHub.Eventually(() => { enterprise.SendToRemote(notif.GetXml()); return got.TryTake(out rx, 200); }, 25));
                    Assert.Equal(CapSureRemoteCmd.ConfStatusChangeNotifCmd, rx.Item2.CommandId);
                    var back = new ConfStatusChangeNotif();
                    back.InitfromXml(rx.Item1, rx.Item2);
                    Assert.Equal((ChangeActionEnum.ConfClosing, 34, 12m), (back._changeAction, back._conferenceId, back._userId));
                }
                finally { ec.CloseSocket(); }
            }
        }
    }
}
