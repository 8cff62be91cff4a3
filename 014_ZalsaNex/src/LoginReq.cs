/*
 * Holds a login request (user name, password, force flag, hashed password, conference id and
 * ADToken) and converts it to and from three wire forms. The transport byte stream comes from the
 * base GetByteStream; JSON is hand-built with URI-escaped strings; XML is built and read through
 * base-class helpers. The constructor fixes CommandId to LoginReqCmd and fills defaults, and Init
 * then overwrites the payload before sending. Both readers report failure rather than throwing:
 * InitFromJSON returns false, and InitfromXmlInternal marks the message as Fail.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;


namespace ZalsaNex
{
    [Serializable]
    public class LoginReq : BaseMessage<LoginReq>
    {
        public string UserName;
        public string Password;
        public bool Force;
        public string _hashedPassword;
        public int   ConferenceId;
        public string ADToken;

        /// <summary>
        /// Gives every string an empty value and ConferenceId -1, so the serializers see no nulls
        /// unless a caller assigns them.
        /// </summary>
        public   LoginReq()
        {

            CommandId = CapSureRemoteCmd.LoginReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            UserName = "";
            Password = "";
            Force            = true;
            _hashedPassword   = "";

            ConferenceId = -1;

            ADToken = "";
        }
        /// <summary>
        /// Replaces every payload field and resets StatusResultId to NoStatus, but leaves CommandId
        /// as the constructor set it. The optional parameters repeat the constructor defaults
        /// (force true, confId -1).
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         string userName,
                         string password,bool force=true,
                         string hashedPassword="",
                         int confId = -1,
                         string _ADToken="")
        {
            SourceEndpoint          = sourceEndpoint;
            DestinationEndpoint     = destinationEndpoint;
            UserName                = userName;
            Password                = password;
            Force                   = force;
            _hashedPassword          = hashedPassword;
            ConferenceId            = confId;
            ADToken                 = _ADToken;
            StatusResultId          = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {

            // Passes this instance so the base class serializes its fields.
            return GetByteStream(this);
        }
        //----------------------------------------------------------
        //  JSON methods
        //----------------------------------------------------------
        public  string GetJSON()
        {
            // Uri.EscapeDataString keeps quotes and backslashes from breaking the JSON; for
            // example a password a"b is written as a%22b. It throws on a null string, so every
            // escaped field must be non-null here. Force is lower-cased because bool.ToString
            // gives "True".
            return "{"+
            "\"UserName\":\"" + Uri.EscapeDataString(UserName)+ "\","+
            "\"Password\":\"" + Uri.EscapeDataString(Password) + "\","+
            "\"Force\":" + Force.ToString().ToLower() + ","+
            "\"HashedPassword\":\"" + Uri.EscapeDataString(_hashedPassword)+ "\"," +
            "\"ConferenceId\":" + ConferenceId + "," +
            "\"ADToken\":\"" + Uri.EscapeDataString(ADToken) + "\"" +
            "}"
            ;
        }
        public override bool InitFromJSON(object json_o)
        {
            // Base fields are read first; its return value is not used here.
            base.InitFromJSON(json_o);         
            bool success = false;
            try
            {
                // Through dynamic access, a missing required member or a failed cast throws and
                // lands in the catch. Fields assigned before the failure keep their new values,
                // and the method returns false.
                dynamic json = json_o;

                UserName = Uri.UnescapeDataString((string)json.UserName);
                Password = Uri.UnescapeDataString((string)json.Password);
                Force = (bool)json.Force;
                _hashedPassword = Uri.UnescapeDataString((string)json.HashedPassword);

                // The default is reset before the optional read, so a payload without this member
                // does not keep a value from an earlier load.
                ConferenceId = -1;
                // old version did not contain this item
                if (json.ConferenceId != null)
                    ConferenceId = (int)json.ConferenceId;

                ADToken = "";
                // old version did not contain this item
                if (json.ADToken != null)
                    ADToken = Uri.UnescapeDataString((string)json.ADToken);
                // Reached only when every required member was read without an exception.
                success = true;
            }
            catch (Exception)
            {

            }
            return success;
        }
        //------------------------------------------------------------------------------
        //   xml methods
        //------------------------------------------------------------------------------
        public  override byte[] GetXml()
        {
            // Any exception while building the document gives null, so callers must check the
            // result before use.
            byte[] xml = null;
            try
            {
                XmlDocument xmlDoc = null;
                XmlNode root = null;

                CreateInitialXml(ref xmlDoc, ref root);

                // The command id and status are written first, then the payload fields in the same
                // order the reader expects them.
                AddXmlElementLevel2(ref xmlDoc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref root, X_USERNAME, UserName);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_PASSWORD, Password);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_FORCE, Force);
                string hashedPassword = _hashedPassword == null ? "" : _hashedPassword; // this should not happen
                AddXmlElementLevel2(ref xmlDoc, ref root, X_HASHEDPASSWORD, hashedPassword);

                AddXmlElementLevel2(ref xmlDoc, ref root, X_CONFERENCEID, ConferenceId);

                AddXmlElementLevel2(ref xmlDoc, ref root, X_ADTOKEN, ADToken);


                xml = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                xml = null;

            }
            return xml;
        }
        protected override void InitfromXmlInternal(XElement XElement, CapSureRemoteCmd cmd)
        {
            try
            {
                // The caller has already parsed the command, and the payload is read only when it
                // is LoginReqCmd.
                CommandId = cmd;//it is already converted into a value
                if(CommandId == CapSureRemoteCmd.LoginReqCmd)
                {
                    int value = GetXmlValueInt(XElement, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)value;

                    UserName = GetXmlValueString(XElement, X_USERNAME);
                    Password = GetXmlValueString(XElement, X_PASSWORD);
                    Force = GetXmlValueBool(XElement, X_FORCE);
                    string hashedPassword = GetXmlValueString(XElement, X_HASHEDPASSWORD);
                    _hashedPassword = hashedPassword == null ? "" : hashedPassword; // this should not happen

                    // Unlike the JSON path, this is read with no missing-member default.
                    ConferenceId = GetXmlValueInt(XElement, X_CONFERENCEID);

                    ADToken = GetXmlValueString(XElement, X_ADTOKEN);
                }
                else
                {
                    // This calls the three-argument Init overload, not the one above, to mark a
                    // mismatched command as Fail.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any parse exception leaves the message in the same Fail state as a wrong
                // command.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

    }
}
