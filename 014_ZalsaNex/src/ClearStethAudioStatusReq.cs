/*
 * Asks an endpoint for the status of an audio device, optionally requesting a test and naming a
 * specific device. It converts the request to a transport byte stream, an XML payload or a JSON
 * string. Init and both readers fill the same three fields. GetXml encodes the device type as 0 or
 * 1 followed by the test flag and the name, and InitfromXmlInternal reads them back in that order.
 * The constructor, Init and InitFromJSON all use an empty string in place of a null name.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class ClearStethAudioStatusReq : BaseMessage<ClearStethAudioStatusReq>
    {
        // Members
        public DeviceType           _deviceType;
        /// <summary>
        /// Defaults to false; GetXml writes it as a bool and GetJSON as the text True or False.
        /// </summary>
        public bool                 _runTest;
        public string               _deviceName;    // What name in case there exists different inputs.
        
        public ClearStethAudioStatusReq()
        {
            CommandId = CapSureRemoteCmd.ClearStethAudioStatusReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _deviceType = ClearStethAudioStatusReq.DeviceType.Input;
            _runTest = false;
            _deviceName = "";
        }

        /// <summary>
        /// deviceName is optional and a null becomes empty; StatusResultId is not changed here.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, 
                         ClearStethAudioStatusReq.DeviceType deviceType, bool RunTest, string deviceName = "")
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _deviceType = deviceType;
            _runTest = RunTest;
            _deviceName = deviceName ?? "";
        }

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
            // With the defaults this gives
            // {"DeviceType":"Input","RunTest":"False","DeviceName":""}. bool.ToString capitalises
            // the flag, and all three values are quoted strings.
            string ret = "{" +
                "\"DeviceType\":\"" + _deviceType + "\"," +
                "\"RunTest\":\"" + _runTest.ToString() + "\"," +
                "\"DeviceName\":\"" + _deviceName + "\"" +
                "}";
            return ret;

        }

        override public bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool ret = false;

            try
            {
                // Fields are assigned in order, so a failing RunTest binding leaves the new
                // _deviceType in place. Any failure is caught and returns false.
                dynamic json = json_o;

                this._deviceType = json.DeviceType;
                this._runTest = json.RunTest;
                // The cast to string happens before ??, so a null DeviceName becomes an empty
                // string, while a non-string value throws.
                this._deviceName = (string)json.DeviceName ?? "";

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

                // Input is written as 0 and anything else as 1, the same integers
                // InitfromXmlInternal casts back.
                if(_deviceType == DeviceType.Input)
                    AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_DEVICETYPE, 0);
                else
                    AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_DEVICETYPE, 1);

                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_RUNTEST, _runTest);
                AddXmlElementLevel2(ref doc, ref nodeRoot, ZalsaNex.BaseMessage<object>.X_DEVICENAME, _deviceName);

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

                // A non-matching command id, or any exception from the readers, resets the message
                // with a Fail status through the inherited three-argument Init.
                if (CommandId == CapSureRemoteCmd.ClearStethAudioStatusReqCmd)
                {
                    int TmpStatus = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)TmpStatus;

                    // Unchecked cast: 0 is Input, 1 is Output, and other integers become unnamed
                    // DeviceType values.
                    _deviceType = (DeviceType)GetXmlValueInt(abstracts, X_DEVICETYPE);
                    _runTest = GetXmlValueBool(abstracts, X_RUNTEST);
                    // Unlike Init and InitFromJSON, this assignment does not replace a null with
                    // an empty string.
                    _deviceName = GetXmlValueString(abstracts, X_DEVICENAME);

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
