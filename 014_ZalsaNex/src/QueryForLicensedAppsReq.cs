/*
 * Builds the request for licensed applications, which carries a single nonce string supplied to
 * Init. The nonce is written under the JSON key "nonce" but in the X_IDENTIFIER element in XML,
 * and each reader takes it back from the matching place. Init fixes the status to NoStatus, and
 * the constructor leaves the nonce empty until Init or a parser sets it.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class QueryForLicensedAppsReq : BaseMessage<QueryForLicensedAppsReq>
    {
        public string nonce;

        public QueryForLicensedAppsReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.QueryForLicensedAppsReqCmd;
            nonce = "";
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string _nonce)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            nonce = _nonce;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // With the default empty nonce this yields {"nonce":""}, and any other value is placed
            // between the quotes as it stands.
            return "{\"nonce\":\"" + nonce + "\"}";
        }
        public override bool InitFromJSON(object json_o)
        {
            // If nonce is missing or is not a string, the dynamic cast throws and the catch
            // swallows it. The method then returns false and leaves nonce unchanged.
            base.InitFromJSON(json_o);
            bool b = false;
            try
            {
                nonce = (string)((dynamic)json_o).nonce;
                b = true;
            }
            catch (Exception)
            {
            }
            return b;
        }

        public override byte[] GetXml()
        {
            byte[] b = null;
            XmlDocument doc = null;
            XmlNode root = null;
            // Any exception while building makes the method return null.
            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_IDENTIFIER, nonce);
                b = XmlDocument2ByteArray(doc);
            }
            catch
            {
                b = null;
            }
            return b;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // A non-matching command still lands in CommandId before the fallback Init with
                // Unknown endpoints and Fail runs. The same fallback covers an exception from
                // either GetXmlValue read.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.QueryForLicensedAppsReqCmd)
                {
                    int statusResultId_int = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId_int;
                    nonce = GetXmlValueString(abstracts, X_IDENTIFIER);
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
