/*
 * Models a license-status query that carries one nonce string, and converts it to and from
 * transport bytes, JSON and XML. The constructor sets this message's command id, Unknown endpoints
 * and an empty nonce. Init then fills in the endpoints and the nonce. The XML writer builds the
 * document in a fixed order from base helpers. The XML reader restores status and nonce only when
 * the incoming command id matches this type.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable]
    public class QueryForLicenseStatusReq : BaseMessage<QueryForLicenseStatusReq>
    {
        /// <summary>
        /// The nonce appears as the "nonce" key in JSON and as the X_IDENTIFIER element in XML; it
        /// starts as an empty string.
        /// </summary>
        public String nonce;

        public QueryForLicenseStatusReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.QueryForLicenseStatusReqCmd;
            nonce = "";
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String _nonce)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Init always resets the status to NoStatus, so a request built this way carries no
            // result.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            nonce = _nonce;
        }
        public override Byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public String GetJSON()
        {
            // Only the nonce is emitted; endpoints, command id and status are left out, so a nonce
            // of abc gives {"nonce":"abc"}.
            String json = "{\"nonce\":\"" + nonce + "\"}";
            return json;
        }
        public override Boolean InitFromJSON(Object json_o)
        {
            // The base result is ignored, so the return value reflects only whether the nonce
            // could be read.
            base.InitFromJSON(json_o);
            Boolean ret = false;
            try
            {
                dynamic json = json_o;
                // Any exception here, such as a failed cast, is swallowed and the method returns
                // false.
                nonce = (String)json.nonce;
                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }
        public override Byte[] GetXml()
        {
            Byte[] ret = null;
            XmlDocument document = null;
            XmlNode commandNode = null;
            try
            {
                // CreateInitialXml must run first, because it creates the document and the command
                // node that the level-2 elements are appended to.
                CreateInitialXml(ref document, ref commandNode);
                AddXmlElementLevel2(ref document, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref document, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref document, ref commandNode, X_IDENTIFIER, nonce);
                ret = XmlDocument2ByteArray(document);
            }
            catch
            {
                // Any failure returns null rather than partial bytes, so callers must check for
                // null.
                ret = null;
            }
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Status and nonce are read only when the command id matches this message type.
                if (CommandId == CapSureRemoteCmd.QueryForLicenseStatusReqCmd)
                {
                    // The integer is cast straight to the enum, so a value with no named member is
                    // kept as it is.
                    int status = GetXmlValueInt(abstracts,X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    nonce = GetXmlValueString(abstracts,X_IDENTIFIER);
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
