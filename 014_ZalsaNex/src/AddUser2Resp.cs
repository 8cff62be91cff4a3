/*
 * Builds and parses the response to an add-user request, which carries a result status and a
 * numeric failure reason. The constructor sets defaults, and Init overwrites the endpoints, status
 * and reason. GetXml and GetJSON encode both values as integers. InitfromXmlInternal and
 * InitFromJSON read them back under the same names. If XML parsing fails or the command id is
 * wrong, the message resets to Fail with UnknownError.
 */
using System;
using System.Xml.Linq; 

using System.Xml;
using System.Xml.Serialization;

namespace ZalsaNex
{ 
    // Resp
    [Serializable]
    public class AddUser2Resp : BaseMessage<AddUser2Resp>
    {
        /// <summary>
        /// Stays UnknownError until Init or one of the parsers replaces it.
        /// </summary>
        public AddUserFailureEnum _failureStatus;

        public AddUser2Resp()
        {
            CommandId = CapSureRemoteCmd.AddUser2RespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _failureStatus = AddUserFailureEnum.UnknownError;
        }

        /// <summary>
        /// If failureStatus is left out, any earlier reason is overwritten with UnknownError.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint,
           ApplicationEndpoint destinationEndpoint,
           CapSureRemoteCmdResult statusResultId, AddUserFailureEnum failureStatus = AddUserFailureEnum.UnknownError)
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

        private string AddUserFailureStatus2Str(AddUserFailureEnum addUserFailure)
        {
            // Writes the enum as its number, so value 3 becomes "3", which GetXmlValueInt reads
            // back.
            return ((int)addUserFailure).ToString();
        }

        public string GetJSON()
        {       
            int status = (int)StatusResultId; 
            int failureStatus = (int)_failureStatus; 
            // Both values are written as bare integers, so status 1 with reason 2 gives
            // {"Result":1,"failureStatus":2}; these keys must match the ones InitFromJSON reads.
            return @"{""Result"":" + status + @",""failureStatus"":" + failureStatus + @"}"; 
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base result is ignored. A missing member or failed cast throws, is swallowed and
            // returns false, and StatusResultId may already have been set by then.
            base.InitFromJSON(json_o);
            bool result = false;
            try
            {
                dynamic json = json_o;
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                _failureStatus = (AddUserFailureEnum)json.failureStatus;

                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }
        public override Byte[] GetXml()
        {
            byte[] arry = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_FAILURESTATUS, AddUserFailureStatus2Str(_failureStatus));
                arry = XmlDocument2ByteArray(doc);

            }
            catch
            {
                // Any failure while building returns null instead of throwing, so callers must
                // check for null.
                arry = null;
            }

            return arry;
        }
 
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // A different command id is treated like a parse failure and resets to Fail with
                // unknown endpoints.
                if (CommandId == CapSureRemoteCmd.AddUser2RespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)(status);
                    _failureStatus =  (AddUserFailureEnum)GetXmlValueInt(abstracts, X_FAILURESTATUS);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail, AddUserFailureEnum.UnknownError);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail, AddUserFailureEnum.UnknownError);
            }
        }
    }
}
