/*
 * Defines a request/response pair of messages that ask whether a pending call is still valid and
 * carry the answer back. The request carries a conference id and the caller and callee user ids;
 * the response carries only a status result. Each message can be turned into a transport byte
 * stream, JSON text or XML bytes, and filled back from JSON or XML. Parsing from XML checks the
 * command id first and falls back to a Fail status on a mismatch or any error.
 */
using System;
using System.Xml;
using System.Xml.Linq;
#pragma warning disable CS1591


namespace ZalsaNex
{
    /// <summary>
    /// Request message; all three ids start at -1 until Init or a parse sets them.
    /// </summary>
    [Serializable]
    public class IsPendingCallValidReq : BaseMessage<IsPendingCallValidReq>
    {
        public int conferenceId;
        /// <summary>
        /// Caller and callee ids are decimal, so the XML and JSON readers below must read them as
        /// decimals, not ints.
        /// </summary>
        public decimal callerUserId;
        public decimal calleeUserId;

        public IsPendingCallValidReq()
        {
            this.CommandId           = CapSureRemoteCmd.IsPendingCallValidReqCmd;
            this.SourceEndpoint      = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            // -1 marks each id as not yet set.
            this.conferenceId        = -1;
            this.callerUserId        = -1;
            this.calleeUserId        = -1;
        }

