/*
 * Payload-free notification identified only by its reconnected command id and a status. Init sets
 * the endpoints and clears the status to NoStatus. The message then goes out as the binary stream,
 * as an empty JSON object, or as XML with the command id and status. InitfromXmlInternal accepts
 * only this command, and InitFromJSON has nothing of its own to read.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ECReconnectedNotif : BaseMessage<ECReconnectedNotif>
    {
        public ECReconnectedNotif()
        {
            CommandId           = CapSureRemoteCmd.ECReconnectedNotifCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        // message request procedure
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint      = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Resetting to NoStatus keeps an earlier result from being sent again when the
            // instance is reinitialized.
            StatusResultId      = CapSureRemoteCmdResult.NoStatus;
        }

        // Binary **************************************
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // JSON ****************************************
        public string GetJSON()
        {
           // Nothing of this class is serialized, matching an InitFromJSON that reads no fields.
           return "{" + "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // Returns true unless the base call throws, since the try body cannot fail.
            base.InitFromJSON(json_o);
            bool    result  = false;

            try
            {
                result = true;
            }
            catch (Exception e)
            {
            }
            return result;
        }

        // XML *************************
        public override byte[] GetXml()
        {
            byte[] retVal = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                // Only the command id and status elements are added. Any exception yields null.
                CreateInitialXml(ref doc, ref commandNode);
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                retVal = XmlDocument2ByteArray(doc);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        // **********************************
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // A different command id, or a throw while reading the status, falls back to Init
                // with Fail. The status integer is cast to the enum unchecked.
                if (CommandId == CapSureRemoteCmd.ECReconnectedNotifCmd)
                {
                    int temp = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId  = (CapSureRemoteCmdResult)temp;
                }
                else
                {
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
