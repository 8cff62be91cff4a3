/*
 * Carries the camera control settings in answer to the matching request: mode, protocol, camera
 * name, address and port, login, one serial port and a list of serial port names. Init fills every
 * field in one call. GetJSON, GetXml and InitfromXmlInternal carry the same fields, and both the
 * JSON and XML forms flatten the port list into one comma-joined string. Reading the XML splits
 * that string on commas again, so a port name that holds a comma comes back as two entries.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ZalsaNex
{
    [Serializable]
    public class GetCameraControlModeResp : BaseMessage<GetCameraControlModeResp>
    {
        /// <summary>
        /// Defaults to Pelco in the constructor, and is written and read as its integer value under
        /// the X_TAG1 element.
        /// </summary>
        public CameraControlMode _mode;
        /// <summary>
        /// Defaults to Unknown, and is written and read as its integer value under X_TAG3.
        /// </summary>
        public CameraControlProtocol _protocol;               
        public string _cameraName;
        public string _ipAddress;
        /// <summary>
        /// Starts at -1; GetXml writes it as text with ToString, and InitfromXmlInternal parses it
        /// back with the integer reader.
        /// </summary>
        public int _port;
        public string _username;
        public string _password;
        public string _comPort;
        /// <summary>
        /// Starts as an empty list. Init stores the caller's list reference itself, not a copy, and
        /// may store null, which GetJSON and GetXml both write as an empty string.
        /// </summary>
        public List<string> _comPortCol;

        public GetCameraControlModeResp()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.GetCameraControlModeRespCmd;
            _mode = CameraControlMode.Pelco;
            _protocol = CameraControlProtocol.Unknown;
            _cameraName = Const.EMPTY_STR;
            _ipAddress = Const.EMPTY_STR;
            _port = -1;
            _username = Const.EMPTY_STR;
            _password = Const.EMPTY_STR;
            _comPort = Const.EMPTY_STR;
            _comPortCol = new List<string>();
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, 
            CameraControlMode mode, CameraControlProtocol protocol, string cameraName, string ipAddress, int port, string username, string password, string comPort, List<string> comPortCol
            )
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Init always resets the status to NoStatus, so any other status has to be set after
            // this call.
            StatusResultId = (CapSureRemoteCmdResult)CapSureRemoteCmdResult.NoStatus;
            _mode = mode;
            _protocol = protocol;
            _cameraName = cameraName;
            _ipAddress = ipAddress;
            _port = port;
            _username = username;
            _password = password;
            _comPort = comPort;
            _comPortCol = comPortCol;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            var int_status = ((int)this.StatusResultId);
            int int_mode = (int)this._mode;
            int int_protocol = (int)this._protocol;
            string s_com = Const.EMPTY_STR;
            // A null list gives an empty port string instead of an exception.
            if (_comPortCol != null) {
                s_com = String.Join(",", _comPortCol);
            }
            // String values are escaped before being concatenated. The port list is sent as one
            // string, for example "COM1,COM2", not as a JSON array.
            string j = "{\"Result\":"+int_status+",\"mode\":"+ int_mode+",\"protocol\":"+ int_protocol+",\"cameraName\":\""+ HttpUtility.JavaScriptStringEncode(_cameraName) + "\",\"ipAddress\":\""+ HttpUtility.JavaScriptStringEncode(_ipAddress) + "\",\"port\":"+ _port+",\"username\":\""+ HttpUtility.JavaScriptStringEncode(_username)+"\",\"password\":\""+ HttpUtility.JavaScriptStringEncode(_password)+ "\",\"comPort\":\"" + HttpUtility.JavaScriptStringEncode(_comPort) + "\",\"comPortCol\":\"" + HttpUtility.JavaScriptStringEncode(s_com) + "\"}";
            return j;
        }

        public override Boolean InitFromJSON(Object json_o)
        {
            // This call is outside the try, so a base exception reaches the caller. Nothing after
            // it reads json_o, so no camera field is filled from JSON.
            base.InitFromJSON(json_o);

            Boolean ret_val = false;

            try
            {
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

                // add xml elements 
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_STATUS, StatusResultId2Str());
                // Mode, name and protocol use the generic tag names in this order, and
                // InitfromXmlInternal reads them back from the same tags. Changing one side
                // without the other mixes up the fields.
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_TAG1, (int)_mode);
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_TAG2, _cameraName);
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_TAG3, (int)_protocol);
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_IPADDRESS, _ipAddress);
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_PORT, _port.ToString());
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_USERNAME, _username);
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_PASSWORD, _password);
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_COMPORT, _comPort);
                string s_com = Const.EMPTY_STR;
                if (_comPortCol != null)
                {
                    // For example, a list of COM1 and COM3 is written as "COM1,COM3".
                    s_com = String.Join(",", _comPortCol);
                }
                AddXmlElementLevel2(ref xmlDoc, ref xmlMsgNode, X_LIST, s_com);

                // get a byte array from the XMLDocument data
                xml_data = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // Any failure drops the whole document and returns null.
                xml_data = null;
            }

            return xml_data;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.GetCameraControlModeRespCmd)
                {
                    // Fields are read only for the matching response command. Each read replaces
                    // its field in turn, so a throw part-way leaves the fields already read
                    // holding their new values when the catch runs.
                    int status = GetXmlValueInt(abstracts, X_STATUS);

                    this.StatusResultId = (CapSureRemoteCmdResult)(status);
                    this._mode = (CameraControlMode)GetXmlValueInt(abstracts, X_TAG1);
                    this._cameraName = GetXmlValueString(abstracts, X_TAG2);
                    this._protocol = (CameraControlProtocol)GetXmlValueInt(abstracts, X_TAG3);
                    this._ipAddress = GetXmlValueString(abstracts, X_IPADDRESS);
                    this._port = GetXmlValueInt(abstracts, X_PORT);
                    this._username = GetXmlValueString(abstracts, X_USERNAME);
                    this._password = GetXmlValueString(abstracts, X_PASSWORD);
                    this._comPort = GetXmlValueString(abstracts, X_COMPORT);
                    // Split always yields at least one entry: "COM1,COM3" gives two, but an empty
                    // element gives one empty string, so an empty list comes back holding one
                    // empty name.
                    string[] s = GetXmlValueString(abstracts, X_LIST).Split(',');
                    this._comPortCol = new List<string>(s);                    
                }
                else
                {
                    // For any other command id, the three-argument Init overload, not this class's
                    // eleven-argument one, sets Unknown endpoints and a Fail status.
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
