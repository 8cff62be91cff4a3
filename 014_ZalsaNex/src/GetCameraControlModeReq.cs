/*
 * Defines a camera-control-mode request that carries nothing beyond its command id and status. It
 * can be written as a transport byte stream, as an empty JSON object, or as XML with a command id
 * element and a status element. InitfromXmlInternal rebuilds it from XML. The constructor fixes
 * the command id, and Init sets the endpoints and resets the status to NoStatus before sending.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ZalsaNex
{
    [Serializable]
    public class GetCameraControlModeReq : BaseMessage<GetCameraControlModeReq>
    {
        /// <summary>
        /// The status is not set here; only Init sets it to NoStatus.
        /// </summary>
        public GetCameraControlModeReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.GetCameraControlModeReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = (CapSureRemoteCmdResult)CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The request has no fields, so its JSON form is always the empty object.
            string j = "{}";
            return j;
        }

        public override Boolean InitFromJSON(Object json_o)
        {
            // This call sits outside the try, so an exception from it reaches the caller instead
            // of turning into false.
            base.InitFromJSON(json_o);

            Boolean ret_val = false;

            try
            {
                // Nothing is read from json_o, so the method returns true whenever the base call
                // returns.
                ret_val = true;
            }
            catch (Exception)
            {
            }

            return ret_val;
        }

        public override byte[] GetXml()
        {
            byte[] xml_data = null;

            XmlDocument xmlDoc = null;
            XmlNode xmlMsgNode = null;

            try
            {
                // create the first xml element downwards
                CreateInitialXml(ref xmlDoc, ref xmlMsgNode);

                // add xml element 
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_COMMAND_ID, CommandId2Str());
                // add xml element 
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_STATUS, StatusResultId2Str());

                // get a byte array from the XMLDocument data
                xml_data = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure while building the document gives null rather than a partial array,
                // so callers must test the result for null.
                xml_data = null;
            }

            return xml_data;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // The command id is stored before the check, and the status is read only for the
                // matching request id.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.GetCameraControlModeReqCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    // The cast does not check the range, so a status number with no matching enum
                    // member is kept as that raw number.
                    this.StatusResultId = (CapSureRemoteCmdResult)(status);
                }
                else
                {
                    // For any other command id, the three-argument Init overload marks the message
                    // with Unknown endpoints and a Fail status.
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
