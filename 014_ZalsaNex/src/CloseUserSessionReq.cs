/*
 * Requests that a user session identified by a GUID token be closed. Init sets the endpoints and
 * the token and marks the status NoStatus. GetXml writes the command id, status and token, and
 * InitfromXmlInternal reads the status and token back when the command id matches.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class CloseUserSessionReq : BaseMessage<CloseUserSessionReq>
    {
        public Guid _SessionToken;

		public CloseUserSessionReq()
		{
			CommandId = DraneRenRemoteCmd.CloseUserSessionReqCmd; 
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
			// Guid.Empty marks a request with no token until Init or XML parsing sets one.
			_SessionToken = Guid.Empty;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, Guid sessionToken)
        {
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			_SessionToken = sessionToken;
			StatusResultId = DraneRenRemoteCmdResult.NoStatus;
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
				// Guid.ToString() uses the default hyphenated form of 8-4-4-4-12 hex digits, which
				// the receiver parses back with GetXmlValueGuid.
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

				if (CommandId == DraneRenRemoteCmd.CloseUserSessionReqCmd)
				{
					int statusInt = GetXmlValueInt(abstracts, X_STATUS);
					// The status is assigned before the token is read, so a token that fails to
					// parse passes control to the fallback Init in the catch block.
					StatusResultId = (DraneRenRemoteCmdResult)statusInt;

					_SessionToken = GetXmlValueGuid(abstracts, X_TOKEN);
				}
				else
				{
					// Any other command id is reset with Unknown endpoints and the Fail result
					// instead of being parsed.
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
