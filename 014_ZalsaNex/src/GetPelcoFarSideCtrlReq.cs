/*
 * Request with no payload: its XML holds only the command id and the status, and decoding reads
 * back only the status.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetPelcoFarSideCtrlReq : BaseMessage<GetPelcoFarSideCtrlReq>
    {
        public GetPelcoFarSideCtrlReq()
        {
            CommandId = CapSureRemoteCmd.GetPelcoFarSideCtrlReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            // A request built through Init carries NoStatus; a status is only meaningful on the
            // reply.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                // Any exception while building the document yields null rather than propagating,
                // so callers must check the result.
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                // Only the matching command id is decoded. Any other id, or any error while
                // reading the status, resets the message to unknown endpoints with Fail.
                if (CommandId == CapSureRemoteCmd.GetPelcoFarSideCtrlReqCmd)
                {
                    int status = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
