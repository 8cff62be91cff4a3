/*
 * Request message with no payload beyond command id and status. A sender constructs it, sets the
 * endpoints with Init and serializes it with GetXml or GetTransportByteStream. A receiver rebuilds
 * it through InitfromXmlInternal.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class EDP_SendCapSureLogReq : BaseMessage<EDP_SendCapSureLogReq>
    {
        public EDP_SendCapSureLogReq() : base()
        {
            CommandId = CapSureRemoteCmd.EDP_SendCapSureLogReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        /// <summary>
        /// Sets both endpoints and resets the status to NoStatus; this two-argument overload is
        /// separate from the three-argument one that InitfromXmlInternal uses on failure.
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

            // Because building and converting the document happens inside the try, any failure
            // yields null, and callers of GetXml must check for it.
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
                if (CommandId == CapSureRemoteCmd.EDP_SendCapSureLogReqCmd)
                {
                    // The status element is read as an integer and cast to the enum without a
                    // range check; if the read throws, the catch below records Fail.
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
