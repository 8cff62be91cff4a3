/*
 * Reply message that carries only a status result. The constructor fixes the command id with
 * NoStatus, and Init sets the status. GetXml writes the command id and status, and
 * InitfromXmlInternal restores the status from the status element.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    [Serializable]
    public class TURNLinkResp : BaseMessage<TURNLinkResp>
    {
        public TURNLinkResp()
        {
            base.CommandId = DraneRenRemoteCmd.TURNLinkRespCmd;
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            base.StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Only the status is set here; the endpoints keep whatever values they already hold.
        /// </summary>
        public void Init(DraneRenRemoteCmdResult status)
        {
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
                if (base.CommandId == DraneRenRemoteCmd.TURNLinkRespCmd)
                {
                    // The status text is read as an integer and cast straight to the enum, so a
                    // number that matches no named member is kept as is rather than rejected.
                    int value = GetXmlValueInt(abstracts, X_STATUS);
                    base.StatusResultId = (DraneRenRemoteCmdResult)value;
                }
                else
                {
                    // A mismatched command id, or any exception from the reads above, leaves the
                    // message marked Fail with Unknown endpoints.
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
