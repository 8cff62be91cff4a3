/*
 * Carries a notice that the localized language has changed, with the language as its only payload
 * besides the status. Init sets the endpoints and the language and marks the status NoStatus.
 * GetJSON and GetXml write the language as its integer value, and InitFromJSON and
 * InitfromXmlInternal cast that integer back. English is used at construction and whenever the
 * JSON Language member cannot be read.
 */
using System;
using System.Linq;

using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable()]
    public class LocalizedLangUpdateNotif : BaseMessage<LocalizedLangUpdateNotif>
    {
        public LanguageEnum _language;

        public LocalizedLangUpdateNotif() : base()
        {
            this.CommandId = CapSureRemoteCmd.LocalizedLangUpdateNotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            _language = LanguageEnum.English;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, LanguageEnum language)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            // The status is set to NoStatus because a notice reports no result.
            _language = language;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /*
         * {"Language":int}
         * */
        public string GetJSON()
        {
            int language = (int)_language;
            // An enum member whose value is 3 gives {"Language":3}. The status is not included in
            // the JSON.
            string jsonResp = "{\"Language\":" + language + "}";
            return jsonResp;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool retVal = false;

            try
            {
                //access from json_o
                dynamic json = json_o;
                // The inner catch handles a missing or unconvertible Language member by falling
                // back to English and returning false, so that cast never reaches the outer catch.
                try
                {
                    _language = (LanguageEnum)json.Language;
                    retVal = true;
                }
                catch
                {
                    _language = LanguageEnum.English;
                    retVal = false;
                }
                

            }
            catch (Exception ex) { }

            return retVal;
        }

        /// <summary>
        /// Produces the numeric value as text; for example, value 2 gives "2". InitfromXmlInternal
        /// reads this back as an int.
        /// </summary>
        private string LanguageEnum2Str(LanguageEnum lang)
        {
            int localizedLang = (int)lang;
            return localizedLang.ToString();
        }

        public override byte[] GetXml()
        {
            byte[] reqMessagePayload = null;

            XmlDocument xmlDoc = null;
            XmlNode rootXmlNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref rootXmlNode);

                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_LANGUAGE, LanguageEnum2Str(_language));

                reqMessagePayload = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                reqMessagePayload = null;
            }

            return reqMessagePayload;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.LocalizedLangUpdateNotifCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    // The cast is not range-checked, so an unlisted number is stored as it is. The
                    // English fallback applies only on the JSON path when reading throws.
                    _language = (LanguageEnum)GetXmlValueInt(abstracts, X_LANGUAGE);
                }
                else
                {
                    // Calls the base Init directly with Unknown endpoints and Fail, so _language
                    // keeps whatever value it already had.
                    base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
