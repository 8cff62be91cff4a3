using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class StartGMECGReq : BaseMessage<StartGMECGReq>
    {
        public ECGDeviceEnum ECGDevice;
        public string PatientID;
        public string LastName;
        public string FirstName;
        public string MiddleInitial;
        public string Gender;
        public string DOB;
        public string Race;
        public string DrName;
        public string TechName;

        // ================================ Constructors ================================
        public StartGMECGReq()
        {
            // The command id is fixed at construction so a receiver's InitfromXmlInternal accepts
            // this message only when the id matches StartGMECGReqCmd.
            this.CommandId = CapSureRemoteCmd.StartGMECGReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.ECGDevice = ECGDeviceEnum.Unknown;
            this.PatientID = "";
            this.LastName = "";
            this.FirstName = "";
            this.MiddleInitial = "";
            this.Gender = "";
            this.DOB = "";
            // Race defaults to "U" rather than empty, while every other string defaults to empty.
            this.Race = "U";
            this.DrName = "";
            this.TechName = "";
        }

        // ================================ public methods ================================
        /// <summary>
        /// method isused to populate the class itself.  
        /// </summary>
        /// <param name="sourceEndpoint">the source endpoint</param>
        /// <param name="destinationEndpoint">the destination endpoint</param>
        /// <param name="ecgDevice">the enum for the ECG device</param>
        /// <param name="patientid">user created patient id.  cannot contain special characters</param>
        /// <param name="lastname">patient last name</param>
        /// <param name="firstname">patient first name</param>
        /// <param name="middleinitial">patient middle initial</param>
        /// <param name="gender">patient sex, Male or Female</param>
        /// <param name="dob">patient date-of-birth in the form of yyyymmdd</param>
        /// <param name="race">patient race coded as a string. valid codes are: "A" - asain or pacific islander, "B" - black, "H" - hispanic, "I" - indian or alaskan native, "O" - other, "W" - white, "U" - unknown</param>
        /// <param name="drName">doctor name as a string, can be empty</param>
        /// <param name="techName">teck name as a string, can be empty</param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ECGDeviceEnum ecgDevice, string patientid, string lastname, string firstname, string middleinitial, string gender, string dob, string race, string drName = "", string techName = "")
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.ECGDevice = ecgDevice;
            this.PatientID = patientid;
            this.LastName = lastname;
            this.FirstName = firstname;
            this.MiddleInitial = middleinitial;
            this.Gender = gender;
            this.DOB = dob;
            this.Race = race;
            this.DrName = drName;
            this.TechName = techName;
            // Status is reset so a reused instance does not carry a prior result into a new
            // request.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }


        /// <summary>
        /// method is used to return the serialized class as a byte array so that it can be transmitted.
        /// </summary>
        /// <returns>the class's byte[] transport image</returns>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        // ================================ private methods ================================
        private string ECGDeviceEnum2Str(ECGDeviceEnum dev)
        {
            // The device is written as its numeric value, not its name, so the enum's integer
            // values must stay stable across both ends.
            return ((int)dev).ToString();
        }



        // ================================ JSON interface methods ================================
        public string GetJSON()
        {
            // Values are escaped before concatenation, so a quote, backslash or control character
            // in any field is kept as text inside its JSON string. The
            // device is sent as its integer value in quotes, e.g. "3".
            return "{\"ECGDevice\":\"" + ECGDeviceEnum2Str(this.ECGDevice) + "\",\"PatientID\":\"" + HttpUtility.JavaScriptStringEncode(this.PatientID) + "\",\"LastName\":\"" + HttpUtility.JavaScriptStringEncode(this.LastName) + "\",\"FirstName\":\"" + HttpUtility.JavaScriptStringEncode(this.FirstName) + "\",\"MiddleInitial\":\"" + HttpUtility.JavaScriptStringEncode(this.MiddleInitial) + "\",\"Gender\":\"" + HttpUtility.JavaScriptStringEncode(this.Gender) + "\",\"DateOfBirth\":\"" + HttpUtility.JavaScriptStringEncode(this.DOB) + "\",\"Race\":\"" + HttpUtility.JavaScriptStringEncode(this.Race) + "\",\"DrName\":\"" + HttpUtility.JavaScriptStringEncode(this.DrName) + "\",\"TechName\":\"" + HttpUtility.JavaScriptStringEncode(this.TechName) + "\"}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base class reads its own shared members first; this class then reads only its
            // own fields.
            base.InitFromJSON(json_o);
            bool passFail = false;

            try
            {
                // The device arrives as a quoted integer string, so it is cast to String and then
                // converted; a missing member or non-numeric text throws and leaves passFail
                // false.
                this.ECGDevice = (ECGDeviceEnum)System.Convert.ToInt32((String)((dynamic)json_o).ECGDevice);
                this.PatientID = (String)((dynamic)json_o).PatientID;
                this.LastName = (String)((dynamic)json_o).LastName;
                this.FirstName = (String)((dynamic)json_o).FirstName;
                this.MiddleInitial = (String)((dynamic)json_o).MiddleInitial;
                this.Gender = (String)((dynamic)json_o).Gender;
                this.DOB = (String)((dynamic)json_o).DateOfBirth;
                this.Race = (String)((dynamic)json_o).Race;
                this.DrName = (String)((dynamic)json_o).DrName;
                this.TechName = (String)((dynamic)json_o).TechName;
                passFail = true;
            }
            catch (Exception)
            {
                // do nothing as we are likely trying to read in a partial JSON
            }

            // Fields assigned before a failure keep their new values while later ones keep their
            // old ones, so a false result can leave the object partly updated.
            return passFail;
        }



        // ================================ XML interface methods ================================
        public override byte[] GetXml()
        {
            byte[] xml = null;
            XmlDocument doc = null;
            XmlNode root = null;
            try
            {
                // CreateInitialXml must run first because it creates the document and root that
                // every AddXmlElementLevel2 call appends to.
                this.CreateInitialXml(ref doc, ref root);

                // populate the Root's Child-level elements
                this.AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, this.CommandId2Str());
                this.AddXmlElementLevel2(ref doc, ref root, X_STATUS, this.StatusResultId2Str());
                // Element order here differs from field declaration order; the reader looks
                // elements up by name, so order does not have to match.
                this.AddXmlElementLevel2(ref doc, ref root, X_DEVICE, this.ECGDeviceEnum2Str(this.ECGDevice));
                this.AddXmlElementLevel2(ref doc, ref root, X_LASTNAME, this.LastName);
                this.AddXmlElementLevel2(ref doc, ref root, X_FIRSTNAME, this.FirstName);
                this.AddXmlElementLevel2(ref doc, ref root, X_MIDDLEINITIAL, this.MiddleInitial);
                this.AddXmlElementLevel2(ref doc, ref root, X_PATIENTID, this.PatientID);
                this.AddXmlElementLevel2(ref doc, ref root, X_SEX, this.Gender);
                this.AddXmlElementLevel2(ref doc, ref root, X_DOB, this.DOB);
                this.AddXmlElementLevel2(ref doc, ref root, X_RACE, this.Race);
                this.AddXmlElementLevel2(ref doc, ref root, X_DRNAME, this.DrName);
                this.AddXmlElementLevel2(ref doc, ref root, X_TECHNAME, this.TechName);

                // convert the populated XML doc into a byte array
                xml = this.XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building returns null rather than a partial document, so
                // callers must check for null before sending.
                xml = null;
            }
            return xml;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.StartGMECGReqCmd)
                {
                    // The status is read before any field so an out-of-range element throws into
                    // the outer catch, which marks the whole message as failed.
                    int tmp = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)tmp;
                    // A missing or unreadable device element is not fatal; the device falls back
                    // to Unknown and the remaining fields are still read.
                    try
                    {
                        this.ECGDevice = (ECGDeviceEnum)this.GetXmlValueInt(abstracts, X_DEVICE);
                    }
                    catch
                    {
                        this.ECGDevice = ECGDeviceEnum.Unknown;
                    }
                    this.LastName = this.GetXmlValueString(abstracts, X_LASTNAME);
                    this.FirstName = this.GetXmlValueString(abstracts, X_FIRSTNAME);
                    this.MiddleInitial = this.GetXmlValueString(abstracts, X_MIDDLEINITIAL);
                    this.PatientID = this.GetXmlValueString(abstracts, X_PATIENTID);
                    this.Gender = this.GetXmlValueString(abstracts, X_SEX);
                    this.DOB = this.GetXmlValueString(abstracts, X_DOB);
                    this.Race = this.GetXmlValueString(abstracts, X_RACE);
                    this.DrName = this.GetXmlValueString(abstracts, X_DRNAME);
                    this.TechName = this.GetXmlValueString(abstracts, X_TECHNAME);
                }
                else
                {
                    // A different command id means the payload belongs to another message type, so
                    // the object is reset through the base Init overload and marked Fail instead
                    // of reading fields that are not there.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any failure while reading, other than the device, lands here and marks the
                // message Fail with Unknown endpoints.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
