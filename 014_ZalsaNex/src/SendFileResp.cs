/*
 * Defines the response message for a file send, which carries only a command id and a result
 * status. The constructor fixes the command id, and Init fills in the endpoints and status before
 * sending. GetXml writes the command id and status as child elements, and GetTransportByteStream
 * passes the whole object to the base GetByteStream. On receipt, InitfromXmlInternal reads the
 * status back only when the decoded command matches; otherwise it sets Unknown endpoints and a
 * Fail status.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class SendFileResp : BaseMessage<SendFileResp>
    {
        public SendFileResp()
            : base()
        {
            // The command id is set here and never by Init, so every instance keeps identifying
            // itself as a file-send response unless a decoder overwrites it.
            this.CommandId = CapSureRemoteCmd.SendFileRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public override byte[] GetXml()
        {
            byte[] streamBytes;
            XmlDocument xmlDoc = null;
            XmlNode xmlRoot = null;

            // Any exception while building the document yields null rather than partial bytes, so
            // callers must test the result for null before sending.
            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlRoot);
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());
                streamBytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch (Exception )
            {
                streamBytes = null;
            }
            return streamBytes;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId takes the received cmd first, and the Init calls below leave it as it
                // is, so a mismatched message still reports what actually arrived.
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.SendFileRespCmd)
                {
                    int tempint = GetXmlValueInt(abstracts, X_STATUS);
                    // An enum cast does not check the range, so a number with no matching
                    // CapSureRemoteCmdResult member is stored unchanged.
                    this.StatusResultId = (CapSureRemoteCmdResult)tempint;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                // Reached if GetXmlValueInt throws, for example on a status element it cannot
                // read; the message then reads as failed.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

    }
}
