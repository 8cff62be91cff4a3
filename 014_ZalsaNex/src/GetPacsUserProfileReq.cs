/*
 * Request message with no payload: only the command id and status travel, as XML, as a transport
 * byte stream or as an empty JSON object. Init sets the endpoints and clears the status. Reading
 * JSON always succeeds unless the base call throws. Reading XML restores the status, and a
 * mismatched command or a parse error yields Fail with Unknown endpoints.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [System.Serializable()]
    public class GetPacsUserProfileReq : BaseMessage<GetPacsUserProfileReq>
    {
        ///////////////////////////
        //// CONSTRUCTOR
        ///////////////////////////

        public GetPacsUserProfileReq()
        {
            CommandId = CapSureRemoteCmd.GetPacsUserProfileReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // No result exists for a request, so the status starts as NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        
        public string GetJSON()
        {
            // With no fields, the JSON form is a fixed empty object.
            return @"{}";
        }

        /// <summary>
        /// Nothing here reads from json_o, and the try block cannot throw, so the result is true
        /// unless the base call throws. The base return value is discarded.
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
                // The incoming id is recorded before the check, so a mismatched command keeps its
                // own id alongside the Fail status set below.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetPacsUserProfileReqCmd)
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
                // Any exception while reading the status ends here with Fail and Unknown
                // endpoints, rather than propagating.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
