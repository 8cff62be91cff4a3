/*
 * Request message with no payload: it carries only a command id and a status. It can be written as
 * XML, as a transport byte stream or as an empty JSON object. The JSON reader accepts any input.
 * The XML reader restores the status, or falls back to Fail on a mismatched command or a parse
 * error.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [System.Serializable()]
    public class GetLocalizedLangReq : BaseMessage<GetLocalizedLangReq>
    {
        ///////////////////////////
        //// CONSTRUCTOR
        ///////////////////////////

        public GetLocalizedLangReq()
        {
            CommandId = CapSureRemoteCmd.GetLocalizedLangReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // A request carries no outcome yet, so the status is reset to NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        
        public string GetJSON()
        {
            // There are no fields to send, so the JSON body is always an empty object.
            return @"{}";
        }

        /// <summary>
        /// Returns true whenever the base call does not throw, since nothing in the try block can
        /// fail. The base result is ignored.
        /// </summary>
        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }

        ////////////////
        //// XML
        ////////////////
        public override byte[] GetXml()
        {
            byte[] arr = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());

                arr = XmlDocument2ByteArray(doc);
            }
            catch
            {
                arr = null;
            }

            return arr;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The id is kept even when it does not match this request type; the mismatch is
                // then marked by a Fail status.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetLocalizedLangReqCmd)
                {
                    int iStatusResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iStatusResult;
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
