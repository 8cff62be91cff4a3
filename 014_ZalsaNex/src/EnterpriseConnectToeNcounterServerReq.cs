/*
 * Builds, encodes and decodes a request asking for a connection to a server at a given IP address
 * and port for a conference id. Init fills the three values and resets the status to NoStatus.
 * GetXml and GetJSON write the values out, and InitFromJSON and InitfromXmlInternal read them
 * back. The XML form also carries the command id and status, which the JSON form leaves out.
 */
using System;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class EnterpriseConnectToeNcounterServerReq : BaseMessage<EnterpriseConnectToeNcounterServerReq>
    {
        public EnterpriseConnectToeNcounterServerReq(): base()
        {
            CommandId = DraneRenRemoteCmd.EnterpriseConnectToeNcounterServerReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            // The address starts as an empty string rather than null, so encoding an unfilled
            // instance does not pass a null value.
            _ip = "";
            _port = 0;
            _conferenceId = 0;
        }
        public string _ip;
        public int _port;
        public int _conferenceId;
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string ip, int port, int conferenceId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _ip = ip;
            _port = port;
            _conferenceId = conferenceId;
            // A request carries no result yet, so Init always clears the status to NoStatus.
            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return base.GetByteStream(this);
        }
        public string GetJSON()
        {
            return "{\"ip\":\"" + _ip + "\",\"port\":" + _port + ",\"conferenceId\":" + _conferenceId + "}";
        }
        public override bool InitFromJSON(dynamic json_o)
        {
            // The object cast keeps the base call statically bound, since a base access cannot
            // take a dynamic argument. Exceptions from the base call are not caught here.
            base.InitFromJSON((object)json_o);
            bool ret = false;
            try
            {
                var json_info = json_o;
                _ip = 				(string)json_info.ip;
                _port = 			(int)json_info.port;
                // Any missing member or failed cast lands in the catch and returns false. Fields
                // assigned before the failure stay changed.
                _conferenceId = 	(int)json_info.conferenceId;
				
                ret = true;
            }
            catch (Exception) { }

            return ret;
        }
        public override byte[] GetXml()
        {
            byte[] return_value = null;
            XmlDocument xmlDoc = null;
            XmlNode abstractsNode = null;

            try
            {
                // Elements are added in the order command, status, address, port, conference id.
                // Any exception during building returns null instead of a partial document.
                CreateInitialXml(ref xmlDoc, ref abstractsNode);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_IPADDRESS, _ip);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_PORT, _port);
                AddXmlElementLevel2(ref xmlDoc, ref abstractsNode, BaseMessageConsts.X_CONFERENCEID, _conferenceId);
                return_value = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                return_value = null;
            }
            return return_value;
        }
        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                // The fields are read only when the received command matches this type. Otherwise,
                // or when a read throws, the object is reset through the three-argument Init with
                // unknown endpoints and Fail.
                if (this.CommandId == DraneRenRemoteCmd.EnterpriseConnectToeNcounterServerReqCmd)
                {
                    int this_STATUS_i = this.GetXmlValueInt(abstracts, BaseMessageConsts.X_STATUS);
                    this.StatusResultId = (DraneRenRemoteCmdResult)this_STATUS_i;
                    _ip 			=  this.GetXmlValueString(abstracts, BaseMessageConsts.X_IPADDRESS);
                    _port 			=  this.GetXmlValueInt(abstracts, BaseMessageConsts.X_PORT);
                    _conferenceId 	=  this.GetXmlValueInt(abstracts, BaseMessageConsts.X_CONFERENCEID);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
            }
        }
    }
}
