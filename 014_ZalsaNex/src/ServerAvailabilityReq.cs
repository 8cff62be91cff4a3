/*
 * Defines the request asking whether the server is available; its only payload is the command id.
 * Init sets just the endpoints. GetXml writes only the command id element, with no status. On
 * decoding, nothing is read for a matching command, and any other command or exception resets to
 * Unknown endpoints with a Fail status.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class ServerAvailabilityReq : BaseMessage<ServerAvailabilityReq>
    {
        public ServerAvailabilityReq()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.ServerAvailabilityReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// The status is not touched, so it keeps whatever the base constructor gave it.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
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

            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlRoot);
                // No status element is written, so a receiver must not expect one.
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());
              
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
                this.CommandId = cmd;
                // With no body to read, only a mismatched command needs handling here.
                if (this.CommandId != CapSureRemoteCmd.ServerAvailabilityReqCmd)
                {
                    // This three-argument call resolves to an inherited Init, because this class's
                    // own Init takes two arguments.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
