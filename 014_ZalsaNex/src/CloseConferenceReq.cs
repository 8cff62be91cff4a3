/*
 * Requests closing a conference identified by an integer id and moves that id through XML. Init
 * sets the endpoints and the id. GetXml writes only the command id and the conference id, and
 * InitfromXmlInternal reads the id back when the command id matches.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class CloseConferenceReq : BaseMessage<CloseConferenceReq>
    {
        public int conferenceId;

		public CloseConferenceReq()
		{
			CommandId = DraneRenRemoteCmd.CloseConferenceReqCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
            // -1 marks a request whose conference id has not yet been set by Init or parsed from
            // XML.
            conferenceId = -1;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int _conferenceId)
        {
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;

            conferenceId = _conferenceId;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        public override byte[] GetXml()
        {
            #region catch all

			byte[] b = null;

            try
            {
                System.Xml.XmlDocument _xmlDocument = null;
                System.Xml.XmlNode _xmlNodeLevel1 = null;

                CreateInitialXml(ref _xmlDocument, ref _xmlNodeLevel1);

				AddXmlElementLevel2(ref _xmlDocument, ref _xmlNodeLevel1, X_COMMAND_ID, CommandId2Str());
                // No status element is written, so a receiver gets only the command and the id.
                AddXmlElementLevel2(ref _xmlDocument, ref _xmlNodeLevel1, X_CONFERENCEID, conferenceId);

                b = XmlDocument2ByteArray(_xmlDocument);
            }
			catch
			{
                b = null;
			}
            return b;
            #endregion
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, DraneRenRemoteCmd cmd)
		{
			try
			{
                CommandId = cmd;

                if (CommandId == DraneRenRemoteCmd.CloseConferenceReqCmd)
				{
                    // Only the id is parsed, and StatusResultId keeps whatever it held before.
                    conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
                }
				else
				{
                    // A different command id, or any failure while parsing, resets the message
                    // through Init with Unknown endpoints and the Fail result.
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
