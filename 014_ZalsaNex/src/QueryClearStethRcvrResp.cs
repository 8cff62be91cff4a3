/*
 * Carries the answer to the receiver query: a status plus one ClearStethRcvrEnum value. That value
 * travels as a decimal string in its own XML element and is parsed back as an integer, then cast
 * to the enum. Both sides therefore agree only on the numbers, not on member names. Byte transport
 * goes through the base GetByteStream.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class QueryClearStethRcvrResp : BaseMessage<QueryClearStethRcvrResp>
    {
        public ClearStethRcvrEnum _csRcvr;
        public QueryClearStethRcvrResp()
        {
            CommandId = CapSureRemoteCmd.QueryClearStethRcvrRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Unknown is the default until Init or XML parsing assigns a receiver.
            _csRcvr = ClearStethRcvrEnum.Unknown;
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, ClearStethRcvrEnum csRcvr)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _csRcvr = csRcvr;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        private string ClearStethRcvrEnum2Str(ClearStethRcvrEnum csRcvr)
        {
            // For a member whose underlying value is 2 this yields "2", which InitfromXmlInternal
            // turns back into the enum through GetXmlValueInt.
            int csRcvrAsInt = (int)csRcvr;
            return csRcvrAsInt.ToString();// xml has trouble with enums. Makes backword compatibility friendlier
        }
        public override byte[] GetXml()
        {
            byte[] b = null;
            XmlDocument doc = null;
            XmlNode root = null;
            // Returns null rather than throwing if any step of building the document fails.
            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_CSRCVR, ClearStethRcvrEnum2Str(_csRcvr));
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
                // Fields are read only when the stored command is this response. On any other
                // command, or on a parse exception, Init is called with Unknown endpoints and
                // Fail.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.QueryClearStethRcvrRespCmd)
                {
                    int statusResultId_int = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId_int;
                    // The cast accepts any integer, including ones that no enum member defines.
                    _csRcvr = (ClearStethRcvrEnum)GetXmlValueInt(abstracts, X_CSRCVR);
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
