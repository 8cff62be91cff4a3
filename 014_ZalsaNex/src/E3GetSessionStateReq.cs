/*
 * Requests the state of a session and carries no payload beyond the endpoints, command id and
 * status kept by the base class. The constructor sets the command id, Init fills the endpoints,
 * and the object is then serialized to JSON, XML or the transport byte stream, or rebuilt from
 * JSON or XML.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3GetSessionStateReq : BaseMessage<E3GetSessionStateReq>
    {
        public E3GetSessionStateReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.E3GetSessionStateReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // A request carries no result, so each Init call resets the status to NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Empty object because the request has no fields of its own; endpoints, command id and
            // status are not included.
            string jsOut = "{}";
            return jsOut;
        }

        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);

            bool retvalue = false;

            try
            {
                // Nothing inside the try can throw, so once base.InitFromJSON returns, this method
                // always returns true.
                retvalue = true;
            }
            catch (Exception)
            {
            }
            return retvalue;

        }

        public override byte[] GetXml()
        {
            byte[] UserByteStream = null;

            XmlDocument XmlDoc = null;
            XmlNode Root = null;

            try
            {
                CreateInitialXml(ref XmlDoc, ref Root);
                // Only the command id and status are written, and these are the only elements
                // InitfromXmlInternal reads back.
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref XmlDoc, ref Root, X_STATUS, StatusResultId2Str());
                UserByteStream = XmlDocument2ByteArray(XmlDoc);
            }
            catch
            {
                UserByteStream = null;
            }
            return UserByteStream;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // A mismatched command id or any read error resets the message to Fail with
                // unknown endpoints through the three-argument Init.
                if (CommandId == CapSureRemoteCmd.E3GetSessionStateReqCmd)
                {
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)temp;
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
