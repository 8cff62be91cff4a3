/*
 * Carries the reply to a telemedicine ECG start request: a result status plus a PDF held as a
 * Base64 string, with conversions to and from JSON and XML. The constructor fixes the response
 * command id and an empty PDF string, and Init sets the endpoints, status and data together. The
 * JSON form writes the status as the unquoted integer key Result, which InitFromJSON casts back to
 * the enum. The XML form places the PDF text in the X_BYTES element. Readers catch exceptions and
 * signal failure instead of throwing.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class StartTelemedECGResp : BaseMessage<StartTelemedECGResp>
    {
        /// <summary>
        /// Holds the PDF as Base64 text; nothing here decodes it or checks that it is valid Base64,
        /// so it passes through as an opaque string.
        /// </summary>
        public string PDF_Data_Base64;

        public StartTelemedECGResp() : base()
        {
            CommandId = CapSureRemoteCmd.StartTelemedECGRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            PDF_Data_Base64 = "";
        }

        /// <summary>
        /// Unlike the request's Init, this takes the status explicitly, so a failed reply can be
        /// built with an empty or null data string.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult status, string pdfdata_base64)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            PDF_Data_Base64 = pdfdata_base64;
            StatusResultId = status;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int status = (int)StatusResultId;
            // The status integer is written without quotes: a status whose enum value is 0 gives
            // {"Result":0,"PDF_Data_Base64":"..."}. Well-formed Base64 contains no quotes,
            // backslashes or control characters, so JsonEscape copies it unchanged.
            string cmd_start_json_str = "{\"Result\":" + status + ",\"PDF_Data_Base64\":\"" + JsonEscape(PDF_Data_Base64) + "\"}";
            return cmd_start_json_str;
        }

        /// <summary>
        /// Same escaping as in the request: the quote, the backslash and characters below 0x20 are
        /// escaped, and null or empty input gives an empty string.
        /// </summary>
        private static string JsonEscape(string s)
        {
            if (string.IsNullOrEmpty(s))
                return "";

            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    default:
                        if (c < 0x20)
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool ok = false;
            try
            {
                dynamic json = json_o;
                // The dynamic Result value is cast straight to the enum, so a numeric Result such
                // as 1 maps to the member with that value. If this cast or the string read throws,
                // the method returns false, though a status set before the failure stays set.
                StatusResultId = ((CapSureRemoteCmdResult)json.Result);

                PDF_Data_Base64 = ((string)json.PDF_Data_Base64);
                
                ok = true;
            }
            catch (Exception)
            {
            }

            return ok;
        }

        public override byte[] GetXml()
        {
            byte[] b = null;
            XmlDocument doc = null;
            XmlNode root = null;
            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                // The PDF string goes into the X_BYTES element; any exception while building
                // returns null instead of partial bytes.
                AddXmlElementLevel2(ref doc, ref root, X_BYTES, PDF_Data_Base64);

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
                CommandId = cmd;

                // Only the response command id leads to field reads, and the status integer is
                // cast without range checking. Any other command, or any exception, falls back to
                // the three-argument Init with a Fail status.
                if (CommandId == CapSureRemoteCmd.StartTelemedECGRespCmd)
                {
                    int v = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)v;

                    PDF_Data_Base64 = GetXmlValueString(abstracts, X_BYTES);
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
