/*
 * Status-only reply to a file transfer, serialized as XML with the command id and status. Init
 * sets the endpoints and status. InitfromXmlInternal restores the status, or sets Fail when the
 * command id does not match or the read throws.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    [Serializable]
    public class TransferFileResp : BaseMessage<TransferFileResp>
    {
        /// <summary>
        /// StatusResultId is not set here and keeps the base class default until Init or parsing
        /// sets it.
        /// </summary>
        public TransferFileResp()
        {
            base.CommandId = DraneRenRemoteCmd.TransferFileRespCmd;
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// This Init has the same parameter types as the three-argument calls in the failure paths
        /// below, so those calls run this method. It sets both endpoints and the given status.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult status)
        {
            base.SourceEndpoint = sourceEndpoint;
            base.DestinationEndpoint = destinationEndpoint;
            base.StatusResultId = status;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] result = null;
            try
            {
                XmlDocument xmldoc = null;
                XmlNode xmlnode = null;
                CreateInitialXml(ref xmldoc, ref xmlnode);
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_STATUS, StatusResultId2Str());
                result = XmlDocument2ByteArray(xmldoc);
            }
            catch
            {
                result = null;
            }

            return result;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                base.CommandId = cmd;
                if (base.CommandId == DraneRenRemoteCmd.TransferFileRespCmd)
                {
                    // Cast to the enum without a range check, so numbers with no named member are
                    // kept.
                    int value = GetXmlValueInt(abstracts, X_STATUS);
                    base.StatusResultId = (DraneRenRemoteCmdResult)value;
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
