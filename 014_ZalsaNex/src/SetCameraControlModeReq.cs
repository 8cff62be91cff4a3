/*
 * Carries a request to set a camera's control mode, together with its protocol, camera name and
 * network or serial connection details, between application endpoints. A sender builds it with the
 * constructor and then Init, and GetXml or GetTransportByteStream turn it into bytes. A receiver
 * fills it through InitfromXmlInternal or InitFromJSON. GetXml and InitfromXmlInternal must pair
 * each tag with the same field, because mode, camera name and protocol travel under the generic
 * tags X_TAG1, X_TAG2 and X_TAG3.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace  ZalsaNex
{
    [Serializable]
    public class SetCameraControlModeReq : BaseMessage<SetCameraControlModeReq>
    {
        public CameraControlMode _mode;
        public CameraControlProtocol _protocol;
        public string _cameraName;
        public string _ipAddress;
        public int _port;
        public string _username;
        public string _password;
        public string _comPort;

        public SetCameraControlModeReq()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.SetCameraControlModeReqCmd;

            // Mode starts as Pelco while protocol starts as Unknown, so a fresh request names a
            // mode but no protocol.
            _mode = CameraControlMode.Pelco;
            _protocol = CameraControlProtocol.Unknown;
            // Strings start empty and the port starts at -1, so a request that is never filled
            // carries these values into GetXml rather than nulls.
            _cameraName = "";
            _ipAddress = "";
            _port = -1;
            _username = "";
            _password = "";
            _comPort = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CameraControlMode mode, CameraControlProtocol protocol,
            string cameraName, string ipAddress, int port, string username, string password, string comPort )
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _mode = mode;
            _protocol = protocol;
            _cameraName = cameraName;
            _ipAddress = ipAddress;
            _port = port;
            _username = username;
            _password = password;
            _comPort = comPort;

            // Init overwrites any earlier status with NoStatus, so a reused object does not keep
            // the result of a previous exchange.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            var ret = "{}";

            return ret;
        }

        public override bool InitFromJSON(object json_o)
        {
            // The base call fills the inherited fields first, and its return value is ignored, so
            // the result depends only on the fields read below.
            base.InitFromJSON(json_o);
            var ret = false;
            try
            {
                dynamic json = json_o;
                // Each read goes through dynamic binding, so a missing member or a value that
                // cannot convert throws. The catch swallows it and the method returns false, and
                // any fields assigned before the failing read keep their new values.
                _mode = (CameraControlMode)json.mode;
                _protocol = (CameraControlProtocol)json.protocol;
                _cameraName = json.cameraName;
                _ipAddress = json.ipAddress;
                _port = json.port;
                _username = json.username;
                _password = json.password;
                _comPort = json.comPort;
                ret = true;
            }
            catch (Exception) { }
            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] payload = null;
            XmlDocument doc = null;
            XmlNode noderoot = null;
            try
            {
                CreateInitialXml(ref doc, ref noderoot);
                AddXmlElementLevel2(ref doc, ref noderoot, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref noderoot, X_STATUS, StatusResultId2Str());
                // Enums are written as their integer values, so a mode whose value is 2 is written
                // as 2 and cast back to the enum on read.
                AddXmlElementLevel2(ref doc, ref noderoot, X_TAG1, (int)_mode);
                AddXmlElementLevel2(ref doc, ref noderoot, X_TAG2, _cameraName);
                AddXmlElementLevel2(ref doc, ref noderoot, X_TAG3, (int)_protocol);
                AddXmlElementLevel2(ref doc, ref noderoot, X_IPADDRESS, _ipAddress);
                // The port is written as text, so an unset request sends "-1".
                AddXmlElementLevel2(ref doc, ref noderoot, X_PORT, _port.ToString());
                AddXmlElementLevel2(ref doc, ref noderoot, X_USERNAME, _username);
                AddXmlElementLevel2(ref doc, ref noderoot, X_PASSWORD, _password);
                AddXmlElementLevel2(ref doc, ref noderoot, X_COMPORT, _comPort);

                payload = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // Any exception during building yields null rather than partial bytes, so callers
                // must check for null.
                payload = null;
            }

            return payload;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId takes the incoming command before the check, so a mismatched command
                // leaves CommandId set to that other command.
                CommandId = cmd;
                // Only this message's own command is parsed. Any other command, or an exception
                // while reading a value, falls back to the three-argument Init with unknown
                // endpoints and a Fail status.
                if (CommandId == CapSureRemoteCmd.SetCameraControlModeReqCmd)
                {
                    int statusVal = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusVal;
                    _mode = (CameraControlMode)GetXmlValueInt(abstracts, X_TAG1);
                    _cameraName = GetXmlValueString(abstracts, X_TAG2);
                    _protocol = (CameraControlProtocol)GetXmlValueInt(abstracts, X_TAG3);
                    _ipAddress = GetXmlValueString(abstracts, X_IPADDRESS);
                    _port = GetXmlValueInt(abstracts, X_PORT);
                    _username = GetXmlValueString(abstracts, X_USERNAME);
                    _password = GetXmlValueString(abstracts, X_PASSWORD);
                    _comPort = GetXmlValueString(abstracts, X_COMPORT);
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
