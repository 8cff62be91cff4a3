/*
 * Reply to the frequency change request; it carries nothing but a result status. Unlike the
 * request types, Init here takes the status as an argument. InitfromXmlInternal uses this same
 * Init to mark a wrong command id or a parse error as Fail with Unknown endpoints.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ChangeMercuryFreqResp : BaseMessage<ChangeMercuryFreqResp>
    {
        /// <summary>
        /// StatusResultId is not set here, so it keeps the base type's value until Init or XML
        /// parsing runs.
        /// </summary>
        public ChangeMercuryFreqResp()
        {
            CommandId = CapSureRemoteCmd.ChangeMercuryFreqRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Endpoints and status are all Init changes. CommandId stays as the constructor or the
            // parser set it.
            StatusResultId = statusResultId;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }

        /// <summary>
        /// Writes only the command id and status, and returns null if building the document throws.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] rc = null;
            XmlDocument xml = null;
            XmlNode root = null;
            try
            {
                CreateInitialXml(ref xml, ref root);
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangeMercuryFreqResp>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangeMercuryFreqResp>.X_STATUS, StatusResultId2Str());
                rc = XmlDocument2ByteArray(xml);
            }
            catch
            {
                rc = null;
            }

            return rc;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is taken from cmd before the check, and Init below does not touch it,
                // so a rejected message keeps the received command id.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.ChangeMercuryFreqRespCmd)
                {
                    int intStatus = this.GetXmlValueInt(abstracts, ZalsaNex.BaseMessage<ChangeMercuryFreqResp>.X_STATUS);
                    // The integer is cast without checking that it names a defined result.
                    StatusResultId = (CapSureRemoteCmdResult)intStatus;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception, for example one raised while reading the status, ends in the same
                // Fail state as a wrong command id.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
