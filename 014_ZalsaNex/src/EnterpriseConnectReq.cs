/*
 * Carries a user id, user name and conference id between two application endpoints as a connect
 * request, and converts it to a byte stream, JSON text or XML and back from JSON or XML. The
 * constructor gives defaults, Init fills the payload before sending, and the readers refill it
 * from received data. Read failures never throw out: the JSON reader returns false and the XML
 * reader marks the message with a Fail result.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class EnterpriseConnectReq : BaseMessage<EnterpriseConnectReq>
    {

        /// <summary>
        /// Public fields hold the payload; Init and both readers overwrite them.
        /// </summary>
        public decimal _userId;
        public string _userName;
        public int _conferenceId;

        /// <summary>
        /// Starts with the connect-request command id, unknown endpoints, zero user and conference
        /// ids and an empty name.
        /// </summary>
        public EnterpriseConnectReq ()
        {
            CommandId = CapSureRemoteCmd.EnterpriseConnectReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _userId = 0;
            _userName = "";
            _conferenceId = 0;
        }

        /// <summary>
        /// Sets every payload field and resets the status to NoStatus, so a reused instance carries
        /// no result from an earlier reply.
        /// </summary>
        public void Init (ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, decimal userId, string userName, int conferenceId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _userId = userId;
            _userName = userName;
            _conferenceId = conferenceId;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;

        }

        public override byte[] GetTransportByteStream ()
        {
            return GetByteStream (this);
        }

        /// <summary>
        /// For user 5, name Ann and conference 7 this gives
        /// {"userId":5,"userName":"Ann","conferenceId":7}, with the numbers unquoted.
        /// </summary>
        public string GetJSON ()
        {
            // The user name is escaped so that quotes, backslashes and control characters stay
            // inside the string value.
            return "{\"userId\":" + _userId + ",\"userName\":\"" + HttpUtility.JavaScriptStringEncode(_userName) + "\",\"conferenceId\":" + _conferenceId + "}";
        }

        /// <summary>
        /// The base part is read first. If a property is missing or cannot be cast, the catch makes
        /// the result false, and fields assigned before the failing one keep their new values.
        /// </summary>
        public override bool InitFromJSON (Object json_o)
        {

            base.InitFromJSON (json_o);
            bool res = false;
            try {
                dynamic json = json_o;
                _userId = (decimal)json.userId;
                _userName = (string)json.userName;
                _conferenceId = (int)json.conferenceId;
                res = true;
            } catch (System.Exception ) {

            }
            return res;
        }


        /// <summary>
        /// Elements are written as command, status, user id, user name and conference id, in that
        /// order; any exception makes the result null instead of propagating.
        /// </summary>
        public override byte[] GetXml ()
        {
            byte[] output = null;
            XmlDocument doc = null;
            XmlNode root = null;

            try {
                CreateInitialXml (ref doc, ref root);
                AddXmlElementLevel2 (ref doc, ref root, X_COMMAND_ID, CommandId2Str ());
                AddXmlElementLevel2 (ref doc, ref root, X_STATUS, StatusResultId2Str ());
                AddXmlElementLevel2 (ref doc, ref root, X_USERID, _userId);
                AddXmlElementLevel2 (ref doc, ref root, X_USERNAME, _userName);
                AddXmlElementLevel2 (ref doc, ref root, X_CONFERENCEID, _conferenceId);

                output = XmlDocument2ByteArray (doc);
            } catch {
                output = null;
            }
            return output;
        }

        /// <summary>
        /// The payload is read only for the connect-request command; another command, or a failed
        /// read, resets the message through the three-argument Init with a Fail result.
        /// </summary>
        protected override void InitfromXmlInternal (XElement abstracts, CapSureRemoteCmd cmd)
        {
            try {
                CommandId = cmd;
                if (CommandId == CapSureRemoteCmd.EnterpriseConnectReqCmd) {
                    int statusResult = GetXmlValueInt (abstracts, X_STATUS);
                    // The integer is cast without a range check, so an unknown number becomes an
                    // undefined enum value.
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    _userId = GetXmlValueDecimal(abstracts, X_USERID);
                    _userName = GetXmlValueString (abstracts, X_USERNAME);
                    _conferenceId = GetXmlValueInt (abstracts, X_CONFERENCEID);
                } else {        // wrong stuff 
                    Init (ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }


            } catch {
                Init (ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }


    }
}
