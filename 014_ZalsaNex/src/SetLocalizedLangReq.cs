/*
 * Requests a change of localized language, identified by a LanguageEnum value. The value travels
 * as its integer in every form. GetJSON emits it as a JSON number and GetXml writes it through
 * LanguageEnum2Str. InitFromJSON and InitfromXmlInternal both cast the integer back, and Init sets
 * the endpoints and the language and resets the status to NoStatus.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable()]
    public class SetLocalizedLangReq : BaseMessage<SetLocalizedLangReq>
    {
        /// <summary>
        /// English by default, and set back to English when the JSON value cannot be cast.
        /// </summary>
        public LanguageEnum _language;

        // Initialize with message-specific data members
        public SetLocalizedLangReq()
        {
            CommandId = CapSureRemoteCmd.SetLocalizedLangReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _language = LanguageEnum.English;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            LanguageEnum language)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._language = language;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override Byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        /// <summary>
        /// If the enum's integer is 3, the output is {"Language":3}; the enum name is never
        /// written.
        /// </summary>
        public string GetJSON()
        {
            int lang = (int)_language;
            return "{" +
                    "\"Language\":" + lang +
                    "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool bRet = false;
            try
            {
                dynamic json = (dynamic)json_o;
                // The inner catch handles a missing or non-convertible Language field by falling
                // back to English and returning false. The outer catch therefore only sees
                // failures outside that block.
                try
                {
                    _language = (LanguageEnum)json.Language; ;
                    bRet = true;
                }
                catch
                {
                    _language = LanguageEnum.English;
                    bRet = false;
                }
            }
            catch (Exception e)
            {

            }

            return bRet;
        }

        /// <summary>
        /// Formats the enum as its decimal integer, so a value of 5 gives "5". This matches what
        /// InitfromXmlInternal parses back with GetXmlValueInt.
        /// </summary>
        private string LanguageEnum2Str(LanguageEnum lang)
        {
            string ret = ((int)lang).ToString();
            return ret;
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
                AddXmlElementLevel2(ref xmlDoc, ref element, X_LANGUAGE, LanguageEnum2Str(_language));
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
                CommandId = command;
                if (CommandId == CapSureRemoteCmd.SetLocalizedLangReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    // No range check is made, so any integer becomes a LanguageEnum value.
                    _language = (LanguageEnum)GetXmlValueInt(abstracts, X_LANGUAGE);
                }
                else
                {
                    // Passing a CapSureRemoteCmdResult makes this bind to a different Init
                    // overload from the LanguageEnum one declared above.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
