/*
 * Builds and parses a request that carries only a command id, endpoints and a status. The
 * constructor fixes the command id to CylaroStethsReqCmd, and Init sets the endpoints and marks
 * the status NoStatus. GetXml writes the command id and status elements. InitfromXmlInternal reads
 * the status back only when the command id matches. Its JSON form is the empty object, so
 * InitFromJSON reads no fields of its own.
 */
using System;

using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable()]
    public class CylaroStethsReq : BaseMessage<CylaroStethsReq>
    {
        /// <summary>
        /// Endpoints stay Unknown until Init is called, and StatusResultId is not set here.
        /// </summary>
        public CylaroStethsReq() : base()
        {
            this.CommandId = CapSureRemoteCmd.CylaroStethsReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            // A request has no outcome yet, so Init marks it NoStatus; GetXml still writes this
            // status as an element.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /*
         * {}
         * */
        public string GetJSON()
        {
            string jsonResp = "{}";
            return jsonResp;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base result is ignored, and the try block reads nothing, so this returns true
            // whenever the base call returns without throwing.
            base.InitFromJSON(json_o);

            bool retVal = false;

            try
            {
                retVal = true;
            }
            catch (Exception ex) { }

            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] reqMessagePayload = null;

            XmlDocument xmlDoc = null;
            XmlNode rootXmlNode = null;

            try
            {
                // Any exception while building or converting the document is caught, and the
                // caller gets a null payload instead.
                CreateInitialXml(ref xmlDoc, ref rootXmlNode);

                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_STATUS, StatusResultId2Str());

                reqMessagePayload = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                reqMessagePayload = null;
            }

            return reqMessagePayload;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // A different command id, or any exception while reading, leaves the message with
                // Fail and Unknown endpoints through the three-argument Init.
                if (CommandId == CapSureRemoteCmd.CylaroStethsReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    // The enum cast does not check the number, so an unlisted value such as 99 is
                    // stored as it is.
                    StatusResultId = (CapSureRemoteCmdResult)status;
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
