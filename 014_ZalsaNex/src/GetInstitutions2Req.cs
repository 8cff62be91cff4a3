/*
 * Builds and reads a request message that carries one decimal user key, in three encodings: a
 * binary transport stream produced by the base class, a hand-built JSON string, and XML. The
 * constructor fixes the command id and sets both endpoints to Unknown. Init then fills in the
 * endpoints and the user key, and resets the status. XML decoding reads the status and user key
 * back only when the incoming command id matches this request. Any other id, or any exception
 * while reading, falls back to base Init with Fail.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetInstitutions2Req : BaseMessage<GetInstitutions2Req>
    {
        /// <summary>
        /// User key sent with the request; written as "UserPk" in JSON and under X_USER in XML, and
        /// zero until Init or a decode sets it.
        /// </summary>
        public decimal UserPk;

        public GetInstitutions2Req()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // InitfromXmlInternal compares the incoming command id against this value, so it must
            // stay GetInstitutions2ReqCmd.
            CommandId = CapSureRemoteCmd.GetInstitutions2ReqCmd;
            UserPk = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal userPk)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // A request carries no result of its own, so Init resets the status to NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            UserPk = userPk;
        }
        /// <summary>
        /// Encode a structure 
        /// </summary>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            string encoded = "{";
            // The decimal is appended through its string conversion, so for example UserPk 42
            // produces {"UserPk":42}.
            encoded += "\"UserPk\":" + UserPk;
            encoded += "}";
            return encoded;
        }

        /// <summary>
        /// Decode the message from a parsed JSON object
        /// </summary>
        public override bool InitFromJSON(Object json_o)
        {
            // The base decode's return value is ignored, so the result reflects only whether
            // UserPk could be read.
            base.InitFromJSON(json_o);
            bool success = false;
            try
            {
                dynamic json = json_o;
                // The dynamic cast throws if UserPk is absent or not convertible; the catch then
                // leaves success false and UserPk unchanged.
                this.UserPk = (decimal)json.UserPk;
                success = true;
            }
            catch (Exception ex)
            {
            }

            return success;
        }

        public override byte[] GetXml()
        {
            Byte[] bytes = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                // Elements are written in the order command id, status, user key.
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_USER, UserPk.ToString());
                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any failure while building the document returns null rather than a partial
                // array, so callers must check for null.
                bytes = null;
            }
            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetInstitutions2ReqCmd)
                {
                    // The status is assigned before the user key is read, so it is already set if
                    // the X_USER read then throws.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    UserPk = GetXmlValueDecimal(abstracts, X_USER);
                }
                else
                {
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
