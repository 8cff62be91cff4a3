/*
 * Response message carrying only a command id and a status; GetXml writes both to XML, and
 * InitfromXmlInternal restores the status from the parsed element.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class EDP_PDBDataResp : BaseMessage<EDP_PDBDataResp>
    {
        /// <summary>
        /// Only the command id is set here, and this type declares no Init, so the status keeps
        /// whatever value the base constructor leaves.
        /// </summary>
        public EDP_PDBDataResp() : base()
        {
            CommandId = CapSureRemoteCmd.EDP_PDBDataRespCmd;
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

            // Any failure while building or converting the document makes GetXml return null
            // instead of throwing.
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
                // A command other than the response id, or any exception while reading the status,
                // sets status Fail and both endpoints Unknown through the base three-argument
                // Init.
                if (CommandId == CapSureRemoteCmd.EDP_PDBDataRespCmd)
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
