/*
 * Defines the response to a text-message request, whose only payload is the result status. It has
 * no Init of its own, so the status is set by a JSON decode, an XML decode or inherited members.
 * GetJSON and InitFromJSON move the status as a numeric Result field. GetXml writes the command id
 * and status, and InitfromXmlInternal reads the status back only for a matching command; in every
 * other case the message is reset to Fail.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class SendSMSResp : BaseMessage<SendSMSResp>
    {
        public SendSMSResp()
            : base()
        {
            this.CommandId = CapSureRemoteCmd.SendSMSRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

       
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        public string GetJSON()
        {
            // The enum is sent as its number, so a status whose value is 1 gives {"Result":1}.
            int _result = (int)this.StatusResultId;
            return "{\"Result\":"+ _result + "}";
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool bStatus = false;
            try
            {
                // A missing or non-numeric Result throws into the catch, leaving the status as it
                // was and returning false.
                this.StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
               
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
                // No body elements follow, because the status is the whole payload.
                AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());
             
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
                if (this.CommandId == CapSureRemoteCmd.SendSMSRespCmd)
                {
                    // The status is read only when the command matches; any other command takes
                    // the reset branch below.
                    int tempint = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)tempint;
                    
                }
                else
                {
                    // This call resolves to an inherited Init, as this class declares none.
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
