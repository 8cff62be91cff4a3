/*
 * Carries a request to pair with the device named by a CylaroStethID string, in three forms: the
 * base binary stream, a one-field JSON object and an XML document. The JSON form percent-encodes
 * the ID when writing and decodes it when reading, while the XML form stores it as given. In both
 * forms, reading sets the field only when parsing succeeds.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class PairCylaroStethReq : BaseMessage<PairCylaroStethReq>
    {
        // CommandID + StatusResultId parameters are inherited from BaseMessage - there is no need to re-add them here

        // ex: {"CylaroStethID":"350D3FE3-D50B-8DD7-FC92-4AA8BF253CE6"}
        public string _CylaroStethID = "";

        public PairCylaroStethReq()
        {
            CommandId = CapSureRemoteCmd.PairCylaroStethReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _CylaroStethID = "";
        }

        public void Init(
            ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId,
            string CylaroStethID)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // The ID is stored as given; GetJSON later passes it to Uri.EscapeDataString, which
            // throws on null.
            _CylaroStethID = CylaroStethID;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            _ = StatusResultId;

            // Percent-encoding keeps quotes and backslashes in the ID from breaking the JSON
            // string: the ID a"b is written as a%22b.
            string strRet = "{" + "\"CylaroStethID\":\"" + Uri.EscapeDataString(_CylaroStethID) + "\"" + "}";

            return strRet;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                // A null CylaroStethID becomes an empty string before unescaping, and %20 in the
                // value comes back as a space.
                _CylaroStethID = Uri.UnescapeDataString((string)((dynamic)json_o).CylaroStethID ?? "");

                ret = true;
            }
            catch (Exception)
            {
            }

            // False means the property could not be read or decoded; _CylaroStethID then keeps its
            // previous value.
            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] xmlByteStream = null;
            System.Xml.XmlDocument myDocument = null;
            System.Xml.XmlNode root = null;
            try
            {
                CreateInitialXml(ref myDocument, ref root);
                AddXmlElementLevel2(ref myDocument, ref root, X_COMMAND_ID, CommandId2Str());
                // Unlike GetJSON, the XML form writes the ID without percent-encoding.
                AddXmlElementLevel2(ref myDocument, ref root, X_CYLAROSTETHID, _CylaroStethID);

                xmlByteStream = XmlDocument2ByteArray(myDocument);
            }
            catch
            {
                xmlByteStream = null;
            }
            return xmlByteStream;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {

                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.PairCylaroStethReqCmd)
                {
                    _CylaroStethID = GetXmlValueString(abstracts, X_CYLAROSTETHID);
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
