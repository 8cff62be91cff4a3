/*
 * Models a response that lists licensed application ids together with a signature string, and
 * converts it to and from transport bytes, JSON and XML. AppIds and signature are the shared state
 * that every converter reads or writes. In XML the signature goes in the identifier element, and
 * the ids go as one child element each under a single list node. The reader rebuilds the ids only
 * from exactly one such list node. The JSON form writes the status as its integer value.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable]
    public class QueryForLicensedAppsResp : BaseMessage<QueryForLicensedAppsResp>
    {
        /// <summary>
        /// After the constructor or Init this list is never null, because Init replaces a null
        /// argument with an empty list.
        /// </summary>
        public List<String> AppIds;
        public String signature;

        public QueryForLicensedAppsResp()
        {
            CommandId = CapSureRemoteCmd.QueryForLicensedAppsRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            AppIds = new List<String>();
            signature = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, List<String> appIds, String _signature)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // Substituting an empty list keeps GetJSON, which reads AppIds.Count, from throwing
            // after Init is called with null.
            AppIds = appIds != null ? appIds : new List<String>();
            signature = _signature;
        }

        public override Byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public String GetJSON()
        {
            int iresult = (int)StatusResultId;
            // Example: a status with integer value 0, ids a and b, and signature s gives
            // {"Result":0,"AppIds":["a","b"],"signature":"s"}.
            String res = "{\"Result\":" + iresult + ",\"AppIds\":[";
            for (int i = 0; i < AppIds.Count; i++)
            {
                res += "\"" + AppIds[i] + "\"";
                // A comma follows every id except the last, so an empty list yields [].
                if(i!=AppIds.Count-1)
                {
                    res += ",";
                }
            }
            res += "],\"signature\":\"" + signature + "\"}";
            return res;
        }
        public override Boolean InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);
            Boolean ret = false;
            try
            {
                dynamic json = json_o;
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                // StatusResultId is assigned before this line, so a failed conversion here still
                // leaves the new status in place while the method returns false.
                AppIds = new List<String>((String[])json.AppIds.ToObject(typeof(String[])));
                signature = (String)json.signature;
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        private void AddAppIds(ref XmlDocument doc, ref XmlNode commandNode)
        {
            // The list node is appended even when there are no ids, so the XML always contains the
            // single list element the reader needs.
            XmlNode listNode = doc.CreateElement(X_LIST);
            commandNode.AppendChild(listNode);
            if (AppIds != null && AppIds.Count > 0)
            {
                foreach (String appId in AppIds)
                {
                    XmlNode elementNode = doc.CreateElement(X_APPLICATIONID);
                    elementNode.AppendChild(doc.CreateTextNode(appId));
                    listNode.AppendChild(elementNode);
                }
            }
        }

        private void GetAppIds(ref XElement listNode)
        {
            // The list is replaced rather than appended to, so parsing twice does not accumulate
            // ids.
            AppIds = null;
            AppIds = new List<String>();
            // Only direct children named X_APPLICATIONID are taken, in document order; other
            // children are ignored.
            IEnumerable<XElement> spotNodeElements = from el in listNode.Elements(X_APPLICATIONID) select el;
            foreach (XElement x in spotNodeElements)
            {
                AppIds.Add(x.Value);
            }
        }


        public override Byte[] GetXml()
        {
            Byte[] ret = null;
            XmlDocument document = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref document, ref commandNode);
                AddXmlElementLevel2(ref document, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref document, ref commandNode, X_STATUS, StatusResultId2Str());
                // The signature reuses the identifier element name that the request type uses for
                // its nonce.
                AddXmlElementLevel2(ref document, ref commandNode, X_IDENTIFIER, signature);
                AddAppIds(ref document, ref commandNode);
                ret = XmlDocument2ByteArray(document);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.QueryForLicensedAppsRespCmd)
                {
                    int status = GetXmlValueInt(abstracts,X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    signature = GetXmlValueString(abstracts,X_IDENTIFIER);
                    // Zero list elements or more than one leave AppIds as they were, while the
                    // status and signature are still updated.
                    XElement[] listNodes = (from el in abstracts.Elements(X_LIST) select el).ToArray();
                    if (listNodes.Length == 1)
                    {
                        GetAppIds(ref listNodes[0]);
                    }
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
