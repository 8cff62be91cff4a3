/*
 * Models a call-end request carrying caller and callee user ids and a conference id, convertible
 * to a transport byte stream, a hand-built JSON string and XML, and restorable from JSON or XML.
 * The constructor sets the ids to zero and both endpoints to unknown, and Init then fills them and
 * resets the status to NoStatus. Parse errors are swallowed: JSON loading returns false and XML
 * loading takes a failed-status path.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class CallEndReq : BaseMessage<CallEndReq>
    {
        public decimal _CallerUserId;
        public decimal _CalleeUserId;
        public int _conferenceId;

        public CallEndReq()
        {
            CommandId = CapSureRemoteCmd.CallEndReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _CallerUserId = 0;
            _CalleeUserId = 0;
            _conferenceId = 0;
        }

        public void Init(ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint,
            decimal callerUserId,
            decimal calleeUserId,
            int conferenceId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _CallerUserId = callerUserId;
            _CalleeUserId = calleeUserId;
            _conferenceId = conferenceId;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            // The numbers are written unquoted, so ids 12 and 34 with conference 5 give
            // {"CallerUserId":12,"CalleeUserId":34,"conferenceId":5}.
            var encodestring = "{\"CallerUserId\":" + _CallerUserId + ",\"CalleeUserId\":" + _CalleeUserId + ",\"conferenceId\":" + _conferenceId + "}";
            return encodestring;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            // The base result is ignored, so the return value reflects only the three fields read
            // below.
            base.InitFromJSON((object)json_o);
            bool success = false;
            try
            {
                _CallerUserId = (decimal)json_o.CallerUserId;
                _CalleeUserId = (decimal)json_o.CalleeUserId;
                // A missing or non-convertible member throws here, leaving fields already assigned
                // in place and returning false.
                _conferenceId = (int)json_o.conferenceId;
                success = true;
            }
            catch (Exception)
            {
            }
            return success;
        }

        public override byte[] GetXml()
        {
            byte[] xmlbytes = null;
            XmlDocument xdoc = null;
            XmlNode docNode = null;

            try
            {
                CreateInitialXml(ref xdoc, ref docNode);
                // Elements go in the order command id, status, caller, callee, conference, and
                // InitfromXmlInternal reads them back by name.
                AddXmlElementLevel2(ref xdoc, ref docNode, X_COMMAND_ID, (CommandId2Str()));
                AddXmlElementLevel2(ref xdoc, ref docNode, X_STATUS, (StatusResultId2Str()));
                AddXmlElementLevel2(ref xdoc, ref docNode, X_CALLERUSERID, (_CallerUserId));
                AddXmlElementLevel2(ref xdoc, ref docNode, X_CALLEEUSERID, (_CalleeUserId));
                AddXmlElementLevel2(ref xdoc, ref docNode, X_CONFERENCEID, (_conferenceId));
                xmlbytes = XmlDocument2ByteArray(xdoc);
            }
            catch
            {
                // Any failure returns null instead of partial XML, so callers must check for null.
                xmlbytes = null;
            }
            return xmlbytes;

        }
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;
                // Only a CallEndReqCmd payload fills the fields, and any other command takes the
                // three-argument Init with a Fail status.
                if (CommandId == CapSureRemoteCmd.CallEndReqCmd)
                {
                    int sId = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)sId;
                    _CallerUserId = GetXmlValueDecimal(abstracts, X_CALLERUSERID);
                    _CalleeUserId = GetXmlValueDecimal(abstracts, X_CALLEEUSERID);
                    _conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Read errors partway through take the same failure path, after some fields may
                // already be set.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
