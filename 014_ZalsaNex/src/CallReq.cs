/*
 * Carries a call request between a caller and a callee, each named by user name, inst name and
 * decimal id, plus a conference id and two call flags. The object can be turned into a binary
 * transport stream through the base class, into hand-built JSON, or into XML, and it can be
 * rebuilt from JSON or XML. The constructor fills safe defaults, and Init then sets every payload
 * field. Parse failures are reported differently by path: the JSON reader returns false, while the
 * XML reader falls back to a Fail status.
 */
#region Usings

using System;
using System.Runtime.CompilerServices;

#endregion

namespace ZalsaNex
{
    [Serializable]
    public class CallReq : BaseMessage<CallReq>
    {
        
        public string _CallerUserName;                                     // sender's username  for Chat , call and screen sharing
        public string _CallerInstName;   //LDAP1        
        public decimal _CallerUserId;                                      // sender's id
        public string _CalleeUserName;                                     // recipint username for Chat, call and screen sharing
        public string _CalleeInstName;   //LDAP2 
        public decimal _CalleeUserId;                                      // recipint id
        public int _conferenceId;                                          // conference Id   for SwitchBoard P2P conference when caller and callee are  SB user

        public bool _isAudioOnly;   // false                                  // if that is audio only

        /// <summary>
        /// True is the fallback in every path: the constructor, the Init default, a missing JSON
        /// member, and a missing or unparsable XML value.
        /// </summary>
        public bool _isUsingSecondarySignalingConnection;   // true                     // if use the second SignalingConnection to transfer SignalR Key

        public CallReq()
        {
            // Init never touches CommandId, so the command id set here is the one an object built
            // with new keeps.
            CommandId = CapSureRemoteCmd.CallReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _CallerUserName = "";
            _CallerInstName = "";
            _CallerUserId = 0;
            _CalleeUserName = "";
            _CalleeInstName = "";
            _CalleeUserId = 0;
            _conferenceId = 0;
            _isAudioOnly = false;
            _isUsingSecondarySignalingConnection = true;
        }

