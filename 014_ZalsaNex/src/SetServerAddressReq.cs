/*
 * Carries an address string and a port for setting a server address, in transport-byte, JSON and
 * XML forms. The JSON form percent-escapes the address on the way out and unescapes it on the way
 * in. The XML form stores the address as plain text. Init sets the endpoints, address and port and
 * resets the status to NoStatus.
 */
using ZalsaNex;
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable()]
    public class SetServerAddressReq : BaseMessage<SetServerAddressReq>
    {
        /// <summary>
        /// Both JSON methods tolerate null here by substituting an empty string.
        /// </summary>
        public string ip;
        /// <summary>
        /// Starts at -1 until Init or parsing sets it; no range check is applied anywhere in this
        /// class.
        /// </summary>
        public int port;

        public SetServerAddressReq()
        {
            CommandId = CapSureRemoteCmd.SetServerAddressReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            ip = "";
            port = -1;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string _ip, int _port)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.ip = _ip;
            this.port = _port;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        /// <summary>
        /// EscapeDataString percent-encodes reserved characters, so "a b:80" becomes "a%20b%3A80",
        /// while plain dotted digits pass through unchanged. The port is written as a bare JSON
        /// number.
        /// </summary>
        public string GetJSON()
        {
            return "{" +
                "\"ip\":" + "\"" + System.Uri.EscapeDataString(ip == null ? "" : ip) + "\"" + "," +
                "\"port\":" + port +
                "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool bRet = false;
            try
            {
                dynamic json = (dynamic)json_o;

                // The null-coalescing applies after the cast, so a null ip becomes an empty string
                // before unescaping. If the port cast then throws, ip has already been updated and
                // bRet stays false.
                ip = System.Uri.UnescapeDataString((string)(json.ip) ?? "");
                port = (int)json.port;

                bRet = true;
            }
            catch (Exception e)
            {

            }

            return bRet;
        }

        /// <summary>
        /// Any exception while building the document returns null instead of throwing.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument xmlDoc = null;
            XmlNode element = null;
            try
            {
                CreateInitialXml(ref xmlDoc, ref element);
                AddXmlElementLevel2(ref xmlDoc, ref element, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref element, X_IP, ip);
                AddXmlElementLevel2(ref xmlDoc, ref element, X_PORT, port);
                ret = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd command)
        {
            try
            {
                // CommandId is assigned from the incoming command before the comparison, so a
                // mismatch keeps the received id.
                CommandId = command;
                if (CommandId == CapSureRemoteCmd.SetServerAddressReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    ip = GetXmlValueString(abstracts, X_IP);
                    port = GetXmlValueInt(abstracts, X_PORT);
                }
                else
                {
                    // The three arguments end in a CapSureRemoteCmdResult, so this binds to
                    // another Init overload, not the four-argument one above.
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
