/*
 * Carries a username and password between application endpoints as a request message, with the
 * command id fixed to ValidateWindowsCredentialsReqCmd by the constructor. Init fills in the
 * endpoints and credentials before sending. GetJSON and InitFromJSON are a matching pair that
 * percent-encode and decode both strings. GetXml and InitfromXmlInternal are a matching pair over
 * command id, status, username and password elements. Failures are not thrown: JSON reading
 * returns false, XML building returns null, and XML reading falls back to Unknown endpoints with a
 * Fail result.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ValidateWindowsCredentialsReq : BaseMessage<ValidateWindowsCredentialsReq>
    {
        public string username;
        public string password;

        public ValidateWindowsCredentialsReq() : base()
        {
            CommandId = CapSureRemoteCmd.ValidateWindowsCredentialsReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            username = "";
            password = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string _username, string _password)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            username = _username;
            password = _password;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }



        public string GetJSON()
        {
            // Null credentials become empty strings, and Uri.EscapeDataString percent-encodes
            // quotes, backslashes and spaces, so the hand-built JSON stays well formed; for
            // example a password of a"b is written as a%22b.
            return "{\"username\":\"" + Uri.EscapeDataString(username==null?"": username) +
                "\",\"password\":\"" + Uri.EscapeDataString(password==null?"": password) + "\"}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // C# cannot dynamically bind a base call, so the argument is cast to object. The base
            // result is ignored, and only this method's own reads decide the return value.
            base.InitFromJSON((object)json_o);
            bool retValue = false;

            try
            {
                dynamic d = json_o;
                // A null property becomes empty before UnescapeDataString reverses GetJSON's
                // encoding; any exception here leaves retValue false.
                username = Uri.UnescapeDataString((string)d.username ?? "");
                password = Uri.UnescapeDataString((string)d.password ?? "");
                retValue = true;
            }
            catch (Exception ex)
            {

            }
            return retValue;
        }

        public override byte[] GetXml()
        {
            byte[] retValue = null;
            XmlDocument xmlDoc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref rootNode);

                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_USERNAME, username);
                AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_PASSWORD, password);

                retValue = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                retValue = null;
            }

            return retValue;
        }


        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.ValidateWindowsCredentialsReqCmd)
                {
                    // Any integer casts to CapSureRemoteCmdResult without error, even one outside
                    // the enum's named values.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    username = GetXmlValueString(abstracts, X_USERNAME);
                    password = GetXmlValueString(abstracts, X_PASSWORD );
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
