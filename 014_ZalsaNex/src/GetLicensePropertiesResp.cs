/*
 * Response message describing one license: key, type, product, status code and text, refresh
 * interval, institution, expiration and a list of application ids. Init fills the fields,
 * replacing null strings with empty ones. GetXml writes the fields as flat elements under the
 * root, followed by one list element, and InitfromXmlInternal reads them back by the same names. A
 * read failure or a mismatched command ends with a Fail status rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetLicensePropertiesResp : BaseMessage<GetLicensePropertiesResp>
    {
        /// <summary>
        /// These public fields start as empty strings, zeros and an empty list, so a freshly
        /// constructed message holds no nulls.
        /// </summary>
        public string _licenseKey;
        public int _licenseType;
        public string _productName;
        public int _licenseStatus;
        public string _licenseStatusStr;
        public int _refreshInNDays;
        public string _institutionName;
        /// <summary>
        /// Expiration is carried as text exactly as given; nothing here parses or checks it as a
        /// date.
        /// </summary>
        public string _expirationDate;
        public int _daysUntilExpiration;
        /// <summary>
        /// Application ids, written inside a single X_LIST element.
        /// </summary>
        public List<string> _appCol;

        public GetLicensePropertiesResp()
        {
            CommandId = CapSureRemoteCmd.GetLicensePropertiesRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _licenseKey = "";
            _licenseType = 0;
            _productName = "";
            _licenseStatus = 0;
            _licenseStatusStr = "";
            _refreshInNDays = 0;
            _institutionName = "";
            _expirationDate = "";
            _daysUntilExpiration = 0;
            _appCol = new List<string>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId,
            string licenseKey, int licenseType, string productName, int licenseStatus, string licenseStatusStr, int refreshInNDays,
            string institutionName, string expirationDate, int daysUntilExpiration, List<string> appCol)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            // Null arguments become empty strings and an empty list, keeping the same non-null
            // form the constructor gives the fields.
            _licenseKey = licenseKey != null ? licenseKey : "";
            _licenseType = licenseType;
            _productName = productName != null ? productName : "";
            _licenseStatus = licenseStatus;
            _licenseStatusStr = licenseStatusStr != null ? licenseStatusStr : "";
            _refreshInNDays = refreshInNDays;
            _institutionName = institutionName != null ? institutionName : "";
            _expirationDate = expirationDate != null ? expirationDate : "";
            _daysUntilExpiration = daysUntilExpiration;
            // A non-null list is stored by reference, not copied.
            _appCol = appCol != null ? appCol : new List<string>();
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The X_LIST element is appended even when there are no ids, so a message built here
        /// always yields exactly one list element for the reader.
        /// </summary>
        private void AddAppCol(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode appListNode = doc.CreateElement(X_LIST);
            commandNode.AppendChild(appListNode);

            if (_appCol != null && _appCol.Count > 0)
            {
                foreach (string appName in _appCol)
                {
                    XmlNode nameNode = doc.CreateElement(X_APPLICATIONID);
                    nameNode.AppendChild(doc.CreateTextNode(appName));
                    appListNode.AppendChild(nameNode);
                }
            }
        }

        /// <summary>
        /// Replaces the list with the text of each direct X_APPLICATIONID child, in document order.
        /// Other children are ignored.
        /// </summary>
        private void GetAppCol(ref XElement listNode)
        {
            _appCol = null;
            _appCol = new List<string>();

            var appElements = from el in listNode.Elements(X_APPLICATIONID) select el;
            foreach (XElement appEl in appElements)
            {
                _appCol.Add(appEl.Value);
            }
        }

        ////////////////
        //// XML
        ////////////////
        public override byte[] GetXml()
        {
            byte[] arr = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                // Elements are written in the order command id, status, then the license fields,
                // with the application list last. The int fields go through the integer overload
                // of AddXmlElementLevel2.
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_LICENSEKEY, _licenseKey);
                AddXmlElementLevel2(ref doc, ref rootNode, X_LICENSETYPE, _licenseType);
                AddXmlElementLevel2(ref doc, ref rootNode, X_PRODUCTNAME, _productName);
                AddXmlElementLevel2(ref doc, ref rootNode, X_LICENSESTATUS, _licenseStatus);
                AddXmlElementLevel2(ref doc, ref rootNode, X_LICENSESTATUSSTR, _licenseStatusStr);
                AddXmlElementLevel2(ref doc, ref rootNode, X_LICREFRESHDAYS, _refreshInNDays);
                AddXmlElementLevel2(ref doc, ref rootNode, X_INSTNAME, _institutionName);
                AddXmlElementLevel2(ref doc, ref rootNode, X_EXPIRATIONDATE, _expirationDate);
                AddXmlElementLevel2(ref doc, ref rootNode, X_DAYSUNTILEXP, _daysUntilExpiration);
                AddAppCol(ref doc, ref rootNode);

                arr = XmlDocument2ByteArray(doc);
            }
            catch
            {
                arr = null;
            }

            return arr;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetLicensePropertiesRespCmd)
                {
                    int iStatusResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iStatusResult;

                    // If any of these reads throws, control lands in the Fail path, and fields
                    // read before it stay assigned.
                    _licenseKey = GetXmlValueString(abstracts, X_LICENSEKEY);
                    _licenseType = GetXmlValueInt(abstracts, X_LICENSETYPE);
                    _productName = GetXmlValueString(abstracts, X_PRODUCTNAME);
                    _licenseStatus = GetXmlValueInt(abstracts, X_LICENSESTATUS);
                    _licenseStatusStr = GetXmlValueString(abstracts, X_LICENSESTATUSSTR);
                    _refreshInNDays = GetXmlValueInt(abstracts, X_LICREFRESHDAYS);
                    _institutionName = GetXmlValueString(abstracts, X_INSTNAME);
                    _expirationDate = GetXmlValueString(abstracts, X_EXPIRATIONDATE);
                    _daysUntilExpiration = GetXmlValueInt(abstracts, X_DAYSUNTILEXP);

                    // The list is read only when exactly one X_LIST child exists. With none or
                    // several, _appCol keeps its prior value, which is an empty list on a freshly
                    // constructed object.
                    var listNodes = (from el in abstracts.Elements(X_LIST) select el).ToArray();
                    if (listNodes.Length == 1)
                    {
                        GetAppCol(ref listNodes[0]);
                    }
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Parse errors and mismatched commands both pass Fail with Unknown endpoints to
                // the three-argument Init.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
