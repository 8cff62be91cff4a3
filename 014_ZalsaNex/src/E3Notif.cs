/*
 * Defines a notification with no payload under E3NotifCmd, whose meaning comes only from its
 * command id and endpoints. Its JSON output is an empty object, and reading JSON changes nothing
 * beyond what the base call sets. The XML form carries the command id and status. Init sets a
 * NoStatus result, and the XML reader resets to Unknown endpoints with Fail on a different command
 * or an exception.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3Notif : BaseMessage<E3Notif>
    {
        public E3Notif()
        {
            CommandId = CapSureRemoteCmd.E3NotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            // A notification has no result, so NoStatus is stored and later written as the XML
            // status.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        // serialise the object into a byte array for transport
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        // serialise to JSON
        public string GetJSON()
        {
            // The message has no fields of its own, so its JSON is an empty object.
            return "{}";
        }

        // deserialise from JSON
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool retVal = false;
            try
            {
                // Nothing in this block can fail, so true is returned whenever the base call
                // returns without throwing.
                retVal = true;
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] xmlbuff = null;
            System.Xml.XmlDocument doc = null;
            System.Xml.XmlNode root = null;
            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());

                xmlbuff = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // A failure gives null instead of a partly built buffer.
                xmlbuff = null;
            }

            return xmlbuff;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if(CommandId== CapSureRemoteCmd.E3NotifCmd)
                {
                    int stateInt = GetXmlValueInt(abstracts, X_STATUS);
                    // The cast keeps any integer the sender wrote, even one with no named
                    // CapSureRemoteCmdResult member.
                    StatusResultId = (CapSureRemoteCmdResult)stateInt;
                }
                else
                {
                    // unknown
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // unknown
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

    }
}