        /// <summary>
        /// Sets the endpoints and ids and clears the status to NoStatus, so a reused message does
        /// not keep an earlier result.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int confId, decimal callerId, decimal calleeId)
        {
            this.SourceEndpoint      = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this.StatusResultId      = CapSureRemoteCmdResult.NoStatus;
            this.conferenceId        = confId;
            this.callerUserId        = callerId;
            this.calleeUserId        = calleeId;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        //================================================================================
        public string GetJSON()
        {
            // Built by string concatenation with unquoted numbers, e.g. conferenceId 7, caller 12,
            // callee 34 gives {"conferenceId":7,"callerUserId":12,"calleeUserId":34}.
            return "{\"conferenceId\":"+this.conferenceId+ 
                   ",\"callerUserId\":"+this.callerUserId+
                    ",\"calleeUserId\":"+this.calleeUserId+"}";
        }
        public override bool InitFromJSON(object json_o)
        {
            // The base reads its own fields first; this class then reads only its three ids.
            base.InitFromJSON(json_o);
            Boolean bRetVal = false;
            try
            {

                // Each member is read through dynamic binding, so a missing member or a failed
                // cast throws and the method returns false, but any id assigned before the failure
                // keeps its new value.
                dynamic dy_object = json_o;
                this.conferenceId = (int)dy_object.conferenceId;
                this.callerUserId = (decimal)dy_object.callerUserId;
                this.calleeUserId = (decimal)dy_object.calleeUserId;
                bRetVal = true;
            }
            catch (Exception )
            {
            }
            return bRetVal;
        }
        //================================================================================

        public override byte[] GetXml()
        {
            byte[] barrXmlByte=null;
            XmlDocument objXMLDoc=null;
            XmlNode objZalsaNexNode=null;
            try
            {
                // CreateInitialXml must run first because it creates the document and the node
                // that every later element is added under.
                this.CreateInitialXml(ref objXMLDoc, ref objZalsaNexNode);
                
                // Command id and status come first, followed by the three ids under the same node.
                this.AddXmlElementLevel2(ref objXMLDoc, ref objZalsaNexNode, BaseMessage<IsPendingCallValidReq>.X_COMMAND_ID, this.CommandId2Str());
                this.AddXmlElementLevel2(ref objXMLDoc, ref objZalsaNexNode, BaseMessage<IsPendingCallValidReq>.X_STATUS, this.StatusResultId2Str());
                
                this.AddXmlElementLevel2(ref objXMLDoc, ref objZalsaNexNode, BaseMessage<IsPendingCallValidReq>.X_CONFERENCEID, this.conferenceId);
                this.AddXmlElementLevel2(ref objXMLDoc, ref objZalsaNexNode, BaseMessage<IsPendingCallValidReq>.X_CALLERUSERID, this.callerUserId);
                this.AddXmlElementLevel2(ref objXMLDoc, ref objZalsaNexNode, BaseMessage<IsPendingCallValidReq>.X_CALLEEUSERID, this.calleeUserId);

                barrXmlByte = this.XmlDocument2ByteArray(objXMLDoc);
            }
            catch
            {
                // Any failure while building yields null instead of partial bytes, so callers must
                // check for null.
                barrXmlByte = null;
            }
            return barrXmlByte;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is overwritten with the parsed command before the check, so a mismatch
                // still shows which command arrived.
                this.CommandId = cmd;
                if (this.CommandId == CapSureRemoteCmd.IsPendingCallValidReqCmd)
                {
                    // The status arrives as an integer and is cast straight to the enum without a
                    // range check.
                    int nStatusResultId = this.GetXmlValueInt(abstracts, BaseMessage<IsPendingCallValidReq>.X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)(nStatusResultId);

                    this.conferenceId = this.GetXmlValueInt(abstracts, BaseMessage<IsPendingCallValidReq>.X_CONFERENCEID);
                    this.callerUserId = this.GetXmlValueDecimal(abstracts, BaseMessage<IsPendingCallValidReq>.X_CALLERUSERID);
                    this.calleeUserId = this.GetXmlValueDecimal(abstracts, BaseMessage<IsPendingCallValidReq>.X_CALLEEUSERID);
                }
                else
                {
                    // A command that is not this request resets the message to unknown endpoints
                    // with a Fail status.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // On a parse error, ids read before the error keep their values while the status
                // becomes Fail.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
    //================================================================================
    [Serializable]
    public class IsPendingCallValidResp : BaseMessage<IsPendingCallValidResp>
    {
        /// <summary>
        /// Response message that carries no fields of its own; its whole answer is StatusResultId.
        /// </summary>
        public IsPendingCallValidResp()
        {
            this.CommandId = CapSureRemoteCmd.IsPendingCallValidRespCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            // Starts with NoStatus; the real result is set later or comes from a parse.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }
        //================================================================================
        public  string GetJSON()
        {
            // The enum is written as its integer value, e.g. a status whose value is 2 gives
            // {"Result":2}.
            int result = (int)this.StatusResultId;
            return "{\"Result\":" + result + "}";
        }
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);
            Boolean bRetVal = false;
            try
            {

                dynamic dy_object = json_o;
                // Reads the Result member and casts it to the status enum; if the member is
                // missing, the exception is swallowed and false is returned.
                this.StatusResultId = (CapSureRemoteCmdResult)dy_object.Result;

                bRetVal = true;
            }
            catch (Exception)
            {
            }
            return bRetVal;
        }

        //================================================================================

        public override byte[] GetXml()
        {
            byte[] barrXmlByte = null;
            XmlDocument objXMLDoc = null;
            XmlNode objZalsaNexNode = null;
            try
            {
                // The document must be created before the command and status elements can be added
                // to it.
                this.CreateInitialXml(ref objXMLDoc, ref objZalsaNexNode);

                this.AddXmlElementLevel2(ref objXMLDoc, ref objZalsaNexNode, BaseMessage<IsPendingCallValidResp>.X_COMMAND_ID, this.CommandId2Str());
                this.AddXmlElementLevel2(ref objXMLDoc, ref objZalsaNexNode, BaseMessage<IsPendingCallValidResp>.X_STATUS, this.StatusResultId2Str());

                barrXmlByte = this.XmlDocument2ByteArray(objXMLDoc);
            }
            catch
            {
                // Null signals that serialization failed.
                barrXmlByte = null;
            }
            return barrXmlByte;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;
                // Only the response command id is accepted; anything else is treated as a failed
                // message.
                if (this.CommandId == CapSureRemoteCmd.IsPendingCallValidRespCmd)
                {
                    int nStatusResultId = this.GetXmlValueInt(abstracts, BaseMessage<IsPendingCallValidResp>.X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)(nStatusResultId);

                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Any exception while reading the status leaves the response with unknown
                // endpoints and a Fail status.
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }

        }
    }
}
