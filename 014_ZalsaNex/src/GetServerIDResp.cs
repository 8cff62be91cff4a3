/*
 * Reply carrying one identifier string, id, laid out like the request: XML with command id, status
 * and identifier elements, or a one-field JSON object. Init sets NoStatus, so a reply built
 * through it reports no status rather than Success. Either decoder overwrites id, and the XML
 * decoder also restores the status.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetServerIDResp : BaseMessage<GetServerIDResp>
    {
        public String id;

        public GetServerIDResp()
        {
            CommandId = CapSureRemoteCmd.GetServerIDRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // Empty until Init or a decoder sets it, so serializing a fresh instance writes an
            // empty identifier.
            id = "";
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string _id)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.id = _id;

            // NoStatus here means the XML status element carries no result; only decoding XML can
            // set another value.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public string GetJSON()
        {
            // Example: id "srv1" gives {"id":"srv1"}; only id is written, so the status does not
            // travel in JSON.
            return "{\"id\":\"" + id + "\"}";
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);

            bool ret = false;

            try
            {
                // If reading or converting id throws, the method returns false and id keeps its
                // previous value.
                this.id = json_o.id;

                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                // The identifier is the last element, after command id and status; the decoder
                // looks it up by name, not position.
                AddXmlElementLevel2(ref doc, ref commandNode, X_IDENTIFIER, this.id);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                // Decoding runs only for this reply's command id; any other id, or any exception,
                // resets to unknown endpoints with Fail and leaves id as it was.
                if (CommandId == CapSureRemoteCmd.GetServerIDRespCmd)
                {
                    int status = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)status;

                    this.id = this.GetXmlValueString(abstracts, X_IDENTIFIER);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
