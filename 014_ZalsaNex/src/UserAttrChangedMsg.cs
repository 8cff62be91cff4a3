/*
 * Announces that a user's name changed, carrying the new name and a decimal profile key, and
 * converts the message to and from the XML transport form. Init fills in the endpoints and both
 * values before GetXml or GetTransportByteStream is called. On receipt, InitfromXmlInternal reads
 * the two values back only when the command ID matches. Otherwise it calls the three-argument Init
 * with Unknown endpoints and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class UserAttrChangedMsg : BaseMessage<UserAttrChangedMsg>
    {
        /// <summary>
        /// Empty string by default, and written as the X_USERNAME element.
        /// </summary>
        public string newName;

        /// <summary>
        /// Zero until set. Sent as X_PACSUSERPROFILEPK and read back with GetXmlValueDecimal.
        /// </summary>
        public decimal pacsUserProfilePk;

        public UserAttrChangedMsg()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.UserAttrChangedMsg;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.newName = "";
            this.pacsUserProfilePk = 0;
        }

        /// <summary>
        /// This Init leaves StatusResultId as it was, and GetXml writes no status element for this
        /// message.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string nn, decimal profilePk)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.newName = nn;
            this.pacsUserProfilePk = profilePk;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            byte[] bArrayXml = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                // Only three elements are written: command ID, new name and profile key.
                base.CreateInitialXml(ref doc, ref root);
                base.AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, base.CommandId2Str());
                base.AddXmlElementLevel2(ref doc, ref root, X_USERNAME, this.newName);
                base.AddXmlElementLevel2(ref doc, ref root, X_PACSUSERPROFILEPK, this.pacsUserProfilePk);

                bArrayXml = base.XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any exception while building gives null rather than a partial document.
                bArrayXml = null;
            }
            return bArrayXml;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId takes cmd before the check, so the value assigned here is in place
                // when the branch below is chosen.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.UserAttrChangedMsg)
                {
                    this.newName = this.GetXmlValueString(abstracts, X_USERNAME);
                    this.pacsUserProfilePk = GetXmlValueDecimal(abstracts, X_PACSUSERPROFILEPK);
                }
                else
                {
                    // Set default values
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Set default values
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
