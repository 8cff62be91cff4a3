/*
 * Request that names one application endpoint, separate from the source and destination endpoints
 * that route the message. The named endpoint travels as its integer value, either in the XML
 * element after the status or in a JSON object with a single Endpoint member. Both parsers turn
 * that integer back into an ApplicationEndpoint through Int2ApplicationEndpoint. Init sets the
 * routing and the named endpoint together and resets the status to NoStatus.
 */
using System;
using System.Xml;
using System.Xml.Linq;
namespace ZalsaNex
{
    [Serializable]
    public class IsEndpointConnectedReq : BaseMessage<IsEndpointConnectedReq>
    {
        /// <summary>
        /// The endpoint being asked about. It is Unknown until Init or a parser sets it.
        /// </summary>
        public ApplicationEndpoint _appEndpoint;

        public IsEndpointConnectedReq() : base()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.IsEndpointConnectedReqCmd;
            _appEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ApplicationEndpoint appEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _appEndpoint = appEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int iEp = (int)_appEndpoint;
            // An endpoint whose integer is 3 yields {"Endpoint":3}. InitFromJSON expects this same
            // member name.
            string jsonPayload = "{\"Endpoint\":" + iEp.ToString() + "}";
            return jsonPayload;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The object cast binds the base call statically instead of through the dynamic
            // argument.
            base.InitFromJSON((object)json_o);
            bool ok = false;
            try
            {
                // The int conversion of the dynamic member throws if Endpoint is absent or not
                // numeric. The catch then leaves ok false and _appEndpoint unchanged.
                _appEndpoint = Int2ApplicationEndpoint((int)json_o.Endpoint);
                ok = true;
            }
            catch (Exception)
            {
            }
            return ok;
        }

        /// <summary>
        /// The cast keeps the number as it is, including numbers that match no named member, so a
        /// value read from JSON or XML passes through unchanged.
        /// </summary>
        private ApplicationEndpoint Int2ApplicationEndpoint(int iAppEp)
        {
            ApplicationEndpoint epRet = ApplicationEndpoint.Unknown;
            try
            {
                epRet = (ApplicationEndpoint)iAppEp;
            }
            catch
            {
                epRet = ApplicationEndpoint.Unknown;
            }
            return epRet;
        }

        public override byte[] GetXml()
        {
            byte[] bb = null;

            XmlDocument doc = null;
            XmlNode root = null;

            try
            {
                CreateInitialXml(ref doc, ref root);
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsEndpointConnectedReq>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsEndpointConnectedReq>.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsEndpointConnectedReq>.X_ENDPOINT, (int)_appEndpoint);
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
                // Status and endpoint are read only when the command id matches. Otherwise, or if
                // a read throws, the message is marked Fail with Unknown routing endpoints.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.IsEndpointConnectedReqCmd)
                {
                    int iCmdResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iCmdResultId;
                    _appEndpoint = Int2ApplicationEndpoint(GetXmlValueInt(abstracts, X_ENDPOINT));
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
