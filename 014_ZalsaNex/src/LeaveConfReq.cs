/*
 * Defines a leave-conference request that holds nothing beyond a command id, endpoints and a
 * status. Init sets the endpoints and resets the status to NoStatus. GetXml writes the command id
 * and status, and InitfromXmlInternal restores the status only when the incoming command id is
 * LeaveConfReqCmd. The JSON form is always the empty object.
 */
using System;

using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable()]
    public class LeaveConfReq : BaseMessage<LeaveConfReq>
    {
        public LeaveConfReq() : base()
        {
            this.CommandId = CapSureRemoteCmd.LeaveConfReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        /// <summary>
        /// The status is reset to NoStatus because the request does not yet carry an outcome.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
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
            // The constant holds no endpoints or status, so those travel only in the XML form.
            string jsonResp = "{}";
            return jsonResp;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool retVal = false;

            try
            {
                // Nothing is read here, so success depends only on the base call returning without
                // throwing.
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

            // A failure anywhere in building the document returns null rather than a partial
            // payload.
            try
            {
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

                // A matching id reads only the status. A mismatched id or a read exception falls
                // back to Fail with Unknown endpoints.
                if (CommandId == CapSureRemoteCmd.LeaveConfReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast without a range check, so undefined status numbers are
                    // kept as they are.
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
