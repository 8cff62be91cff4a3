/*
 * Carries a session's control state (whether a session is active, its start date text and an
 * optional patient record) between application endpoints, and converts it to and from JSON and
 * XML. GetJSON pairs with InitFromJSON, and GetXml pairs with InitfromXmlInternal. In both formats
 * the patient block is written only when _patient is set. Reading a JSON message without one sets
 * _patient to null, while reading XML without one leaves _patient as it was. The XML pair builds
 * on the base class helpers for the document skeleton and the level-two elements, with AddPatient
 * and GetPatient handling the nested patient element. Failures surface as a false return, a null
 * byte array or a Fail status rather than as exceptions.
 */
using System;
using System.Web;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable()]
    public class ControlSessionMsg : BaseMessage<ControlSessionMsg>
    {
        /// <summary>
        /// True while a session is active; GetJSON writes it as the literal true or false.
        /// </summary>
        public bool _inSession;
        /// <summary>
        /// Optional; when null, neither format writes a patient block.
        /// </summary>
        public DMPatientResult _patient;
        /// <summary>
        /// Free text that is passed through unparsed in both formats.
        /// </summary>
        public string _startDate;

        // empty constructor for deserialization
        public ControlSessionMsg()
        {
            // GetXml writes this command id; InitfromXmlInternal overwrites it with the incoming
            // command.
            CommandId = CapSureRemoteCmd.ControlSessionMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _inSession = false;
            _patient = null;
            _startDate = "";
        }

        /// <summary>
        /// Fills a message for sending; the status always starts as NoStatus here.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            bool inSession, DMPatientResult patient, string startDate)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            _inSession = inSession;
            _patient = patient;
            _startDate = startDate;
        }
        /// <summary>
        /// Serialises this instance through the base GetByteStream helper.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        /// <summary>
        /// Built by string concatenation with the text fields JSON-escaped. The patient object is
        /// omitted entirely when _patient is null, e.g. {"inSession":false,"startDate":""}.
        /// </summary>
        public string GetJSON()
        {
            // bool.ToString gives "True" or "False", so lowering it produces the JSON literals
            // true and false.
            string result = "{\"inSession\":" + _inSession.ToString().ToLower() +
                            ",\"startDate\":\"" + HttpUtility.JavaScriptStringEncode(_startDate) + "\"";
            // The patient members follow the XML block's order, except that StudyUID comes before
            // PatientSSN here.
            if (_patient != null)
            {
                result += ",";
                result += "\"patient\":{";
                result += "\"PatientID\":\"" + HttpUtility.JavaScriptStringEncode(_patient.PatientID) + "\",";
                result += "\"PatientName\":\"" + HttpUtility.JavaScriptStringEncode(_patient.PatientName) + "\",";
                result += "\"PatientSex\":\"" + HttpUtility.JavaScriptStringEncode(_patient.PatientSex) + "\",";
                result += "\"PatientDOB\":\"" + HttpUtility.JavaScriptStringEncode(_patient.PatientDOB) + "\",";
                result += "\"PatientAddress\":\"" + HttpUtility.JavaScriptStringEncode(_patient.PatientAddress) + "\",";
                result += "\"StudyUID\":\"" + HttpUtility.JavaScriptStringEncode(_patient.StudyUID) + "\",";
                result += "\"PatientSSN\":\"" + HttpUtility.JavaScriptStringEncode(_patient.PatientSSN) + "\",";
                result += "\"Modality\":\"" + HttpUtility.JavaScriptStringEncode(_patient.Modality) + "\",";
                result += "\"AscessionNumber\":\"" + HttpUtility.JavaScriptStringEncode(_patient.AscessionNumber) + "\",";
                // The last member has no trailing comma, so the nested object stays valid JSON.
                result += "\"ProcedureDescription\":\"" + HttpUtility.JavaScriptStringEncode(_patient.ProcedureDescription) + "\"";
                result += "}";
            }
            // Closes the outer object whether or not the patient block was added.
            result += "}";
            return result;
        }
        /// <summary>
        /// Restores the message from a parsed JSON object and returns false when a member is
        /// missing or has the wrong type; the exception message is printed to the console. Fields
        /// set before the failure keep their new values: for example, a bad startDate leaves
        /// _inSession already updated. The result of base.InitFromJSON is not used.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;
            try
            {
                // Dynamic binding means member lookups and casts are checked only at run time, and
                // the catch below absorbs any failure.
                dynamic json = json_o;
                _inSession = (bool)json.inSession;
                _startDate = (string)json.startDate;
                // A JSON without a patient member, as GetJSON writes for a session without a
                // patient, leaves _patient null.
                _patient = json.patient != null ? (DMPatientResult)json.patient.ToObject<DMPatientResult>() : null;
                ret = true;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            return ret;
        }
        /// <summary>
        /// Appends the nested patient element under commandNode and does nothing when _patient is
        /// null. The document and node are changed in place; the ref parameters are only read.
        /// </summary>
        private void AddPatient(ref XmlDocument doc,
                                ref XmlNode commandNode)
        {
            if (_patient != null)
            {
                // Child elements are created from doc so they can be appended into it, and each
                // child holds a single text node.
                XmlNode patient = doc.CreateElement(X_PATIENT);

                XmlNode patientId = doc.CreateElement(X_PATIENTID);
                patientId.AppendChild(doc.CreateTextNode(_patient.PatientID));
                patient.AppendChild(patientId);

                XmlNode patientName = doc.CreateElement(X_PATIENTNAME);
                patientName.AppendChild(doc.CreateTextNode(_patient.PatientName));
                patient.AppendChild(patientName);

                XmlNode sex = doc.CreateElement(X_SEX);
                sex.AppendChild(doc.CreateTextNode(_patient.PatientSex));
                patient.AppendChild(sex);

                XmlNode dob = doc.CreateElement(X_DOB);
                dob.AppendChild(doc.CreateTextNode(_patient.PatientDOB));
                patient.AppendChild(dob);

                XmlNode patientAddress = doc.CreateElement(X_PATIENTADDRESS);
                patientAddress.AppendChild(doc.CreateTextNode(_patient.PatientAddress));
                patient.AppendChild(patientAddress);

                XmlNode ssn = doc.CreateElement(X_SSN);
                ssn.AppendChild(doc.CreateTextNode(_patient.PatientSSN));
                patient.AppendChild(ssn);

                XmlNode studyUID = doc.CreateElement(X_STUDYUID);
                studyUID.AppendChild(doc.CreateTextNode(_patient.StudyUID));
                patient.AppendChild(studyUID);

                XmlNode modality = doc.CreateElement(X_MODALITY);
                modality.AppendChild(doc.CreateTextNode(_patient.Modality));
                patient.AppendChild(modality);

                XmlNode ascessionNumber = doc.CreateElement(X_ASCESSIONNUMBER);
                ascessionNumber.AppendChild(doc.CreateTextNode(_patient.AscessionNumber));
                patient.AppendChild(ascessionNumber);

                XmlNode procedureDescription = doc.CreateElement(X_PROCEDUREDESCRIPTION);
                procedureDescription.AppendChild(doc.CreateTextNode(_patient.ProcedureDescription));
                patient.AppendChild(procedureDescription);

                commandNode.AppendChild(patient);
            }
        }
        private void GetPatient(ref XElement abstracts)
        {
            // Looks up the patient element by name; when it is absent, _patient keeps its previous
            // value instead of becoming null.
            XElement patient = abstracts.Element(X_PATIENT);
            if (patient != null)
            {
                _patient = new DMPatientResult();

                _patient.PatientID = GetXmlValueString(patient, X_PATIENTID);
                _patient.PatientName = GetXmlValueString(patient, X_PATIENTNAME);
                _patient.PatientSex = GetXmlValueString(patient, X_SEX);
                _patient.PatientDOB = GetXmlValueString(patient, X_DOB);
                _patient.PatientAddress = GetXmlValueString(patient, X_PATIENTADDRESS);
                _patient.PatientSSN = GetXmlValueString(patient, X_SSN);
                _patient.StudyUID = GetXmlValueString(patient, X_STUDYUID);
                _patient.Modality = GetXmlValueString(patient, X_MODALITY);
                _patient.AscessionNumber = GetXmlValueString(patient, X_ASCESSIONNUMBER);
                _patient.ProcedureDescription = GetXmlValueString(patient, X_PROCEDUREDESCRIPTION);
            }
        }
        /// <summary>
        /// Builds the XML form: the base skeleton, then the command id, status, session flag, start
        /// date and the optional patient block. Any exception makes the method return null instead
        /// of a partial document.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xml = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                // Must run first, because it creates the document and the command node that the
                // later calls append to.
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_INSESSION, _inSession);
                AddXmlElementLevel2(ref doc, ref commandNode, X_STARTDATE, _startDate);
                AddPatient(ref doc, ref commandNode);

                xml = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xml = null;
            }
            return xml;
        }

        /// <summary>
        /// Reads an incoming XML message, parsing only ControlSessionMsgCmd documents. Any other
        /// command, or an exception while reading, calls the three-argument Init with Unknown
        /// endpoints and a Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, 
                                                    CapSureRemoteCmd cmd)
        {
            
            try
            {
                // Stored before the check so that the comparison below tests the incoming command.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ControlSessionMsgCmd)
                {
                    // The status travels as an integer and is cast back to CapSureRemoteCmdResult.
                    int resText = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resText;
                    _inSession = GetXmlValueBool(abstracts, X_INSESSION);
                    _startDate = GetXmlValueString(abstracts, X_STARTDATE);
                    GetPatient(ref abstracts);
                }
                else
                {
                    // A mismatched command marks the message Fail with Unknown endpoints.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                         CapSureRemoteCmdResult.Fail);
                }
            }
            catch 
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                     CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
