/*
 * Carries a request that identifies a camera by an id and a label between application endpoints. A
 * sender uses the constructor and Init, then encodes with GetXml, GetTransportByteStream or
 * GetJSON. A receiver decodes with InitfromXmlInternal or InitFromJSON. The id travels under
 * X_IDENTIFIER and the label under X_DESC in both XML directions.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class SetCameraReq : BaseMessage<SetCameraReq>
    {
        public string id;
        public string label;

        public SetCameraReq()
        {
            CommandId = CapSureRemoteCmd.SetCameraReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            id = "";
            label = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
            string _id, string _label)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            // Init resets the status to NoStatus along with the endpoints, so a reused request
            // carries no earlier result.
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            id = _id;
            label = _label;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // Builds the JSON by concatenation, so id "7" and label "Lobby" give
            // {"id":"7","label":"Lobby"}, with the values inserted exactly as stored.
            var ret = "{\"id\":\"" + id + "\",\"label\":\"" + label + "\"}";

            return ret;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            var ret = false;
            try
            {
                dynamic json = json_o;
                // The explicit string casts throw on a missing or non-string member, so the method
                // returns false. If only label fails, id keeps its new value.
                id = (string)json.id;
                label = (string)json.label;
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
                AddXmlElementLevel2(ref doc, ref noderoot, X_IDENTIFIER, id);
                AddXmlElementLevel2(ref doc, ref noderoot, X_DESC, label);
                payload = XmlDocument2ByteArray(doc);
            }
            catch
            {
                // A null payload is the only failure signal, so callers must check for null before
                // sending.
                payload = null;
            }

            return payload;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is set from the incoming command even when it does not match, and then
                // the Fail path runs.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.SetCameraReqCmd)
                {
                    int statusVal = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusVal;
                    id = GetXmlValueString(abstracts, X_IDENTIFIER);
                    label = GetXmlValueString(abstracts, X_DESC);
                }
                else
                {
                    // Any command other than SetCameraReqCmd, or any read exception, falls back to
                    // the three-argument Init with unknown endpoints and a Fail status.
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
