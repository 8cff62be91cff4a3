/*
 * Asks for remote routing to be closed, and the message has no payload beyond its command id and
 * endpoints. GetXml writes only the command id, and InitfromXmlInternal only checks that the
 * incoming command id is this one.
 */
using System;

namespace ZalsaNex
{
    [Serializable]
    public class CloseRemoteRoutingReq : BaseMessage<CloseRemoteRoutingReq>
    {
        public CloseRemoteRoutingReq()
        {
            CommandId = DraneRenRemoteCmd.CloseRemoteRoutingReqCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
        {
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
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

                // A failure while building or converting the document returns null instead of
                // throwing.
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

				// A matching command id needs no further parsing. Any other id resets the message
				// with Unknown endpoints and the Fail result, as does an exception.
				if (CommandId != DraneRenRemoteCmd.CloseRemoteRoutingReqCmd)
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
