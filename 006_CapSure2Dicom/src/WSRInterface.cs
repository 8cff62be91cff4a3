using System;
using System.IO;
using System.Linq;
using System.Threading;
using CapSure2.Core.Session.Service;
using ZalsaNex;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Web-service requests of the module. Each request goes to the local EncounterConnection
    /// program through ClientConnection; ClientConnection.ProcessCapSureMsg stores the reply in
    /// this object and then writes the "Done" registry flag, which the request waits for.
    /// </summary>
    public class WSRInterface
    {
        private static readonly WSRInterface _instance = new WSRInterface();
        public static WSRInterface Instance { get { return _instance; } }

        public ClientConnection _ClientConnection;
        public Timer timerWS;
        public Timer timerWSVerify;

        public bool WSRRequestComplete;
        public bool WSRVerifyRequestComplete;
        public bool AnonLogin;
        public bool LoggedIn;
        public bool SessionActive;
        public string WSRVerifyError = string.Empty;
        public string WSRVerifyJson = string.Empty;
        public string WSRVerifyStatus = string.Empty;
        public string WS_Username = string.Empty;
        public string WS_Password = string.Empty;
        public string WebServiceRequest = string.Empty;
        public string WebServiceRequestJson = string.Empty;
        public string WebServiceRequestJsonLP = string.Empty;
        public string WebServiceResponseError = string.Empty;
        public string WebServiceResponseStatus = string.Empty;
        public ErrorReportEnum WebServiceResponseErrorNum;

        private string _newPatientJson = string.Empty;

        private WSRInterface()
        {
        }

        /// <summary>
        /// True when the link to EncounterConnection is up (connecting as PatientConnect if not yet).
        /// </summary>
        public bool WSRConnected()
        {
            return _ClientConnection != null && (_ClientConnection.IsConnected2EndPoint() || _ClientConnection.Connect2EndPoint(ApplicationEndpoint.PatientConnect));
        }

        public bool IsEncounterRunning()
        {
            return _ClientConnection != null && _ClientConnection.IsEndPointRunning();
        }

        /// <summary>
        /// Sends one request and waits (VerifyTimeout seconds) for its reply. False when nothing
        /// could be sent or no reply came.
        /// </summary>
        private bool SendRequest(string name, byte[] request)
        {
            WebServiceRequest = name;
            WSRRequestComplete = false;
            WebServiceResponseStatus = string.Empty;
            if (request == null || !WSRConnected())
            {
                WebServiceResponseErrorNum = ErrorReportEnum.RequestFailedToSend;
                return false;
            }
            // The reply is signalled through the "Done" value of the request registry keys.
            if (!Utility.WSKeysExist())
            {
                WebServiceResponseErrorNum = ErrorReportEnum.NoUrlSet;
                return false;
            }
            Utility.WriteRegistry("Done", 0);
            if (!_ClientConnection.SendToRemote(request))
            {
                WebServiceResponseErrorNum = ErrorReportEnum.RequestFailedToSend;
                return false;
            }
            int timeout = DicomPanelViewModel.Instance.VerifyTimeout > 0 ? DicomPanelViewModel.Instance.VerifyTimeout : 80;
            DateTime end = DateTime.Now.AddSeconds(timeout);
            while (DateTime.Now < end && !WSRRequestComplete)
            {
                object done = Utility.ReadRegistry("Done");
                if (done is int && (int)done == 1)
                {
                    WSRRequestComplete = true;
                    return true;
                }
                Thread.Sleep(100);
            }
            WebServiceResponseErrorNum = ErrorReportEnum.ResponseFailedToReceive;
            return false;
        }

        /// <summary>
        /// Web services count as available when the IsActive request gets a successful reply.
        /// </summary>
        public bool Check4WebServices()
        {
            WebServiceIsActiveReq req = new WebServiceIsActiveReq();
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.EncounterConnection);
            return SendRequest("IsActive", req.GetTransportByteStream()) && WebServiceResponseStatus == "success";
        }

        public bool IsSessionActive()
        {
            if (!Check4WebServices())
                return false;
            return SessionActive;
        }

        public void WebServiceLogin(object param)
        {
            WebServiceLoginReq req = new WebServiceLoginReq();
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.EncounterConnection, WS_Username, WS_Password);
            LoggedIn = SendRequest("Login", req.GetTransportByteStream()) && WebServiceResponseStatus.ToLower() == "success";
            if (LoggedIn)
                AnonLogin = false;
            DicomPanelViewModel.Instance.LoggedIn = LoggedIn;
        }

        public void WebAnonymousLogin()
        {
            DicomPanelViewModel vm = DicomPanelViewModel.Instance;
            WebServiceEmergencyLoginReq req = new WebServiceEmergencyLoginReq();
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.EncounterConnection, vm.LocalAET, vm.InstitutionName, 0, "CapSure2",
                Utility.GetLocalIPAddress(), string.Empty, vm.StorageHost, vm.MwlHost, vm.StorageCmmtHost, string.Empty, Utility.GetMACAddress());
            LoggedIn = SendRequest("EmergencyLogin", req.GetTransportByteStream()) && WebServiceResponseStatus.ToLower() == "success";
            if (LoggedIn)
            {
                AnonLogin = true;
                WS_Username = "Anonymous User";
                WS_Password = string.Empty;
            }
            DicomPanelViewModel.Instance.LoggedIn = LoggedIn;
        }

        public void WebServiceLogout(object param)
        {
            WebServiceLogoutReq req = new WebServiceLogoutReq();
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.EncounterConnection, WS_Username);
            if (SendRequest("Logout", req.GetTransportByteStream()) && WebServiceResponseStatus.ToLower() == "success")
            {
                LoggedIn = false;
                AnonLogin = false;
                WS_Username = string.Empty;
                WS_Password = string.Empty;
                DicomPanelViewModel.Instance.LoggedIn = false;
            }
        }

        /// <summary>
        /// Looks the worklist patient up; the reply fills DicomPanelViewModel.Patients through
        /// CreatePatientResponseList.
        /// </summary>
        public void SearchForPatients()
        {
            Patient p = DicomPanelViewModel.Instance.CurrentPatient;
            if (p == null)
                return;
            WebServiceListPatientsReq req = new WebServiceListPatientsReq();
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.EncounterConnection, p.LastName, p.FirstName, p.PatientID);
            SendRequest("ListPatients", req.GetTransportByteStream());
        }

        /// <summary>
        /// Builds the patient's JSON and posts it to the web service.
        /// </summary>
        public void SaveNewPatientJson(Patient patient)
        {
            _newPatientJson = "{\"PatientID\":\"" + patient.PatientID + "\",\"OtherPatientID\":\"" + patient.OtherPatientID +
                "\",\"FirstName\":\"" + patient.FirstName + "\",\"LastName\":\"" + patient.LastName +
                "\",\"DateOfBirth\":\"" + patient.DateOfBirth.ToString("yyyyMMdd") + "\",\"Gender\":\"" + patient.Gender +
                "\",\"AddressLine1\":\"" + patient.Address.AddressLine1 + "\",\"AddressLine2\":\"" + patient.Address.AddressLine2 +
                "\",\"City\":\"" + patient.Address.City + "\",\"State\":\"" + patient.Address.StateOrProvince +
                "\",\"ZipCode\":\"" + patient.Address.ZipCode + "\",\"Country\":\"" + patient.Address.Country +
                "\",\"Phone\":\"" + patient.PhoneNumber + "\",\"Email\":\"" + patient.Email +
                "\",\"Height\":\"" + patient.Height + "\",\"Weight\":\"" + patient.Weight +
                "\",\"BloodType\":\"" + patient.BloodType + "\",\"Rh\":\"" + patient.RhType +
                "\",\"Allergies\":\"" + patient.KnownAllergies + "\",\"Alert\":\"" + patient.Alert +
                "\",\"Physicians\":\"" + string.Join(";", patient.PhysicianList ?? new System.Collections.Generic.List<string>()) + "\"}";
            WebServiceSavePatientReq req = new WebServiceSavePatientReq();
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.EncounterConnection, _newPatientJson);
            SendRequest("SavePatient", req.GetTransportByteStream());
        }

        /// <summary>
        /// Writes the new patient's JSON, encrypted, as a .pat file into the session folder.
        /// </summary>
        public void SaveNewPatientFile(string folder)
        {
            string fileName = Path.Combine(Path.Combine(DicomPanelViewModel.Instance.RootStoreFolder, folder), folder + ".pat");
            File.WriteAllText(fileName, Utility.EncryptPatient256(_newPatientJson, fileName));
        }

        public bool CheckForPatientFile(IBaseSession session)
        {
            string folder = Path.Combine(DicomPanelViewModel.Instance.RootStoreFolder, session.FolderName);
            return Directory.Exists(folder) && Directory.GetFiles(folder, "*.pat").Any();
        }

        public void SendModeToEncounter(string mode, string nextStep)
        {
            if (_ClientConnection != null && IsEncounterRunning())
            {
                _ClientConnection.SendCurrentCapSureMode(mode);
                if (!string.IsNullOrEmpty(nextStep))
                    _ClientConnection.SendNextStep(nextStep);
            }
        }

        /// <summary>
        /// Tells the encounter program the steps of the session's workflow, in order.
        /// </summary>
        public void SendWorkflowToEncounter()
        {
            DicomPanelViewModel vm = DicomPanelViewModel.Instance;
            if (_ClientConnection == null || !IsEncounterRunning())
                return;
            System.Collections.Generic.List<string> steps = new System.Collections.Generic.List<string>();
            if (vm.WFVitalSigns == System.Windows.Visibility.Visible) steps.Add("VitalSigns");
            if (vm.WFImaging == System.Windows.Visibility.Visible) steps.Add("Imaging");
            if (vm.WFEKG == System.Windows.Visibility.Visible) steps.Add("ECGManager");
            if (vm.WFDictation == System.Windows.Visibility.Visible) steps.Add("Dictation");
            if (vm.WFSOAPReport == System.Windows.Visibility.Visible) steps.Add("SOAPReport");
            if (vm.WFGenerateReport == System.Windows.Visibility.Visible) steps.Add("ReportGeneration");
            _ClientConnection.SendWorkflow(string.Join(";", steps));
        }

        /// <summary>
        /// Tells EncounterConnection the storage host to use as web-service address.
        /// </summary>
        public void UpdateWebServiceConfig()
        {
            if (!WSRConnected())
                return;
            WebServiceConfigMsg msg = new WebServiceConfigMsg();
            msg.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.EncounterConnection, DicomPanelViewModel.Instance.StorageHost);
            _ClientConnection.SendToRemote(msg.GetXml());
        }
    }
}
