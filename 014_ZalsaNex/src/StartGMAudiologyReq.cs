using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Construct a new "Start Audiology Measure's" request message.
    /// </summary>
    [Serializable()]
    public class StartGMAudiologyReq : BaseMessage<StartGMAudiologyReq>        
    {
        /// <summary>
        /// (DataSend)
        /// Specifying the device type with partial structure
        /// </summary>      
        public AudiologyDeviceEnum AudiologyDevice;

        /// <summary>
        /// (session data;patient's ID)
        /// string of patient's ID
        /// </summary>
        public string PatientID;

        /// <summary>
        /// (session data;patient's last name)
        /// string of patient's last name
        /// </summary>
        public string LastName;

        /// <summary>
        /// (session data;patient's first name)
        /// string of patient's first name
        /// </summary>
        public string FirstName;

        /// <summary>
        /// (session data;patient's gender)
        /// string of patient's gender
        /// </summary>
        public string Gender;

        /// <summary>
        /// (session data;patient's DOB)
        /// string of patient's DOB
        /// </summary>
        public string DOB;

        /// <summary>
        /// Construct an empty data structure.
        /// </summary>
        public StartGMAudiologyReq()
        {
            // Every field starts at a non-null value, so GetJSON and GetXml can concatenate or
            // write them without null checks on a freshly built message.
            CommandId = CapSureRemoteCmd.StartGMAudiologyReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            AudiologyDevice = AudiologyDeviceEnum.Unknown;
            PatientID = "";
            LastName = "";
            FirstName = "";
            Gender = "";
            DOB = "";
        }

        /// <summary>
        /// Invoke this method to initialize.
        /// </summary>
        /// <param name="sourceEndpoint">ApplicationEndpoint</param>
        /// <param name="destinationEndpoint">ApplicationEndpoint</param>
        /// <param name="audiologyDevice">Specifying the device utilized</param>
        /// <param name="patientid">patient's ID</param>
        /// <param name="lastname">patient's last name</param>
        /// <param name="firstname">patient's first name</param>
        /// <param name="gender">patient's gender</param>
        /// <param name="dob">patient's DOB</param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, AudiologyDeviceEnum audiologyDevice, string patientid, string lastname, string firstname, string gender, string dob)
        {
            // StatusResultId is always reset to NoStatus here, since a request carries no outcome;
            // a caller cannot set a status through this overload.
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            AudiologyDevice = audiologyDevice;
            PatientID = patientid;
            LastName = lastname;
            FirstName = firstname;
            Gender = gender;
            DOB = dob;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Invoke this method to Serialize the C# memory data structure into a byte array and return
        /// the binary byte array. This format is used on TCP socket
        /// </summary>
        /// <returns>A C# byte-array allocated on the fly.</returns>

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The device travels as its integer value in decimal text, never as the enum name, so both
        /// JSON and XML readers parse it back with an integer conversion.
        /// </summary>
        private string DeviceEnum2Str(AudiologyDeviceEnum dev)
        {
            int result = (int)dev;
            return result.ToString();
        }

        /// <summary>
        /// Invoke this method to generate the JSON equivalent text.
        /// </summary>
        /// <returns>JSON of this object</returns>
        public string GetJSON()
        {
            // Text is spliced in with no escaping, so a name holding a double quote or backslash
            // yields JSON that will not parse. The date of birth is written under the key
            // "DateOfBirth", not "DOB", and InitFromJSON reads that same key.
            return "{\"AudiologyDevice\":\"" + DeviceEnum2Str(AudiologyDevice)
                + "\",\"PatientID\":\"" + PatientID + "\",\"LastName\":\"" + LastName + "\",\"FirstName\":\"" + FirstName + "\",\"Gender\":\"" + Gender + "\",\"DateOfBirth\":\"" + DOB + "\"}";
        }

        /// <summary>
        /// Invoke this method to create object with a JSON object 
        /// </summary>
        /// <param name="json_o">server's JSON object</param>
        /// <returns>(bool) Is Success or not</returns>
        public override bool InitFromJSON(object json_o)
        {
            // Base fields are loaded first, so they stay set even when the device or patient
            // fields below fail and false is returned.
            base.InitFromJSON(json_o);
            bool isSuccess = false;
            try
            {
                dynamic d = json_o;
                // The device must arrive as a JSON string holding digits, such as "3"; a bare
                // number or a non-numeric string throws, and that leaves the method returning
                // false.
                AudiologyDevice = (AudiologyDeviceEnum)Convert.ToInt32((string)d.AudiologyDevice);
                PatientID = (string)d.PatientID;
                LastName = (string)d.LastName;
                FirstName = (string)d.FirstName;
                Gender = (string)d.Gender;
                // If any earlier cast throws, the fields assigned before it keep their new values
                // while the rest keep their old ones, so a false result can leave the object
                // partly updated.
                DOB = (string)d.DateOfBirth;                
                isSuccess = true;
            }
            catch (Exception)
            {
                //do nothing, just return isSuccess false
            }

            return isSuccess;
        }

        /// <summary>
        /// Overwrite the XML Export method
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] result = null;
            XmlDocument doc = null;
            XmlNode parent = null;
            try
            {
                // Elements are written in this order under the parent node; readers look them up
                // by name, so the order only shapes the output text.
                CreateInitialXml(ref doc, ref parent);
                //----------- Level 2 Begin.
                AddXmlElementLevel2(ref doc, ref parent, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref parent, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref parent, X_DEVICE, DeviceEnum2Str(AudiologyDevice));
                AddXmlElementLevel2(ref doc, ref parent, X_LASTNAME, LastName);
                AddXmlElementLevel2(ref doc, ref parent, X_FIRSTNAME, FirstName);
                AddXmlElementLevel2(ref doc, ref parent, X_PATIENTID, PatientID);
                AddXmlElementLevel2(ref doc, ref parent, X_SEX, Gender);
                AddXmlElementLevel2(ref doc, ref parent, X_DOB, DOB);                
                //---------- Level 2 Done.
                result = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building the document gives null rather than a partial byte
                // array, so callers must check for null before sending.
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Overwrite the XML Import method
        /// </summary>
        /// <param name="abstracts">Root node</param>
        /// <param name="cmd">Command id of the message</param>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.StartGMAudiologyReqCmd)
                {
                    // A missing or non-numeric status throws here and goes to the outer catch,
                    // which turns the whole message into a failed one.
                    int intStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)intStatus;                  
                    
                    try
                    {
                        // A bad or missing device value is tolerated and falls back to Unknown, so
                        // only the status field is required to load the patient fields.
                        AudiologyDevice = (AudiologyDeviceEnum)GetXmlValueInt(abstracts, X_DEVICE);
                    }
                    catch
                    {
                        AudiologyDevice = AudiologyDeviceEnum.Unknown;
                    }
                    LastName = GetXmlValueString(abstracts, X_LASTNAME);
                    FirstName = GetXmlValueString(abstracts, X_FIRSTNAME);
                    PatientID = GetXmlValueString(abstracts, X_PATIENTID);
                    Gender = GetXmlValueString(abstracts, X_SEX);
                    DOB = GetXmlValueString(abstracts, X_DOB);
                }
                else
                {
                    // A root carrying another command id leaves this object with endpoints reset
                    // to Unknown and a Fail status; CommandId still keeps the id that was passed
                    // in.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }        
    }
    
}
