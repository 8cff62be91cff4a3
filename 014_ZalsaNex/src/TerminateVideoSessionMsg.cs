/*
 * Message with no fields beyond the common header of endpoints, command id and status. Init sets
 * the endpoints and clears the status to NoStatus. GetXml writes the command id and status, and
 * InitfromXmlInternal reads the status back or marks the message Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    [Serializable]
    public class TerminateVideoSessionMsg : BaseMessage<TerminateVideoSessionMsg>
    {
        /// <summary>
        /// Unlike Init, the constructor leaves StatusResultId at the base class default.
        /// </summary>
        public TerminateVideoSessionMsg()
        {
            base.CommandId = DraneRenRemoteCmd.TerminateVideoSessionMsgCmd;
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// This two-argument overload sits beside the base three-argument Init, so the failure
        /// calls below resolve to the base version.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            base.SourceEndpoint = sourceEndpoint;
            base.DestinationEndpoint = destinationEndpoint;
            base.StatusResultId = DraneRenRemoteCmdResult.NoStatus;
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
                if (base.CommandId == DraneRenRemoteCmd.TerminateVideoSessionMsgCmd)
                {
                    // Cast without a range check, so a numeric status outside the enum's named
                    // values is stored unchanged. A read that throws falls to the catch and sets
                    // Fail.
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
