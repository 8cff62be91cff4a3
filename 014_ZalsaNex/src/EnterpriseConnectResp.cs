/*
 * Builds, encodes and decodes the reply to an enterprise connect request, which carries a status
 * result, a user id and a session token. A sender calls Init to fill the fields, then GetXml,
 * GetJSON or GetTransportByteStream to encode them. A receiver restores the object either through
 * InitFromJSON or through InitfromXmlInternal. InitfromXmlInternal receives the parsed abstracts
 * element and the command id. The XML and JSON forms carry the same three values under different
 * element and member names.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class EnterpriseConnectResp : BaseMessage<EnterpriseConnectResp>
    {
        public EnterpriseConnectResp() : base()
        {
            // The command id is set here so that a new instance already names its own message
            // type. InitfromXmlInternal later replaces it with whatever command the incoming XML
            // carried.
            CommandId = DraneRenRemoteCmd.EnterpriseConnectRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _userId = 0;
            _sessionToken = Guid.Empty;
        }
        public decimal _userId;
        public Guid _sessionToken;
        /// <summary>
        /// This is a reply, so unlike the request types the caller supplies the status here instead
        /// of it defaulting to NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId, decimal userId, Guid sessionToken)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _userId = userId;
            _sessionToken = sessionToken;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }
        public string GetJSON()
        {
            int StatusResultId_asInt = (int)this.StatusResultId;
            // The status is written as its integer enum value and the token in Guid's default
            // hyphenated form. For example, status value 3 with user 42 gives
            // {"Result":3,"userId":42,"sessionToken":"…"}.
            return "{\"Result\":" + StatusResultId_asInt + ",\"userId\":" + _userId + ",\"sessionToken\":\"" +  _sessionToken.ToString() + "\"}";
        }
        public override bool InitFromJSON(dynamic json_o)
        {
            // The argument is cast to object because a call through base cannot be dynamically
            // dispatched. The base call sits outside the try, so its exceptions reach the caller.
            base.InitFromJSON((object)json_o);
            bool ret = false;
            try
            {
                var json_info = json_o;
                StatusResultId = (DraneRenRemoteCmdResult)json_info.Result;
                _userId = (decimal)json_info.userId;
                // A missing member, a failed cast or an unparsable token ends the try and returns
                // false. Fields assigned before the failure keep their new values.
                _sessionToken = Guid.Parse((string)json_info.sessionToken);

                ret = true;
            }
            catch (Exception) { }

            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] return_value = null;
            XmlDocument xmlDoc = null;
            XmlNode abstractsNode = null;

            try
            {
                // Elements go under the abstracts node in a fixed order: command, status, user id,
                // token. Any exception yields null, so callers must check the result.
                CreateInitialXml(ref xmlDoc, ref abstractsNode);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_USERID, _userId);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_TOKEN, _sessionToken.ToString());
                return_value = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                return_value = null;
            }
            return return_value;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                // On a command mismatch or any read failure, the object falls back to unknown
                // endpoints and the Fail status. CommandId still holds the received command.
                if (this.CommandId == DraneRenRemoteCmd.EnterpriseConnectRespCmd)
                {
                    int this_STATUS_i = this.GetXmlValueInt(abstracts, BaseMessageConsts.X_STATUS);
                    this.StatusResultId = (DraneRenRemoteCmdResult)this_STATUS_i;
                    this._userId = this.GetXmlValueDecimal(abstracts, BaseMessageConsts.X_USERID);
                    this._sessionToken = this.GetXmlValueGuid(abstracts, BaseMessageConsts.X_TOKEN);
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
