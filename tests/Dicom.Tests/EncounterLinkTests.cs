using System.Collections.Generic;
using Xunit;
using ZalsaNex;

namespace Dicom.Tests
{
    // Job 10 (link to the local EncounterConnection program): the messages ClientConnection
    // decodes, as they come off the wire.
    public class EncounterLinkTests
    {
        [Fact]
        public void RemoteCommandRequest_XmlRoundTrip_KeepsEverySlot()
        {
            var req = new EncounterActionReq();
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.PatientConnect, "z", "SetMainVideoSource", "Cam 2", "", "", "snapimage");
            byte[] bytes = req.GetXml();
            var mhd = MessageHeaderData.Factory.Create(bytes);
            Assert.Equal(CapSureRemoteCmd.EncounterActionReqCmd, mhd.CommandId);

            var got = new EncounterActionReq();
            got.InitfromXml(bytes, mhd);
            Assert.Equal(new[] { "SetMainVideoSource", "Cam 2", "", "", "snapimage" },
                new[] { got._param1, got._param2, got._param3, got._param4, got._param5 });
        }

        [Fact]
        public void PatientListReply_TransportRoundTrip_CarriesPatients()
        {
            var resp = new WebServiceListPatientsResp { JSON = "{}", ErrorReport = ErrorReportEnum.None };
            resp.Init(ApplicationEndpoint.EncounterConnection, ApplicationEndpoint.PatientConnect, CapSureRemoteCmdResult.Success);
            resp.Patients = new List<DMPatientResult> { new DMPatientResult { PatientID = "42", PatientName = "DOE^JOHN" } };
            byte[] bytes = resp.GetTransportByteStream();
            var mhd = MessageHeaderData.Factory.Create(bytes);
            Assert.Equal(CapSureRemoteCmd.WebServiceListPatientsRespCmd, mhd.CommandId);

            var got = new WebServiceListPatientsResp().GetObjectInstance(bytes, mhd);
            Assert.Equal("DOE^JOHN", Assert.Single(got.Patients).PatientName);
            Assert.Equal(ErrorReportEnum.None, got.ErrorReport);
        }
    }
}
