/*
 * Replies to a close-user-session request with a status and the session token concerned. Init sets
 * the endpoints, status and token together. GetXml writes the command id, status and token, and
 * InitfromXmlInternal reads them back when the command id matches. Mismatches and errors go to the
 * Fail fallback.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class CloseUserSessionResp : BaseMessage<CloseUserSessionResp>
    {
        public Guid _SessionToken;

		public CloseUserSessionResp()
		{
			CommandId = DraneRenRemoteCmd.CloseUserSessionRespCmd; 
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
			// The status defaults to Fail, so a response built without Init reports failure rather
			// than success.
			StatusResultId = DraneRenRemoteCmdResult.Fail;
			// Guid.Empty stands for no token until Init or parsing supplies one.
			_SessionToken = Guid.Empty;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId, Guid sessionToken)
        {
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			// Unlike the request, the caller chooses the status here, so one type carries both
			// Success and Fail outcomes.
			StatusResultId = statusResultId;
			_SessionToken = sessionToken;
		}

        public Guid GetSessionToken()
        {
            return _SessionToken;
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
				AddXmlElementLevel2(ref _xmlDocument, ref _xmlNodeLevel1, X_STATUS, StatusResultId2Str());
				AddXmlElementLevel2(ref _xmlDocument, ref _xmlNodeLevel1, X_TOKEN, GetSessionToken().ToString());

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

				if (CommandId == DraneRenRemoteCmd.CloseUserSessionRespCmd)
				{
					int statusInt = GetXmlValueInt(abstracts, X_STATUS);
					// The integer is cast without a range check, so an undefined value is stored
					// as it is. The token is then parsed from its text form.
					StatusResultId = (DraneRenRemoteCmdResult)statusInt;

					_SessionToken = GetXmlValueGuid(abstracts, X_TOKEN);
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
