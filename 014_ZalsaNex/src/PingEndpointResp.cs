/*
 * Carries a reply to a ping: which application endpoint answered, whether it is running, a version
 * string and an audio output setting. These four values travel in three forms.
 * GetTransportByteStream passes the whole object to the base GetByteStream. GetJSON and
 * InitFromJSON use a flat JSON object. GetXml and InitfromXmlInternal use level-2 elements placed
 * after the command id and status.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class PingEndpointResp : BaseMessage<PingEndpointResp>
    {
        public bool _isRunning;
        public ApplicationEndpoint _appEndpoint;
        public string _CSVersion;
        public string _audioOutputConfig;
        /// <summary>
        /// These defaults let an instance that never sees Init still serialize, with Unknown
        /// endpoints, isRunning false and both strings empty.
        /// </summary>
        public PingEndpointResp()
        {
            CommandId = CapSureRemoteCmd.PingEndpointRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _isRunning = false;
            _appEndpoint = ApplicationEndpoint.Unknown;
            _CSVersion = "";
            _audioOutputConfig = "";
        }
        /// <summary>
        /// The two trailing strings default to empty, so callers with no version or audio data can
        /// pass only the first five arguments.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, ApplicationEndpoint appEndpoint, bool isRunning, string CSVersion = "", string AudioOutputConfig = "")
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _appEndpoint = appEndpoint;
            _isRunning = isRunning;
            _CSVersion = CSVersion;
            _audioOutputConfig = AudioOutputConfig;
        }
        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The enum is written as its integer, so a member whose value is 3 produces
            // {"appEndpoint":3, and InitFromJSON casts that number back.
            int appEndpoint_i = (int)_appEndpoint;
            // ToLower turns the bool's "True" or "False" into the JSON literals true and false,
            // while the two strings are placed between quotes as they stand.
            return "{\"appEndpoint\":" + appEndpoint_i + ",\"isRunning\":" + _isRunning.ToString().ToLower() + ",\"CSVersion\":\"" + _CSVersion + "\",\"AudioOutputConfig\":\"" + _audioOutputConfig + "\"}";
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            bool b = false;
            // Each dynamic read throws if its member is missing or has the wrong type. The catch
            // then leaves b false, and any fields assigned before the failing line keep their new
            // values.
            try
            {
                _appEndpoint = (ApplicationEndpoint)((dynamic)json_o).appEndpoint;
                _isRunning = (bool)((dynamic)json_o).isRunning;
                _CSVersion = (string)((dynamic)json_o).CSVersion;
                _audioOutputConfig = (string)((dynamic)json_o).AudioOutputConfig;
                b = true;
            }
            catch (Exception)
            {
            }
            return b;
        }
        public override byte[] GetXml()
        {
            byte[] b = null;
            XmlDocument doc = null;
            XmlNode root = null;
            // Any exception while building the document makes the method return null, so callers
            // must check for it.
            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, X_ENDPOINT, (int)_appEndpoint);
                AddXmlElementLevel2(ref doc, ref root, X_ISRUNNING, _isRunning);
                AddXmlElementLevel2(ref doc, ref root, X_VERSION, _CSVersion);
                AddXmlElementLevel2(ref doc, ref root, X_AUDIOOUTDEVICE, _audioOutputConfig);
                b = XmlDocument2ByteArray(doc);
            }
            catch
            {
                b = null;
            }
            return b;
        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId takes the incoming command even when it does not match. Fields are
                // read only for a ping response; any other command, or a parse exception, falls
                // back to Init with Unknown endpoints and a Fail result.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.PingEndpointRespCmd)
                {
                    int statusResultId_int = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResultId_int;
                    _appEndpoint = (ApplicationEndpoint)GetXmlValueInt(abstracts, X_ENDPOINT);
                    _isRunning = GetXmlValueBool(abstracts, X_ISRUNNING);
                    _CSVersion = GetXmlValueString(abstracts, X_VERSION);
                    _audioOutputConfig = GetXmlValueString(abstracts, X_AUDIOOUTDEVICE);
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
