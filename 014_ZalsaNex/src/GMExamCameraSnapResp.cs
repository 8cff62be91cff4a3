/*
 * Carries the result of a camera snapshot request: the image folder, file and thumbnail names,
 * which camera took it and a distance, plus the status result inherited from BaseMessage. A sender
 * fills it with the constructor and Init, then serializes it as XML through GetXml, as JSON
 * through GetJSON, or as a byte stream through GetTransportByteStream. A receiver fills it back
 * from XML through InitfromXmlInternal or from a parsed JSON object through InitFromJSON. Each
 * reader expects the field set its matching writer emits, so a field added to one format must be
 * added to that format's reader too.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZalsaNex
{
    [Serializable]
    public class GMExamCameraSnapResp : BaseMessage<GMExamCameraSnapResp>
    {
        public string _imageFolderPath;
        public string _imageFileName;
        public string _imageFileThumbName;
        public GMCameraEnum _gmCamera;
        public int _distance;

        public GMExamCameraSnapResp()
        {
            //Let the client know which command they received  
            CommandId = CapSureRemoteCmd.GMExamCameraSnapRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;

            _imageFolderPath = "";
            _imageFileName = "";
            _imageFileThumbName = "";
            _gmCamera = GMCameraEnum.Unknown;
            // Until Init runs, a serialized message reports an Unknown camera, a distance of -1
            // and empty path strings.
            _distance = -1;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            CapSureRemoteCmdResult statusResultId, string imageFolderPath, string imageFileName,
            string imageFileThumbName,
            GMCameraEnum gmCamera, int distance)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            //Assign local variables  
            StatusResultId = statusResultId;
            _imageFolderPath = imageFolderPath;
            _imageFileName = imageFileName;
            _imageFileThumbName = imageFileThumbName;
            _gmCamera = gmCamera;
            _distance = distance;

        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        private string GMCameraEnum2Str(GMCameraEnum gmCamera)
        {
                // Writes the enum's numeric value, so the reader turns it back into a camera by
                // casting the integer, as InitfromXmlInternal does.
                return ((int)gmCamera).ToString();
        }

        public string GetJSON()
        {
            // The JSON is built by hand: enum values go out as bare integers, strings are escaped
            // with JavaScriptStringEncode so quotes or backslashes in a path do not break the
            // text, and the int distance is appended directly, so a default message ends with
            // "distance":-1}. Key names here must match the member names InitFromJSON reads.
            string tmpStatusResultId = ((int)StatusResultId).ToString();
            string tmpGmCamera = ((int)_gmCamera).ToString();
            string jsonstr =
                "{\"Result\":" + tmpStatusResultId + ",\"imageFolderPath\":\"" + HttpUtility.JavaScriptStringEncode(_imageFolderPath) + "\",\"imageFileName\":\"" + HttpUtility.JavaScriptStringEncode(_imageFileName) + "\",\"imageFileThumbName\":\"" + HttpUtility.JavaScriptStringEncode(_imageFileThumbName) + "\",\"gmCamera\":" + tmpGmCamera + ",\"distance\":" + _distance + "}";

            return jsonstr;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool rvalue = false;

            try
            {
                // Each read goes through dynamic binding, so a missing member or an uncastable
                // value throws; the catch swallows it and the method returns false, while fields
                // assigned before the failing line keep their new values.
                StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
                _imageFolderPath = (string)((dynamic)json_o).imageFolderPath;
                _imageFileName = (string)((dynamic)json_o).imageFileName;
                _imageFileThumbName = (string)((dynamic)json_o).imageFileThumbName;
                _gmCamera = (GMCameraEnum)((dynamic)json_o).gmCamera;
                _distance = (int)((dynamic)json_o).distance;

                rvalue = true;
            }   
            catch (Exception)
            {

            }

            return rvalue;
        }

        public override byte[] GetXml()
        {
            byte[] rvalue = null;

            XmlDocument doc = null;
            XmlNode rootNode = null;

            try
            {
                CreateInitialXml(ref doc, ref rootNode);

                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_PATH, _imageFolderPath);
                AddXmlElementLevel2(ref doc, ref rootNode, X_FILENAME, _imageFileName);
                AddXmlElementLevel2(ref doc, ref rootNode, X_TNNAME, _imageFileThumbName);

                AddXmlElementLevel2(ref doc, ref rootNode, X_GMCAMERA, GMCameraEnum2Str(_gmCamera));
                // Distance is stored under the X_TAG1 element and read back from the same element.
                AddXmlElementLevel2(ref doc, ref rootNode, X_TAG1, _distance);               

                // Any exception while building makes the method return null instead of throwing,
                // so callers must check for null.
                rvalue = XmlDocument2ByteArray(doc);
            }
            catch
            {
                rvalue = null;
            }

            return rvalue;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Fields are only read when the command matches this message type; otherwise Init
                // is called with Unknown endpoints and a Fail result.
                if (CommandId == CapSureRemoteCmd.GMExamCameraSnapRespCmd)
                {
                    int statusResultIntId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultIntId;

                    _imageFolderPath = GetXmlValueString(abstracts, X_PATH);
                    _imageFileName = GetXmlValueString(abstracts, X_FILENAME);
                    _imageFileThumbName = GetXmlValueString(abstracts, X_TNNAME);

                    try
                    {
                        // A camera value that cannot be read falls back to Unknown without
                        // stopping the rest of the parse.
                        _gmCamera = (GMCameraEnum)GetXmlValueInt(abstracts, X_GMCAMERA);
                    }
                    catch (Exception)
                    {
                        _gmCamera = GMCameraEnum.Unknown;
                    }

                    // Unlike the camera, a failure here reaches the outer catch, which calls Init
                    // with Unknown endpoints and Fail; fields already read keep their values.
                    _distance = GetXmlValueInt(abstracts, X_TAG1);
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
