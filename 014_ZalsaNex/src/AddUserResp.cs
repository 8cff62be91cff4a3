/*
 * Carries the reply to an add-user request: a result status plus a failure reason code. The
 * replying side fills it with Init and sends it as JSON or XML. The receiving side rebuilds it
 * with InitFromJSON or InitfromXmlInternal. Both forms write the failure reason as its enum
 * integer, and the XML side reads it back as an integer, so writing and reading must stay
 * symmetric.
 */
namespace ZalsaNex
{
    using System;
    using System.Xml;    
    using System.Xml.Linq;   

    [Serializable]
    public class AddUserResp : BaseMessage<AddUserResp>
    {
        /// <summary>
        /// Defaults to UnknownError both in the constructor and as Init's default parameter, so a
        /// caller that gives no reason still sends UnknownError.
        /// </summary>
        public AddUserFailureEnum _failureStatus;

        public AddUserResp()
        {
            CommandId = DraneRenRemoteCmd.AddUserRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _failureStatus = AddUserFailureEnum.UnknownError;
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
                         ApplicationEndpoint destinationEndpoint,
                         DraneRenRemoteCmdResult statusResultId,
                         AddUserFailureEnum failureStatus = AddUserFailureEnum.UnknownError)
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
        /// For a member whose integer is 2, this returns "2", which InitfromXmlInternal reads back
        /// as an integer and casts to the enum.
        /// </summary>
        private string AddUserFailureStatus2Str(AddUserFailureEnum addUserFailure)
        {
            return ((int)addUserFailure).ToString();
        }

        public string GetJSON()
        {
            int statusResultId = (int)StatusResultId;           
            int failureStatus = (int)_failureStatus;

            // For a status integer of 1 and a failure integer of 2, this gives
            // {"Result":1,"failureStatus":2}; both are bare numbers, so no quoting is needed.
            string jsonStr = "{" +
                "\"Result\":" + statusResultId + "," +
                "\"failureStatus\":" + failureStatus + "}";
            return jsonStr;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {
                // A failure on Result leaves _failureStatus unchanged, a failure on failureStatus
                // leaves the new status in place, and either way the method returns false.
                StatusResultId = (DraneRenRemoteCmdResult)((dynamic)json_o).Result;                
                _failureStatus = (AddUserFailureEnum)((dynamic)json_o).failureStatus;
                retVal = true;
            }
            catch (Exception)
            {           
            }
            return retVal;
        }

        public override byte[] GetXml()
        {            
            byte[] retBuff = null;
            XmlDocument xmlDoc = null;
            XmlNode _nodeLevel1 = null;

            try
            {                
                CreateInitialXml(ref xmlDoc, ref _nodeLevel1);

                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_STATUS, StatusResultId2Str());
                
                // The failure reason is written numerically, not as the enum name.
                AddXmlElementLevel2(ref xmlDoc, ref _nodeLevel1, X_FAILURESTATUS, AddUserFailureStatus2Str(_failureStatus));

                retBuff = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                retBuff = null;
            }

            return retBuff;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Here the fallback calls this class's own four-argument Init, so a mismatched
                // command or a read error also resets _failureStatus to UnknownError, while the
                // other messages fall back to the base Init.
                if (CommandId == DraneRenRemoteCmd.AddUserRespCmd)
                {
                    int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)statusResultId;

                    _failureStatus = (AddUserFailureEnum)GetXmlValueInt(abstracts, X_FAILURESTATUS);
                }
                else
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail, AddUserFailureEnum.UnknownError);
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail, AddUserFailureEnum.UnknownError);
            }
        }
    }
}
