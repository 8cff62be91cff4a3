/*
 * Carries the answer to a call request between two application endpoints: caller and callee ids, a
 * conference id, an audio-only flag, and whether a secondary signaling connection is used. The
 * same fields travel in three forms: a transport byte stream from the generic base, a hand-built
 * JSON object, and an XML document. Each reader reads the same field set its writer produces. Both
 * readers treat a missing secondary-connection flag as true, the constructor default, so peers
 * that never send it are read the same way in either format.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class CallResp : BaseMessage<CallResp>
    {
        public decimal _CallerUserId;
        public decimal _CalleeUserId;
        public int _conferenceId;
        public bool _isAudioOnly;
        // Default to true if not present in the message, for backwards compatibility
        public bool _isUsingSecondarySignalingConnection;

        /// <summary>
        /// Fixes CommandId to the call-response command, which GetXml writes first and
        /// InitfromXmlInternal requires before reading fields. Endpoints start Unknown, ids start
        /// at zero and the secondary-connection flag starts true.
        /// </summary>
        public CallResp()
        {
            CommandId = DraneRenRemoteCmd.CallRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _CallerUserId = 0;
            _CalleeUserId = 0;
            _conferenceId = 0;
            _isAudioOnly = false;
            _isUsingSecondarySignalingConnection = true;
        }

        /// <summary>
        /// Overwrites every field, including the status. The two flags default as in the
        /// constructor, so callers that omit them get a message that is not audio-only and uses the
        /// secondary connection.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            DraneRenRemoteCmdResult statusResultId, decimal callerUserId, decimal calleeUserId, int conferenceId,
            bool isAudioOnly = false, bool isUsingSecondarySignalingConnection = true)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _CallerUserId = callerUserId;
            _CalleeUserId = calleeUserId;
            _conferenceId = conferenceId;
            _isAudioOnly = isAudioOnly;
            _isUsingSecondarySignalingConnection = isUsingSecondarySignalingConnection;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the JSON text by hand with no escaping; every value is numeric or boolean. Result
        /// is the status enum's integer. Booleans go through ToString().ToLower() because
        /// bool.ToString gives "True"/"False" while JSON needs true/false. Example: status 0, ids 5
        /// and 7, conference 3 and default flags give
        /// {"Result":0,"CallerUserId":5,"CalleeUserId":7,"conferenceId":3,"isAudioOnly":false,"isUsingSecondarySignalingConnection":true}.
        /// </summary>
        public string GetJSON()
        {
            /*
              "Result": DraneRenRemoteCmdResult,
              "CallerUserId", decimal
              "CalleeUserId", decimal
              "conferenceId": conferenceId
              "isAudioOnly": bool
            */

            int statusResultId = (int)StatusResultId;

            StringBuilder packet = new StringBuilder("{");
            {
                packet.AppendFormat("\"Result\":{0}", statusResultId);
                packet.AppendFormat(",\"CallerUserId\":{0}", _CallerUserId);
                packet.AppendFormat(",\"CalleeUserId\":{0}", _CalleeUserId);
                packet.AppendFormat(",\"conferenceId\":{0}", _conferenceId);
                packet.AppendFormat(",\"isAudioOnly\":{0}", _isAudioOnly.ToString().ToLower());
                packet.AppendFormat(",\"isUsingSecondarySignalingConnection\":{0}", _isUsingSecondarySignalingConnection.ToString().ToLower());
            }

            packet.Append("}");

            return packet.ToString();
        }

        /// <summary>
        /// Lets the base read its part first, then reads the property names GetJSON writes. A
        /// missing or unconvertible required member throws inside the try and the method returns
        /// false, but fields assigned before the failure stay changed. When either flag member
        /// yields null, it falls back to false for audio-only and true for the secondary
        /// connection.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool _bRet = false;

            try
            {
                StatusResultId = (DraneRenRemoteCmdResult)json_o.Result;
                _CallerUserId = (decimal)json_o.CallerUserId;
                _CalleeUserId = (decimal)json_o.CalleeUserId;
                _conferenceId = (int)json_o.conferenceId;
                _isAudioOnly = (bool)(json_o.isAudioOnly ?? false);
                _isUsingSecondarySignalingConnection = (bool)(json_o.isUsingSecondarySignalingConnection ?? true);

                _bRet = true;
            }
            catch (Exception)
            {
            }

            return _bRet;
        }

        /// <summary>
        /// Writes the command id and status first, then one level-two element per field in a fixed
        /// order. Any exception while building or converting makes the method return null rather
        /// than partial bytes, so callers must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] data = null;
            XmlDocument doc = null;
            XmlNode abstractsNode = null;
            try
            {
                // Create the initial node
                CreateInitialXml(ref doc, ref abstractsNode);

                // Append the command
                AddXmlElementLevel2(ref doc, ref abstractsNode, X_COMMAND_ID, CommandId2Str());
                // Append the result status
                AddXmlElementLevel2(ref doc, ref abstractsNode, X_STATUS, StatusResultId2Str());

                AddXmlElementLevel2(ref doc, ref abstractsNode, X_CALLERUSERID, _CallerUserId);
                AddXmlElementLevel2(ref doc, ref abstractsNode, X_CALLEEUSERID, _CalleeUserId);
                AddXmlElementLevel2(ref doc, ref abstractsNode, X_CONFERENCEID, _conferenceId);
                AddXmlElementLevel2(ref doc, ref abstractsNode, X_AUDIOONLY, _isAudioOnly);
                AddXmlElementLevel2(ref doc, ref abstractsNode, X_ISUSINGSECONDARYSIGNALINGCONNECTION, _isUsingSecondarySignalingConnection);

                data = XmlDocument2ByteArray(doc);
            }
            catch
            {
                data = null;
            }
            return data;
        }

        /// <summary>
        /// Accepts only the call-response command. Another command, or any exception while reading,
        /// resets the message through the three-argument Init with a Fail status, so a bad payload
        /// shows up as a failed result rather than an exception.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == DraneRenRemoteCmd.CallRespCmd)
                {
                    int commandResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)commandResult;
                    _CallerUserId = GetXmlValueDecimal(abstracts, X_CALLERUSERID);
                    _CalleeUserId = GetXmlValueDecimal(abstracts, X_CALLEEUSERID);
                    _conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    _isAudioOnly = GetXmlValueBool(abstracts, X_AUDIOONLY);

                    string isUsingSecondarySignalingConnectionStr = GetXmlValueString(abstracts, X_ISUSINGSECONDARYSIGNALINGCONNECTION);
                    // For backwards compatibility, if this value is not in the XML it should default to true
                    if (!String.IsNullOrEmpty(isUsingSecondarySignalingConnectionStr))
                    {
                        // TryParse ignores case, so "False" gives false. An unparseable value such
                        // as "no" falls back to true, just like a missing one.
                        if (Boolean.TryParse(isUsingSecondarySignalingConnectionStr, out bool isUsingSecondarySignalingConnection))
                        {
                            _isUsingSecondarySignalingConnection = isUsingSecondarySignalingConnection;
                        }
                        else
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
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }

            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
