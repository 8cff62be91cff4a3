/*
 * Requests the carousel items with no payload, so only the command id and status travel. The
 * request becomes a transport byte stream, an empty JSON object, or XML with those two elements.
 * InitfromXmlInternal restores the status from XML only when the command id matches.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ZalsaNex
{
    [Serializable]
    public class GetCarouselItemsReq : BaseMessage<GetCarouselItemsReq>
    {
        /// <summary>
        /// The status is not set here; Init sets it to NoStatus.
        /// </summary>
        public GetCarouselItemsReq()
        {
            CommandId = CapSureRemoteCmd.GetCarouselItemsReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = (CapSureRemoteCmdResult)CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // There are no fields, so the result is always the empty object.
            string j = "{}";
            return j;
        }

        public override Boolean InitFromJSON(Object json_o)
        {
            // This call is outside the try, so a base exception reaches the caller. Since nothing
            // is read from json_o, the method returns true whenever this call returns.
            base.InitFromJSON(json_o);

            Boolean ret_val = false;

            try
            {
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

                // add xml elements 
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_STATUS, StatusResultId2Str());

                // get a byte array from the XMLDocument data
                xml_data = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception while building gives null, never a partial byte array.
                xml_data = null;
            }

            return xml_data;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.GetCarouselItemsReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    // The cast keeps any status number, even one with no enum member.
                    this.StatusResultId = (CapSureRemoteCmdResult)(status);
                }
                else
                {
                    // For any other command id, the three-argument Init overload, not this class's
                    // two-argument one, sets Unknown endpoints and a Fail status.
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
