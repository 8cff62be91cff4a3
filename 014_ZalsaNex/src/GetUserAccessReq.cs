/*
 * Carries a request for a user's access data, identified by a decimal user key, in both JSON and
 * XML form. The sender calls Init with the endpoints and the key, then serializes with GetJSON,
 * GetXml or GetTransportByteStream. The receiver restores the key through InitFromJSON or, via the
 * base class, InitfromXmlInternal. JSON uses the name userPk while XML uses the user element, so
 * each format must be read back with its own reader.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ZalsaNex
{
    [Serializable]
    public class GetUserAccessReq : BaseMessage<GetUserAccessReq>
    {
        public GetUserAccessReq()
        {
            CommandId = CapSureRemoteCmd.GetUserAccessReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Until Init runs the key is 0, and that is the value GetJSON and GetXml would send.
            userPk = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal userpk)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            userPk = userpk;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public decimal userPk;


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Builds the JSON by string concatenation using the decimal's default text form, so a key
        /// of 42 gives {"userPk":42}. The key name has to match the member InitFromJSON reads.
        /// </summary>
        public string GetJSON()
        {
            return "{\"userPk\":" + userPk + "}";
        }

        /// <summary>
        /// The base call's result is ignored. True comes back only when userPk can be read and cast
        /// to decimal; on any exception the old key stays and false is returned.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool rs = false;
            try
            {
                dynamic o = json_o;
                userPk = (decimal)o.userPk;
                rs = true;
            }
            catch (Exception)
            {
            }
            return rs;
        }
        public override byte[] GetXml()
        {
            byte[] myByteStream = null;
            XmlDocument doc = null;
            XmlNode envelopeNode = null;
            try
            {
                CreateInitialXml(ref doc, ref envelopeNode);

                AddXmlElementLevel2(ref doc, ref envelopeNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_STATUS, StatusResultId2Str());
                // Sent as a string and read back with GetXmlValueDecimal under the same element
                // name.
                AddXmlElementLevel2(ref doc, ref envelopeNode, X_USER, userPk.ToString());

                myByteStream = XmlDocument2ByteArray(doc);
            }
            catch
            {
                myByteStream = null;
            }
            return myByteStream;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only this request's command fills the status and key; any other command takes
                // the fallback below.
                if (CommandId == CapSureRemoteCmd.GetUserAccessReqCmd)
                {
                    var resultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultId;
                    // If the user element is missing or not a decimal, the status set just above
                    // stays in place when the catch runs.
                    userPk = GetXmlValueDecimal(abstracts, X_USER);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any read error ends here. It calls the base Init with Unknown endpoints and the
                // Fail result.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
