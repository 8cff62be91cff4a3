/*
 * Carries the reply to a Windows-user request: a status plus one user name. Init sets endpoints,
 * status and name. GetJSON and InitFromJSON use the keys Result and username. GetXml and
 * InitfromXmlInternal use the X_STATUS and X_USERNAME elements. A different command or an
 * exception during XML reading resets the message to Unknown endpoints and a Fail status.
 */
using System;
using System.Web;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3GetWindowsUserResp: BaseMessage<E3GetWindowsUserResp>
    {
        /// <summary>
        /// Defaults to an empty string, and Init and both readers overwrite it.
        /// </summary>
        public string _userName;

        public E3GetWindowsUserResp()
        {
            CommandId = CapSureRemoteCmd.E3GetWindowsUserRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _userName = "";
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId,string userName)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;

            _userName = userName;
        }
        // serialise the object into a byte array for transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // serialise to JSON
        public string GetJSON()
        {
            // The name is inserted between quotes as a JSON-escaped string. The status is
            // written as its integer, e.g. {"Result":0,"username":"..."}.
            return "{\"Result\":" + (int)StatusResultId + ",\"username\":\""+ HttpUtility.JavaScriptStringEncode(_userName) + "\"}";
        }
        // escape a string for use inside a JSON string literal
        // deserialise from JSON
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool retVal = false;
            try
            {
                dynamic json = json_o;

                // The keys read here, Result and username, are the same ones GetJSON writes, so
                // the two stay symmetric.
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                // If username is missing or not a string, StatusResultId has already been updated
                // above, but the method still returns false.
                _userName = (string)json.username;

                retVal = true;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] xmlbuff = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode root = null;
            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                // The XML element name comes from X_USERNAME, so it does not have to match the
                // JSON key username.
                AddXmlElementLevel2(ref doc, ref root, X_USERNAME, _userName);

                xmlbuff = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure here gives null rather than an exception.
                xmlbuff = null;
            }

            return xmlbuff;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only the response command fills the name; any other command takes the reset
                // branch and leaves _userName as it was before.
                if(CommandId== CapSureRemoteCmd.E3GetWindowsUserRespCmd)
                {
                    int stateInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)stateInt;
                    _userName=GetXmlValueString(abstracts, X_USERNAME);
                }
                else
                {
                    // unknown
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // unknown
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
