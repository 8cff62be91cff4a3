using System.Collections.Generic;
using System.Linq;
using MercuryControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalsaNex;

namespace MercuryControl.Tests
{
    public class TURNServerListTests
    {
        static Server S(string name, string type, int port, uint priority) =>
            new Server { ip = "127.0.0.1", port = port, type = type, name = name, priority = priority };

        // Job 9: the TURN JSON's regions become servers, the list ranks them highest priority
        // first, and the text sent to the far side reads back as the same list.
        [Fact]
        public void RegionsParseRankAndSurviveTheSwapWithTheFarSide()
        {
            string json = "{\"regions\":[{\"name\":\"us\",\"servers\":[{\"ip\":\"127.0.0.1\",\"port\":3478,\"type\":\"UDP\",\"name\":\"a\"},{\"ip\":\"127.0.0.1\",\"port\":443,\"type\":\"TCP\",\"name\":\"b\"}]}]}";
            dynamic resultObject = JsonConvert.DeserializeObject(json);
            List<Region> regions = resultObject.regions.ToObject<List<Region>>();
            Assert.Equal(2, regions[0].servers.Count);

            SortedServerList list = new SortedServerList();
            list.Add(100, regions[0].servers[1]);
            list.Add(300, regions[0].servers[0]);
            list.Add(200, S("c", "UDP", 3479, 200));

            SortedServerList farSide = new SortedServerList(list.ToString());
            Assert.Equal(new[] { "a", "c", "b" }, farSide.Select(k => k.Value.name));
            Assert.Equal(new uint[] { 300, 200, 100 }, farSide.Select(k => k.Key));
        }

        // The best common relay is the one with the highest pair priority of both sides'
        // priorities, of the asked type only; none in common gives null.
        [Fact]
        public void BestMatchUsesBothSidesPriorities()
        {
            SortedServerList local = new SortedServerList();
            local.Add(300, S("a", "UDP", 1, 300));
            local.Add(200, S("c", "UDP", 2, 200));
            local.Add(250, S("t", "TCP", 3, 250));
            SortedServerList remote = new SortedServerList();
            remote.Add(100, S("a", "UDP", 1, 100));
            remote.Add(250, S("c", "UDP", 2, 250));
            remote.Add(250, S("t", "TCP", 3, 250));

            Assert.Equal("c", local.GetBestMatch(remote, AudioConnectionType.UDP).name);
            Assert.Equal("t", local.GetBestMatch(remote, AudioConnectionType.TCP).name);
            Assert.Null(local.GetBestMatch(new SortedServerList(), AudioConnectionType.UDP));
        }
    }
}
