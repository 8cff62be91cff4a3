/*
 * Defines a request with no payload that asks for the Windows user. It is written as an empty JSON
 * object, or as XML that holds only the command id and status. Init sets the endpoints and a
 * NoStatus result. The XML reader accepts only E3GetWindowsUserReqCmd and otherwise resets to
 * Unknown endpoints with a Fail status.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class E3GetWindowsUserReq : BaseMessage<E3GetWindowsUserReq>
    {
        public E3GetWindowsUserReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.E3GetWindowsUserReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            // NoStatus marks the message as a request with no outcome yet, and GetXml writes this
            // value into the status element.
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
            // Only the base fields make up this message, so its JSON body is an empty object.
            return "{}";
        }

        // deserialise from JSON
        public override bool InitFromJSON(object json_o)
        {
            // Whatever the base call sets is all this message takes from the JSON.
            base.InitFromJSON(json_o);

            bool retVal = false;
            try
            {
                // Nothing in this block can throw, so the method returns true whenever the base
                // call returns; the base call's own result is not used.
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
                // A failure while building the XML gives null, so callers must check for null
                // before sending.
                xmlbuff = null;
            }

            return xmlbuff;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.E3GetWindowsUserReqCmd)
                {
                    // The status is still read from the XML, so a received request keeps whatever
                    // status the sender wrote, not only NoStatus.
                    int stateInt = GetXmlValueInt(abstracts, X_STATUS);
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
