/*
 * Payload-free notification marked by its reconnecting command id and a status result. Init sets
 * the endpoints and resets the status to NoStatus. The message can then be sent as the base binary
 * stream, an empty JSON object, or XML holding the command id and status. InitfromXmlInternal
 * restores the status only for this command, and InitFromJSON has no fields of its own to read.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ECReconnectingNotif : BaseMessage<ECReconnectingNotif>
    {
        public ECReconnectingNotif()
        {
            CommandId           = CapSureRemoteCmd.ECReconnectingNotifCmd;
            SourceEndpoint      = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        // message request procedure
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint      = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Clearing to NoStatus drops any result left from a previous use of the same instance.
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
           // The object is empty because this class adds no serialized fields.
           return "{" + "}";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base parse runs first. The try body cannot throw, so the result is true unless
            // that base call throws.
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
                // The document gets just two elements, and a failure anywhere while building
                // returns null.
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
                // Any command other than the reconnecting notification, or a throw while reading
                // the status, ends in Init with Fail. The integer read is cast to the enum with no
                // range check.
                if (CommandId == CapSureRemoteCmd.ECReconnectingNotifCmd)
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
