/*
 * Holds one conference membership change: user name, institution name, numeric user id, conference
 * id and a change action. The constructor fills defaults, and Init sets the endpoints and payload
 * and resets the status. The message then goes out as a base-class byte stream, hand-built JSON or
 * XML, and is read back from a dynamic JSON object or from XML elements. JSON reads report failure
 * by returning false. XML reads instead pass a Fail status to the base Init.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;

namespace ZalsaNex
{
    /// <summary>
    /// This class represents a ConfStatusChangeNotif notification message.
    /// It tells the app that a person has been added to or removed
    /// from a conference.
    /// </summary>
    [Serializable]
    public class ConfStatusChangeNotif : BaseMessage<ConfStatusChangeNotif>
    {
        /// <summary>
        /// These are the XML element names. The JSON keys are written separately in GetJSON and
        /// differ for the institution ("instName" there), so the two formats do not share key
        /// names.
        /// </summary>
        private const String X_USERNAME = "userName";
        private const String X_INSTNAME = "institution";
        private const String X_USERID = "userId";
        private const String X_CONFERENCEID = "conferenceId";
        private const String X_ACTION = "changeAction";

        // Data to be sent
        public String _userName;
        public String _instName;
        public decimal _userId;
        public int _conferenceId;
        public ChangeActionEnum _changeAction;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfStatusChangeNotif()
        {
            // The defaults give empty strings, zero ids and Unknown, so a message that is
            // serialized without calling Init still has a value in every field.
            CommandId = DraneRenRemoteCmd.ConfStatusChangeNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _userName = "";
            _instName = "";
            _userId = 0;
            _conferenceId = 0;
            _changeAction = ChangeActionEnum.Unknown;
        }

        /// <summary>
        /// Initializer function
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String userName, String instName, decimal userId, int conferenceId, ChangeActionEnum changeAction)
        {
            // CommandId is not touched here, so it keeps the value set by the constructor.
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _userName = userName;
            _instName = instName;
            _userId = userId;
            _conferenceId = conferenceId;
            _changeAction = changeAction;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        private String ChangeActionEnum2Str(ChangeActionEnum changeAction)
        {
            // The "d" format writes the enum's integer value rather than its name. For example, a
            // member whose value is 2 becomes "2", which InitfromXmlInternal reads back with
            // GetXmlValueInt and casts.
            return changeAction.ToString("d");
        }

        /// <summary>
        /// Format data into a transport byte-stream.
        /// </summary>
        /// <returns></returns>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Prepare for transport by serializing data as JSON.
        /// </summary>
        /// <returns></returns>
        public String GetJSON()
        {
            // The action goes out as a bare number, and InitFromJSON casts that number straight
            // back to the enum.
            int action = (int)_changeAction;
            string returnvalue = "{";
            // Percent-encoding replaces quotes, backslashes, spaces and non-ASCII characters, so
            // the value needs no JSON escaping. For example, "Ann Lee" is written as "Ann%20Lee",
            // and InitFromJSON undoes this with UnescapeDataString. A null name is written as an
            // empty string.
            returnvalue += "\"userName\":" + "\"" + Uri.EscapeDataString(_userName ?? "") + "\"" + ",";
            returnvalue += "\"instName\":" + "\"" + Uri.EscapeDataString(_instName ?? "") + "\"" + ",";
            returnvalue += "\"userId\":" + _userId + ",";
            returnvalue += "\"conferenceId\":" + _conferenceId + ",";
            returnvalue += "\"changeAction\":" + action;
            returnvalue += "}";
            return returnvalue;
        }

        /// <summary>
        /// Deserialize the JSON object into local data.
        /// </summary>
        /// <param name="json_o"></param>
        /// <returns></returns>
        public override bool InitFromJSON(Object json_o)
        {
            // The return value of the base call is not used, so the result of this method reflects
            // only the fields read below.
            base.InitFromJSON(json_o);
            bool bRetVal = false;
            try
            {
                // Every member access is resolved at run time. A missing key or a failed cast
                // throws, and the catch turns that into false. Fields assigned before the failing
                // line keep their new values, and fields after it keep their old ones.
                dynamic json = json_o;
                // A null or missing-string value becomes "" before unescaping, so _userName is
                // never left null by this line.
                _userName = Uri.UnescapeDataString((String)json.userName ?? "");
                _instName = Uri.UnescapeDataString((String)json.instName ?? "");
                _userId = (decimal)json.userId;
                _conferenceId = (int)json.conferenceId;
                _changeAction = (ChangeActionEnum)json.changeAction;
                bRetVal = true;
            }
            catch (Exception)
            {
            }
            return bRetVal;
        }

        /// <summary>
        /// Prepare for transport by serializing data as XML.
        /// </summary>
        /// <returns></returns>
        public override byte[] GetXml()
        {
            // On any exception the method returns null, so callers must check for null before
            // sending.
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode messageNode = null;

            try
            {
                // The command and status elements come first, and the payload elements follow
                // them.
                CreateInitialXml(ref xmlDoc, ref messageNode);

                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_USERNAME, _userName);
                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_INSTNAME, _instName);
                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_USERID, _userId);
                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_CONFERENCEID, _conferenceId);
                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_ACTION, ChangeActionEnum2Str(_changeAction));
                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                bytes = null;
            }
            return bytes;
        }

        /// <summary>
        /// Deserialize the XML document into local data.
        /// </summary>
        /// <param name="abstracts"></param>
        /// <param name="cmd"></param>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                // CommandId takes the incoming command even when it does not match, so a wrong
                // message keeps its own command id.
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.ConfStatusChangeNotifCmd)
                {
                    int statusVal = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)statusVal;
                    _userName = GetXmlValueString(abstracts, X_USERNAME);
                    _instName = GetXmlValueString(abstracts, X_INSTNAME);
                    _userId = GetXmlValueDecimal(abstracts, X_USERID);
                    _conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    // The inner try keeps a bad action value from failing the whole message. The
                    // action becomes Unknown, and the fields already read stay as they are.
                    try
                    {
                        _changeAction = (ChangeActionEnum)GetXmlValueInt(abstracts, X_ACTION);
                    }
                    catch
                    {
                        _changeAction = ChangeActionEnum.Unknown;
                    }
                }
                else
                {
                    // A command that does not match is marked through the base three-argument Init
                    // with Unknown endpoints and a Fail result.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any other read error ends in the same Fail initialization as a mismatched
                // command.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
