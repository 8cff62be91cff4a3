/*
 * Answers a close-remote-routing request with a status result. Init sets the endpoints and the
 * status, and GetXml writes the command id and the status. InitfromXmlInternal reads the status
 * back when the command id matches and falls back to Fail on a mismatch or an error.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class CloseRemoteRoutingResp : BaseMessage<CloseRemoteRoutingResp>
    {
        public CloseRemoteRoutingResp()
        {
            CommandId = DraneRenRemoteCmd.CloseRemoteRoutingRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId)
        {
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;

            // The status is the only payload, and the constructor does not set it, so the caller
            // must pass Success or Fail here.
            StatusResultId = statusResultId;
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

                b = XmlDocument2ByteArray(_xmlDocument);
            }
			catch
			{
                // A failure anywhere in building the document gives null, so callers must test the
                // result before sending it.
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

                if (CommandId == DraneRenRemoteCmd.CloseRemoteRoutingRespCmd)
				{
					int statusInt = GetXmlValueInt(abstracts, X_STATUS);
					// The element is read as an integer and cast, so a value outside the defined
					// results is kept as an unnamed enum value rather than rejected.
					StatusResultId = (DraneRenRemoteCmdResult)statusInt;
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
