/*
 * Builds and reads a request that has no fields beyond the command id and status. Its JSON form is
 * always an empty object, and JSON decoding succeeds once the base decode has run. XML writes the
 * command id and status. XML decoding reads the status back only when the incoming command id
 * matches; otherwise, or on an exception, it falls back to base Init with Fail.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetInstitutionsReq : BaseMessage<GetInstitutionsReq>
    {
        public GetInstitutionsReq()
        {
            // InitfromXmlInternal checks the incoming id against this value before accepting a
            // decoded message.
            CommandId = CapSureRemoteCmd.GetInstitutionsReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // The status is reset to NoStatus because the request carries no result of its own.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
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
            // With no payload fields, the JSON is always an empty object.
            return "{}";
        }

        /// <summary>
        /// Decode the message from a parsed JSON object
        /// </summary>
        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);
            bool success = false;
            try
            {
                // There is nothing to read, so this returns true for any input once the base
                // decode has returned.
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

                // Only the command id and status elements are written.
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());

                bytes = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bytes = null;
            }
            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.GetInstitutionsReqCmd)
                {
                    // The status is the only value read from the XML.
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                }
                else
                {
                    // A different command id marks the message as Fail with Unknown endpoints.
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
