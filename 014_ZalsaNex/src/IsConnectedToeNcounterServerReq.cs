/*
 * Request message with no payload of its own, identified only by its command id and a status. It
 * can travel as XML, built by GetXml and read back by InitfromXmlInternal, or as JSON, where
 * GetJSON emits an empty object and InitFromJSON only runs the base handling. Construct it, then
 * call Init to set the endpoints and NoStatus before sending.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class IsConnectedToeNcounterServerReq : BaseMessage<IsConnectedToeNcounterServerReq>
    {
        public IsConnectedToeNcounterServerReq() : base()
        {
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            CommandId = CapSureRemoteCmd.IsConnectedToeNcounterServerReqCmd;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The JSON is an empty object because the request has no fields, and InitFromJSON reads
        /// nothing back to match it.
        /// </summary>
        public string GetJSON()
        {
            return "{}";
        }

        /// <summary>
        /// The argument is cast to object so that the base call is bound at compile time instead of
        /// through dynamic dispatch. Nothing is read afterwards, so this returns true whenever the
        /// base call does not throw.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ok = false;
            try
            {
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
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsConnectedToeNcounterServerReq>.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref root, BaseMessage<IsConnectedToeNcounterServerReq>.X_STATUS, StatusResultId2Str());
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
                // Status is read only for this request's own command id. For any other id, or if
                // the read throws, the three-argument Init is called with Unknown endpoints and
                // Fail.
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.IsConnectedToeNcounterServerReqCmd)
                {
                    int iCmdResultId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)iCmdResultId;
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
