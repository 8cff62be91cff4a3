/*
 * Defines a notification with no payload of its own. Its XML carries only the command id and
 * status, and its JSON body is an empty object. JSON parsing succeeds whenever the base method
 * returns. XML parsing reads only the status, and only when the command matches.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable()]
    public class AudiologyStatusNotif : BaseMessage<AudiologyStatusNotif>
    {


        public AudiologyStatusNotif()
        {
            CommandId = CapSureRemoteCmd.AudiologyStatusNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        public string GetJSON()
        {
            // There are no fields to send, so the body is an empty JSON object.
            return ("{}");
        }


        public override bool InitFromJSON(object json_o)
        {
            // Nothing inside the try can throw, so the method returns true whenever this base call
            // returns, and the base result is not checked.
            base.InitFromJSON(json_o);
            bool bRetVal = false;
            try
            {
                bRetVal = true;
            }
            catch (Exception ex)
            {
                ;
            }
            return (bRetVal);
        }


        public override byte[] GetXml()
        {
            byte[] pArry = null;
            //
            XmlDocument xmlDoc = null;
            XmlNode root = null;
            //
            try
            {
                CreateInitialXml(ref xmlDoc, ref root);
                AddXmlElementLevel2(ref xmlDoc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref root, X_STATUS, StatusResultId2Str());
                pArry = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                pArry = null;
            }
            return (pArry);
        }


        override protected void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only the status is read. Any other command id, or a failing status read, leaves
                // the message in the Fail state.
                if (CommandId == CapSureRemoteCmd.AudiologyStatusNotifCmd)
                {
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)temp;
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
