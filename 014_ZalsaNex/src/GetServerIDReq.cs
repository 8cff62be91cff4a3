/*
 * Request carrying one identifier string, id, and no status of its own. It can be sent as XML with
 * command id, status and identifier elements, or as a one-field JSON object. It can be rebuilt
 * from either form, and both decoders overwrite id.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class GetServerIDReq : BaseMessage<GetServerIDReq>
    {
        /// <summary>
        /// Starts empty so GetJSON and GetXml have a string to write even before Init.
        /// </summary>
        public string id = "";

        public GetServerIDReq()
        {
            CommandId = CapSureRemoteCmd.GetServerIDReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            id = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String _id)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            id = _id;

            // Requests built through Init carry NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Example: id "abc" gives {"id":"abc"}; id is inserted into the string exactly as
            // stored.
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
                id = json_o.id;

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
                // The identifier follows the status element; InitfromXmlInternal reads it back
                // under the same element name.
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

                // Status and id are decoded only for this request's command id; anything else, or
                // any exception, resets to unknown endpoints with Fail.
                if (CommandId == CapSureRemoteCmd.GetServerIDReqCmd)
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
