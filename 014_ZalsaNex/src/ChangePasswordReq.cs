/*
 * Request message to change a user's password. It carries the user name, the current and new
 * passwords, a passcode, and hash strings for the current and new passwords. It can be sent as the
 * base transport byte stream, as a hand-built JSON string, or as XML, and read back from JSON or
 * XML. The JSON keys for the two hashes are CurrentHashedPassword and NewHashedPassword, not the
 * field names, so GetJSON and InitFromJSON must stay in agreement on them. XML reading marks the
 * message Fail on a wrong command id or any exception, while JSON reading reports failure through
 * its bool result.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ChangePasswordReq : BaseMessage<ChangePasswordReq>
    {
        public string Username;
        public string NewPassword;
        public string CurrentPassword;
        public string Passcode;
        public string CurrentPasswordHash;
        public string NewPasswordHash;

        /// <summary>
        /// Every string starts as "" rather than null, so GetJSON can be called before Init without
        /// Uri.EscapeDataString throwing on a null argument.
        /// </summary>
        public ChangePasswordReq()
        {
            CommandId = CapSureRemoteCmd.ChangePasswordReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            Username = "";
            CurrentPassword = "";
            Passcode = "";
            NewPassword = "";
            CurrentPasswordHash = "";
            NewPasswordHash = "";
        }


        /// <summary>
        /// The arguments come in this order: current password, passcode, new password, then the two
        /// hashes. Passing null for any string makes a later GetJSON throw, since
        /// Uri.EscapeDataString rejects null.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string username, string currentpassword, string passcode, string newpassword, string currentpasswordhash, string newpasswordhash)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            Username = username;
            CurrentPassword = currentpassword;
            Passcode = passcode;
            NewPassword = newpassword;
            CurrentPasswordHash = currentpasswordhash;
            NewPasswordHash = newpasswordhash;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }

        public string GetJSON()
        {
            // Each value is percent-encoded, so quotes and other special characters cannot break
            // the hand-built JSON. For example, a password a"b is written as a%22b.
            return "{\"Username\":\"" + Uri.EscapeDataString(Username) + "\",\"CurrentPassword\":\"" + Uri.EscapeDataString(CurrentPassword) + "\",\"CurrentHashedPassword\":\"" + Uri.EscapeDataString(CurrentPasswordHash) + "\",\"Passcode\":\"" + Uri.EscapeDataString(Passcode) + "\",\"NewPassword\":\"" + Uri.EscapeDataString(NewPassword) + "\",\"NewHashedPassword\":\"" + Uri.EscapeDataString(NewPasswordHash) + "\"}";
        }
        /// <summary>
        /// Returns true only after all six fields are read. A null value makes
        /// Uri.UnescapeDataString throw, which is caught and leaves rc false, and the fields read
        /// up to that point keep their new values.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool rc = false;
            try
            {
                // Keys are read with the same spelling GetJSON writes, including the Hashed names
                // for the two hash fields.
                Username = Uri.UnescapeDataString((string)json_o.Username);
                CurrentPassword = Uri.UnescapeDataString((string)json_o.CurrentPassword);
                CurrentPasswordHash = Uri.UnescapeDataString((string)json_o.CurrentHashedPassword);
                Passcode = Uri.UnescapeDataString((string)json_o.Passcode);
                NewPassword = Uri.UnescapeDataString((string)json_o.NewPassword);
                NewPasswordHash = Uri.UnescapeDataString((string)json_o.NewHashedPassword);
                rc = true;
            }
            catch(Exception)
            {
            }
            return rc;
        }

        public override byte[] GetXml()
        {
            byte[] rc = null;
            XmlDocument xml = null;
            XmlNode root = null;
            try
            {
                CreateInitialXml(ref xml, ref root);
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangePasswordReq>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangePasswordReq>.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangePasswordReq>.X_USERNAME, Username);
                // X_PASSWORD holds the current password and X_HASHEDPASSWORD holds the current
                // password hash. The new values go under the NEW keys.
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangePasswordReq>.X_PASSWORD, CurrentPassword);
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangePasswordReq>.X_PASSCODE, Passcode);
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangePasswordReq>.X_NEWPASSWORD, NewPassword);
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangePasswordReq>.X_HASHEDPASSWORD, CurrentPasswordHash);
                AddXmlElementLevel2(ref xml, ref root, ZalsaNex.BaseMessage<ChangePasswordReq>.X_NEWHASHEDPASSWORD, NewPasswordHash);
                // A failure anywhere in building returns null, not a partial document.
                rc = XmlDocument2ByteArray(xml);
            }
            catch
            {
                rc = null;
            }

            return rc;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // Set from cmd before the check, so a rejected message still carries the received
                // command id.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.ChangePasswordReqCmd)
                {
                    int intStatus = this.GetXmlValueInt(abstracts, ZalsaNex.BaseMessage<ChangePasswordReq>.X_STATUS);
                    // The enum cast accepts any integer without checking that it names a defined
                    // result.
                    StatusResultId = (CapSureRemoteCmdResult)intStatus;
                    // Each field is read by the same XML key that GetXml writes for it.
                    Username = this.GetXmlValueString(abstracts, ZalsaNex.BaseMessage<ChangePasswordReq>.X_USERNAME);
                    CurrentPassword = this.GetXmlValueString(abstracts, ZalsaNex.BaseMessage<ChangePasswordReq>.X_PASSWORD);
                    Passcode = this.GetXmlValueString(abstracts, ZalsaNex.BaseMessage<ChangePasswordReq>.X_PASSCODE);
                    NewPassword = this.GetXmlValueString(abstracts, ZalsaNex.BaseMessage<ChangePasswordReq>.X_NEWPASSWORD);
                    CurrentPasswordHash = this.GetXmlValueString(abstracts, ZalsaNex.BaseMessage<ChangePasswordReq>.X_HASHEDPASSWORD);
                    NewPasswordHash = this.GetXmlValueString(abstracts, ZalsaNex.BaseMessage<ChangePasswordReq>.X_NEWHASHEDPASSWORD);
                }
                else
                {
                    // Wrong command for this type, so reset through the three-argument Init with
                    // Unknown endpoints and Fail.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // This method does not clear fields that were already read before the exception.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
