/*
 * Sends a list of device icon entries, each with a command code, a key string, a type code and a
 * version, and maps that list to and from XML. GetXml writes the header and one List element
 * holding a Device element per entry. GetDeviceIcons reads the same layout back and rebuilds the
 * collection. The writer and the reader share the element order and the X_TAG1 to X_TAG4
 * numbering, so a change to one must be matched in the other.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace ZalsaNex
{
    [Serializable]
    public class GetGroupConAndDevicesReq : BaseMessage<GetGroupConAndDevicesReq>
    {

        /// <summary>
        /// The constructor starts this list empty; Init stores the caller's list as given, so a
        /// null passed to Init makes GetXml fail.
        /// </summary>
        public List<DeviceIcon_Struct> devIconCol;


        public GetGroupConAndDevicesReq()

        {
            CommandId = CapSureRemoteCmd.GetGroupConAndDevicesReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            devIconCol = new List<DeviceIcon_Struct>();
        }


        public void Init(
            ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            List<DeviceIcon_Struct> deviceicons)
        {
            // A request carries no outcome yet, so its status is set to NoStatus.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            devIconCol = deviceicons;
            
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        private void AddDeviceIcons(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode listNode = doc.CreateElement(X_LIST);

            // With a null collection this loop throws and GetXml returns null; an empty collection
            // still yields an empty List element.
            foreach (DeviceIcon_Struct deviceIcon in devIconCol)
            {

            XmlNode networkNode = doc.CreateElement(X_DEVICE);

            //DeviceCommand
            XmlNode deviceCMDNode = doc.CreateElement(X_TAG1);
            // Enum fields are written as their integer values, so for a command whose underlying
            // value is 2, the X_TAG1 element holds the text 2; the reader casts the integer back.
            deviceCMDNode.AppendChild(doc.CreateTextNode((((int)deviceIcon.command).ToString())));
            networkNode.AppendChild(deviceCMDNode);

            //Device PK
            XmlNode devicePKNode = doc.CreateElement(X_TAG2);
            devicePKNode.AppendChild(doc.CreateTextNode(deviceIcon.Pk));
            networkNode.AppendChild(devicePKNode);

            //Device Type
            XmlNode deviceTypeNode = doc.CreateElement(X_TAG3);
            deviceTypeNode.AppendChild(doc.CreateTextNode(((int)deviceIcon.type).ToString()));
            networkNode.AppendChild(deviceTypeNode);

            //Version
            XmlNode deviceVersionNode = doc.CreateElement(X_TAG4);
            deviceVersionNode.AppendChild(doc.CreateTextNode(((int)deviceIcon.Version).ToString()));
            networkNode.AppendChild(deviceVersionNode);

            listNode.AppendChild(networkNode);

            }

            commandNode.AppendChild(listNode);
        }

        private void GetDeviceIcons(ref XElement abstracts)
        {
            devIconCol = null;
            devIconCol = new List<DeviceIcon_Struct>();

            // A missing List element makes Element return null, so this line throws, and
            // InitfromXmlInternal turns that into a failed message.
            foreach (var item in from el in abstracts.Element(X_LIST).Elements(X_DEVICE) select el)
            {
                DeviceIcon_Struct deviceIcon = new DeviceIcon_Struct();

                // Casting the parsed integer to the enum accepts values that have no named member.
                deviceIcon.command = (DeviceIcon_Com)GetXmlValueInt(item, X_TAG1);
                deviceIcon.Pk = GetXmlValueString(item, X_TAG2);
                deviceIcon.type = (DeviceIcon_Type)GetXmlValueInt(item, X_TAG3);
                deviceIcon.Version = GetXmlValueInt(item, X_TAG4);
                devIconCol.Add(deviceIcon);
            }
        }
        
        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlCmdNode = null;
            
            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlCmdNode);
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_STATUS, StatusResultId2Str());
                // Device entries follow the header under the command node, in collection order.
                AddDeviceIcons(ref xmlDoc, ref xmlCmdNode);               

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

                if (CommandId == CapSureRemoteCmd.GetGroupConAndDevicesReqCmd)
                {
                    var callAnalyticRespInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)callAnalyticRespInt;
                    
                    // The status is read before the device list, so an error in the list still
                    // ends in the catch below, which resets the status to Fail.
                    GetDeviceIcons(ref abstracts);
                }
                else
                {  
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
