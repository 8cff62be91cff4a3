/*
 * Defines the request and response messages exchanged with a web service component, plus two plain
 * data holders for patient-physician links and patient query results. Each message class derives
 * from BaseMessage typed on itself, fixes its CommandId in the constructor, defaults endpoints to
 * Unknown and string fields to empty, and is then filled by an Init overload before sending. Every
 * message class hands itself to the inherited GetByteStream through GetTransportByteStream. Every
 * message class except WebServiceConfigMsg mirrors SetTransactionID into a public TransactionID
 * field, and the two response classes add an ErrorReport-based Init. WebServiceConfigMsg alone
 * also has an XML form, written by GetXml and read back by InitfromXmlInternal.
 */
using System;

#region

using System.Xml;
using System.Xml.Linq;

#endregion

namespace ZalsaNex
{
    /// <summary>
    /// Request asking the web service to link a patient to a physician, both identified by database
    /// IDs held as strings.
    /// </summary>
    [Serializable]
    public class WebServiceAssignPhysicianReq : BaseMessage<WebServiceAssignPhysicianReq>
    {
        /// <summary>
        /// Copy of the transaction ID, kept equal to the base class value by SetTransactionID.
        /// </summary>
        public string TransactionID;
        public string PatientDBID;
        public string PhysicianDBID;

        public WebServiceAssignPhysicianReq()
        {
            CommandId = CapSureRemoteCmd.WebServiceAssignPhysicianReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            TransactionID = "";
            PatientDBID = "";
            PhysicianDBID = "";
        }

        /// <summary>
        /// Calls the base first and then stores the same ID locally, so the inherited transaction
        /// state and this public field agree; the same pattern repeats in each message class below.
        /// </summary>
        public override void SetTransactionID(string ID)
        {
            base.SetTransactionID(ID);
            TransactionID = ID;
        }

        /// <summary>
        /// Sets addressing and both IDs and resets StatusResultId to NoStatus, since a request
        /// carries no outcome yet. CommandId is not touched here and stays as the constructor set
        /// it.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string patientDBID, string physicianDBID)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            PatientDBID = patientDBID;
            PhysicianDBID = physicianDBID;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Serialization is delegated to the inherited GetByteStream, with this instance as the
        /// argument.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
    }

    /// <summary>
    /// Carries a web service address between endpoints; unlike the other messages here it also has
    /// an XML form.
    /// </summary>
    [Serializable]
    public class WebServiceConfigMsg : BaseMessage<WebServiceConfigMsg>
    {
        /// <summary>
        /// The web service address, written to and read from the element named by X_IPADDRESS.
        /// </summary>
        public string url;

        public WebServiceConfigMsg()
        {
            CommandId = CapSureRemoteCmd.WebServiceConfigMsg;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            url = "";
        }

        /// <summary>
        /// Marks the message as Success on init, whereas the requests in this file reset their
        /// status to NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string webserviceurl)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.Success;
            url = webserviceurl;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the XML form as a root plus three level-2 elements: command id, status and url.
        /// Any exception while building or converting yields null instead of a partial array, so
        /// callers must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            var returnVal = (byte[]) null;
            XmlDocument rootDoc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref rootDoc, ref rootNode);
                AddXmlElementLevel2(ref rootDoc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref rootDoc, ref rootNode, X_STATUS, StatusResultId2Str());
                // The url travels under the X_IPADDRESS tag; InitfromXmlInternal reads the same
                // tag, so renaming it on one side means renaming it on the other.
                AddXmlElementLevel2(ref rootDoc, ref rootNode, X_IPADDRESS, url);

