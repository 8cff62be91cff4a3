/*
 * Carries a list of device address strings in a notification message and converts it to and from
 * JSON text and an XML byte array. The constructor sets the matching command id and an empty
 * array, and Init then sets endpoints, a NoStatus result and the addresses. GetXml writes the list
 * through AddDeviceAddresses, and both XML readers rebuild it through GetDevices, which replaces
 * the array rather than adding to it.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ZalsaNex
{
    public class SpotCheckDevicesListNotif : BaseMessage<SpotCheckDevicesListNotif>
    {
        /// <summary>
        /// Init stores the caller's array as given, and null is written like an empty list by
        /// GetJSON and AddDeviceAddresses.
        /// </summary>
        public string[] addresses;

        public SpotCheckDevicesListNotif()
        {
            this.CommandId = CapSureRemoteCmd.SpotCheckDevicesListNotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.addresses = new string[0];
        }

        /// <summary>
        /// Resets StatusResultId to NoStatus, so any result read earlier is dropped when the
        /// message is prepared for sending.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string[] _addresses)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
            this.addresses = _addresses;
        }

        public override byte[] GetTransportByteStream()
        {
            return this.GetByteStream(this);
        }

        /// <summary>
        /// Quotes each address and puts a comma after every entry but the last: ["A1","B2"] gives
        /// {"devices":["A1","B2"]}, while null or empty gives {"devices":[]}.
        /// </summary>
        public string GetJSON()
        {
            var json = "{\"devices\":[";

            if ((this.addresses != null) && (this.addresses.Length > 0))
            {
                for (var i = 0; i < this.addresses.Length; i++)
                {
                    var quotedAddress = "\"" + this.addresses[i] + "\"";
                    if (i < (this.addresses.Length - 1))
                    {
                        quotedAddress += ",";
                    }
                    json += quotedAddress;
                }
            }
            json += "]}";
            return json;
        }

        /// <summary>
        /// Loads the base fields first, but the return value depends only on converting devices to
        /// string[]. If that throws, false is returned and the old addresses stay.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            var success = false;
            try
            {
                this.addresses = (string[])json_o.devices.ToObject(typeof(string[]));
                success = true;
            }
            catch (Exception)
            {
            }
            return success;
        }

        /// <summary>
        /// Appends the list element even when there are no addresses, so readers find an empty list
        /// rather than none.
        /// </summary>
        private void AddDeviceAddresses(ref XmlDocument doc, ref XmlNode commandNode)
        {
            var deviceAddresses = doc.CreateElement(X_LIST);

            if ((this.addresses != null) && (this.addresses.Length > 0))
            {
                foreach (var address in this.addresses)
                {
                    var deviceAddress = doc.CreateElement(X_BT_DEVICE_ADDRESS);
                    deviceAddress.AppendChild(doc.CreateTextNode(address));
                    deviceAddresses.AppendChild(deviceAddress);
                }
            }
            commandNode.AppendChild(deviceAddresses);
        }

        /// <summary>
        /// Writes command id, status, the identifier "Devices", then the list, in that order. Any
        /// exception yields null rather than a partial array.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] xml_array = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                this.CreateInitialXml(ref doc, ref commandNode);

                this.AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, this.CommandId2Str());
                this.AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, this.StatusResultId2Str());
                this.AddXmlElementLevel2(ref doc, ref commandNode, X_IDENTIFIER, "Devices");
                this.AddDeviceAddresses(ref doc, ref commandNode);

                xml_array = this.XmlDocument2ByteArray(doc);
            }
            catch
            {
                xml_array = null;
            }
            return xml_array;
        }

        /// <summary>
        /// Takes the string value of every direct child, whatever its name, in document order. A
        /// null list node throws here, and the calling reader catches it.
        /// </summary>
        private void GetDevices(ref XElement listNode)
        {
            var abList = new List<string>();

            foreach (var device in listNode.Elements())
            {
                var address = (string)device;
                abList.Add(address);
            }
            this.addresses = abList.ToArray();
        }

        /// <summary>
        /// Follows the same steps as InitfromXmlInternal. A different command, or any parse
        /// exception, falls back to the Init overload taking a Fail result.
        /// </summary>
        public void InitfromX(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.SpotCheckDevicesListNotifCmd)
                {
                    var StatusResultIdValue = this.GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)StatusResultIdValue;

                    var listNode = abstracts.Element(X_LIST);
                    this.GetDevices(ref listNode);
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

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.SpotCheckDevicesListNotifCmd)
                {
                    var StatusResultIdValue = this.GetXmlValueInt(abstracts, X_STATUS);
                    // The integer is cast to the enum without a range check.
                    this.StatusResultId = (CapSureRemoteCmdResult)StatusResultIdValue;

                    // A missing list element makes listNode null, so GetDevices throws and the
                    // Fail fallback applies.
                    var listNode = abstracts.Element(X_LIST);
                    this.GetDevices(ref listNode);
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
