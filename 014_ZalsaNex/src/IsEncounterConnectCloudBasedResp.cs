/*
 * Reply carrying a status and a single boolean flag next to the command id. The sender fills
 * everything through the four-argument Init and serializes with GetXml, which writes the flag
 * after the status. The receiver rebuilds the object in InitfromXmlInternal, reading status and
 * flag only when the command id matches this reply.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class IsEncounterConnectCloudBasedResp : BaseMessage<IsEncounterConnectCloudBasedResp>
    {
        /// <summary>
        /// False from construction until Init or the XML parser assigns it.
        /// </summary>
        public bool _isCloudBased;

        public IsEncounterConnectCloudBasedResp() : base()
        {
            CommandId = CapSureRemoteCmd.IsEncounterConnectCloudBasedRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _isCloudBased = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, bool isCloudBased)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _isCloudBased = isCloudBased;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The flag is passed as a bool to AddXmlElementLevel2 and read back with GetXmlValueBool,
        /// so both sides use the boolean form. On any exception the method returns null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] bb = null;

            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsEncounterConnectCloudBasedResp>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsEncounterConnectCloudBasedResp>.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsEncounterConnectCloudBasedResp>.X_ISCLOUDBASED, _isCloudBased);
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
                // A mismatched id, or a failure reading the status or flag, calls the
                // three-argument Init with Unknown endpoints and Fail. That call does not receive
                // the flag.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.IsEncounterConnectCloudBasedRespCmd)
                {
                    int iCmdResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iCmdResultId;
                    _isCloudBased = GetXmlValueBool(abstracts, X_ISCLOUDBASED);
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
