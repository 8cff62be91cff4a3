/*
 * Builds and parses the reply to a transfer status request. It echoes the transfer identifier,
 * file name and relative path and adds a byte count and a result status. The responder fills it
 * through Init and serializes it with GetXml or GetTransportByteStream; on receipt,
 * InitfromXmlInternal reads the same element names back into the public fields. Unlike the
 * request, the status comes from the caller. Both directions fail quietly, with null bytes from
 * GetXml and the three-argument Init with Fail on bad input.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable]
    public class GetTFStatusResp : BaseMessage<GetTFStatusResp>
    {
        public GetTFStatusResp()
        {
            CommandId = CapSureRemoteCmd.GetTFStatusRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _id = new Guid();
            _fileName = "";
            _relativePath = "";
            _bytesTransfered = 0;
        }

        /// <summary>
        /// Takes the status from the caller instead of forcing NoStatus, because a response reports
        /// the outcome. bytesTransfered is stored as given with no range check, so a negative value
        /// passes straight through.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult status, Guid id, string fileName, string relativePath, long bytesTransfered)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._id = id;
            this._fileName = fileName;
            this._relativePath = relativePath;
            this._bytesTransfered = bytesTransfered;
            StatusResultId = status;
        }

        public Guid _id;
        public string _fileName;
        public string _relativePath;
        /// <summary>
        /// Held as a long so counts beyond the int range, such as 3,000,000,000 bytes, still fit.
        /// It travels as the count element.
        /// </summary>
        public long _bytesTransfered;


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] myByteStream = null;
            XmlDocument doc = null;
            XmlNode envelopeNode = null;
            try
            {
                CreateInitialXml(ref doc, ref envelopeNode);

                AddXmlElementLevel2(ref doc, ref envelopeNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_GUID, _id.ToString());
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_NAME, _fileName);
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_PATH, _relativePath);
                // The count goes through the overload that takes a number rather than a string,
                // and it is read back with GetXmlValueLong under the same element name.
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_COUNT, _bytesTransfered);



                myByteStream = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure, including one while converting the finished document, yields null
                // rather than a partial byte array.
                myByteStream = null;
            }
            return myByteStream;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only a matching response command fills the payload; any other command goes to
                // the fallback Init below.
                if (CommandId == CapSureRemoteCmd.GetTFStatusRespCmd)
                {
                    var resultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultId;
                    _id = GetXmlValueGuid(abstracts, X_GUID);
                    _fileName = GetXmlValueString(abstracts, X_NAME);
                    _relativePath = GetXmlValueString(abstracts, X_PATH);
                    // The count is read last. If its element is missing or not a number, the
                    // earlier fields already hold their new values when the catch runs.
                    _bytesTransfered = GetXmlValueLong(abstracts, X_COUNT);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Reached on any read error. It calls the base Init with Unknown endpoints and the
                // Fail result but does not clear fields already assigned.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
