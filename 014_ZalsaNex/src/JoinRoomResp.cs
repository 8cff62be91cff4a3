/*
 * Carries the reply to a join-room request: a status, a conference id and a user key. The sender
 * calls Init with every value, and GetJSON or GetXml emits them. The receiver restores them
 * through InitFromJSON or InitfromXmlInternal. The conference id starts at -1 and the user key at
 * 0 until Init or a parse sets them.
 */
using System;
using System.Linq;

using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Serialization;


namespace ZalsaNex
{
    [Serializable()]
    public class JoinRoomResp : BaseMessage<JoinRoomResp>
    {
        public int conferenceId;
        public decimal userPk;

        public JoinRoomResp() : base()
        {
            this.CommandId = CapSureRemoteCmd.JoinRoomRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this.conferenceId = -1;
            this.userPk = 0;
        }

        /// <summary>
        /// confId and upk are stored without checks, so a negative id or zero key passes through
        /// unchanged.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, int confId, decimal upk)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId = statusResultId;
            this.conferenceId = confId;
            this.userPk = upk;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /*
         * {"Result":int,"ConferenceId":int,"UserPk":decimal}
         * */
        public string GetJSON()
        {
            int status = (int)this.StatusResultId;
            // Numbers are inserted unquoted. For example, status 0, conference 12 and userPk 5
            // give {"Result":0,"ConferenceId":12,"UserPk":5}.
            string jsonResp = "{\"Result\":" + status + ",\"ConferenceId\":" + conferenceId + ",\"UserPk\":" + userPk + "}";
            return jsonResp;
        }

        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool retVal = false;

            try
            {
                //access from json_o
                dynamic json = json_o;

                // Each cast converts a dynamic member at run time. A missing or incompatible
                // member throws, the catch leaves retVal false, and fields assigned before the
                // failure keep their new values.
                StatusResultId = (CapSureRemoteCmdResult)json.Result;
                conferenceId = (int)json.ConferenceId;
                userPk = (decimal)json.UserPk;
                retVal = true;
            }
            catch (Exception ex) { }

            return retVal;
        }

        public override byte[] GetXml()
        {
            byte[] reqMessagePayload = null;

            XmlDocument xmlDoc = null;
            XmlNode rootXmlNode = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref rootXmlNode);

                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_STATUS, StatusResultId2Str());
                // conferenceId and userPk are passed as int and decimal values rather than
                // converted to strings first.
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_CONFERENCEID, conferenceId);
                AddXmlElementLevel2(ref xmlDoc, ref rootXmlNode, X_USERPK, userPk);

                reqMessagePayload = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                reqMessagePayload = null;
            }

            return reqMessagePayload;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only JoinRoomRespCmd reads the status, conference id and user key. Any other id,
                // or an exception while reading, yields a Fail message with Unknown endpoints.
                if (CommandId == CapSureRemoteCmd.JoinRoomRespCmd)
                {
                    int status = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)status;
                    conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    // The key is read as a decimal to match its field type and the JSON path.
                    userPk = GetXmlValueDecimal(abstracts, X_USERPK);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
