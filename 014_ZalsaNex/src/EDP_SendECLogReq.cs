/*
 * Request message with no payload beyond command id and status. A sender builds it with the
 * constructor and Init and serializes it with GetXml; a receiver rebuilds it through
 * InitfromXmlInternal.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class EDP_SendECLogReq : BaseMessage<EDP_SendECLogReq>
    {
        public EDP_SendECLogReq() : base()
        {
            // The constant is EDPSendECLogReqCmd, spelled without the underscore in the class
            // name; the check in InitfromXmlInternal must use the same constant or every incoming
            // message fails.
            CommandId = CapSureRemoteCmd.EDPSendECLogReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        /// <summary>
        /// Sets both endpoints and resets the status to NoStatus so that GetXml writes that status.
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
        public override byte[] GetXml()
        {
            byte[] XmlByteArray = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode root = null;

            // A failure anywhere in building or converting the document gives a null result rather
            // than an exception.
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
                if (CommandId == CapSureRemoteCmd.EDPSendECLogReqCmd)
                {
                    // The status is cast to the enum unchecked; a read error lands in the catch
                    // and becomes Fail with Unknown endpoints.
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
