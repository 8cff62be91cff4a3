/*
 * Carries an isIOS flag and a token string for the DisableTimeoutReqCmd command, beside the
 * inherited command id, endpoints and status. The JSON form holds only the two fields. The XML
 * form adds the command id and the status, and InitfromXmlInternal reads all of these back by the
 * same element names. An instance starts as false with an empty token and is then filled by Init,
 * InitFromJSON or the XML parse.
 */
using System;
using System.Xml.Linq;
using System.Xml;


namespace ZalsaNex
{
    [Serializable]
    public class DisableTimeoutReq : BaseMessage<DisableTimeoutReq>
    {

        /// <summary>
        /// Both fields are also reset to these same defaults in the constructor.
        /// </summary>
        public bool isIOS = false;
        public string iOSToken = "";

        //simple constructor. call specific initform or initfromxml methods later on
        public DisableTimeoutReq() : base()
        {
            CommandId = CapSureRemoteCmd.DisableTimeoutReqCmd;

            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            isIOS = false;
            iOSToken = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool _isIOS, string _token)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            // Init for a request always sets NoStatus, so the status element written by GetXml
            // carries that value.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;

            isIOS = _isIOS;
            iOSToken = _token;
        }

        //returns the entire packet serialized (since no prefixer is there as of now). 
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // bool.ToString yields True or False, so ToLower produces the JSON literals. With
            // isIOS set and token t1, the output is {"isIOS":true,"iOSToken":"t1"}.
            var strexactbeat = "{\"isIOS\":" + isIOS.ToString().ToLower() + ",\"iOSToken\":\"" + iOSToken + "\"}";

            return strexactbeat;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ok = false;
            try
            {
                // The bool cast needs a value the dynamic binder can convert. If reading the token
                // then fails, false is returned with isIOS already updated.
                isIOS = (bool)json_o.isIOS;
                iOSToken = (string)json_o.iOSToken;

                ok = true;
            }
            catch (Exception)
            {
                ok = false;
            }

            return ok;
        }

        private string AutoLogoffReason2Str(AutoLogoffReasonEnum reason)
        {
            return ((int)reason).ToString();
        }

        public override byte[] GetXml()
        {
            byte[] rawRelease = null;
            XmlDocument XmlBinary = null;
            XmlNode dataxmlbody = null;

            try
            {
                CreateInitialXml(ref XmlBinary, ref dataxmlbody);
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_COMMAND_ID, (CommandId2Str()));
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_STATUS, (StatusResultId2Str()));
                // The flag is passed as a bool, and GetXmlValueBool reads it back from the same
                // X_ISIOS element.
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_ISIOS, isIOS);
                AddXmlElementLevel2(ref XmlBinary, ref dataxmlbody, X_IOSTOKEN, iOSToken);

                //Create release data
                rawRelease = XmlDocument2ByteArray(XmlBinary);

            }
            catch
            {
                rawRelease = null;
            }

            return rawRelease;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.DisableTimeoutReqCmd)
                {
                    int iresult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iresult;
                    // The fields are read in order after the status, so a throw here reaches the
                    // catch with the earlier fields already assigned.
                    isIOS = GetXmlValueBool(abstracts, X_ISIOS);
                    iOSToken = GetXmlValueString(abstracts, X_IOSTOKEN);

                }
                else
                {
                    // Calls the inherited Init, not the four-argument overload declared here,
                    // passing Fail and Unknown endpoints. CommandId stays at the mismatched value.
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
