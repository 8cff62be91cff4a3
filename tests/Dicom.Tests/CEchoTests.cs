using System;
using System.Net;
using System.Net.Sockets;
using CapSure2.Core.Log;
using CapSure2.Dicom;
using Dicom.Data;
using Dicom.Network;
using Dicom.Network.Server;
using Xunit;

namespace Dicom.Tests
{
    // Job 3 (connectivity): CEcho against peers on 127.0.0.1.
    public class CEchoTests
    {
        class NullLogger : ILogger
        {
            public void Debug(string message) { }
            public void Info(string message) { }
            public void Error(string message) { }
            public void Error(string message, Exception exception) { }
            public void Fatal(string message, Exception exception) { }
        }

        /// <summary>Verification peer on the DICOM stand-in: accepts every proposed context.</summary>
        public class EchoPeer : DcmServiceBase
        {
            protected override void OnReceiveAssociateRequest(DcmAssociate association)
            {
                foreach (var pc in association.GetPresentationContexts())
                    pc.SetResult(DcmPresContextResult.Accept, DicomTransferSyntax.ImplicitVRLittleEndian);
                SendAssociateAccept(association);
            }
        }

        [Fact]
        public void DoEchoAET_PeerAnswers_True_NoPeer_False()
        {
            int port = TestSupport.FreePort();
            var server = new DcmServer<EchoPeer>();
            server.AddPort(port, DcmSocketType.TCP);
            server.Start();

            Assert.True(CEcho.DoEchoAET("127.0.0.1", port, "CAPSURE", "PACS", new NullLogger(), null));
            Assert.False(CEcho.DoEchoAET("127.0.0.1", TestSupport.FreePort(), "CAPSURE", "PACS", new NullLogger(), null));
        }

        [Fact]
        public void TestConnection_OpenPort_True_ClosedPort_False()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                Assert.True(CEcho.TestConnection("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, new NullLogger()));
                Assert.False(CEcho.TestConnection("127.0.0.1", TestSupport.FreePort(), new NullLogger()));
            }
            finally { listener.Stop(); }
        }
    }
}
