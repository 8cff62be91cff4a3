/*
 * Builds and parses the request that asks the testing system to start remote control mode. The
 * message carries only a command id and the source and destination endpoints. The constructor
 * fixes the command id and sets both endpoints to Unknown, and Init fills in the endpoints before
 * sending. GetXml writes just the command id, and InitfromXmlInternal only checks that an incoming
 * command id matches this request.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// Instruct the testing system (LiveCapture/AirGap) to begin remote control mode for a patient session (patient registration & live view ecg testing)
    /// </summary>
    [Serializable]
    public class OpenRemoteRoutingReq : BaseMessage<OpenRemoteRoutingReq>
    {
        public OpenRemoteRoutingReq()
        {
            CommandId = CapSureRemoteCmd.OpenRemoteRoutingReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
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

                // Only the command id is written, with no status element, so there is nothing more
                // for InitfromXmlInternal to read back.
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                //no body data

                buffer = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building the document gives null rather than a partial buffer,
                // so callers must check for null.
                buffer = null;
            }

            return (buffer);
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // A mismatched command id marks the message as failed with Unknown endpoints. A
                // matching one keeps whatever the constructor or Init set, since this request has
                // no body to read.
                if (CommandId != CapSureRemoteCmd.OpenRemoteRoutingReqCmd)
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

    }
}