                returnVal = XmlDocument2ByteArray(rootDoc);
            }
            catch
            {
                returnVal = null;
            }

            return returnVal;
        }

        /// <summary>
        /// Reverse of GetXml. CommandId is taken from cmd first, and only when it equals
        /// WebServiceConfigMsg are status and url read from the XML. For any other command, or if
        /// reading throws, the three-argument Init resets the endpoints to Unknown with a Fail
        /// status, and url keeps its earlier value.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.WebServiceConfigMsg)
                {
                    // Status is read as an integer and cast directly to CapSureRemoteCmdResult; a
                    // C# enum cast does not check that the number names a defined member.
                    var status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult) status;
                    url = GetXmlValueString(abstracts, X_IPADDRESS);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }

    /// <summary>
    /// Plain serializable record linking a patient to a physician, with a display name.
    /// </summary>
    [Serializable]
    public class WSPatientPhysicians
    {
        public int DatabaseID { get; set; }
        public string PatientID { get; set; }
        public string PhysicianID { get; set; }
        public string FullName { get; set; }

        public WSPatientPhysicians()
        {
            // Defaults to -1 while the strings default to empty, so no property is null after
            // construction.
            DatabaseID = -1;
            PatientID = "";
            PhysicianID = "";
            FullName = "";
        }
    }

    /// <summary>
    /// Flat record of patient and study fields. Every property starts as an empty string, so
    /// readers see null only if a caller assigns one.
    /// </summary>
    [Serializable]
    public class DMPatientResult
    {
        public string PatientID { get; set; }
        public string PatientName { get; set; }
        public string PatientSex { get; set; }
        public string PatientDOB { get; set; }
        public string PatientAddress { get; set; }
        public string StudyUID { get; set; }
        public string PatientSSN { get; set; }
        public string AscessionNumber { get; set; }
        public string Modality { get; set; }
        public string ProcedureDescription { get; set; }


        public DMPatientResult()
        {
            PatientID = "";
            PatientName = "";
            PatientSex = "";
            PatientDOB = "";
            PatientAddress = "";
            StudyUID = "";
            PatientSSN = "";
            AscessionNumber = "";
            Modality = "";
            ProcedureDescription = "";

        }
    }

    /// <summary>
    /// Request for an emergency login that describes the calling station, its PACS addresses and
    /// its license.
    /// </summary>
    [Serializable]
    public class WebServiceEmergencyLoginReq : BaseMessage<WebServiceEmergencyLoginReq>
    {
        public string TransactionID;
        public string CapSureAET;
        public string Institution;
        public int ProductId;
        public string ApplicationId;
        public string IPAddress;
        public string MachineId;
        public string PACSStorageIP;
        public string PACSWorklistIP;
        public string PACSCommitmentIP;
        public string LicenseKey;
        public string MACAddress;


        public WebServiceEmergencyLoginReq()
        {
            CommandId = CapSureRemoteCmd.WebServiceEmergencyLoginReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            TransactionID = "";
            CapSureAET = "";
            Institution = "";
            ProductId = 0;
            ApplicationId = "";
            IPAddress = "";
            MachineId = "";
            PACSStorageIP = "";
            PACSWorklistIP = "";
            PACSCommitmentIP = "";
            LicenseKey = "";
            MACAddress = "";
        }

        public override void SetTransactionID(string ID)
        {
            base.SetTransactionID(ID);
            TransactionID = ID;
        }

        /// <summary>
        /// Full form: sets every descriptive field, including the three PACS addresses, and resets
        /// the status to NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string capsureaet,
            string institution, int productId, string applicatonId, string ipAddress,
            string machineId, string pacsstorage, string pacsworklist, string pacscommitment, string licenseKey, string macAddress)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            CapSureAET = capsureaet;
            Institution = institution;
            ProductId = productId;
            ApplicationId = applicatonId;
            IPAddress = ipAddress;
            MachineId = machineId;
            PACSStorageIP = pacsstorage;
            PACSWorklistIP = pacsworklist;
            PACSCommitmentIP = pacscommitment;
            LicenseKey = licenseKey;
            MACAddress = macAddress;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Short form without PACS addresses: PACSStorageIP, PACSWorklistIP and PACSCommitmentIP
        /// keep their current values, which are empty strings on a freshly constructed message.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string capsureaet,
            string institution, int productId, string applicatonId, string ipAddress,
            string machineId, string licenseKey, string macAddress)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            CapSureAET = capsureaet;
            Institution = institution;
            ProductId = productId;
            ApplicationId = applicatonId;
            IPAddress = ipAddress;
            MachineId = machineId;
            LicenseKey = licenseKey;
            MACAddress = macAddress;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds a JSON object by plain string concatenation in a fixed key order. Values are
        /// placed between quotes unchanged, and ProductId is quoted too, so ProductId 7 gives
        /// "ProductID":"7". Institution and TransactionID are not part of the output.
        /// </summary>
        public string GetJSON()
        {
            string strJSON;
            strJSON = "{\"CapSureAET\":\"" + CapSureAET + "\",";
            strJSON += "\"ProductID\":\"" + ProductId.ToString() + "\",";
            strJSON += "\"MachineID\":\"" + MachineId + "\",";
            strJSON += "\"IPAddress\":\"" + IPAddress + "\",";
            strJSON += "\"MACAddress\":\"" + MACAddress + "\",";
            strJSON += "\"PACSStorageIP\":\"" + PACSStorageIP + "\",";
            strJSON += "\"PACSWorklistIP\":\"" + PACSWorklistIP + "\",";
            strJSON += "\"PACSCommitmentIP\":\"" + PACSCommitmentIP + "\",";
            strJSON += "\"LicenseKey\":\"" + LicenseKey + "\",";
            strJSON += "\"ApplicationID\":\"" + ApplicationId + "\"}";

            return strJSON;
        }

    }
    /// <summary>
    /// Request asking whether the web service is active; it carries only addressing and the
    /// transaction ID.
    /// </summary>
    [Serializable]
    public class WebServiceIsActiveReq : BaseMessage<WebServiceIsActiveReq>
    {
        public string TransactionID;

        public WebServiceIsActiveReq()
        {
            CommandId = CapSureRemoteCmd.WebServiceIsActiveReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            TransactionID = "";
        }
        public override void SetTransactionID(string ID)
        {
            base.SetTransactionID(ID);
            TransactionID = ID;
        }

        /// <summary>
        /// Sets addressing and resets the status to NoStatus; there is no payload.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

    }

    /// <summary>
    /// Reply to WebServiceIsActiveReq carrying the active flag, credentials and a raw JSON string,
    /// or an error report instead.
    /// </summary>
    [Serializable]
    public class WebServiceIsActiveResp : BaseMessage<WebServiceIsActiveResp>
    {
        public string TransactionID;
        public ErrorReportEnum ErrorReport;
        public bool Active;
        public string UserName;
        public string Password;
        public string JSON;

        public WebServiceIsActiveResp()
        {
            CommandId = CapSureRemoteCmd.WebServiceIsActiveRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            TransactionID = "";
            Active = false;
            UserName = "";
            Password = "";
            JSON = "";
            ErrorReport = ErrorReportEnum.None;
        }
        public override void SetTransactionID(string ID)
        {
            base.SetTransactionID(ID);
            TransactionID = ID;
        }

        /// <summary>
        /// Fills the success payload and endpoints only. StatusResultId and ErrorReport are left as
        /// they were, so ErrorReport stays None on a new message.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool active, string username, string password, string json)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            Active = active;
            UserName = username;
            Password = password;
            JSON = json;
        }
        /// <summary>
        /// Error path: runs the base Init, then assigns the endpoints again and records errorReport
        /// in this class's own field. The field therefore holds the given value whatever the base
        /// did with it.
        /// </summary>
        public override void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,ErrorReportEnum errorReport)
        {
            base.Init(sourceEndpoint, destinationEndpoint, errorReport);
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            ErrorReport = errorReport;

        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
    }

    /// <summary>
    /// Request asking whether the given user credentials are logged in.
    /// </summary>
    [Serializable]
    public class WebServiceIsLoggedInReq : BaseMessage<WebServiceIsLoggedInReq>
    {
        public string TransactionID;
        public string UserName;
        public string Password;
        public WebServiceIsLoggedInReq()
        {
            CommandId = CapSureRemoteCmd.WebServiceIsLoggedInReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            TransactionID = "";
            UserName = "";
            Password = "";
        }
        public override void SetTransactionID(string ID)
        {
            base.SetTransactionID(ID);
            TransactionID = ID;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string username, string password)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            UserName = username;
            Password = password;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

    }

    /// <summary>
    /// Reply to the logged-in query: a flag plus a JSON string, or an error report through the
    /// ErrorReport overload.
    /// </summary>
    [Serializable]
    public class WebServiceIsLoggedInResp : BaseMessage<WebServiceIsLoggedInResp>
    {
        public string TransactionID;
        public ErrorReportEnum ErrorReport;
        public bool LoggedIn;
        public string JSON;

        public WebServiceIsLoggedInResp()
        {
            CommandId = CapSureRemoteCmd.WebServiceIsLoggedInRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            TransactionID = "";
            LoggedIn = false;
            JSON = "";
            ErrorReport = ErrorReportEnum.None;
        }
        public override void SetTransactionID(string ID)
        {
            base.SetTransactionID(ID);
            TransactionID = ID;
        }

        /// <summary>
        /// Like the active response, this sets only the payload and endpoints, leaving the status
        /// and ErrorReport unchanged.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,bool loggedin, string json)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            LoggedIn = loggedin;
            JSON = json;
        }

        /// <summary>
        /// Same error path as WebServiceIsActiveResp: the base Init runs first, then the endpoints
        /// and ErrorReport are set here.
        /// </summary>
        public override void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ErrorReportEnum errorReport)
        {
            base.Init(sourceEndpoint, destinationEndpoint, errorReport);
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            ErrorReport = errorReport;

        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
    }

    /// <summary>
    /// Patient search request carrying name parts and a patient ID as the search fields.
    /// </summary>
    [Serializable]
    public class WebServiceListPatientsReq : BaseMessage<WebServiceListPatientsReq>
    {
        public string TransactionID;
        public string FirstName;
        public string LastName;
        public string PatientID;

        public WebServiceListPatientsReq()
        {
            CommandId = CapSureRemoteCmd.WebServiceListPatientsReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            TransactionID = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            PatientID = string.Empty;
        }

        public override void SetTransactionID(string ID)
        {
            base.SetTransactionID(ID);
            TransactionID = ID;
        }

        /// <summary>
        /// The parameters come in the order last name, first name, ID, while the assignments below
        /// handle the first name first. Callers must pass lName before fName, or the two names are
        /// swapped.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string lName,
            string fName, string patID)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            FirstName = fName;
            LastName = lName;
            PatientID = patID;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
    }
}
