/*
 * Returns the participants of a conference as a list of user id, user name and institution name,
 * and maps that list to and from XML. GetXml writes the header and the conference id, then a List
 * element holding one ConfParticipant element per entry, in list order. InitfromXmlInternal reads
 * the same layout back through GetConfParticipants, which rebuilds the collection from scratch. A
 * command mismatch or any parsing error leaves the message in a failed state.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace ZalsaNex
{
    [Serializable]
    public class GetFarSideConfParticipantsResp : BaseMessage<GetFarSideConfParticipantsResp>
    {

        public int _conferenceId;
        /// <summary>
        /// Starts empty; Init replaces it with the caller's list reference, so later changes the
        /// caller makes to that list appear in what GetXml writes.
        /// </summary>
        public List<ConfParticipant> _cpCol;


        public GetFarSideConfParticipantsResp()

        {
            CommandId = CapSureRemoteCmd.GetFarSideConfParticipantsRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _conferenceId = 0;
            _cpCol = new List<ConfParticipant>();
        }


        public void Init(
            ApplicationEndpoint sourceEndpoint, 
            ApplicationEndpoint destinationEndpoint, 
            CapSureRemoteCmdResult statusResultId, 
            int conferenceId,           
            List<ConfParticipant> cpCol)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            StatusResultId = statusResultId;
            _conferenceId = conferenceId;
            _cpCol = cpCol;
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The List element is appended even when the collection is null or empty, so the reader
        /// always finds it. Each entry becomes one ConfParticipant element with three children, in
        /// the order user id, user name, institution name.
        /// </summary>
        private void AddConfParticipants(ref XmlDocument doc, ref XmlNode commandNode)
        {
            XmlNode listNode = doc.CreateElement(X_LIST);

            //we have at least one participant to add
            if (_cpCol != null && _cpCol.Count > 0)
            {
                foreach (var cp in _cpCol)
                {
                    XmlNode cpNode = doc.CreateElement(X_CONFPARTICIPANT);

                    //UserId
                    XmlNode userIdNode = doc.CreateElement(X_USERID);
                    // The id is written with ToString and read back with GetXmlValueDecimal, so
                    // the two must agree on the number format.
                    userIdNode.AppendChild(doc.CreateTextNode(cp._userId.ToString()));
                    cpNode.AppendChild(userIdNode);

                    //UserName
                    XmlNode userNameNode = doc.CreateElement(X_USERNAME);
                    userNameNode.AppendChild(doc.CreateTextNode(cp._userName));
                    cpNode.AppendChild(userNameNode);

                    //InstitutionName
                    XmlNode instNameNode = doc.CreateElement(X_INSTNAME);
                    instNameNode.AppendChild(doc.CreateTextNode(cp._institutionName));
                    cpNode.AppendChild(instNameNode);

                    listNode.AppendChild(cpNode);
                }
            }

            commandNode.AppendChild(listNode);
        }

        /// <summary>
        /// Throws if the List element is absent, because Element then returns null;
        /// InitfromXmlInternal catches that and marks the message failed. Entries are added in
        /// document order, so a round trip keeps the original order.
        /// </summary>
        private void GetConfParticipants(ref XElement abstracts)
        {
            _cpCol = null;
            _cpCol = new List<ConfParticipant>();

            foreach (var el in from el in abstracts.Element(X_LIST).Elements(X_CONFPARTICIPANT) select el)
            {
                ConfParticipant cp = new ConfParticipant();
                cp._userId = GetXmlValueDecimal(el, X_USERID);
                cp._userName = GetXmlValueString(el, X_USERNAME);
                cp._institutionName = GetXmlValueString(el, X_INSTNAME);
                _cpCol.Add(cp);
            }
        }


        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode xmlCmdNode = null;

            // Any exception, including one raised inside the participant loop, makes GetXml return
            // null.
            try
            {
                CreateInitialXml(ref xmlDoc, ref xmlCmdNode);
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref xmlCmdNode, X_CONFERENCEID, _conferenceId);
                AddConfParticipants(ref xmlDoc, ref xmlCmdNode);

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

                if (CommandId == CapSureRemoteCmd.GetFarSideConfParticipantsRespCmd)
                {
                    var callAnalyticRespInt = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)callAnalyticRespInt;

                    _conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                    // The status and conference id are read before the list, so if reading the
                    // list throws, the catch below still resets the status to Fail.
                    GetConfParticipants(ref abstracts);
                }
                else
                {
                    Init(
                        ApplicationEndpoint.Unknown, 
                        ApplicationEndpoint.Unknown,
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                Init(
                    ApplicationEndpoint.Unknown, 
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }

    }
}
