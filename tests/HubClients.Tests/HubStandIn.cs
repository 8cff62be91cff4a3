using System;
using System.Collections.Concurrent;
using System.Reflection;
using ObleBex;
using TeldaVik.TCP.Servers;
using ZalsaNex;

namespace HubClients.Tests
{
    /// <summary>Loopback stand-in for the hub (040): records what clients send, can push messages back.</summary>
    class HubStandIn
    {
        public readonly int Port;
        public Action<MessageHeaderData, ILocalClient> OnMessage;
        public readonly BlockingCollection<(MessageHeaderData mhd, byte[] msg)> Received = new BlockingCollection<(MessageHeaderData, byte[])>();
        public ILocalClient Client;
        readonly TCPServer_Vanilla _server;

        public HubStandIn(int port = 0)
        {
            Port = port != 0 ? port : TestSupport.FreePort();
            _server = new TCPServer_Vanilla("127.0.0.1", Port, 10, 8192, (msg, lc) =>
            {
                Client = lc;
                var mhd = MessageHeaderData.Factory.Create(msg);
                Received.Add((mhd, msg));
                OnMessage?.Invoke(mhd, lc);
            }, null);
            _server.Start();
        }

        /// <summary>Next message with this command (others, e.g. from other clients, are skipped).</summary>
        public (MessageHeaderData mhd, byte[] msg) Next(CapSureRemoteCmd cmd)
        {
            while (Received.TryTake(out var m, 5000))
                if (m.mhd != null && m.mhd.CommandId == cmd)
                    return m;
            return default;
        }

        public void Stop() { _server.Stop(); }

        /// <summary>The clients' hub address is fixed at 127.0.0.1:9104; tests point it at this stand-in.</summary>
        public void Redirect(BaseClientConnection conn)
        {
            typeof(BaseClientConnection).GetField("_port", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(conn, Port);
        }
    }
}
