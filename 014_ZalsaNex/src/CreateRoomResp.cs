/*
 * Carries the answer to a room creation request: a result status, a conference number and a join
 * id string. Init sets all three along with the endpoints. The same fields travel either as JSON
 * through GetJSON and InitFromJSON, or as XML through GetXml and InitfromXmlInternal.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
    [Serializable]
    public class CreateRoomResp : BaseMessage<CreateRoomResp>
    {
       
        /// <summary>
        /// The constructor overwrites this initializer's 0, so a new instance holds -1 until Init
        /// or a decoder sets it.
        /// </summary>
        public int conferenceId = 0;
        public string joinId = null;

        public CreateRoomResp()
            : base()
        {
            CommandId = CapSureRemoteCmd.CreateRoomRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            conferenceId = -1;
            joinId = "";
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, int confId, string jId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            conferenceId = confId;
            joinId = jId;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public string GetJSON()
        {
            int resultInt = (int)this.StatusResultId;
            // The status goes out as its integer and joinId is placed between quotes as is:
            // conferenceId 42 and joinId "abc" give {"Result":n,"ConferenceId":42,"JoinId":"abc"},
            // where n is the status value.
            return "{\"Result\":" + resultInt 
                    + ",\"ConferenceId\":" + conferenceId 
                    + ",\"JoinId\":\"" + joinId 
                    + "\"}";
        }

        public override bool InitFromJSON(Object json_o)
        {
            base.InitFromJSON(json_o);
            bool ret = false;

            try
            {
                dynamic json = json_o;

                // Reads the members through dynamic casts. If a member is missing or of the wrong
                // type, the cast throws and the catch returns false, while fields set before the
                // failure keep their new values.
                this.StatusResultId = (CapSureRemoteCmdResult)json.Result;
                this.conferenceId = (int)json.ConferenceId;
                this.joinId = (string)json.JoinId;

                ret = true;
            }
            catch (Exception ex)
            {
                
            }
            return ret;
        }

        public override byte[] GetXml()
        {
            byte[] retBytes = null;
            XmlDocument dom =  null;
            XmlNode commandNode = null;
            try
            {
                CreateInitialXml(ref dom, ref commandNode);
                AddXmlElementLevel2(ref dom, ref commandNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref dom, ref commandNode, X_STATUS, this.StatusResultId2Str());
                AddXmlElementLevel2(ref dom, ref commandNode, X_CONFERENCEID, conferenceId);
                AddXmlElementLevel2(ref dom, ref commandNode, X_JOINID, joinId);

                retBytes = XmlDocument2ByteArray(dom);
            }
            catch
            {
                // Any exception while building the document returns null instead of throwing.
                retBytes = null;
            }
            return retBytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd; // get real command id
                if (this.CommandId == CapSureRemoteCmd.CreateRoomRespCmd)
                {
                    int statusIntValue = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)statusIntValue;

                    // If reading either value throws, the catch below marks the whole response
                    // failed.
                    conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    joinId = GetXmlValueString(abstracts, X_JOINID);
                }
                else
                {
                    // A mismatched command id takes the same path as an exception: the base
                    // three-argument Init sets Unknown endpoints and Fail status.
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
