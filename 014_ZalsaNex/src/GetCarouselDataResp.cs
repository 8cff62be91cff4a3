/*
 * Answers a carousel data request with the requested uid, a 64-bit file size and a status chosen
 * by the caller of Init. GetJSON and InitFromJSON use the keys Result, uid and fileSize. GetXml
 * writes status, identifier and length elements, and InitfromXmlInternal reads them back from the
 * same tags.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ZalsaNex
{
    [Serializable]
    public class GetCarouselDataResp : BaseMessage<GetCarouselDataResp>
    {
        public int uid;
        /// <summary>
        /// Zero until set; it is held as a long, so sizes beyond the int range still fit.
        /// </summary>
        public long fileSize;

        public GetCarouselDataResp()
        {
            CommandId = CapSureRemoteCmd.GetCarouselDataRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            uid = -1;
            fileSize = 0;
        }

        /// <summary>
        /// Unlike the request's Init, this one takes the status from the caller instead of
        /// resetting it to NoStatus.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult status, int _uid, long _fileSize)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            uid = _uid;
            fileSize = _fileSize;
            StatusResultId = status;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            var int_status = ((int)this.StatusResultId);
            // The status is written as its integer; for example, uid 12 with fileSize 2048 gives
            // {"Result":n,"uid":12,"fileSize":2048}.
            string j = "{\"Result\":" + int_status + ",\"uid\":" + uid + ",\"fileSize\":" + fileSize + "}";
            return j;
        }

        public override Boolean InitFromJSON(Object json_o)
        {
            // Called outside the try, so its exceptions are not caught here.
            base.InitFromJSON(json_o);

            Boolean ret_val = false;

            try
            {
                // The three reads run in order. If uid or fileSize fails, the fields already read
                // keep their new values while the method returns false.
                this.StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
                this.uid = (int)((dynamic)json_o).uid;
                this.fileSize = (long)((dynamic)json_o).fileSize;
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
                // Written from the long value and read back with GetXmlValueLong, not with the int
                // reader used for uid.
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_LENGTH, fileSize);

                // get a byte array from the XMLDocument data
                xml_data = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure gives null rather than part of a document.
                xml_data = null;
            }

            return xml_data;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.GetCarouselDataRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    // Fields are read only when the command id is the data response, and the cast
                    // keeps a status number even when no enum member matches it.
                    this.StatusResultId = (CapSureRemoteCmdResult)(status);
                    this.uid = GetXmlValueInt(abstracts, X_IDENTIFIER);
                    this.fileSize = GetXmlValueLong(abstracts, X_LENGTH);
                }
                else
                {
                    // For any other command id, the three-argument Init overload, not this class's
                    // five-argument one, sets Unknown endpoints and a Fail status.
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
