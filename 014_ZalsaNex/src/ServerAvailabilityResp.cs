/*
 * Defines the reply that tells whether the server is available, carried in one boolean. Init sets
 * the endpoints and the flag. GetXml writes the command id and the flag, but no status element,
 * and InitfromXmlInternal reads the flag back only for a matching command. A mismatched command or
 * a decoding exception calls base.Init explicitly, giving Unknown endpoints and a Fail status.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class ServerAvailabilityResp : BaseMessage<ServerAvailabilityResp>
    {
        /// <summary>
        /// Defaults to false, so a reply that is never filled in reports the server as unavailable.
        /// </summary>
        public bool isAvailable;

        public ServerAvailabilityResp()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.ServerAvailabilityRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.isAvailable = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool _isAvailable)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.isAvailable = _isAvailable;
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
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());
                // The flag is passed as a bool, so its written form depends on how
                // AddXmlElementLevel2 formats it.
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_ISAVAILABLE, isAvailable);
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
                if (this.CommandId == CapSureRemoteCmd.ServerAvailabilityRespCmd)
                {
                    // Only the flag is read; the status is neither written nor read in this
                    // message.
                    this.isAvailable = GetXmlValueBool(abstracts, X_ISAVAILABLE);
                }
                else
                {
                    // base.Init is named explicitly because this class's own Init takes three
                    // arguments of other types.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                // If GetXmlValueBool throws, the flag keeps its previous value and only the base
                // fields are reset.
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
