/*
 * Reply carrying a status and one connected flag, in either of two encodings. GetXml and
 * InitfromXmlInternal round-trip the flag as a boolean element placed after the status. GetJSON
 * and InitFromJSON use an object whose Result member holds the status integer and whose
 * IsConnected member holds the flag. The four-argument Init sets endpoints, status and flag
 * together before either encoding is produced.
 */
using System;
using System.Xml;
using System.Xml.Linq;
namespace ZalsaNex
{
    [Serializable]
    public class IsConnectedToeNcounterServerResp : BaseMessage<IsConnectedToeNcounterServerResp>
    {
        /// <summary>
        /// Defaults to false, the value reported until Init or one of the parsers sets it.
        /// </summary>
        public bool _isConnected;

        public IsConnectedToeNcounterServerResp() : base()
        {
            CommandId = CapSureRemoteCmd.IsConnectedToeNcounterServerRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _isConnected = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, bool isConencted)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _isConnected = isConencted;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int iStatus = (int)StatusResultId;

            // ToLower turns the .NET text True/False into the JSON literals true/false. For
            // example, a status whose integer is 2 with the flag set gives
            // {"Result":2,"IsConnected":true}.
            string jsonPayload = "{\"Result\":" + iStatus + ",\"IsConnected\":" + _isConnected.ToString().ToLower() + "}";
            return jsonPayload;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base call is bound statically through the object cast. Result is assigned before
            // IsConnected, so if the flag is missing or cannot be converted, the status has
            // already changed while false is returned. Any failure is caught and shows only in the
            // return value.
            base.InitFromJSON((object)json_o);
            bool ok = false;
            try
            {
                StatusResultId = (CapSureRemoteCmdResult)json_o.Result;
                _isConnected = (bool)json_o.IsConnected;
                ok = true;
            }
            catch (Exception)
            {
            }
            return ok;
        }

        public override byte[] GetXml()
        {
            byte[] bb = null;

            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsConnectedToeNcounterServerResp>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsConnectedToeNcounterServerResp>.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsConnectedToeNcounterServerResp>.X_ISCONNECTED, _isConnected);
                bb = XmlDocument2ByteArray(doc);
            }
            catch
            {
                bb = null;
            }
            return bb;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // If the command id is foreign, or a status or flag read throws, the
                // three-argument Init is called with Unknown endpoints and Fail.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.IsConnectedToeNcounterServerRespCmd)
                {
                    int iCmdResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iCmdResultId;
                    _isConnected = GetXmlValueBool(abstracts, X_ISCONNECTED);
                }
                else
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);

            }
        }
    }
}
