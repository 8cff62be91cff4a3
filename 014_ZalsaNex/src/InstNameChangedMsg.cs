/*
 * Announces a new institution name, carrying that name as its only payload. Init stores the
 * endpoints and the name, GetXml writes the command id and name into XML, and InitfromXmlInternal
 * reads the name back when the command id matches.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class InstNameChangedMsg : BaseMessage<InstNameChangedMsg>
    {
        /// <summary>
        /// The constructor leaves this null, so it stays null until Init or an XML read assigns it.
        /// </summary>
        public string newInstName;

        public InstNameChangedMsg()
        {
            CommandId = CapSureRemoteCmd.InstNameChangedMsg;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string newName)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.newInstName = newName;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        /// <summary>
        /// Only the command id and the name are written, with no status element; a failure while
        /// building returns null.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] res = null;
            XmlDocument document = null;
            XmlNode level1 = null;
            try
            {
                CreateInitialXml(ref document, ref level1);
                AddXmlElementLevel2(ref document, ref level1, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref document, ref level1, X_InstName, newInstName);
                res = XmlDocument2ByteArray(document);
            }
            catch
            {
                res = null;
            }

            return res;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // A different command id, or an exception while reading, resets the message
                // through the three-argument Init with a Fail status and leaves the name as it
                // was.
                if (this.CommandId == CapSureRemoteCmd.InstNameChangedMsg)
                {
                    this.newInstName = GetXmlValueString(abstracts, X_InstName);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
