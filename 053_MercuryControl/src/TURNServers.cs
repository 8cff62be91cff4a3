using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using ZalsaNex;

namespace MercuryControl
{
    /// <summary>
    /// One relay of the TURN list (an entry of a region's "servers" in the JSON); priority and
    /// rtt are filled by the RTT probes of GetTURNServers.
    /// </summary>
    public class Server
    {
        public string ip;
        public int port;
        public string type;
        public string name;
        public uint priority;
        public double rtt;
        [JsonIgnore]
        public ManualResetEvent completedEvent;
    }

    /// <summary>
    /// One entry of the JSON "regions" array.
    /// </summary>
    public class Region
    {
        public string name;
        public List<Server> servers;
    }

    /// <summary>
    /// The probed relays, highest priority first. ToString gives the text sent to the far side,
    /// which reads it back with the (string) constructor.
    /// </summary>
    public class SortedServerList : IEnumerable<KeyValuePair<uint, Server>>
    {
        private List<KeyValuePair<uint, Server>> _list = new List<KeyValuePair<uint, Server>>();

        public SortedServerList()
        {
        }

        public SortedServerList(string servers)
        {
            foreach (Server s in JsonConvert.DeserializeObject<List<Server>>(servers))
                Add(s.priority, s);
        }

        public void Add(uint priority, Server server)
        {
            lock (_list)
            {
                int i = 0;
                while (i < _list.Count && _list[i].Key >= priority)
                    i++;
                _list.Insert(i, new KeyValuePair<uint, Server>(priority, server));
            }
        }

        public void Clear()
        {
            lock (_list)
                _list.Clear();
        }

        /// <summary>
        /// Of the relays of the given type that both lists hold (same ip and port), the one whose
        /// pair priority (local priority G, far side's priority D, as ICE pairs candidates) is
        /// highest; null when they share none.
        /// </summary>
        public Server GetBestMatch(SortedServerList other, AudioConnectionType type)
        {
            string sType = type == AudioConnectionType.UDP ? "UDP" : type == AudioConnectionType.TCP ? "TCP" : null;
            Server best = null;
            ulong bestPriority = 0;
            foreach (KeyValuePair<uint, Server> local in this)
            {
                if (!string.Equals(local.Value.type, sType, StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (KeyValuePair<uint, Server> remote in other)
                {
                    if (remote.Value.ip != local.Value.ip || remote.Value.port != local.Value.port)
                        continue;
                    uint G = local.Key, D = remote.Key;
                    ulong pairPriority = ((ulong)Math.Min(G, D) << 32) | ((ulong)Math.Max(G, D) << 1) | (G > D ? 1UL : 0UL);
                    if (best == null || pairPriority > bestPriority)
                    {
                        best = local.Value;
                        bestPriority = pairPriority;
                    }
                }
            }
            return best;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this.Select(k => new { priority = k.Key, k.Value.ip, k.Value.port, k.Value.type, k.Value.name, k.Value.rtt }).ToList());
        }

        public IEnumerator<KeyValuePair<uint, Server>> GetEnumerator()
        {
            lock (_list)
                return _list.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
