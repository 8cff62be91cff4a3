using System;
using System.Xml;
using System.Xml.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;

namespace ZalsaNex
{
    /// <summary>
    /// This class represents a ConnectToBTVitalsDeviceReq message.
    /// The request is to connect to a Bluetooth vitals device,
    /// identified by its address.
    /// </summary>
    public class ConnectToBTVitalsDeviceReq : BaseMessage<ConnectToBTVitalsDeviceReq>
    {
        // XML tag strings
        private const String X_BT_DEVICE_ADDRESS = "deviceAddress";

        // Data to be sent
        public String DeviceAddress = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectToBTVitalsDeviceReq()
        {
            // The command id is fixed here, and InitfromXmlInternal checks that the id matches
            // before it reads the address.
            CommandId = DraneRenRemoteCmd.ConnectToBTVitalsDeviceReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // An empty string, not null, is the default address for a new request.
            DeviceAddress = "";
        }

        /// <summary>
        /// Initializer function
        /// </summary>
        /// <param name="sourceEndpoint"></param>
        /// <param name="destinationEndpoint"></param>
        /// <param name="deviceAddress"></param>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String deviceAddress)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            DeviceAddress = deviceAddress;
            // A request that has just been initialized carries no result status.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Format a message into a transport byte-stream.
        /// Uses the BaseMessage function to format the stream.
        /// </summary>
        /// <returns></returns>
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// Prepare for transport by serializing data as JSON.
        /// </summary>
        /// <returns></returns>
        public String GetJSON()
        {
            // The JSON holds the address string under its key name.
            return "{" + "\"" + X_BT_DEVICE_ADDRESS + "\":\"" + HttpUtility.JavaScriptStringEncode(DeviceAddress) + "\"" + "}";
        }

        /// <summary>
        /// Deserialize the JSON object into local data.
        /// </summary>
        /// <param name="json_o"></param>
        public override bool InitFromJSON(Object json_o)
        {
            // The base fields are read first. After that, the address is read from its key.
            base.InitFromJSON(json_o);
            bool bRetVal = false;
            try
            {
                dynamic json = json_o;
                // If the address value is missing or not a string, DeviceAddress keeps its old
                // value, and the method returns false.
                DeviceAddress = (String)json[X_BT_DEVICE_ADDRESS];
                bRetVal = true;
            }
            catch (Exception)
            {
            }
            return bRetVal;
        }

        /// <summary>
        /// Prepare for transport by serializing data as XML.
        /// </summary>
        /// <returns></returns>
        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode messageNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref messageNode);

                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_STATUS, StatusResultId2Str());
                // The address is written as given. A null address reaches AddXmlElementLevel2 as
                // null.
                AddXmlElementLevel2(ref xmlDoc, ref messageNode, X_BT_DEVICE_ADDRESS, DeviceAddress);

                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure while building the XML gives null instead of a partial document.
                bytes = null;
            }
            return bytes;
        }

        /// <summary>
        /// Deserialize the XML document into local data.
        /// </summary>
        /// <param name="abstracts"></param>
        /// <param name="cmd"></param>
        protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // The command id is checked first, so a message of another type never fills
                // DeviceAddress.
                if (CommandId == DraneRenRemoteCmd.ConnectToBTVitalsDeviceReqCmd)
                {
                    // The status is read before the address, so both come from the same element
                    // set.
                    int statusVal = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (DraneRenRemoteCmdResult)statusVal;
                    DeviceAddress = GetXmlValueString(abstracts, X_BT_DEVICE_ADDRESS);
                }
                else
                {
                    // A message of another type is reset to unknown endpoints with a Fail result.
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // A missing or unreadable status or address also leaves the message in the Fail
                // state.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