        /// <summary>
        /// Overwrites every payload field and both endpoints; the last two flags default to the
        /// same values the constructor uses.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         string callerUserName, string callerInstName, decimal callerUserId,
                         string calleeUserName, string calleeInstName, decimal calleeUserId,
                        int conferenceId, bool isAudioOnly = false, bool isUsingSecondarySignalingConnection = true)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _CallerUserName = callerUserName;
            _CallerInstName = callerInstName;
            _CallerUserId = callerUserId;
            _CalleeUserName = calleeUserName;
            _CalleeInstName = calleeInstName;
            _CalleeUserId = calleeUserId;
            _conferenceId = conferenceId;
            _isAudioOnly = isAudioOnly;
            _isUsingSecondarySignalingConnection = isUsingSecondarySignalingConnection;
            // Status is reset on each call, so an object reused after a reply does not keep an
            // earlier result.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Hands this whole instance to the base class for binary transport.
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // String values are percent-encoded with Uri.EscapeDataString, so quotes or
            // backslashes in a name cannot break the JSON; for example "a b" becomes "a%20b", and
            // null is written as an empty string. bool.ToString gives "True" or "False", so it is
            // lowercased to form a valid JSON literal.
            string js = @"{""CallerUserName"":""" + Uri.EscapeDataString(_CallerUserName ?? "") + @""","
                           + @"""CallerInstName"":""" + Uri.EscapeDataString(_CallerInstName ?? "") + @""","
                           + @"""CallerUserId"":" + _CallerUserId + @","
                           + @"""CalleeUserName"":""" + Uri.EscapeDataString(_CalleeUserName ?? "") + @""","
                           + @"""CalleeInstName"":""" + Uri.EscapeDataString(_CalleeInstName ?? "") + @""","
                           + @"""CalleeUserId"":" + _CalleeUserId + @","
                           + @"""conferenceId"":" + _conferenceId + @","
                           + @"""isAudioOnly"":" + (_isAudioOnly.ToString().ToLower()) + @","
                           + @"""isUsingSecondarySignalingConnection"":" + (_isUsingSecondarySignalingConnection.ToString().ToLower())
                           + @"}";
            return js;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base result is not used; the return value reflects only this class's members.
            base.InitFromJSON((object)json_o);
            bool ret = false;
            try
            {
                // Missing string members become empty strings before unescaping, which reverses
                // the encoding done in GetJSON.
                _CallerUserName = Uri.UnescapeDataString((string)json_o.CallerUserName ?? "");
                _CallerInstName = Uri.UnescapeDataString((string)json_o.CallerInstName ?? "");
                // The ids and the conference id are cast directly, so a missing or non-numeric
                // member throws. The catch then returns false, but any fields assigned before the
                // failing cast keep their new values.
                _CallerUserId = (decimal)json_o.CallerUserId;
                _CalleeUserName = Uri.UnescapeDataString((string)json_o.CalleeUserName ?? "");
                _CalleeInstName = Uri.UnescapeDataString((string)json_o.CalleeInstName ?? "");
                _CalleeUserId = (decimal)json_o.CalleeUserId;
                _conferenceId = (int)json_o.conferenceId;
                // A missing flag falls back to the same default the constructor uses.
                _isAudioOnly = (bool)(json_o.isAudioOnly ?? false);
                _isUsingSecondarySignalingConnection = (bool)(json_o.isUsingSecondarySignalingConnection ?? true);
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Command and status are written first, then each payload field. Any exception while
        /// building the XML returns null rather than a partial buffer.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] buf = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode node = null;
            try
            {
                CreateInitialXml(ref doc, ref node);

                AddXmlElementLevel2(ref doc, ref node, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref node, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref node, X_CALLERUSERNAME, _CallerUserName);
                AddXmlElementLevel2(ref doc, ref node, X_CALLER_INSTNAME, _CallerInstName);
                AddXmlElementLevel2(ref doc, ref node, X_CALLERUSERID, _CallerUserId);
                AddXmlElementLevel2(ref doc, ref node, X_CALLEE_USERNAME, _CalleeUserName);
                AddXmlElementLevel2(ref doc, ref node, X_CALLEE_INSTNAME, _CalleeInstName);
                AddXmlElementLevel2(ref doc, ref node, X_CALLEEUSERID, _CalleeUserId);
                AddXmlElementLevel2(ref doc, ref node, X_CONFERENCEID, _conferenceId);
                AddXmlElementLevel2(ref doc, ref node, X_AUDIOONLY, _isAudioOnly);
                AddXmlElementLevel2(ref doc, ref node, X_ISUSINGSECONDARYSIGNALINGCONNECTION, _isUsingSecondarySignalingConnection);
                buf = XmlDocument2ByteArray(doc);
            }
            catch
            {
                buf = null;
            }
            return buf;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The caller's command id is stored first, so a mismatched command is still
                // visible after the Fail fallback.
                CommandId = cmd;
                // Only a call-request command is parsed; anything else is marked as failed through
                // the three-argument Init.
                if (CommandId == CapSureRemoteCmd.CallReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    _CallerUserName = GetXmlValueString(abstracts, X_CALLERUSERNAME);
                    _CallerInstName = GetXmlValueString(abstracts, X_CALLER_INSTNAME);
                    _CallerUserId = GetXmlValueDecimal(abstracts, X_CALLERUSERID);
                    _CalleeUserName = GetXmlValueString(abstracts, X_CALLEE_USERNAME);
                    _CalleeInstName = GetXmlValueString(abstracts, X_CALLEE_INSTNAME);
                    _CalleeUserId = GetXmlValueDecimal(abstracts, X_CALLEEUSERID);
                    _conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    _isAudioOnly = GetXmlValueBool(abstracts, X_AUDIOONLY);
                    // Unlike the audio-only flag, this flag is read as text, so an absent or empty
                    // element can default to true rather than false.
                    string sings = GetXmlValueString(abstracts, X_ISUSINGSECONDARYSIGNALINGCONNECTION);
                    if (!string.IsNullOrEmpty(sings))
                    {
                        // bool.TryParse accepts "True" or "false" in any letter case. On failure
                        // it writes false to the field, which is why true is assigned again below.
                        if (!bool.TryParse(sings, out _isUsingSecondarySignalingConnection))
                        {
                            _isUsingSecondarySignalingConnection = true;
                        }
                    }
                    else
                    {
                        _isUsingSecondarySignalingConnection = true;
                    }
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // An exception while reading any element marks the message as failed; fields read
                // before the error keep their values.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }

        }





    }

}
