/*
 * Builds, encodes and decodes an enterprise end-call request, a message with no payload beyond its
 * command id and status. Init sets the endpoints and clears the status to NoStatus. GetXml writes
 * the command and status elements, and InitfromXmlInternal reads the status back when the received
 * command matches.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class EnterpriseEndCallReq : BaseMessage<EnterpriseEndCallReq>
    {
        public EnterpriseEndCallReq() : base()
        {
            CommandId = DraneRenRemoteCmd.EnterpriseEndCallReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // A request has no outcome yet, so Init always clears the status to NoStatus.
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
                // Only the command and status elements are added. Any exception during building
                // makes the method return null.
                CreateInitialXml(ref xmlDoc, ref abstractsNode);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_STATUS, StatusResultId2Str());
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

                // A command mismatch or a failed status read resets the object to unknown
                // endpoints and the Fail status. CommandId keeps what was received.
                if (this.CommandId == DraneRenRemoteCmd.EnterpriseEndCallReqCmd)
                {
                    int this_STATUS_i = this.GetXmlValueInt(abstracts, BaseMessageConsts.X_STATUS);
                    this.StatusResultId = (DraneRenRemoteCmdResult)this_STATUS_i;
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
