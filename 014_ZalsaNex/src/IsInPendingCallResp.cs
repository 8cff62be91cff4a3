/*
 * Represents the reply to a pending-call query. Beyond the inherited status it carries the caller
 * and callee names and ids, a conference id and an audio-only flag. The object is filled directly
 * through Init, or by parsing through InitFromJSON for a JSON object or InitfromXmlInternal for an
 * XML element. It is written out through GetJSON, GetXml or GetTransportByteStream. The JSON and
 * XML forms carry the same payload fields, and only GetJSON percent-encodes the names here. Both
 * readers swallow exceptions, so a failed parse shows up as a false return or a Fail status rather
 * than a throw.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex;

namespace ZalsaNex
{
    [Serializable]
    public class IsInPendingCallResp : BaseMessage<IsInPendingCallResp>
    {
        public string _CallerUserName;
        public decimal _CallerUserId;
        public string _CalleeUserName;
        public decimal _CalleeUserId;
        public int _conferenceId;
        public bool _isAudioOnly;

        public IsInPendingCallResp() : base()
        {
            // The constructor fixes the command id, so a fresh instance already identifies as this
            // response. Every payload field starts empty, zero or false.
            CommandId = CapSureRemoteCmd.IsInPendingCallRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _CallerUserName = "";
            _CallerUserId = default(decimal);
            _CalleeUserName = "";
            _CalleeUserId = default(decimal);
            _conferenceId = 0;
            _isAudioOnly = false;
        }
        /// <summary>
        /// Every argument is copied in without checks, and names may be null because GetJSON
        /// replaces null with an empty string. Callers that omit isAudioOnly send false.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId,
            string callerUserName, decimal callerUserId, string calleeUserName, decimal calleeUserId, int conferenceId, bool isAudioOnly = false)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _CallerUserName = callerUserName;
            _CallerUserId = callerUserId;
            _CalleeUserName = calleeUserName;
            _CalleeUserId = calleeUserId;
            _conferenceId = conferenceId;
            _isAudioOnly = isAudioOnly;
        }

        //Get Porotocal Message Function
        public override byte[] GetTransportByteStream()
        {
            return this.GetByteStream(this);
        }

        public string GetJSON()
        {
            // The enum is cast to int so that Result holds its numeric value, which InitFromJSON
            // casts back to the enum.
            int statusResultId = (int)StatusResultId;
            // Names go through Uri.EscapeDataString so that quotes or spaces cannot break the
            // hand-built JSON; for example "Ann Lee" becomes "Ann%20Lee". Numbers are written
            // unquoted. bool.ToString gives "True" or "False", so ToLower yields the JSON literals
            // true and false.
            string json = "{\"Result\":" + statusResultId + "," +
                            "\"CallerUserName\":\"" + Uri.EscapeDataString(_CallerUserName ?? "") + "\"" + "," +
                            "\"CallerUserId\":" + (_CallerUserId) + "," +
                            "\"CalleeUserName\":\"" + Uri.EscapeDataString(_CalleeUserName ?? "") + "\"" + "," +
                            "\"CalleeUserId\":" + (_CalleeUserId) + "," +
                            "\"conferenceId\":" + (_conferenceId) + "," +
                            "\"isAudioOnly\":" + _isAudioOnly.ToString().ToLower() +
                            "}";
            return json;
        }
        public override bool InitFromJSON(dynamic json_o)
        {
            // The base class reads its own members first. Its bool result is ignored, so only this
            // method's parsing decides the return value.
            base.InitFromJSON((object)json_o);
            bool isSucceedInit = false;
            // Any failing cast jumps to the empty catch. Fields assigned before the failure keep
            // their new values, and the method returns false.
            try
            {
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                // The cast to string comes before ?? so that a null name becomes an empty string
                // before unescaping, mirroring the escaping in GetJSON.
                _CallerUserName = Uri.UnescapeDataString((string)json_o.CallerUserName ?? "");
                _CallerUserId = (decimal)json_o.CallerUserId;
                _CalleeUserName = Uri.UnescapeDataString((string)json_o.CalleeUserName ?? "");
                _CalleeUserId = (decimal)json_o.CalleeUserId;
                _conferenceId = (int)json_o.conferenceId;
                // isAudioOnly is the only member checked for null, so a null there reads as false
                // instead of aborting the parse.
                _isAudioOnly = (json_o.isAudioOnly != null) ? (bool)json_o.isAudioOnly : false;
                isSucceedInit = true;
            }
            catch (Exception ex)
            {
            }
            return isSucceedInit;
        }

        //função para generar o código XML
        public override byte[] GetXml()
        {
            // On any exception the method returns null rather than a partial buffer, so callers
            // must check for null before sending.
            byte[] xmlBuffer = null;
            XmlDocument xDoc = null; // create the XML doc
            XmlNode xPerson = null; // create a node for a person
            try
            {
                CreateInitialXml(ref xDoc, ref xPerson);
                // Elements are written as command id, then status, then the payload fields.
                // InitfromXmlInternal looks them up by the same X_ names.
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_CALLERUSERNAME, _CallerUserName);
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_CALLERUSERID, _CallerUserId);
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_CALLEE_USERNAME, _CalleeUserName);
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_CALLEEUSERID, _CalleeUserId);
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_CONFERENCEID, _conferenceId);
                AddXmlElementLevel2(ref xDoc, ref xPerson, X_AUDIOONLY, _isAudioOnly);
                xmlBuffer = XmlDocument2ByteArray(xDoc);
            }
            catch
            {
                xmlBuffer = null;
            }
            return xmlBuffer;
        }

        //função de inicialização do objeto de transcrição há partir do XML
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The incoming command id is stored before it is compared.
                CommandId = cmd;
                // Payload fields are read only when the element belongs to this command; any other
                // command takes the Fail branch.
                if (CommandId == CapSureRemoteCmd.IsInPendingCallRespCmd)
                {
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId;
                    _CallerUserName = GetXmlValueString(abstracts, X_CALLERUSERNAME);
                    _CallerUserId = GetXmlValueDecimal(abstracts, X_CALLERUSERID);
                    _CalleeUserName = GetXmlValueString(abstracts, X_CALLEE_USERNAME);
                    _CalleeUserId = GetXmlValueDecimal(abstracts, X_CALLEEUSERID);
                    _conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    _isAudioOnly = GetXmlValueBool(abstracts, X_AUDIOONLY);
                }
                else
                {
                    // No three-argument Init is declared in this class, so this call resolves to
                    // an inherited overload, passing Unknown endpoints and a Fail status.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A read that throws partway leaves the earlier fields assigned, and the inherited
                // Init fallback is then called with a Fail status.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
