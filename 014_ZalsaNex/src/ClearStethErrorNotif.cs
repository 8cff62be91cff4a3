using System;
using System.Web;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    /// <summary>
    /// This is the message to report errors from the ClearSteth SDK.  There can be up to two error codes.
    /// </summary>
    [Serializable]
    public class ClearStethErrorNotif : BaseMessage<ClearStethErrorNotif>
    {
        /// <summary>
        /// Translation ids are carried as given; this constant is a fixed text the other side can
        /// compare a translation id against.
        /// </summary>
        public const string DontTranslateString = "NoTrans";

        public ClearStethErrorEnum _reason; // can use any _reason for corresponding error
        public string _strError1; // can use error1 or errorNone for corresponding error
        public string _strError2; // can use error2 for corresponding error
        public string _strTranslationId1; // Hard coded ID in english locale to translate string or used to not translated.
        public string _strTranslationId2; // Hard coded ID in english locale to translate string or used to not translated.
        public ErrorSource _Source; // Could be because of bad message or data from backend or because of spoof mode all

        /// <summary>
        /// constructor for ClearStethErrorNotif
        /// </summary>
        public ClearStethErrorNotif() :
        base() //base Constructor()
        {
            // The command id is what InitfromXmlInternal checks on receipt, so it must match the
            // id that handler expects.
            CommandId = CapSureRemoteCmd.ClearStethErrorNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._Source = ErrorSource.Unknown;
            this._reason = ClearStethErrorEnum.NoError;
            // leave the rest empty
        }

        /// <summary>
        /// This command does not use the base init.  This command doesn't have a statuc result id as it just notifies of an error and the app
        /// can request other calls if they care.
        /// </summary>
        /// <param name="sourceEndpoint"></param>
        /// <param name="destinationEndpoint"></param>
        /// <param name="reason"></param>
        /// <param name="strError1"></param>
        /// <param name="strTranslationId1"></param>
        /// <param name="strError2"></param>
        /// <param name="strTranslationId2"></param>
        /// <param name="Source"></param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ClearStethErrorEnum reason, 
            string strError1, string strTranslationId1, string strError2, string strTranslationId2, ErrorSource Source)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._reason = reason;
            this._strError1 = strError1;
            this._strTranslationId1 = strTranslationId1;
            this._strError2 = strError2;
            this._strTranslationId2 = strTranslationId2;
            this._Source = Source;
            // Always NoStatus because this is a notification, not a reply to a request.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// method to be overridden so the respecting message class knows how to return it's value in the required data format
        /// </summary>
        /// <returns>the message in its transport data format</returns>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// private helper method to convert enum to string 
        /// </summary>
        /// <param name="reason">the enum to convert</param>
        /// <returns>the string</returns>
        private string ClearStethErrorEnum2Str(ClearStethErrorEnum reason)
        {
            // The enum goes out as its number, not its name, so renumbering ClearStethErrorEnum
            // changes what is sent. For example, a member with value 3 is sent as "3".
            return ((int)reason).ToString();
        }

        /// <summary>
        /// private helper method to convert enum to string 
        /// </summary>
        /// <param name="Source">the enum to convert</param>
        /// <returns>the string</returns>
        private string ClearStethErrorSource2Str(ErrorSource Source)
        {
            // Also numeric; the XML reader accepts both this number and the names Unknown, Sender
            // and Receiver.
            return ((int)Source).ToString();
        }

        /// <summary>
        /// method to serialize message into JSON object string
        /// </summary>
        /// <returns>the string repesentation of this message in JSON format</returns>
        public string GetJSON()
        {
            // Reason is written as a bare number and Source as a quoted number. The error and
            // translation texts are escaped, so a quote or backslash inside them stays part of
            // the string value.
            string strJson = "{\"Reason\":" + ClearStethErrorEnum2Str(_reason) +
                ",\"Error1\":\"" + HttpUtility.JavaScriptStringEncode(_strError1) +
                "\",\"Error2\":\"" + HttpUtility.JavaScriptStringEncode(_strError2) +
                "\",\"Source\":\"" + ClearStethErrorSource2Str(_Source) +
                "\",\"TranslationId1\":\"" + HttpUtility.JavaScriptStringEncode(_strTranslationId1) +
                "\",\"TranslationId2\":\"" + HttpUtility.JavaScriptStringEncode(_strTranslationId2) + "\"}";
            return strJson;
        }

        /// <summary>
        /// initializes from an JSON v1.0 
        /// </summary>
        /// <param name="json_o"></param>
        /// <returns></returns>
        public override bool InitFromJSON(object json_o)
        {
            // The result of the base call is not used; only the fields read below decide the
            // return value.
            base.InitFromJSON(json_o);  // this will set the Command Id, Message Version, andStatus, Source, 
            bool retStatus = false;
            try
            {
                // Each assignment goes through the runtime binder. A missing member or a value
                // that will not convert throws, and the method returns false. Fields assigned
                // before the failing one keep their new values.
                dynamic internalPar = json_o;
                _reason = internalPar.Reason;
                _strError1 = internalPar.Error1;
                _strError2 = internalPar.Error2;
                _Source = internalPar.Source;
                _strTranslationId1 = internalPar.TranslationId1;
                _strTranslationId2 = internalPar.TranslationId2;

                retStatus = true;
            }
            catch (Exception) { }

            return retStatus;
        }

        /// <summary>
        /// This method serializes this message to XML.
        /// </summary>
        /// <returns>XML in a byte array</returns>
        public override byte[] GetXml()
        {
            byte[] xmlData = null;
            XmlDocument doc = null;
            XmlNode root = null;
            try
            {
                // The header comes from the base first. The elements below are then added under
                // the same root.
                this.CreateInitialXml(ref doc, ref root); // this will set the Command Id, StatusResultId

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_REASON, ClearStethErrorEnum2Str(_reason));
                AddXmlElementLevel2(ref doc, ref root, X_ERROR1, _strError1);
                AddXmlElementLevel2(ref doc, ref root, X_ERROR2, _strError2);
                AddXmlElementLevel2(ref doc, ref root, X_SOURCE, ClearStethErrorSource2Str(_Source));
                AddXmlElementLevel2(ref doc, ref root, X_TRANSLATIONID1, _strTranslationId1);
                AddXmlElementLevel2(ref doc, ref root, X_TRANSLATIONID2, _strTranslationId2);

                // Any exception while building or converting gives null rather than a partial
                // document.
                xmlData = XmlDocument2ByteArray(doc);

            }
            catch
            {
                xmlData = null;
            }

            return xmlData;
        }

        /// <summary>
        /// this is an internal method to initialize this object from a XML message
        /// </summary>
        /// <param name="abstracts">the incoming XML element container</param>
        /// <param name="cmd">the command as found</param>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // A message carrying another command id is not read. It is reset to Unknown
                // endpoints with a Fail status instead.
                if (this.CommandId == CapSureRemoteCmd.ClearStethErrorNotifCmd)
                {
                    // this is not a real command we issued, so don't save that value
                    int statusNum = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)statusNum;
                    // A missing or non-numeric reason only falls back to NoError. The rest of the
                    // message is still read.
                    try
                    {
                        this._reason = (ClearStethErrorEnum)GetXmlValueInt(abstracts, X_REASON);
                    }
                    catch
                    {
                        this._reason = ClearStethErrorEnum.NoError; 
                    }
                    this._strError1 = GetXmlValueString(abstracts, X_ERROR1);
                    this._strError2 = GetXmlValueString(abstracts, X_ERROR2);
                    string strSource = GetXmlValueString(abstracts, X_SOURCE);
                    // The source is accepted either by name or by number. A name that does not
                    // match, or a number that is not a defined ErrorSource value, becomes Unknown.
                    // For example, "Sender" and "1" both give Sender only if Sender is 1.
                    switch (strSource)
                    {
                        case "Unknown":
                            this._Source = ErrorSource.Unknown;
                            break;
                        case "Sender":
                            this._Source = ErrorSource.Sender;
                            break;
                        case "Receiver":
                            this._Source = ErrorSource.Receiver;
                            break;
                        default:
                            int sourceNum;
                            if (int.TryParse(strSource, out sourceNum) && Enum.IsDefined(typeof(ErrorSource), sourceNum))
                                this._Source = (ErrorSource)sourceNum;
                            else
                                this._Source = ErrorSource.Unknown;
                            break;
                    }
                    this._strTranslationId1 = GetXmlValueString(abstracts, X_TRANSLATIONID1);
                    this._strTranslationId2 = GetXmlValueString(abstracts, X_TRANSLATIONID2);
                }
                else
                {
                    // A mismatched command id gives the same reset as a parse failure, so callers
                    // see Fail either way.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }


            }
            catch
            {
                // A failure anywhere in the read, for example a missing status, resets the
                // message. Fields already read may be overwritten by that reset only as far as the
                // base Init does.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

    }
}
