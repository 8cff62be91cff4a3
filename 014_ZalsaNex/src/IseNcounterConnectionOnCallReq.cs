/*
 * Request message with no payload besides its command id and status. The constructor fixes the
 * command id, Init supplies the routing endpoints, and GetXml turns the message into bytes. The
 * InitfromXmlInternal override restores the status from received XML, and marks the object failed
 * if the document holds a different command or cannot be read.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class IseNcounterConnectionOnCallReq : BaseMessage<IseNcounterConnectionOnCallReq>
    {
        public IseNcounterConnectionOnCallReq() : base()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.IseNcounterConnectionOnCallReqCmd;
        }

        /// <summary>
        /// Call before serializing. A request always goes out with NoStatus because it carries no
        /// outcome.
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
        /// Writes the command id element, then the status element. A failure anywhere in building
        /// or converting the document returns null instead of throwing.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] bb = null;

            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IseNcounterConnectionOnCallReq>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IseNcounterConnectionOnCallReq>.X_STATUS, StatusResultId2Str());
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
                // The incoming id is stored first. If it is another command, or the status read
                // throws, the three-argument Init is called with Unknown endpoints and Fail.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.IseNcounterConnectionOnCallReqCmd)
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
