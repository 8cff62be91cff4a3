/*
 * Builds and parses a request that carries a transfer identifier, a file name and a relative path
 * as XML on top of the BaseMessage helpers. The sender constructs it, calls Init to fill the
 * endpoints and payload, then calls GetXml or GetTransportByteStream to get bytes. On the
 * receiving side, the base class passes the parsed element and command to InitfromXmlInternal,
 * which reads the same element names back into the three public fields. Errors in both directions
 * are swallowed: GetXml returns null, and parsing falls back to the three-argument Init with the
 * Fail result.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable]
    public class GetTFStatusReq : BaseMessage<GetTFStatusReq>
    {
        public GetTFStatusReq()
        {
            CommandId = CapSureRemoteCmd.GetTFStatusReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _id = new Guid();
            _fileName = "";
            _relativePath = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,Guid id, string fileName, string relativePath)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._id = id;
            this._fileName = fileName;
            this._relativePath = relativePath;
            // Requests carry no outcome, so every Init resets the status to NoStatus. GetXml still
            // writes it as the status element.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public Guid _id;
        public string _fileName;
        public string _relativePath;
        



        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Writes the command, status, identifier, name and path as second-level elements under the
        /// envelope. Any exception while building or converting the document is caught and null is
        /// returned, so callers must check for null.
        /// </summary>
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

                myByteStream = XmlDocument2ByteArray(doc);
            }
            catch
            {
                myByteStream = null;
            }
            return myByteStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The received command is stored before the check, so it is kept even when it does
                // not match this message type.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetTFStatusReqCmd)
                {
                    var resultId = GetXmlValueInt(abstracts, X_STATUS);
                    // The cast accepts any integer, so a status outside the enum's named members
                    // is kept as is rather than rejected.
                    StatusResultId = (CapSureRemoteCmdResult)resultId;
                    _id = GetXmlValueGuid(abstracts, X_GUID);
                    _fileName = GetXmlValueString(abstracts, X_NAME);
                    _relativePath = GetXmlValueString(abstracts, X_PATH);
                }
                else
                {
                    // A command meant for another message type skips the payload reads entirely
                    // and calls the base Init with Unknown endpoints and the Fail result.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any read error lands here, such as a missing element or an identifier that is
                // not a valid Guid. Fields assigned before the error keep their new values.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
