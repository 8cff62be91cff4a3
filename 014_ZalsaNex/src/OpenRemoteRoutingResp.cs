/*
 * Builds and parses the reply to a remote control start request, carrying the command id, the
 * endpoints and a status result. The replying side sets the endpoints and status through Init and
 * then serializes with GetXml, which writes the command id followed by the status.
 * InitfromXmlInternal reads the status back only when the incoming command id is this reply's.
 * Otherwise, or on any exception, it resets the message to Unknown endpoints and a Fail result.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Response of the testing system (LiveCapture/AirGap) to a request to begin remote control mode
    /// </summary>
    [Serializable]
    public class OpenRemoteRoutingResp : BaseMessage<OpenRemoteRoutingResp>
    {
        public OpenRemoteRoutingResp()
        {
            CommandId = CapSureRemoteCmd.OpenRemoteRoutingRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] buffer = null;

            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                // The status follows the command id, and InitfromXmlInternal reads it back from
                // the element of the same name.
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());

                buffer = XmlDocument2ByteArray(doc);
            }
            catch
            {
                buffer = null;
            }

            return (buffer);
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.OpenRemoteRoutingRespCmd)
                {
                    // The status arrives as an integer and is cast with no range check. A number
                    // outside the enum's named members still becomes a CapSureRemoteCmdResult
                    // value.
                    int i = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)i;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception during decoding ends here and leaves the message marked Fail with
                // Unknown endpoints.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
