/*
 * Carries a single vitals-device string for the set-vitals-device request. The constructor starts
 * the string at "WA", and Init replaces it and resets the status to NoStatus. The same string
 * travels three ways: through the transport byte stream, as a bare quoted JSON string from GetJSON
 * read back by InitFromJSON, and as the device element beside the command id and status in GetXml.
 * InitfromXmlInternal reads the status and the device only for a matching command id; otherwise it
 * resets with unknown endpoints and Fail.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    public class SetVitalsDeviceReq : BaseMessage<SetVitalsDeviceReq>
    {
        /// <summary>
        /// Defaults to "WA" from the constructor. It is sent as-is in both the XML device element
        /// and the JSON string.
        /// </summary>
        public string VitalsDevice;

        // CTOR
        public SetVitalsDeviceReq()
        {
            CommandId = CapSureRemoteCmd.SetVitalsDeviceReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            VitalsDevice = "WA";
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            string vitalsDevice)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;

            // Payload data
            this.VitalsDevice = vitalsDevice;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The value is only wrapped in quotes, so "AB" becomes the text "AB" with its quotes.
            // A null value concatenates as empty and yields two quote marks.
            return "\"" + VitalsDevice + "\"";
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base handler runs first, and afterwards only VitalsDevice is taken from the JSON
            // value.
            base.InitFromJSON(json_o);

            bool ret = false;

            try {
                // This expects the JSON value to be a bare string, not an object with a named
                // field, matching the output of GetJSON.
                VitalsDevice = (string)(dynamic)json_o;
                // If the cast to string throws, the catch leaves VitalsDevice unchanged and the
                // method returns false.
                ret = true;
            } catch (Exception) {
            }

            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;

            // create root
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());

                // The device is written last, after the command id and the status.
                AddXmlElementLevel2(ref doc, ref commandNode, X_DEVICE, VitalsDevice);

                ret = XmlDocument2ByteArray(doc);
            }
            catch
            {
                ret = null;
            } // end try-catch

            // done.
            return ret;
        }


        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.SetVitalsDeviceReqCmd)
                {
                    int resultType = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)resultType;

                    // The status is assigned before the device is read, so a failure here leaves
                    // the new status in place until the catch resets it.
                    VitalsDevice = GetXmlValueString(abstracts, X_DEVICE);
                }
                else
                {
                    // A mismatched command id keeps the previous VitalsDevice and only applies the
                    // three-argument reset.
                    this.Init(ApplicationEndpoint.Unknown,
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown,
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            } // end try-catch
        } // end InitfromXml

    }
}
