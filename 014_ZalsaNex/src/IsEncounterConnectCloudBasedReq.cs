/*
 * Request message that carries only its command id and a status, serialized as XML. The
 * constructor fixes the command id and Init sets the routing endpoints. InitfromXmlInternal
 * restores the status from a received document, but only when that document's command id is this
 * request's.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class IsEncounterConnectCloudBasedReq : BaseMessage<IsEncounterConnectCloudBasedReq>
    {
        public IsEncounterConnectCloudBasedReq() : base()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.IsEncounterConnectCloudBasedReqCmd;
        }

        /// <summary>
        /// Must run before sending to set the routing. Status becomes NoStatus because a request
        /// has no result yet.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The command id element is written before the status element. Any exception gives null,
        /// which callers have to handle.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] bb = null;

            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsEncounterConnectCloudBasedReq>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsEncounterConnectCloudBasedReq>.X_STATUS, StatusResultId2Str());
                bb = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bb = null;
            }
            return bb;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The received id is kept even when it does not match. In that case, or when the
                // status read throws, the message is set to Fail with Unknown endpoints.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.IsEncounterConnectCloudBasedReqCmd)
                {
                    int iCmdResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iCmdResultId;
                }
                else
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
