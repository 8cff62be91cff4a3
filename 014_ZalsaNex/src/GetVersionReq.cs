/*
 * Request message that carries nothing but its command id and a status. The constructor fixes
 * CommandId, and Init then sets the two routing endpoints. GetXml or GetTransportByteStream
 * serializes the message for sending. On the receiving side, the InitfromXmlInternal override
 * fills the object from parsed XML, but only when the command id matches this request.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable]
    public class GetVersionReq : BaseMessage<GetVersionReq>
    {
        public GetVersionReq() : base()
        {
            CommandId = CapSureRemoteCmd.GetVersionReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Call after construction and before serializing. Status is set to NoStatus because a
        /// request carries no outcome yet.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The document holds the command id element followed by the status element. Any exception
        /// while building or converting it makes this return null rather than throw, so callers
        /// must check for null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] bb = null;

            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<GetVersionReq>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<GetVersionReq>.X_STATUS, StatusResultId2Str());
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
                // The received id is stored before it is compared. If it is not this request's id,
                // or reading the status throws, the three-argument Init is called with Unknown
                // endpoints and Fail.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetVersionReqCmd)
                {
                    int iCmdResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iCmdResultId;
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
