/*
 * Carries a machine-id string in a response message and converts it to and from the XML form used
 * by the BaseMessage transport. GetXml writes the command id, the status and the id string under
 * the command node. InitfromXmlInternal reads the status and the id back only when the incoming
 * command matches this type, and otherwise marks the message as failed. Init fills every field
 * before sending, and the constructor leaves the id empty.
 */
#region Using Directives

using System;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace ZalsaNex
{
    [Serializable]
    public class GetEncryptedMachineIdStrResp : BaseMessage<GetEncryptedMachineIdStrResp>
    {

        /// <summary>
        /// Payload text, written unchanged as the X_MACHINEID element; it starts as an empty string
        /// rather than null.
        /// </summary>
        public string _machineId;


        public GetEncryptedMachineIdStrResp()

        {
            CommandId = CapSureRemoteCmd.GetEncryptedMachineIdStrRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _machineId = "";
        }


        /// <summary>
        /// Sets endpoints, status and id in one call; the endpoints are held on the object, but
        /// GetXml does not write them.
        /// </summary>
        public void Init(
            ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            CapSureRemoteCmdResult statusResultId, 
            string machineId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _machineId = machineId;           
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlCmdNode = null;

            // Any failure while building the document makes the method return null instead of
            // throwing, so callers must check for null.
            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlCmdNode);
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_MACHINEID, _machineId);

                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                bytes = null;
            }

            return bytes;
        }


        protected override void InitfromXmlInternal(
            XElement abstracts, 
            CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetEncryptedMachineIdStrRespCmd)
                {
                    var callAnalyticRespInt = GetXmlValueInt(abstracts, X_STATUS);
                    // The status arrives as an integer and is cast straight to the enum; C#
                    // accepts any integer here, including values with no named member.
                    StatusResultId = (CapSureRemoteCmdResult)callAnalyticRespInt;

                    _machineId = GetXmlValueString(abstracts, X_MACHINEID);
                }
                else
                {
                    // A mismatched command resets the message to Unknown endpoints and Fail status
                    // through the three-argument Init, the same fallback used below when parsing
                    // throws.
                    Init(
                        ApplicationEndpoint.Unknown, 
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(
                    ApplicationEndpoint.Unknown, 
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
