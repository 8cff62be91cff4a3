using System;
using System.Net;
using System.Net.Sockets;
using TeldaVik.TCP.Servers;
using Xunit;
using ZalsaNex;

// Mono can crash when the test classes load the networking assemblies for their first tests at once: run them one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeldaVik.Tests
{
    static class Loopback
    {
        public static TCPServer_Vanilla Server(int port, Action<MessageHeaderData, byte[], ILocalClient> handler)
        {
            var server = new TCPServer_Vanilla("127.0.0.1", port, 10, 4096,
                (msg, lc) => handler(MessageHeaderData.Factory.Create(msg), msg, lc), null);
            server.Start();
            return server;
        }

        /// <summary>A peer answering the server probe's availability request.</summary>
        public static TCPServer_Vanilla Peer(int port)
        {
            return Server(port, (mhd, msg, lc) =>
            {
                if (mhd.CommandId == CapSureRemoteCmd.ServerAvailabilityReqCmd)
                {
                    var avail = new ServerAvailabilityResp();
                    avail.Init(ApplicationEndpoint.DataAcquisition, ApplicationEndpoint.AdapterLayer, true);
                    lc.SendMessage(avail.GetXml());
                }
            });
        }
    }
}
