/*
 * Carries the result of a login between application endpoints: session token, failure reason, user
 * and institution keys, names, conference id, licence-acceptance flag and a web token. The same
 * fields can be written and read in two formats. GetJSON builds a JSON string by hand and
 * InitFromJSON reads it back. GetXml builds an XML byte array through the inherited XML helpers,
 * and InitfromXmlInternal fills the fields from an element. Each reader leaves the object in a
 * known state when input is bad: InitFromJSON returns false, and the XML reader falls back to a
 * failed status.
 */
using System;
using System.Xml;
using System.Xml.Linq;
namespace ZalsaNex
{
    [Serializable]
    public class LoginResp : BaseMessage<LoginResp>
    {
        public Guid _SessionToken;
        public LoginFailureEnum _failureStatus;
        public decimal pacsUserProfilePk;
        public decimal UserPk;
        public string institutionName;
        public string UserName;
        public string UserGroupName;
        public decimal InstPk;
        public int ConferenceId;
        public bool acceptedEULA;

        public string jsonWebToken;

        /// <summary>
        /// Sets the command id to LoginRespCmd and gives every field a starting value. UserPk is
        /// not assigned here, so it keeps the decimal default of 0, while InstPk and ConferenceId
        /// start at -1.
        /// </summary>
        public LoginResp()
            :base()
        {

            CommandId = (CapSureRemoteCmd)CapSureRemoteCmd.LoginRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _SessionToken = System.Guid.Empty;
            _failureStatus = LoginFailureEnum.UnknownError;
            pacsUserProfilePk = 0;
            institutionName = "";
            UserName = "";
            UserGroupName = "";
            InstPk = -1;
            ConferenceId = -1;
            acceptedEULA = false;
            jsonWebToken = "";

            return;
        }

        /// <summary>
        /// Overwrites every field in one call, including the inherited endpoints and status. The
        /// trailing parameters have defaults, so a caller that omits them gets the same values the
        /// constructor uses.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, Guid sessionToken, decimal pupPk, decimal userPk,
                            string instName,  string userName, LoginFailureEnum failureStatus = LoginFailureEnum.UnknownError,
                            string userGroupName = "", decimal instpk = -1, int confId = -1, bool accEULA = false, string jwt= "")
        {
            base.SourceEndpoint = sourceEndpoint; 
            base.DestinationEndpoint = destinationEndpoint;
            base.StatusResultId = statusResultId;
            _SessionToken = sessionToken;
            _failureStatus = failureStatus;
            pacsUserProfilePk = pupPk;
            UserPk = userPk;
            institutionName = instName;
            UserName = userName;
            UserGroupName = userGroupName;
            InstPk = instpk;
            ConferenceId = confId;
            acceptedEULA = accEULA;
            jsonWebToken = jwt;

            return;
        }


        public Guid GetSessionToken()
        {
            return _SessionToken;
        }

