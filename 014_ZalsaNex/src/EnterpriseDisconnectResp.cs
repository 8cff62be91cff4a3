/*
 * Builds, encodes and decodes the reply to an enterprise disconnect request, which carries only a
 * status result. Init sets the endpoints and the status chosen by the caller. GetXml writes the
 * command and status, and InitfromXmlInternal restores the status from the abstracts element when
 * the command matches this type.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class EnterpriseDisconnectResp : BaseMessage<EnterpriseDisconnectResp>
    {
        public EnterpriseDisconnectResp() : base()
        {
            CommandId = DraneRenRemoteCmd.EnterpriseDisconnectRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The status comes from the caller here because this message reports the outcome of
            // the disconnect.
            StatusResultId = statusResultId;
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
                // Command and status are the only elements written. A failure anywhere returns
                // null rather than throwing.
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

                // For any other command, or when reading the status throws, the object is reset to
                // unknown endpoints with Fail. The received command stays in CommandId.
                if (this.CommandId == DraneRenRemoteCmd.EnterpriseDisconnectRespCmd)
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
