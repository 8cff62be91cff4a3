/*
 * Builds, encodes and decodes an enterprise send-email request, a message that carries only its
 * command id and status. Init sets the endpoints and clears the status. GetXml and
 * InitfromXmlInternal move the status through XML. GetJSON and InitFromJSON use an empty object,
 * because there are no payload fields to carry.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class EnterpriseSendEmailReq : BaseMessage<EnterpriseSendEmailReq>
    {
        public EnterpriseSendEmailReq() : base()
        {
            CommandId = DraneRenRemoteCmd.EnterpriseSendEmailReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // A request has no result, so Init always resets the status to NoStatus.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }
        public string GetJSON()
        {
            // There are no payload fields, so the JSON form is always an empty object.
            return "{}";
        }
        public override bool InitFromJSON(dynamic json_o)
        {
            // The object cast keeps this base call statically bound. Anything the base call throws
            // passes to the caller, because the try below holds no work that can fail.
            base.InitFromJSON((object)json_o);
            bool ret = false;
            try
            {
                // Nothing is read from the JSON, so once the base call returns, the result is
                // always true.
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
                // Only the command and status elements are written. Any exception while building
                // returns null.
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

                // Any other command, or a failed status read, resets the object to unknown
                // endpoints and the Fail status. The received command stays in CommandId.
                if (this.CommandId == DraneRenRemoteCmd.EnterpriseSendEmailReqCmd)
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
