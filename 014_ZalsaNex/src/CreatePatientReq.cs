/*
 * Request to create a patient record, carrying a name, number, gender, birth date, the logged-in
 * user and the referring physician between endpoints. Init fills the request for sending. GetXml
 * writes each field as a level-two element after the command id and status. InitfromXmlInternal
 * reads the same elements back only when the incoming command is CreatePatientReqCmd, and
 * otherwise marks the message Fail.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable()]
    public class CreatePatientReq : BaseMessage<CreatePatientReq>
    {
        public string Name;
        public string Number;
        public string Gender;
        public string Birthdate;
        public string LoggedInUserName;
        public string ReferringPhys;


        // empty constructor for deserialization
        public CreatePatientReq()
        {
            CommandId = CapSureRemoteCmd.CreatePatientReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Every text field starts as an empty string rather than null.
            Name = "";
            Number = "";
            Gender = "";
            Birthdate = "";
            LoggedInUserName = "";
            ReferringPhys = "";
        }
        /// <summary>
        /// Prepares a request for sending with status NoStatus. Gender is upper-cased, so "f"
        /// becomes "F", and a null gender throws NullReferenceException before the later fields are
        /// assigned.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         string name,
                         string number,
                         string gender,
                         string birthdate,
                         string loggedInUserName,
                         string referringPhys)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            Name = name;
            Number = number;
            Gender = gender.ToUpper();
            Birthdate = birthdate;
            LoggedInUserName = loggedInUserName;
            ReferringPhys = referringPhys;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Element order is the command id, the status, then the six fields in declaration order.
        /// If any step throws, the method returns null instead of a partial document.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xml = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml (ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_NAME, Name);
                AddXmlElementLevel2(ref doc, ref commandNode, X_NUMBER, Number);
                AddXmlElementLevel2(ref doc, ref commandNode, X_GENDER, Gender);
                AddXmlElementLevel2(ref doc, ref commandNode, X_BIRTHDATE, Birthdate);
                AddXmlElementLevel2(ref doc, ref commandNode, X_LOGGEDINUSERNAME, LoggedInUserName);
                AddXmlElementLevel2(ref doc, ref commandNode, X_REFERRINGPHYS, ReferringPhys);

                xml = XmlDocument2ByteArray(doc);
            }
            catch
            {
                xml = null;
            }
            return xml;
        }

        /// <summary>
        /// Parses the request only for CreatePatientReqCmd; another command, or an exception while
        /// reading, falls back to the three-argument Init with Unknown endpoints and a Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, 
                                                    CapSureRemoteCmd cmd)
        {
            
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.CreatePatientReqCmd)
                {
                    // The integer status is cast back to the enum.
                    int resText = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resText;
                    Name = GetXmlValueString(abstracts, X_NAME);
                    Number = GetXmlValueString(abstracts, X_NUMBER);
                    // Gender read from XML is stored as sent, because only Init upper-cases it.
                    Gender = GetXmlValueString(abstracts, X_GENDER);
                    Birthdate = GetXmlValueString(abstracts, X_BIRTHDATE);
                    LoggedInUserName = GetXmlValueString(abstracts, X_LOGGEDINUSERNAME);
                    ReferringPhys = GetXmlValueString(abstracts, X_REFERRINGPHYS);
                }
                else
                {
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
