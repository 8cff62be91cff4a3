/*
 * Defines the request to send a text message to the user identified by a decimal key. Init sets
 * the endpoints, key and text and clears the status to NoStatus. The JSON form percent-encodes the
 * text with Uri.EscapeDataString, and InitFromJSON undoes that encoding. The XML form writes the
 * text as is, after the command id and status. Decoding an XML message with another command id, or
 * one that throws, falls back to Unknown endpoints with a Fail status.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class SendSMSReq : BaseMessage<SendSMSReq>
    {
        /// <summary>
        /// Starts at -1 until Init or a decoder supplies a real key.
        /// </summary>
        public decimal UserPk;
        public string Message;
        
        public SendSMSReq()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.SendSMSReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.UserPk = -1;
            this.Message = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal userpk, string msg)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.UserPk = userpk;
            this.Message = msg;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public string GetJSON()
        {
            // A key of 42 with the text "hi there" gives {"UserPk":42,"Message":"hi%20there"}; a
            // null text is sent as "".
            return "{\"UserPk\":" + UserPk.ToString() + ",\"Message\":\"" + Uri.EscapeDataString(this.Message ?? "") +"\"}";
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool bStatus = false;
            try
            {
                // If UserPk is missing or not convertible, the exception skips the Message
                // assignment as well, and the method returns false.
                this.UserPk = (decimal)((dynamic)json_o).UserPk;

                // The ?? applies after the cast, so a null Message becomes "" before unescaping;
                // "hi%20there" comes back as "hi there".
                this.Message = Uri.UnescapeDataString((string)((dynamic)json_o).Message ?? "");
                bStatus = true;
            }
            catch (Exception)
            {
            }
            return bStatus;
        }
        
       
        public override byte[] GetXml()
        {
            byte[] streamBytes;
            XmlDocument xmlDoc = null;
            XmlNode xmlRoot = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlRoot);
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());
                
                // In the XML form the key and the text are written without percent-encoding; that
                // encoding exists only in the JSON form.
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_USERPK, UserPk);
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_MESSAGE, Message);
                
                streamBytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch (Exception )
            {
                streamBytes = null;
            }
            return streamBytes;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                if(this.CommandId == CapSureRemoteCmd.SendSMSReqCmd)
                {
                    int tempint = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)tempint;
                    // The key is read as decimal, matching the field type, so no int truncation
                    // happens.
                    this.UserPk = GetXmlValueDecimal(abstracts, X_USERPK);
                    this.Message = GetXmlValueString(abstracts, X_MESSAGE);
                  
                }
                else
                {
                    // Resolves to an inherited three-argument Init, since this class's own Init
                    // takes four arguments.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch (Exception)
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
        
    }
}
