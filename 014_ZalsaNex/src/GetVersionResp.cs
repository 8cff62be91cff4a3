/*
 * Reply to the version request, carrying a status and a version number alongside the command id.
 * The answering side constructs it, sets endpoints, status and version in one Init call, and
 * serializes it with GetXml. The receiving side rebuilds it in InitfromXmlInternal, which reads
 * the status and version back as integers only when the command id matches.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetVersionResp : BaseMessage<GetVersionResp>
    {
        /// <summary>
        /// Starts as VersionEnum.Unknown and stays there until Init or the XML parser sets it.
        /// </summary>
        public VersionEnum _version;

        public GetVersionResp() : base()
        {
            CommandId = CapSureRemoteCmd.GetVersionRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _version = VersionEnum.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, VersionEnum version)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _version = version;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The enum is written as its integer so that InitfromXmlInternal can read it back with
        /// GetXmlValueInt and cast it. For example, a member whose integer is 3 is written as "3".
        /// </summary>
        private string Version2Str(VersionEnum version)
        {
            return ((int)version).ToString();
        }

        /// <summary>
        /// Same layout as the request, with a version element added after the status. Any exception
        /// yields null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] bb = null;

            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<GetVersionResp>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<GetVersionResp>.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<GetVersionResp>.X_VERSION, Version2Str(_version));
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
                // A foreign command id, or a read that throws, leads to the three-argument Init
                // with Unknown endpoints and Fail. That call takes no version argument.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetVersionRespCmd)
                {
                    int iCmdResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iCmdResultId;
                    _version = (VersionEnum)GetXmlValueInt(abstracts, X_VERSION);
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
