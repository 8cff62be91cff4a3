/*
 * Carries the outcome of a DeleteUserRespCmd exchange: a status result plus a
 * DeleteUserFailureEnum detail. Both values travel as integers in JSON and in XML, and the parse
 * paths cast those integers back to the enums. An instance starts with UnknownError and is then
 * filled by Init, InitFromJSON or InitfromXmlInternal. Both fallback branches of the XML parse set
 * Fail together with UnknownError.
 */
using System;
using System.Xml.Linq;
using System.Xml;


namespace ZalsaNex
{
    [Serializable]
    public class DeleteUserResp : BaseMessage<DeleteUserResp>
    {

        /// <summary>
        /// Starts as UnknownError. Init, the JSON key failureStatus and the X_FAILURESTATUS element
        /// each set it.
        /// </summary>
        public DeleteUserFailureEnum _failureStatus;

        //simple constructor. call specific initform or initfromxml methods later on
        public DeleteUserResp() : base()
        {
            CommandId = CapSureRemoteCmd.DeleteUserRespCmd;

            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _failureStatus = DeleteUserFailureEnum.UnknownError;
        }

        /// <summary>
        /// failureStatus is optional and defaults to UnknownError, so a caller can pass only a
        /// result.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, DeleteUserFailureEnum failureStatus = DeleteUserFailureEnum.UnknownError)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _failureStatus = failureStatus;
        }

        //returns the entire packet serialized (since no prefixer is there as of now). 
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        private string DeleteUserFailureStatus2Str(DeleteUserFailureEnum deleteUserFailure)
        {
            // The enum is written as its integer text, which matches the GetXmlValueInt read in
            // InitfromXmlInternal; a value of 3 becomes "3".
            return ((int)deleteUserFailure).ToString();
        }

        public string GetJSON()
        {
            int resValue = (int)StatusResultId;
            int failure = (int)_failureStatus;

            // Both enums go out as integers, so result 1 and failure 2 give
            // {"Result":1,"failureStatus":2}. InitFromJSON reads them back under exactly these key
            // spellings.
            return "{\"Result\":" + resValue + ",\"failureStatus\":" + failure + "}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ok = false;
            try
            {
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                // Result has already been stored by this point, so if this cast throws, the method
                // returns false with the new result kept.
                _failureStatus = (DeleteUserFailureEnum)json_o.failureStatus;
                ok = true;
            }
            catch (Exception)
            {
                ok = false;
            }

            return ok;
        }

        public override byte[] GetXml()
        {
            byte[] rawRelease = null;
            XmlDocument XmlBinary = null;
            XmlNode dataxmlbody = null;

            try
            {
                CreateInitialXml(ref XmlBinary, ref dataxmlbody);
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_COMMAND_ID, (CommandId2Str()));
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_STATUS, (StatusResultId2Str()));
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_FAILURESTATUS, (DeleteUserFailureStatus2Str(_failureStatus)));

                //Create release data
                rawRelease = XmlDocument2ByteArray(XmlBinary);

            }
            catch
            {
                rawRelease = null;
            }

            return rawRelease;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.DeleteUserRespCmd)
                {
                    int iresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iresult;
                    // Read as an integer and cast with no range check, so a number outside the
                    // enum's members is stored as it is.
                    _failureStatus = (DeleteUserFailureEnum)GetXmlValueInt(abstracts, X_FAILURESTATUS);

                }
                else
                {
                    // For a mismatched command, CommandId keeps the foreign value while the
                    // endpoints, the status and the failure detail are reset.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail, DeleteUserFailureEnum.UnknownError);
                }
            }
            catch
            {
                // A failure while reading either element gives the same reset state as a
                // mismatched command.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail, DeleteUserFailureEnum.UnknownError);
            }
        }
    }
}
