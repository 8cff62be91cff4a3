/*
 * Notifies an endpoint of an audio device's state, pairing an Input/Output type with an integer
 * status, and converts it to a transport byte stream, an XML payload or a JSON string. The
 * constructor's defaults or Init supply the two fields. GetXml writes the type as 0 or 1 plus the
 * status, and InitfromXmlInternal reads those elements back, casting the number to DeviceType.
 * InitFromJSON reads the fields from a runtime-bound object and reports failure by returning false
 * rather than throwing.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethAudioStatusNotif : BaseMessage<ClearStethAudioStatusNotif>
    {
        // Members
        public int                  _deviceStatus;
        public DeviceType			_deviceType;

        public ClearStethAudioStatusNotif()
        {
            CommandId = CapSureRemoteCmd.ClearStethAudioStatusNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _deviceType = DeviceType.Input;
            _deviceStatus = 1;		// Assume active.
        }

        /// <summary>
        /// Leaves StatusResultId at whatever value it already holds.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DeviceType deviceType, int deviceStatus)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _deviceType = deviceType;
            _deviceStatus = deviceStatus;
        }

        /// <summary>
        /// Nested enum; the XML form encodes Input as 0 and Output as 1 explicitly rather than by
        /// name.
        /// </summary>
        public enum DeviceType
        {
            Input,
            Output
        }


        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }

        public string GetJSON()
        {
            // Both values are quoted strings, the enum by name and the status as text. The
            // defaults give {"DeviceType":"Input","DeviceStatus":"1"}.
            string ret = "{" +
                "\"DeviceType\":\"" + _deviceType + "\"," +
                "\"DeviceStatus\":\"" + _deviceStatus + "\"" +
                "}";
            return ret;

        }

        override public bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool ret = false;

            try
            {
                // Runtime binding means a missing member, or a value that does not convert to
                // DeviceType or int, throws, is swallowed and yields false. If only DeviceStatus
                // fails, _deviceType has already changed.
                dynamic json = json_o;

                this._deviceType = json.DeviceType;
                this._deviceStatus = json.DeviceStatus;

                ret = true;
            }
            catch (Exception)
            {

            }

            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] ret = null;
            XmlDocument doc  = null;
            XmlNode nodeRoot = null;

            try
            {
                CreateInitialXml(ref doc, ref nodeRoot);

                // Input maps to 0, and every other value, including undefined enum numbers, maps
                // to 1; InitfromXmlInternal casts these integers back.
                if (_deviceType == DeviceType.Input)
                    AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_DEVICETYPE, 0);
                else
                    AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_DEVICETYPE, 1);

                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_DEVICESTATUS, _deviceStatus);

                ret = XmlDocument2ByteArray(doc);    
            }
            catch
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Overrided method from Base class with the implementation of serialization.
        /// </summary>
        /// <param name="abstracts">Message source.</param>
        /// <param name="cmd">Command id.</param>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // A different command id, or any exception from the value readers, resets the
                // endpoints and status with Fail through the inherited three-argument Init.
                if (CommandId == CapSureRemoteCmd.ClearStethAudioStatusNotifCmd)
                {
                    int TmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)TmpStatus;
                    // The cast does not validate: 0 gives Input, 1 gives Output, and any other
                    // integer yields an unnamed DeviceType value.
                    _deviceType = (DeviceType)GetXmlValueInt(abstracts, X_DEVICETYPE);
                    _deviceStatus = GetXmlValueInt(abstracts, X_DEVICESTATUS);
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
