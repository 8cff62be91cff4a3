/*
 * Builds and reads the reply to an update-user command, which carries a result status and a
 * numeric failure code. The constructor fixes the command id and defaults, and Init fills in the
 * endpoints, status and failure before sending. GetXml and GetJSON write both values as integers.
 * InitFromJSON and InitfromXmlInternal read the same integers back into the enums.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [System.SerializableAttribute()]
    public class UpdateUser3Resp : BaseMessage<UpdateUser3Resp>
    {
        /// <summary>
        /// Starts as UnknownError and keeps it unless Init or one of the parsers replaces it.
        /// </summary>
        public UpdateUserFailureEnum _failureStatus;

        public UpdateUser3Resp()
        {
            CommandId = DraneRenRemoteCmd.UpdateUser3RespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _failureStatus = UpdateUserFailureEnum.UnknownError;
        }

        /// <summary>
        /// Does not touch CommandId, so calling it from the XML error paths keeps whatever command
        /// id was parsed.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            DraneRenRemoteCmdResult statusResultId,
            UpdateUserFailureEnum failureStatus = UpdateUserFailureEnum.UnknownError)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _failureStatus = failureStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Writes the enum's underlying integer, not its name, so a member whose value is 3 becomes
        /// "3"; InitfromXmlInternal reads it back with GetXmlValueInt.
        /// </summary>
        private string UpdateUserFailureStatus2Str(UpdateUserFailureEnum updateUserFailure)
        {
            return ((int)updateUserFailure).ToString();
        }

        /// <summary>
        /// Built by string concatenation from two integers, so no escaping is needed; status 0 with
        /// failure 2 gives {"Result":0,"failureStatus":2}.
        /// </summary>
        public string GetJSON()
        {
            int iResult = (int)StatusResultId;
            int iFailure = (int)_failureStatus;
            string result = "{\"Result\":" + iResult + ",\"failureStatus\":" + iFailure + "}";
            return result;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool isdataerror = false;
            try
            {
                dynamic abstracts = json_o;
                // A missing or non-numeric Result throws here, the exception is swallowed, and the
                // method returns false.
                StatusResultId = (DraneRenRemoteCmdResult)abstracts.Result;
                _failureStatus = (UpdateUserFailureEnum)abstracts.failureStatus;
                // Reached only after both casts succeed, so true means both fields were read.
                isdataerror = true;
            }
            catch (Exception exc)
            {
            }
            return isdataerror;
        }

        /// <summary>
        /// Any exception while building or converting returns null rather than throwing, so callers
        /// must check for null before sending.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] bytes = null;
            // Create the root document and add the container and a new item node
            XmlDocument doc = null;
            XmlNode command_node = null;
            try
            {
                CreateInitialXml(ref doc, ref command_node);
                AddXmlElementLevel2(ref doc, ref command_node, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref command_node, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref command_node, X_FAILURESTATUS, UpdateUserFailureStatus2Str(_failureStatus));
                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            finally
            {
            }
            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Fields are read only when the parsed command id matches this message type; any
                // other id falls back to Fail with UnknownError.
                if (CommandId == DraneRenRemoteCmd.UpdateUser3RespCmd)
                {
                    int tempStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)tempStatus;
                    _failureStatus = (UpdateUserFailureEnum)GetXmlValueInt(abstracts, X_FAILURESTATUS);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail, UpdateUserFailureEnum.UnknownError);
                }
            }
            catch
            {
                // A missing or unparsable element also ends here, leaving status Fail and failure
                // UnknownError.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail, UpdateUserFailureEnum.UnknownError);
            }
        }
    }
}
