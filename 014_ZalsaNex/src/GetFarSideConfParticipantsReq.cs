/*
 * Requests the participant list for one conference, identified by an integer id, and maps the
 * request to and from XML. Init fills the endpoints and the id and sets the status to NoStatus,
 * since a request has no outcome yet. GetXml writes the command id, the status and the conference
 * id. InitfromXmlInternal reads the status and the id back when the command matches, or records a
 * failed state.
 */
#region Using Directives

using System;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace ZalsaNex
{
    [Serializable]
    public class GetFarSideConfParticipantsReq : BaseMessage<GetFarSideConfParticipantsReq>
    {

        /// <summary>
        /// Defaults to 0 until Init or parsing sets it; GetXml writes it as the X_CONFERENCEID
        /// element.
        /// </summary>
        public int _conferenceId;


        public GetFarSideConfParticipantsReq()

        {
            CommandId = CapSureRemoteCmd.GetFarSideConfParticipantsReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _conferenceId = 0;
        }


        public void Init(
            ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint,
            int conferenceId)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _conferenceId = conferenceId;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlCmdNode = null;

            // Returns null rather than throwing if any step of building the document fails.
            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlCmdNode);
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_CONFERENCEID, _conferenceId);

                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                bytes = null;
            }

            return bytes;
        }


        protected override void InitfromXmlInternal(
            XElement abstracts, 
            CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.GetFarSideConfParticipantsReqCmd)
                {
                    var callAnalyticRespInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)callAnalyticRespInt;

                    // A missing or non-numeric conference id is handled by GetXmlValueInt; if that
                    // call throws, the catch below marks the message failed.
                    _conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                }
                else
                {
                    // base is named explicitly because this class's own Init takes a conference id
                    // in third place, while the base overload takes the status instead.
                    base.Init(
                        ApplicationEndpoint.Unknown, 
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                base.Init(
                    ApplicationEndpoint.Unknown, 
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
