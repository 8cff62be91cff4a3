/*
 * Replies to a carousel items request with only a status besides the command id. Init takes the
 * status from the caller, GetJSON writes it as {"Result":n}, and InitFromJSON reads the same key
 * back. GetXml and InitfromXmlInternal carry the status in the status element.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ZalsaNex
{
    [Serializable]
    public class GetCarouselItemsResp : BaseMessage<GetCarouselItemsResp>
    {
        public GetCarouselItemsResp()
        {
            CommandId = CapSureRemoteCmd.GetCarouselItemsRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// Takes the status directly, so the caller picks the result; the request's Init instead
        /// resets it to NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult status)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = status;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            var int_status = ((int)this.StatusResultId);
            // For example, a status whose integer value is 3 gives {"Result":3}.
            string j = "{\"Result\":" + int_status + "}";
            return j;
        }

        public override Boolean InitFromJSON(Object json_o)
        {
            // This call is not inside the try, so exceptions from the base call propagate.
            base.InitFromJSON(json_o);

            Boolean ret_val = false;

            try
            {
                // A missing Result member, or a value that will not convert to the enum, throws.
                // The catch then makes the method return false, and the status keeps its earlier
                // value.
                this.StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
                ret_val = true;
            }
            catch (Exception)
            {
            }

            return ret_val;
        }

        public override byte[] GetXml()
        {
            byte[] xml_data = null;

            XmlDocument xmlDoc = null;
            XmlNode xmlMsgNode = null;

            try
            {
                // create the first xml element downwards
                CreateInitialXml(ref xmlDoc, ref xmlMsgNode);

                // add xml element 
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_COMMAND_ID, CommandId2Str());
                // add xml element 
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_STATUS, StatusResultId2Str());

                // get a byte array from the XMLDocument data
                xml_data = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception while building the document returns null.
                xml_data = null;
            }

            return xml_data;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.GetCarouselItemsRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    // The status number is cast without a range check.
                    this.StatusResultId = (CapSureRemoteCmdResult)(status);
                }
                else
                {
                    // For any other command id, this class's own three-argument Init sets Unknown
                    // endpoints and a Fail status.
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
