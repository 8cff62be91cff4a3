/*
 * Defines the patient details read from a card, and the reply message that carries them together
 * with a status result. The replying side fills Info and the status through Init, then serializes
 * either to JSON with GetJSON or to XML with GetXml. The receiving side rebuilds the message with
 * InitFromJSON or InitfromXmlInternal. Both forms nest the four patient fields under one object or
 * element. Info may be null when sending, while an XML decode creates it as soon as the status has
 * been read.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// ReadCard: patient card information
    /// </summary>
    public class PatientCardInfo
    {
        /// <summary>
        /// All four fields are free text, and nothing here checks the format of the name, sex or
        /// date of birth.
        /// </summary>
        public String FullName { get; set; }
        public String ID { get; set; }
        public String Sex { get; set; }
        public String DOB { get; set; }

        public PatientCardInfo()
        {
        }
    }

    /// <summary>
    /// ReadCard: response
    /// </summary>
    [Serializable]
    public class ReadCardResp : BaseMessage<ReadCardResp>
    {
        // Info
        public PatientCardInfo Info;

        public ReadCardResp()
        {
            CommandId = CapSureRemoteCmd.ReadCardRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, PatientCardInfo Info)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // PatientCardInfo is a class, so only the reference is stored, and later changes to
            // the caller's object show up in this message.
            this.Info = Info;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// JSON is built by plain string concatenation, so field text is inserted as it stands.
        /// Result is the numeric enum value, for example {"Result":0,"Info":{...}}. When Info is
        /// null, only Result comes before the closing brace.
        /// </summary>
        public string GetJSON()
        {
            // Result is written as the enum's integer value, so the receiver needs the same
            // numbering to read it back.
            int r = (int)StatusResultId;
            string stream = "{\"Result\":" + r.ToString();
            if (Info != null)
            {
                stream = stream + ",\"Info\":" + "{";  // PatientCardInfo Object
                stream = stream + "\"FullName\":\"" + Info.FullName + "\",";
                stream = stream + "\"ID\":\"" + Info.ID + "\",";
                stream = stream + "\"Sex\":\"" + Info.Sex + "\",";
                stream = stream + "\"DOB\":\"" + Info.DOB + "\"}";  
            }
            stream = stream + "}";
            return (stream);
        }

        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);

            bool b = false;

            try
            {
                dynamic json = json_o;
                // Result is cast directly from the dynamic value. If that conversion throws, the
                // exception is caught below and false is returned.
                StatusResultId = (CapSureRemoteCmdResult)(json.Result);
                // Info is only replaced when the JSON contains it, so otherwise any earlier Info
                // on this instance stays as it was.
                if (json.Info != null)
                {
                    Info = new PatientCardInfo();
                    // A null field value becomes an empty string, so this step never leaves any of
                    // the four fields null.
                    Info.FullName = json.Info.FullName ?? "";
                    Info.ID = json.Info.ID ?? "";
                    Info.Sex = json.Info.Sex ?? "";
                    Info.DOB = json.Info.DOB ?? "";
                }

                // This line is reached only when every step above succeeded. A failure part way
                // can still leave StatusResultId or Info partly updated while false is returned.
                b = true;
            }
            catch (System.Exception)
            {
            }

            return (b);
        }

        public override byte[] GetXml()
        {
            byte[] buffer = null;

            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                // patient
                XmlNode patientNode = doc.CreateElement(X_PATIENT);
                // The patient element and its four children are written even when Info is null, so
                // the XML shape stays fixed and only the text can be empty. For example, a null
                // Info gives a patient element with four empty children.
                rootNode.AppendChild(patientNode);
                XmlNode fullnameNode = doc.CreateElement(X_FULLNAME);
                if (Info != null)
                {
                    // A null field is written as an empty text node, the same as an empty string.
                    fullnameNode.AppendChild(doc.CreateTextNode(Info.FullName ?? ""));
                }
                patientNode.AppendChild(fullnameNode);
                // identifier
                XmlNode identifierNode = doc.CreateElement(X_IDENTIFIER);
                if (Info != null)
                {
                    identifierNode.AppendChild(doc.CreateTextNode(Info.ID ?? ""));
                }
                patientNode.AppendChild(identifierNode);
                // sex
                XmlNode sexNode = doc.CreateElement(X_SEX);
                if (Info != null)
                {
                    sexNode.AppendChild(doc.CreateTextNode(Info.Sex ?? ""));
                }
                patientNode.AppendChild(sexNode);
                // dob
                XmlNode dobNode = doc.CreateElement(X_DOB);
                if (Info != null)
                {
                    dobNode.AppendChild(doc.CreateTextNode(Info.DOB ?? ""));
                }
                patientNode.AppendChild(dobNode);

                buffer = XmlDocument2ByteArray(doc);
            }
            catch
            {
                buffer = null;
            }

            return (buffer);
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.ReadCardRespCmd)
                {
                    int i = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)i;

                    // Info is created before the patient element is looked up. After a matching
                    // decode it is therefore non-null even when that element is absent, with its
                    // four fields left null in that case.
                    Info = new PatientCardInfo();
                    XElement patientElement = abstracts.Element(X_PATIENT);
                    if (patientElement != null)
                    {
                        // Each field is looked up as a direct child of the patient element, which
                        // matches the layout GetXml writes.
                        Info.FullName = GetXmlValueString(patientElement, X_FULLNAME);
                        Info.ID = GetXmlValueString(patientElement, X_IDENTIFIER);
                        Info.Sex = GetXmlValueString(patientElement, X_SEX);
                        Info.DOB = GetXmlValueString(patientElement, X_DOB);
                    }
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception, including one from reading the status, gives Unknown endpoints
                // and a Fail result. Info keeps whatever was assigned before the failure.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
