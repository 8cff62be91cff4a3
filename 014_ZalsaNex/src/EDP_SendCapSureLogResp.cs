/*
 * Response to the log request, carrying only a command id and a status that GetXml writes to XML
 * and InitfromXmlInternal reads back.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class EDP_SendCapSureLogResp : BaseMessage<EDP_SendCapSureLogResp>
    {
        /// <summary>
        /// Fixes the command id to the log response; no Init is declared here, so the endpoints
        /// stay Unknown unless set through the base type.
        /// </summary>
        public EDP_SendCapSureLogResp() : base()
        {
            CommandId = CapSureRemoteCmd.EDP_SendCapSureLogRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public override byte[] GetXml()
        {
            byte[] XmlByteArray = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode root = null;

            // Any exception while building the document makes GetXml return null.
            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());

                XmlByteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                XmlByteArray = null;
            }
            return XmlByteArray;

        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Any other command id, or an exception while reading the status, sets status Fail
                // and Unknown endpoints through the base three-argument Init.
                if (CommandId == CapSureRemoteCmd.EDP_SendCapSureLogRespCmd)
                {
                    Int32 status = base.GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
