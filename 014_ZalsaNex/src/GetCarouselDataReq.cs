/*
 * Requests carousel data for one integer uid, which starts at -1 and is set by Init. The request
 * travels as a transport byte stream, as JSON holding only uid, or as XML with the command id,
 * status and uid under the identifier tag. InitFromJSON and InitfromXmlInternal each read uid back
 * from their form.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ZalsaNex
{
    [Serializable]
    public class GetCarouselDataReq : BaseMessage<GetCarouselDataReq>
    {
        /// <summary>
        /// Stays -1 until Init or one of the readers sets it.
        /// </summary>
        public int uid;

        public GetCarouselDataReq()
        {
            CommandId = CapSureRemoteCmd.GetCarouselDataReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            uid = -1;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int _uid)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            uid = _uid;
            // Every call to Init resets the status to NoStatus.
            StatusResultId = (CapSureRemoteCmdResult)CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Only uid is written, with no status; for example, uid 12 gives {"uid":12}.
            return "{\"uid\":" + this.uid + "}";
        }

        public override Boolean InitFromJSON(Object json_o)
        {
            // This call is outside the try, so a base exception is not turned into false.
            base.InitFromJSON(json_o);

            Boolean ret_val = false;

            try
            {
                // The dynamic read throws when json_o has no uid or its value will not convert to
                // int. The catch then makes the method return false, and uid keeps its earlier
                // value.
                this.uid = (int)((dynamic)json_o).uid;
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
                // add xml elements
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_IDENTIFIER, uid);

                // get a byte array from the XMLDocument data
                xml_data = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any exception while building the document returns null instead of a partial
                // document.
                xml_data = null;
            }

            return xml_data;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.GetCarouselDataReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    this.StatusResultId = (CapSureRemoteCmdResult)(status);
                    // Read from the same identifier tag that GetXml writes it to.
                    this.uid = GetXmlValueInt(abstracts, X_IDENTIFIER);
                }
                else
                {
                    // For any other command id, base.Init is called explicitly to set Unknown
                    // endpoints and a Fail status.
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
