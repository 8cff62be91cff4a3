/*
 * Reports a UDP connection state as XML: a flag saying whether the connection is established and
 * an integer channel type. Init sets the endpoints, clears the status and stores both values.
 * GetXml writes the command id, status, flag and type, and InitfromXmlInternal reads them back in
 * the same order.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex.Utilities;

namespace ZalsaNex
{
    [Serializable]
    public class UdpConnectionEstabMsg : BaseMessage<UdpConnectionEstabMsg>
    {
        public bool _connectionEstablished;

        /// <summary>
        /// Plain integer with no enum behind it here. It is 0 by default, and any value read from
        /// XML is stored unchecked.
        /// </summary>
        public int _udpChannelType;
        
        public UdpConnectionEstabMsg()
        {
            base.CommandId = DraneRenRemoteCmd.UdpConnectionEstabMsgCmd;
            base.SourceEndpoint = ApplicationEndpoint.Unknown;
            base.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._connectionEstablished = false;
            this._udpChannelType = 0;
        }

        /// <summary>
        /// Its signature differs from the base three-argument Init, so the failure calls below
        /// still reach the base version.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool connectionEstablished, int udpChannelType)
        {
            base.SourceEndpoint = sourceEndpoint;
            base.DestinationEndpoint = destinationEndpoint;
            base.StatusResultId = DraneRenRemoteCmdResult.NoStatus;
            this._connectionEstablished = connectionEstablished;
            this._udpChannelType = udpChannelType;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] result = null;
            try
            {
                XmlDocument xmldoc = null;
                XmlNode xmlnode = null;
                CreateInitialXml(ref xmldoc, ref xmlnode);
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_STATUS, StatusResultId2Str());
                // The flag and channel type travel under the X_AUDIO_CONNECTION_ESTAB and
                // X_AUDIO_CHAN_TYPE elements, and the parser reads those same two names.
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_AUDIO_CONNECTION_ESTAB, _connectionEstablished);
                AddXmlElementLevel2(ref xmldoc, ref xmlnode, X_AUDIO_CHAN_TYPE, _udpChannelType);
                result = XmlDocument2ByteArray(xmldoc);
            }
            catch
            {
                result = null;
            }
            return result;
        }

        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                base.CommandId = cmd;
                if (base.CommandId == DraneRenRemoteCmd.UdpConnectionEstabMsgCmd)
                {
                    int value = GetXmlValueInt(abstracts, X_STATUS);
                    base.StatusResultId = (DraneRenRemoteCmdResult)value;
                    // If the flag or type read throws, fields already assigned are not reset. The
                    // catch only calls the base Init with Fail.
                    this._connectionEstablished = GetXmlValueBool(abstracts, X_AUDIO_CONNECTION_ESTAB);
                    this._udpChannelType = GetXmlValueInt(abstracts, X_AUDIO_CHAN_TYPE);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
