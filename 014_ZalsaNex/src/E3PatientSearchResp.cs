/*
 * Carries the results of a patient search as a message and converts it between the object, JSON
 * text and XML bytes. Patients is the shared state: Init, InitFromJSON or the XML read path fill
 * it, and GetJSON, GetXml and AddPatientList read it. The constructor leaves Patients null, so one
 * of these fill steps has to run before the list is serialized. On the XML path, GetXml writes the
 * command id and status and then calls AddPatientList, which writes one Patient element per
 * result. InitfromXmlInternal reads the status back and hands the Patients element to
 * GetPatientList.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]

    /// <summary>
    /// CapSure Remote System message to DM when E3 receives a
    /// patient search request
    /// </summary>
    public class E3PatientSearchResp : BaseMessage<E3PatientSearchResp>
    {
        /// <summary>
        /// List of returned patients
        /// </summary>
        public List<DMPatientResult> Patients;

        /// <summary>
        /// Constructor
        /// </summary>
        public E3PatientSearchResp()
        {
            // Setting the command id here makes CommandId2Str in GetXml and the check in
            // InitfromXmlInternal match this message type. Patients is not set, so it stays null
            // until Init or a parse fills it.
            CommandId = CapSureRemoteCmd.E3PatientSearchRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Initialize the message object's contents
        /// </summary>
        /// <param name="sourceEndpoint">Eclipse is calling CapSure</param>
        /// <param name="destinationEndpoint">Application that sent the command to the CapSure Remote System (this appliation is the CapSure remote System)</param>
        /// <param name="patients">List of patients found</param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,  List<DMPatientResult> patients)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            Patients = patients;
            // Init also resets the status to NoStatus, which clears a Fail status left on a reused
            // object.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Prepare the remote message in bytearray format for network transport
        /// </summary>
        /// <returns>Byte array containing the message</returns>
        public override byte[] GetTransportByteStream()
        {
            // Hands this instance to the base helper, which builds the network form from the
            // message's own fields.
            return GetByteStream(this);
        }

        /// <summary>
        /// Prepare the reply message for Elvevan to be JSON
        /// Elvevan uses JSON but this is not part of the CapSure network message
        /// </summary>
        /// <returns>JSON message for TM</returns>
        public string GetJSON()
        {
            // Field values are escaped for JSON string literals before they are concatenated.
            string output = "{\"Patients\":[";
            // The flag puts commas only between entries. For two patients the first entry gets no
            // comma and the second is prefixed with one, giving {"Patients":[{...},{...}]}.
            bool first = true;
            foreach (var pat in Patients)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    output += ",";
                }
                // JavaScriptStringEncode escapes quotes, backslashes and control characters. A
                // name such as O"Brien becomes O\"Brien, so it cannot end the string literal
                // early.
                output += "{\"PatientID\":\"" + HttpUtility.JavaScriptStringEncode(pat.PatientID) + "\",";
                output += "\"PatientName\":\"" + HttpUtility.JavaScriptStringEncode(pat.PatientName) + "\",";
                output += "\"PatientSex\":\"" + HttpUtility.JavaScriptStringEncode(pat.PatientSex) + "\",";
                output += "\"PatientDOB\":\"" + HttpUtility.JavaScriptStringEncode(pat.PatientDOB) + "\",";
                output += "\"PatientAddress\":\"" + HttpUtility.JavaScriptStringEncode(pat.PatientAddress) + "\",";
                output += "\"StudyUID\":\"" + HttpUtility.JavaScriptStringEncode(pat.StudyUID) + "\",";
                output += "\"PatientSSN\":\"" + HttpUtility.JavaScriptStringEncode(pat.PatientSSN) + "\",";
                output += "\"Modality\":\"" + HttpUtility.JavaScriptStringEncode(pat.Modality) + "\",";
                output += "\"AscessionNumber\":\"" + HttpUtility.JavaScriptStringEncode(pat.AscessionNumber) + "\",";
                // The last property has no trailing comma, so each patient object stays valid
                // JSON.
                output += "\"ProcedureDescription\":\"" + HttpUtility.JavaScriptStringEncode(pat.ProcedureDescription) + "\"";
                output += "}";
            }
            // With an empty Patients list the loop body never runs, and the result is
            // {"Patients":[]}.
            output += "]}";

            return output;
        }

        /// <summary>
        /// Initialize the message from parsed JSON
        /// </summary>
        /// <param name="json_o">Parsed JSON object</param>
        /// <returns>Success, if true</returns>
        public override bool InitFromJSON(dynamic json_o)
        {
            // Casting to object makes this a statically bound call to the base overload instead of
            // a dynamically bound one. The base call sets the common fields, and its result is not
            // used in the return value.
            base.InitFromJSON((object)json_o);

            bool ret = false;
            try
            {
                // Patients is replaced only after the whole array converts. If Patients is missing
                // or has the wrong shape, the exception is swallowed, the previous list is kept
                // and the method returns false.
                Patients = new List<DMPatientResult>(((DMPatientResult[])json_o.Patients.ToObject<DMPatientResult[]>()));
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Prepare the remote message into XML format
        /// </summary>
         /// <returns>XML message in ByteArray format</returns>
        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                // This must run first, because every later step appends to the commandNode it
                // creates.
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                // The patient list comes after the command id and status, in the same order the
                // command node is filled in E3RecordMsg.
                AddPatientList(ref doc, ref commandNode);
                ret = XmlDocument2ByteArray(doc);
            }
            catch (Exception)
            {
                // Any exception while building the document yields null, including the one thrown
                // when Patients is still null at the Count check. Callers have to treat null as a
                // failed build.
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Initial the command object from network Xml Data
        /// </summary>
        /// <param name="abstracts">Root command element of XML data</param>
        /// <param name="cmd">Command identifier</param>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Guards against XML that belongs to another command. In that case the message
                // gets Unknown endpoints and a Fail result instead of partly parsed fields.
                if (CommandId == CapSureRemoteCmd.E3PatientSearchRespCmd)
                {
                    int StatusVal = GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast straight to the enum, so the numeric status codes in the
                    // XML must match CapSureRemoteCmdResult's values.
                    StatusResultId = (CapSureRemoteCmdResult)StatusVal;

                    XElement patientsE = abstracts.Element(X_PATIENTS);
                    // If the Patients element is absent, Patients keeps whatever value it already
                    // had, which is null on a freshly constructed message.
                    if (patientsE != null)
                    {
                        GetPatientList(ref patientsE);
                    }
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                // The same fallback as the wrong-command branch applies to any exception thrown
                // while reading the XML.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,CapSureRemoteCmdResult.Fail);
            }
        }

        private void AddPatientList(ref XmlDocument doc, ref XmlNode commandNode)
        {
            // The Patients element is created before the count check, so an empty list still
            // produces an empty Patients element.
            XmlNode patientList = doc.CreateElement(X_PATIENTS);

            if (Patients.Count > 0)
            {
                foreach (var pat in Patients)
                {
                    XmlNode thisNode = doc.CreateElement(X_PATIENT);

                    XmlNode ele_PatientID = doc.CreateElement(X_PATIENTID);
                    // CreateTextNode stores the raw value, and the XML writer escapes characters
                    // such as & and < on output, so no manual escaping is needed here, unlike in
                    // GetJSON.
                    ele_PatientID.AppendChild(doc.CreateTextNode(pat.PatientID));
                    thisNode.AppendChild(ele_PatientID);

                    XmlNode ele_PatientName = doc.CreateElement(X_PATIENTNAME);
                    ele_PatientName.AppendChild(doc.CreateTextNode(pat.PatientName));
                    thisNode.AppendChild(ele_PatientName);

                    XmlNode ele_PatientSex = doc.CreateElement(X_SEX);
                    ele_PatientSex.AppendChild(doc.CreateTextNode(pat.PatientSex));
                    thisNode.AppendChild(ele_PatientSex);

                    XmlNode ele_PatientDOB = doc.CreateElement(X_DOB);
                    ele_PatientDOB.AppendChild(doc.CreateTextNode(pat.PatientDOB));
                    thisNode.AppendChild(ele_PatientDOB);

                    XmlNode ele_PatientAddress = doc.CreateElement(X_PATIENTADDRESS);
                    ele_PatientAddress.AppendChild(doc.CreateTextNode(pat.PatientAddress));
                    thisNode.AppendChild(ele_PatientAddress);

                    XmlNode ele_PatientSSN = doc.CreateElement(X_SSN);
                    ele_PatientSSN.AppendChild(doc.CreateTextNode(pat.PatientSSN));
                    thisNode.AppendChild(ele_PatientSSN);

                    XmlNode ele_StudyUID = doc.CreateElement(X_STUDYUID);
                    ele_StudyUID.AppendChild(doc.CreateTextNode(pat.StudyUID));
                    thisNode.AppendChild(ele_StudyUID);

                    XmlNode ele_Modality = doc.CreateElement(X_MODALITY);
                    ele_Modality.AppendChild(doc.CreateTextNode(pat.Modality));
                    thisNode.AppendChild(ele_Modality);

                    XmlNode ele_AscessionNumber = doc.CreateElement(X_ASCESSIONNUMBER);
                    ele_AscessionNumber.AppendChild(doc.CreateTextNode(pat.AscessionNumber));
                    thisNode.AppendChild(ele_AscessionNumber);

                    XmlNode ele_ProcedureDescription = doc.CreateElement(X_PROCEDUREDESCRIPTION);
                    ele_ProcedureDescription.AppendChild(doc.CreateTextNode(pat.ProcedureDescription));
                    thisNode.AppendChild(ele_ProcedureDescription);

                    patientList.AppendChild(thisNode);
                }
            }
            // Appending the list even when it is empty lets the reader find the element and
            // produce an empty list rather than leaving Patients untouched.
            commandNode.AppendChild(patientList);
        }

        private void GetPatientList(ref XElement abstracts)
        {
            // A message built by the parameterless constructor has a null Patients list, so one is
            // created before clearing.
            if (Patients == null)
            {
                Patients = new List<DMPatientResult>();
            }

            // remove any existing patients in the list
            Patients.Clear();

            // Only direct Patient children of the Patients element are read. Each child becomes
            // one DMPatientResult, in document order.
            var AllPatients = (from el in abstracts.Elements(X_PATIENT) select el);
            foreach (var el in AllPatients)
            {
                DMPatientResult pat = new DMPatientResult();
                pat.PatientID = GetXmlValueString(el, X_PATIENTID);
                pat.PatientName = GetXmlValueString(el, X_PATIENTNAME);
                pat.PatientSex = GetXmlValueString(el, X_SEX);
                pat.PatientDOB = GetXmlValueString(el, X_DOB);
                pat.PatientAddress = GetXmlValueString(el, X_PATIENTADDRESS);
                pat.PatientSSN = GetXmlValueString(el, X_SSN);
                pat.StudyUID = GetXmlValueString(el, X_STUDYUID);
                pat.Modality = GetXmlValueString(el, X_MODALITY);
                pat.AscessionNumber = GetXmlValueString(el, X_ASCESSIONNUMBER);
                pat.ProcedureDescription = GetXmlValueString(el, X_PROCEDUREDESCRIPTION);
                Patients.Add(pat);
            }
        }
    }
}
