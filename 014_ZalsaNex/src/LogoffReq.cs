/*
 * Represents a logoff request whose only payload is a session token, converted to and from JSON
 * text, XML bytes and the base message's transport stream. A new instance names the LogoffReqCmd
 * command with Unknown endpoints and an empty token. Init then sets the real endpoints and token
 * before sending. On receipt, InitFromJSON or InitfromXmlInternal restore the token, and XML for
 * any other command resets the message to a failed state.
 */
using System;
using System.Xml;
using ZalsaNex.Utilities;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class LogoffReq : BaseMessage<LogoffReq>
    {
        public Guid _SessionToken;

        public LogoffReq()
        {
            //   Base mesage
            CommandId = CapSureRemoteCmd.LogoffReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            //   This message
            _SessionToken = Guid.Empty;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, Guid sessionToken)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _SessionToken = sessionToken;
            // A request carries no outcome yet, so its status starts at NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        { return GetByteStream(this); }

        public string GetJSON()
        {
            // Guid.ToString gives the hyphenated 36-character form, which Guid.Parse in
            // InitFromJSON accepts, so the token survives a round trip.
            return "{" +
                    "\"SessionToken\"" + ":" + "\"" + _SessionToken.ToString() + "\"" +
                "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {
                // A missing SessionToken member or unparsable text throws, is caught below, and
                // the method returns false with the token left unchanged.
                _SessionToken = Guid.Parse((string)((dynamic)json_o).SessionToken);
                retVal = true;
            }
            catch (Exception) { }
            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] retXml = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                // Elements are written in the order command id, status, token; any exception while
                // building yields null rather than a partial document.
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_TOKEN, _SessionToken.ToString());
                retXml = XmlDocument2ByteArray(doc);
            }
            catch
            { retXml = null; }
            return retXml;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId takes the incoming command before the check, and only a LogoffReqCmd
                // payload has its status and token read; otherwise, or on any read error, Init
                // resets it with Unknown endpoints and the Fail result.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.LogoffReqCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)result;
                    _SessionToken = GetXmlValueGuid(abstracts, X_TOKEN);
                }
                else
                { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
            }
            catch
            { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
        }

    }
}
