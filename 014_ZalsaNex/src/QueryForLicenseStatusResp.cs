/*
 * Carries the answer to a license-status query: the license key, product, institution, type,
 * status, expiry text, days left and a signature string, plus the result code held by the base
 * message. A sender fills it through Init and turns it into bytes with GetTransportByteStream,
 * into JSON text with GetJSON or into XML with GetXml. A receiver rebuilds it with InitFromJSON or
 * through InitfromXmlInternal. The XML writer and reader use the same tag strings, so a message
 * written by GetXml reads back into the same fields.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class QueryForLicenseStatusResp : BaseMessage <QueryForLicenseStatusResp>
    {
                
        public string LicenseKey;
        public string ProductName;
        public string InstitutionName;
        public int LicenseType;
        public int LicenseStatus;
        public string ExpirationDate;
        public int DaysLeft;
        /// <summary>
        /// Lower-case unlike its neighbours; its JSON key is "signature" and its XML tag is
        /// X_IDENTIFIER from the base class.
        /// </summary>
        public string signature;

        /// <summary>
        /// Element names for the XML form, each matching the public field it carries; GetXml and
        /// InitfromXmlInternal both read them, so changing one changes both directions.
        /// </summary>
        protected string X_LIC_KEY      = "LicenseKey";
        protected string X_PROD_NAME    = "ProductName";
        protected string X_INSTNAME     = "InstitutionName";
        protected string X_LIC_TYPE     = "LicenseType";
        protected string X_LIC_STATUS   = "LicenseStatus";
        protected string X_EXPIRE_DATE  = "ExpirationDate";
        protected string X_DAYS_LEFT    = "DaysLeft";
        


        /// <summary>
        /// Fixes the command id so the message identifies itself before Init is called; signature
        /// starts empty, while the other strings stay null until set.
        /// </summary>
        public QueryForLicenseStatusResp()
        {
            CommandId = CapSureRemoteCmd.QueryForLicenseStatusRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            signature = "";
        }

        /// <summary>
        /// Copies every argument into its field with no checking, so null strings and negative
        /// counts are kept as given.
        /// </summary>
        public void Init(   ApplicationEndpoint sourceEndpoint, 
                            ApplicationEndpoint destinationEndpoint, 
                            CapSureRemoteCmdResult statusResultId,
                            string _licenseKey,
                            string _productName,
                            string _instutitionName,
                            int _licenseType,
                            int _licenseStatus,
                            string _expirationDate,
                            int _daysLeft,
                            string _signature
                            )
        {
            SourceEndpoint      = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId      = statusResultId;
            LicenseKey          = _licenseKey;
            ProductName         = _productName;
            InstitutionName     = _instutitionName;
            LicenseType         = _licenseType;
            LicenseStatus       = _licenseStatus;
            ExpirationDate      = _expirationDate;
            DaysLeft            = _daysLeft;
            signature           = _signature;
        }

        /*
        Byte Serialisation methods
        */
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /*
        JSON Serialisation methods
        */
        public string GetJSON()
        {
            // The result enum goes out as its number, not its name, so InitFromJSON can cast it
            // straight back.
            int resultInt = (int)StatusResultId;
            // Built by plain concatenation, so string values are placed between quotes exactly as
            // they are. A null string concatenates as empty, so a null LicenseKey gives
            // "LicenseKey":"". With DaysLeft 12 the text contains "DaysLeft":12.
            string msg = "{" +
                "\"Result\":" + resultInt + "," +
                "\"LicenseKey\":\"" + LicenseKey + "\"," +
                "\"ProductName\":\"" + ProductName + "\"," +
                "\"InstitutionName\":\"" + InstitutionName + "\"," +
                "\"LicenseType\":" + LicenseType + "," +
                "\"LicenseStatus\":" + LicenseStatus + "," +
                "\"ExpirationDate\":\"" + ExpirationDate + "\"," +
                "\"DaysLeft\":" + DaysLeft.ToString() + "," +
                "\"signature\":" +
                "\"" + signature + "\"" +
                "}";

            return msg;
        }


        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {
                // Through dynamic, a missing member or a value that cannot be cast throws at run
                // time and the catch returns false. Fields assigned before the throw keep their
                // new values, so a failure part way leaves the message partly updated.
                dynamic json = json_o;
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                LicenseKey = (string)json.LicenseKey;
                ProductName = (string)json.ProductName;
                InstitutionName = (string)json.InstitutionName;
                LicenseType = (int)json.LicenseType;
                LicenseStatus = (int)json.LicenseStatus;
                ExpirationDate = (string)json.ExpirationDate;
                DaysLeft = (int)json.DaysLeft;
                signature = (string)json.signature;
                // Reached only after every field has been read and cast.
                retVal = true;
            }
            catch (Exception)
            {

            }

            return retVal;
        }

        /*
        XML Serialisation methods
        */
        public override byte[] GetXml()
        {
            byte[] xmlBuffer = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                // The command id and status come first, then the payload fields that
                // InitfromXmlInternal reads back.
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_LIC_KEY, LicenseKey);
                AddXmlElementLevel2(ref doc, ref rootNode, X_PROD_NAME, ProductName);
                AddXmlElementLevel2(ref doc, ref rootNode, X_INSTNAME, InstitutionName);
                AddXmlElementLevel2(ref doc, ref rootNode, X_LIC_TYPE, LicenseType);
                AddXmlElementLevel2(ref doc, ref rootNode, X_LIC_STATUS, LicenseStatus);
                AddXmlElementLevel2(ref doc, ref rootNode, X_EXPIRE_DATE, ExpirationDate);
                AddXmlElementLevel2(ref doc, ref rootNode, X_DAYS_LEFT, DaysLeft);
                // The signature travels under the base X_IDENTIFIER tag, not under a tag of its
                // own.
                AddXmlElementLevel2(ref doc, ref rootNode, X_IDENTIFIER, signature);
               
                xmlBuffer = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any error while building the document gives null instead of a partial buffer, so
                // callers must check for null.
                xmlBuffer = null;
            }

            return xmlBuffer;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Payload fields are read only when the command matches this message type; any
                // other command, or any exception while reading, leads to an Init overload called
                // with unknown endpoints and a Fail result.
                if (CommandId == CapSureRemoteCmd.QueryForLicenseStatusRespCmd)
                {
                    // Read as an integer and cast to the enum; the cast also accepts a number that
                    // names no enum member.
                    int tmpResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)tmpResultId;
                    LicenseKey = GetXmlValueString(abstracts, X_LIC_KEY);
                    ProductName = GetXmlValueString(abstracts, X_PROD_NAME);
                    InstitutionName = GetXmlValueString(abstracts, X_INSTNAME);
                    LicenseType = GetXmlValueInt(abstracts, X_LIC_TYPE);
                    LicenseStatus = GetXmlValueInt(abstracts, X_LIC_STATUS);
                    ExpirationDate = GetXmlValueString(abstracts, X_EXPIRE_DATE);
                    DaysLeft = GetXmlValueInt(abstracts, X_DAYS_LEFT);
                    signature = GetXmlValueString(abstracts, X_IDENTIFIER);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown,
                            ApplicationEndpoint.Unknown,
                           CapSureRemoteCmdResult.Fail
                           );
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                       CapSureRemoteCmdResult.Fail
                       );
            }
        }


    }
}
