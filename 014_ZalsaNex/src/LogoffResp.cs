/*
 * Represents the reply to a logoff request, whose only payload is the result status, converted to
 * JSON, XML bytes and the base transport stream. The sender sets the outcome through Init, and the
 * receiver restores it from JSON or XML. XML belonging to another command, or any error while
 * reading it, resets the message to Unknown endpoints and the Fail result.
 */
using System;
using System.Xml;
using ZalsaNex.Utilities;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class LogoffResp : BaseMessage<LogoffResp>
    {
        public LogoffResp()
        {
            //   Base mesage
            CommandId = CapSureRemoteCmd.LogoffRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The caller supplies the outcome here, so the status is not reset to NoStatus as in
            // the request.
            StatusResultId = statusResultId;
        }

        public override byte[] GetTransportByteStream()
        { return GetByteStream(this); }

        public string GetJSON()
        {
            return
                "{" +
                    "\"Result\"" + ":" + (int)StatusResultId +
                "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool retVal = false;
            try
            {
                // A missing Result member throws, is caught, and the method returns false with
                // StatusResultId unchanged.
                StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
                retVal = true;
            }
            catch (Exception) { }
            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] retXml = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                // Only the command id and status are written, because this reply has no other
                // fields.
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                retXml = XmlDocument2ByteArray(doc);
            }
            catch
            { retXml = null; }
            return retXml;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is assigned before the check, and only a LogoffRespCmd payload has its
                // status read.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.LogoffRespCmd)
                {
                    int result = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)result;
                }
                else
                { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
            }
            catch
            { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
        }
    }
}
