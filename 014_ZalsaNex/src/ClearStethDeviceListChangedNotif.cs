/*
 * Notifies that the ClearSteth device list changed, carrying a change type plus device and
 * interface lists held as plain strings. It converts to a byte stream through the base
 * GetByteStream and to JSON with both strings percent-escaped. It also converts to XML, where the
 * lists are stored unescaped under the X_NAME and X_IDENTIFIER elements. The constructor sets only
 * the command id and endpoints, so type and both lists keep their field defaults until Init or a
 * parser fills them.
 */
using Microsoft.CSharp.RuntimeBinder;

using System;
using System.Xml.Linq;
using System.Xml;



using Microsoft.CSharp;
using Microsoft.CSharp.RuntimeBinder;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethDeviceListChangedNotif : BaseMessage<ClearStethDeviceListChangedNotif>
    {
        public ClearStethDeviceListChangedNotif_Type type;
        public string deviceList;
        public string interfaceList;

        public ClearStethDeviceListChangedNotif()
        {
            CommandId = CapSureRemoteCmd.ClearStethDeviceListChangedNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ClearStethDeviceListChangedNotif_Type type, string deviceList, string interfaceList)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            this.type = type;
            this.deviceList = deviceList;
            this.interfaceList = interfaceList;
            // As in the connection message, Init resets the status to NoStatus, clearing any
            // status left from an earlier use of the object.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Network functions
        /// </summary>

        public override byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        public string GetJSON()
        {
            int _type = (int)type;
            // Uri.EscapeDataString percent-encodes quotes and other reserved characters, so the
            // lists cannot break the JSON string literals; for example, "mic 1" becomes "mic%201".
            // A null list is sent as an empty string, so the receiver cannot tell null from empty.
            return "{\"type\":" + _type + ",\"deviceList\":\"" + Uri.EscapeDataString(deviceList ?? "") + "\",\"interfaceList\":\"" + Uri.EscapeDataString(interfaceList ?? "") + "\"}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);

            bool result = false;

            try
            {
                dynamic json = json_o;
                type = (ClearStethDeviceListChangedNotif_Type)json.type;
                // Undoes the escaping done in GetJSON, and a null member becomes an empty string.
                // A member that cannot bind or convert throws into the catch, which returns false
                // and leaves any later fields unchanged.
                deviceList = Uri.UnescapeDataString(json.deviceList ?? "");
                interfaceList = Uri.UnescapeDataString(json.interfaceList ?? "");

                result = true;
            }
            catch (Exception)
            {
            }

            return result;

        }



        public override byte[] GetXml()
        {

            byte[] output = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlSignInRequest = null;
            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlSignInRequest);

                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_TYPE, (int)type);
                // The lists go into XML without percent-escaping, under the X_NAME and
                // X_IDENTIFIER keys. InitfromXmlInternal must read the same keys to get them back.
                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_NAME, deviceList);
                AddXmlElementLevel2(ref xmlDoc, ref xmlSignInRequest, X_IDENTIFIER, interfaceList);



                output = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // A failure while building the document returns null instead of throwing, so
                // callers must check for null.
                output = null;
            }

            return (output);

        }



        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {


                CommandId = cmd;

                // Any other command id, or an exception while reading, calls the three-argument
                // Init with Fail. Values read before the exception stay assigned.
                if (CommandId == CapSureRemoteCmd.ClearStethDeviceListChangedNotifCmd)
                {

                    int inStatusId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)inStatusId;
                    // The cast does not check the range, so an out-of-range integer is kept as it
                    // is.
                    type = (ClearStethDeviceListChangedNotif_Type)GetXmlValueInt(abstracts, X_TYPE);
                    deviceList = GetXmlValueString(abstracts, X_NAME);
                    interfaceList = GetXmlValueString(abstracts, X_IDENTIFIER);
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