        /// <summary>
        /// Hands this instance to the inherited byte-stream builder, which produces the transport
        /// form.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return (base.GetByteStream(this));
        }

        /// <summary>
        /// String fields are percent-encoded with Uri.EscapeDataString, so quotes and other special
        /// characters cannot break the JSON. For example, "a b" is written as "a%20b". The enum is
        /// written as its integer value and the bool in lower case, which gives valid JSON
        /// literals. A null jsonWebToken is written as an empty string.
        /// </summary>
        public string GetJSON()
        {
            string str = "{" +
                "\"SessionToken\":\"" + _SessionToken.ToString() + "\"," +
                "\"FailureStatus\":" + (int)_failureStatus + "," +
                "\"PacsUserProfilePk\":" + pacsUserProfilePk + "," +
                "\"UserPk\":" + UserPk + "," +
                "\"InstitutionName\":\"" + Uri.EscapeDataString(institutionName) + "\"," +
                "\"UserName\":\"" + Uri.EscapeDataString(UserName) + "\"," +
                "\"UserGroupName\":\"" + Uri.EscapeDataString(UserGroupName) + "\"," +
                "\"InstPk\":" + InstPk + "," +
                "\"ConferenceId\":" + ConferenceId + "," +
                "\"acceptedEULA\":" + acceptedEULA.ToString().ToLower() + "," +
                "\"jwt\":\"" + Uri.EscapeDataString(jsonWebToken ?? "") + "\"" +
                "}";
            return str;
        }

        /// <summary>
        /// Expects a dynamic object with the property names that GetJSON writes, and reverses its
        /// escaping with Uri.UnescapeDataString. Fields are assigned in order. If a property is
        /// missing or cannot be converted, the exception is swallowed and the method returns false.
        /// Fields already assigned before the failure keep their new values.
        /// </summary>
        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);
            bool success = false;
            
            try
            {
                dynamic json = json_o;
                _SessionToken = (Guid)Guid.Parse((string)json.SessionToken);
                _failureStatus = (LoginFailureEnum)json.FailureStatus;
                pacsUserProfilePk = (decimal)json.PacsUserProfilePk;
                UserPk = (decimal)json.UserPk;
                institutionName = Uri.UnescapeDataString((string)json.InstitutionName);
                UserName = Uri.UnescapeDataString((string)json.UserName);
                UserGroupName = Uri.UnescapeDataString((string)json.UserGroupName);
                InstPk = (decimal)json.InstPk;
                ConferenceId = (int)json.ConferenceId;
                acceptedEULA = (bool)json.acceptedEULA;
                jsonWebToken = Uri.UnescapeDataString((string)json.jwt);
                success = true;
            }
            catch
            {

            }

            return (success);
        }

        /// <summary>
        /// Writes the enum as its integer text, for example "3". The XML reader parses it back with
        /// GetXmlValueInt.
        /// </summary>
        private string LoginFailureStatus2Str(LoginFailureEnum loginFailure)
        {
            return(((int)loginFailure).ToString());
        }


        /// <summary>
        /// Each element is added under the root in a fixed order. Any exception while building the
        /// document makes the method return null instead of throwing.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] abstracts = null;
            XmlDocument doc = null;
            XmlNode root = null;


            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_TOKEN, GetSessionToken().ToString());
                AddXmlElementLevel2(ref doc, ref root, X_FAILURESTATUS, LoginFailureStatus2Str(_failureStatus));
                AddXmlElementLevel2(ref doc, ref root, X_PACSUSERPROFILEPK, pacsUserProfilePk);
                AddXmlElementLevel2(ref doc, ref root, X_USER, UserPk.ToString());
                AddXmlElementLevel2(ref doc, ref root, X_INST_NAME, institutionName);
                AddXmlElementLevel2(ref doc, ref root, X_USERNAME, UserName);
                AddXmlElementLevel2(ref doc, ref root, X_USERGROUPNAME, UserGroupName);
                AddXmlElementLevel2(ref doc, ref root,X_INSTPK, InstPk);
                AddXmlElementLevel2(ref doc, ref root, X_CONFERENCEID, ConferenceId);
                AddXmlElementLevel2(ref doc, ref root, X_ACCEPTED, acceptedEULA );
                AddXmlElementLevel2(ref doc, ref root, X_JWT, jsonWebToken );
                abstracts = XmlDocument2ByteArray(doc);
            }
                catch
            {
                abstracts = null;
            }

            return (abstracts);
        }
        /// <summary>
        /// Fields are filled only when cmd is LoginRespCmd. Any other command, or an exception from
        /// a required element, sends the object into the failed-status path.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            int tmp;
            try
            {
                this.CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.LoginRespCmd)
                {
                    //...gets Status (e.g., success etc.)...
                    tmp = GetXmlValueInt(abstracts, X_STATUS);
                    // The status integer is cast straight to the enum, so an unknown number is
                    // stored as it stands.
                    base.StatusResultId = (CapSureRemoteCmdResult)tmp;
                    _SessionToken = GetXmlValueGuid(abstracts, X_TOKEN);
                    _failureStatus = (LoginFailureEnum)GetXmlValueInt(abstracts, X_FAILURESTATUS);
                    pacsUserProfilePk = GetXmlValueDecimal(abstracts, X_PACSUSERPROFILEPK);
                    UserPk = GetXmlValueDecimal(abstracts, X_USER);
                    institutionName = GetXmlValueString(abstracts, X_INST_NAME);
                    UserName = GetXmlValueString(abstracts, X_USERNAME);
                    InstPk = GetXmlValueDecimal(abstracts, X_INSTPK);
                    string tmpUgName = "";
                    // The user group name has its own try and null check, so a missing or
                    // unreadable element yields "" instead of sending the whole message into the
                    // failed path.
                    try
                    {
                        tmpUgName = GetXmlValueString(abstracts, X_USERGROUPNAME);
                        if (tmpUgName == null)
                            tmpUgName = "";
                    }
                    catch
                    {
                        tmpUgName = "";
                    }
                    UserGroupName = tmpUgName;
                    ConferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    acceptedEULA = GetXmlValueBool(abstracts, X_ACCEPTED);
                    jsonWebToken = GetXmlValueString(abstracts, X_JWT);

                }
                else
                {
                    // A command other than LoginRespCmd resets the message with unknown endpoints
                    // and a Fail status through the three-argument Init.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any failure reading the remaining required elements lands here. Fields already
                // read before the failure keep their values, and the status becomes Fail.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }

            return;
        }
    }
}
