using System;
using System.Collections.Generic;

namespace ZalsaNex
{
    // Web-service replies of the local encounter program (and the requests without a class so
    // far), as 006 (CapSure2.Dicom) reads and sends them. They travel as transport byte streams
    // (GetTransportByteStream / GetObjectInstance), like WebServiceIsActiveResp.

    [Serializable]
    public class WSPhysician
    {
        public int DatabaseID { get; set; }
        public string PhysicianID { get; set; }
        public string FullName { get; set; }

        public WSPhysician()
        {
            DatabaseID = -1;
            PhysicianID = "";
            FullName = "";
        }
    }

    [Serializable]
    public class WebServiceLoginReq : BaseMessage<WebServiceLoginReq>
    {
        public string UserName = "";
        public string Password = "";

        public WebServiceLoginReq()
        {
            CommandId = CapSureRemoteCmd.WebServiceLoginReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string username, string password)
        {
            Init(sourceEndpoint, destinationEndpoint, CapSureRemoteCmdResult.NoStatus);
            UserName = username;
            Password = password;
        }

        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceLogoutReq : BaseMessage<WebServiceLogoutReq>
    {
        public string UserName = "";

        public WebServiceLogoutReq()
        {
            CommandId = CapSureRemoteCmd.WebServiceLogoutReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string username)
        {
            Init(sourceEndpoint, destinationEndpoint, CapSureRemoteCmdResult.NoStatus);
            UserName = username;
        }

        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceSavePatientReq : BaseMessage<WebServiceSavePatientReq>
    {
        public string JSON = "";

        public WebServiceSavePatientReq()
        {
            CommandId = CapSureRemoteCmd.WebServiceSavePatientReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string json)
        {
            Init(sourceEndpoint, destinationEndpoint, CapSureRemoteCmdResult.NoStatus);
            JSON = json;
        }

        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceLoginResp : BaseMessage<WebServiceLoginResp>
    {
        public ErrorReportEnum ErrorReport;
        public string LoginStatus = "";
        public string ErrorMessage = "";
        public string JSON = "";

        public WebServiceLoginResp() { CommandId = CapSureRemoteCmd.WebServiceLoginRespCmd; }
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceEmergencyLoginResp : BaseMessage<WebServiceEmergencyLoginResp>
    {
        public ErrorReportEnum ErrorReport;
        public string LoginStatus = "";
        public string ErrorMessage = "";
        public string JSON = "";

        public WebServiceEmergencyLoginResp() { CommandId = CapSureRemoteCmd.WebServiceEmergencyLoginRespCmd; }
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceLogoutResp : BaseMessage<WebServiceLogoutResp>
    {
        public ErrorReportEnum ErrorReport;
        public string LogoutStatus = "";
        public string ErrorMessage = "";
        public string JSON = "";

        public WebServiceLogoutResp() { CommandId = CapSureRemoteCmd.WebServiceLogoutRespCmd; }
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceVerifyResp : BaseMessage<WebServiceVerifyResp>
    {
        public ErrorReportEnum ErrorReport;
        public string VerifyStatus = "";
        public string ErrorMessage = "";
        public string JSON = "";

        public WebServiceVerifyResp() { CommandId = CapSureRemoteCmd.WebServiceVerifyRespCmd; }
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceSavePatientResp : BaseMessage<WebServiceSavePatientResp>
    {
        public ErrorReportEnum ErrorReport;
        public int Success;
        public int Failed;
        public string Error = "";
        public string JSON = "";

        public WebServiceSavePatientResp() { CommandId = CapSureRemoteCmd.WebServiceSavePatientRespCmd; }
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceAssignPhysicianResp : BaseMessage<WebServiceAssignPhysicianResp>
    {
        public ErrorReportEnum ErrorReport;
        public int Success;
        public int Failed;
        public string Error = "";
        public string JSON = "";

        public WebServiceAssignPhysicianResp() { CommandId = CapSureRemoteCmd.WebServiceAssignPhysicianRespCmd; }
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceListPatientsResp : BaseMessage<WebServiceListPatientsResp>
    {
        public ErrorReportEnum ErrorReport;
        public List<DMPatientResult> Patients = new List<DMPatientResult>();
        public string error = "";
        public string JSON = "";

        public WebServiceListPatientsResp() { CommandId = CapSureRemoteCmd.WebServiceListPatientsRespCmd; }
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServiceListPhysiciansResp : BaseMessage<WebServiceListPhysiciansResp>
    {
        public ErrorReportEnum ErrorReport;
        public List<WSPhysician> Physicians = new List<WSPhysician>();
        public string error = "";
        public string JSON = "";

        public WebServiceListPhysiciansResp() { CommandId = CapSureRemoteCmd.WebServiceListPhysiciansRespCmd; }
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }

    [Serializable]
    public class WebServicePatientPhysiciansResp : BaseMessage<WebServicePatientPhysiciansResp>
    {
        public ErrorReportEnum ErrorReport;
        public List<WSPatientPhysicians> PatientPhysicians = new List<WSPatientPhysicians>();
        public string error = "";
        public string JSON = "";

        public WebServicePatientPhysiciansResp() { CommandId = CapSureRemoteCmd.WebServicePatientPhysiciansRespCmd; }
        public override byte[] GetTransportByteStream() { return GetByteStream(this); }
    }
}
