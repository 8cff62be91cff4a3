/*
 * Carries a notice to end a UDP connection and turns it into XML and back; beside the command id
 * and status it holds only the channel type. Init sets the endpoints and channel type and resets
 * the status to NoStatus. GetXml writes exactly three elements. InitfromXmlInternal reads the
 * status and channel type back when the command id matches, and otherwise marks the message Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class UdpTerminateConnMsg : BaseMessage<UdpTerminateConnMsg>
    {
        /// <summary>
        /// Written under X_AUDIO_CHAN_TYPE, the same tag the request and response use for their
        /// channel type.
        /// </summary>
        public int _udpChannelType;

        public UdpTerminateConnMsg()
        {
            // Anything declared in this CTOR is default setting only, not set after InitFromXML
            CommandId = DraneRenRemoteCmd.UdpTerminateConnMsgCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _udpChannelType = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int udpChannelType)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _udpChannelType = udpChannelType;
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Returns null rather than throwing if building or converting the document fails.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xmlByteAry = null;
            XmlDocument xDoc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref xDoc, ref rootNode);
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xDoc, ref rootNode, X_AUDIO_CHAN_TYPE, _udpChannelType);
                xmlByteAry = XmlDocument2ByteArray(xDoc);
            }
            catch
            {
                xmlByteAry = null;
            }
            return xmlByteAry;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == DraneRenRemoteCmd.UdpTerminateConnMsgCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)status;
                    _udpChannelType = GetXmlValueInt(abstracts, X_AUDIO_CHAN_TYPE);
                }
                else
                {
                    // The base prefix sends this call to the inherited three-argument Init, which
                    // sets Fail with unknown endpoints, rather than to this class's Init that
                    // takes an int channel type.
                    base.Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A missing or malformed status or channel tag ends here in the same Fail state. A
                // status already read before the exception is overwritten by the Fail result.
                base.Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
