/*
 * Carries a user status notification that holds only a command ID and a result code over the XML
 * transport. The constructor fixes the command ID and sets Unknown endpoints. GetXml writes the
 * command ID and the result through the base string helpers. InitfromXmlInternal reads the result
 * back as an integer, but only when the incoming command is UserStatusNotifCmd.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class UserStatusNotif : BaseMessage<UserStatusNotif>
    {
        public UserStatusNotif()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.UserStatusNotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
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
                base.CreateInitialXml(ref doc, ref root);
                base.AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, base.CommandId2Str());
                // The result is the only payload this message carries.
                base.AddXmlElementLevel2(ref doc, ref root, X_STATUS, base.StatusResultId2Str());
                bArrayXml = base.XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any exception while building gives null, so callers must check for null.
                bArrayXml = null;
            }
            return bArrayXml;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId takes cmd before the check, so the branch below compares against the
                // incoming command.
                this.CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.UserStatusNotifCmd)
                {
                    Int32 resultNr = this.GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast straight to the enum, so a number outside the defined
                    // values is kept as it is rather than raising an error.
                    this.StatusResultId = ((CapSureRemoteCmdResult)resultNr);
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
