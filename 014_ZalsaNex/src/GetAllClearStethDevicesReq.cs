/*
 * Request message with no payload, with an XML form through GetXml and InitfromXmlInternal and a
 * JSON form through GetJSON and InitFromJSON. The XML form carries the command id and status. The
 * JSON text is an empty object, and the JSON reader adds nothing beyond the base call.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    public class GetAllClearStethDevicesReq : BaseMessage<GetAllClearStethDevicesReq>
    {
        public GetAllClearStethDevicesReq() : base()
        {
            CommandId = CapSureRemoteCmd.GetAllClearStethDevicesReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }
        /// <summary>
        /// Sets both endpoints and resets the status to NoStatus before serialization.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        /// <summary>
        /// Returns the empty JSON object, with no command id, status or endpoints in it.
        /// </summary>
        public string GetJSON()
        {
            return "{}";
        }
        /// <summary>
        /// Runs the base initialisation on the object, then returns true regardless of what the
        /// base call returns; the try holds only the assignment, so the method returns true
        /// whenever the base call completes without throwing.
        /// </summary>
        public override Boolean InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            Boolean ret = false;
            try
            {
                ret = true;
            }
            catch (Exception)
            { }
            return ret;
        }
        public override byte[] GetXml()
        {
            byte[] XmlByteArray = null;
            XmlDocument doc = null;
            XmlNode root = null;

            // Any exception while building or converting the document makes GetXml return null.
            try
            {
                CreateInitialXml(ref doc, ref root);

                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());

                XmlByteArray = XmlDocument2ByteArray(doc);
            }
            catch
            {
                XmlByteArray = null;
            }
            return XmlByteArray;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // The status is read only for the request command id; any other id, or an
                // exception during the read, sets status Fail and Unknown endpoints through the
                // base three-argument Init.
                if (CommandId == CapSureRemoteCmd.GetAllClearStethDevicesReqCmd)
                {
                    Int32 status = base.GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
