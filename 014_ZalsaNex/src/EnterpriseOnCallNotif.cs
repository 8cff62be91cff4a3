/*
 * Builds, encodes and decodes a notification about a call. It carries a conference id, the user
 * name of the far side, the caller and callee user ids, and a flag saying whether the receiving
 * side is the caller. Init fills every field and clears the status. GetXml writes the fields as
 * elements under the abstracts node. InitfromXmlInternal reads the same elements back in the same
 * order when the command matches. The names and order of the elements in these two methods must
 * stay in step.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class EnterpriseOnCallNotif : BaseMessage<EnterpriseOnCallNotif>
    {
        public EnterpriseOnCallNotif() : base()
        {
            CommandId = DraneRenRemoteCmd.EnterpriseOnCallNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _conferenceId = 0;
            _farSideUserName = "";
            _callerUserId = 0;               
            _calleeUserId = 0;
            // The string field starts empty rather than null and the flag starts false, so an
            // unfilled instance still encodes every element.
            _isTheCaller = false;
        }
        public int _conferenceId;
        public string _farSideUserName;
        public decimal _callerUserId;
        public decimal _calleeUserId;
        public bool _isTheCaller;

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int conferenceId, string farSideUserName, decimal callerUserId, decimal calleeUserId, bool isTheCaller)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _conferenceId = conferenceId;
            _farSideUserName = farSideUserName;
            _callerUserId = callerUserId;
            _calleeUserId = calleeUserId;
            _isTheCaller = isTheCaller;
            // A notification has no outcome, so the status is always reset to NoStatus.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }
        public override byte[] GetXml()
        {
            byte[] return_value = null;
            XmlDocument xmlDoc = null;
            XmlNode abstractsNode = null;

            try
            {
                // Seven elements are added in order: command, status, conference, user name,
                // caller id, callee id, caller flag. Any exception discards the document and
                // returns null.
                CreateInitialXml(ref xmlDoc, ref abstractsNode);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_CONFERENCEID, _conferenceId);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_USERNAME, _farSideUserName);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_CALLERUSERID, _callerUserId);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_CALLEEUSERID, _calleeUserId);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_ISCALLER, _isTheCaller);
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

                // All five payload fields are read only for a matching command. If one read
                // throws, fields read before it keep their new values before the reset to unknown
                // endpoints and Fail.
                if (this.CommandId == DraneRenRemoteCmd.EnterpriseOnCallNotifCmd)
                {
                    int this_STATUS_i = this.GetXmlValueInt(abstracts, BaseMessageConsts.X_STATUS);
                    this.StatusResultId = (DraneRenRemoteCmdResult)this_STATUS_i;
                    _conferenceId = this.GetXmlValueInt(abstracts, BaseMessageConsts.X_CONFERENCEID);
                    _farSideUserName = this.GetXmlValueString(abstracts, BaseMessageConsts.X_USERNAME);
                    _callerUserId = this.GetXmlValueDecimal(abstracts, BaseMessageConsts.X_CALLERUSERID);
                    _calleeUserId = this.GetXmlValueDecimal(abstracts, BaseMessageConsts.X_CALLEEUSERID);
                    _isTheCaller = this.GetXmlValueBool(abstracts, BaseMessageConsts.X_ISCALLER);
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
