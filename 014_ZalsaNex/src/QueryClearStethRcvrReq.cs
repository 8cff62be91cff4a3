/*
 * Represents a request for the ClearStethRcvr value that carries nothing beyond the command id and
 * status. Init sets the endpoints, GetXml writes just the two header elements, InitfromXmlInternal
 * reads the status back, and the JSON form is an empty object.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class QueryClearStethRcvrReq : BaseMessage<QueryClearStethRcvrReq>
    {
        public QueryClearStethRcvrReq()
        {
            CommandId = CapSureRemoteCmd.QueryClearStethRcvrReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        /// <summary>
        /// A request always goes out with NoStatus, and only the endpoints vary.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public string GetJSON()
        {
            return "{}";
        }
        /// <summary>
        /// With no fields of its own to read, the try block cannot fail. The method therefore
        /// returns true whenever the base call returns without throwing, and the base result is not
        /// consulted.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool b = false;
            try
            {
                b = true;
            }
            catch (Exception)
            {
            }
            return b;
        }
        public override byte[] GetXml()
        {
            byte[] b = null;
            XmlDocument doc = null;
            XmlNode root = null;
            // Any exception during building yields null instead of bytes.
            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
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
                // A mismatched command id stays stored in CommandId while the fallback Init marks
                // the message with Unknown endpoints and Fail. The status is read as an integer
                // and cast without a range check, so an undefined number passes through as is.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.QueryClearStethRcvrReqCmd)
                {
                    int statusResultId_int = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId_int;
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
