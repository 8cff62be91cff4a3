/*
 * Carries the patient and staff details of a request to start a telemedicine ECG, and converts
 * them to and from JSON and XML. The parameterless constructor fixes the command id and blanks
 * every string except Race, which starts as "U". Init then fills the endpoints and fields and sets
 * a NoStatus result. The JSON side writes the DOB field under the key DateOfBirth, and the XML
 * side writes Gender as the X_SEX element, so writer and reader of each format must agree on those
 * names. Both readers catch exceptions from their field reads and report failure instead of
 * throwing.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class StartTelemedECGReq : BaseMessage<StartTelemedECGReq>
    {
        public string PatientID;
        public string LastName;
        public string FirstName;
        public string MiddleInitial;
        public string Gender;
        public string DOB;
        public string Race;
        public string DrName;
        public string TechName;

        public StartTelemedECGReq() : base()
        {
            // The command id is set here so a new instance already identifies itself as this
            // request; InitfromXmlInternal later overwrites it with whatever command the XML
            // carried.
            CommandId = CapSureRemoteCmd.StartTelemedECGReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            PatientID = "";
            LastName = "";
            FirstName = "";
            MiddleInitial = "";
            Gender = "";
            DOB = "";
            Race = "U";
            DrName = "";
            TechName = "";
        }

        /// <summary>
        /// drName and techName are optional and default to empty strings. Arguments are stored as
        /// given, so a null stays null until JsonEscape writes it as an empty JSON string.
        /// Resetting the result to NoStatus means an instance filled earlier loses its prior
        /// status.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string patientid, string lastname, string firstname, string middleinitial, string gender, string dob, string race, string drName = "", string techName = "")
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            PatientID = patientid;
            LastName = lastname;
            FirstName = firstname;
            MiddleInitial = middleinitial;
            Gender = gender;
            DOB = dob;
            Race = race;
            DrName = drName;
            TechName = techName;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            // Passes this instance to the base class's GetByteStream to produce the bytes sent
            // over the transport.
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Builds the JSON text by concatenation, so every value must go through JsonEscape; a
            // quote inside LastName, for instance, becomes backslash-quote so the string stays
            // closed. DOB is written under the key DateOfBirth, which InitFromJSON reads back.
            string json_str = "{\"PatientID\":\"" + JsonEscape(PatientID) + "\",\"LastName\":\"" + JsonEscape(LastName) + "\",\"FirstName\":\"" + JsonEscape(FirstName) + "\",\"MiddleInitial\":\"" + JsonEscape(MiddleInitial) + "\",\"Gender\":\"" + JsonEscape(Gender) + "\",\"DateOfBirth\":\"" + JsonEscape(DOB) + "\",\"Race\":\"" + JsonEscape(Race) + "\",\"DrName\":\"" + JsonEscape(DrName) + "\",\"TechName\":\"" + JsonEscape(TechName) + "\"}";
            return json_str;
        }

        /// <summary>
        /// Escapes only the quote, the backslash and control characters below 0x20. Null or empty
        /// input yields an empty string, and every other character, non-ASCII included, is copied
        /// unchanged.
        /// </summary>
        private static string JsonEscape(string s)
        {
            if (string.IsNullOrEmpty(s))
                return "";

            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    default:
                        if (c < 0x20)
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base call runs outside the try and its return value is ignored; only the field
            // reads below decide the result.
            base.InitFromJSON(json_o);

            bool ok = false;
            try
            {
                // Members are read through dynamic binding, so a missing member or a value that
                // cannot be cast to string throws into the catch. Fields assigned before that
                // point keep their new values while the method returns false.
                dynamic json = json_o;
                PatientID = ((string)json.PatientID);
                LastName = ((string)json.LastName);
                FirstName = ((string)json.FirstName);
                MiddleInitial = ((string)json.MiddleInitial);
                Gender = ((string)json.Gender);
                DOB = ((string)json.DateOfBirth);
                Race = ((string)json.Race);
                DrName = ((string)json.DrName);
                TechName = ((string)json.TechName);
                ok = true;
            }
            catch (Exception) 
            {
            }

            return ok;
        }

        public override byte[] GetXml()
        {
            byte[] b = null;
            XmlDocument doc = null;
            XmlNode root = null;
            try
            {
                // Any exception while building, including from the helpers, makes the method
                // return null rather than partial bytes.
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref doc, ref root, X_LASTNAME, LastName);
                AddXmlElementLevel2(ref doc, ref root, X_FIRSTNAME, FirstName);
                AddXmlElementLevel2(ref doc, ref root, X_MIDDLEINITIAL, MiddleInitial);
                AddXmlElementLevel2(ref doc, ref root, X_PATIENTID, PatientID);
                AddXmlElementLevel2(ref doc, ref root, X_SEX, Gender);
                AddXmlElementLevel2(ref doc, ref root, X_DOB, DOB);
                AddXmlElementLevel2(ref doc, ref root, X_RACE, Race);
                AddXmlElementLevel2(ref doc, ref root, X_DRNAME, DrName);
                AddXmlElementLevel2(ref doc, ref root, X_TECHNAME, TechName);

                b = XmlDocument2ByteArray(doc);
            }
            catch
            {
                b = null;
            }

            return b;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The command id is stored before the check; a different command skips all field
                // reads and falls back to the three-argument Init overload with a Fail status.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.StartTelemedECGReqCmd)
                {
                    // The status is read as an integer and cast to the enum without checking that
                    // it names a defined result: 7 becomes (CapSureRemoteCmdResult)7 even if no
                    // member has that value.
                    int v = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)v;

                    LastName = GetXmlValueString(abstracts, X_LASTNAME);
                    FirstName = GetXmlValueString(abstracts, X_FIRSTNAME);
                    MiddleInitial = GetXmlValueString(abstracts, X_MIDDLEINITIAL);
                    PatientID = GetXmlValueString(abstracts, X_PATIENTID);
                    Gender = GetXmlValueString(abstracts, X_SEX);
                    DOB = GetXmlValueString(abstracts, X_DOB);
                    Race = GetXmlValueString(abstracts, X_RACE);
                    DrName = GetXmlValueString(abstracts, X_DRNAME);
                    TechName = GetXmlValueString(abstracts, X_TECHNAME);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception during the reads ends in the same Fail initialization, and fields
                // already read keep their values.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
