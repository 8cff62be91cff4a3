using System;

namespace ZalsaNex
{
	/// <summary>
	/// Reply to the older join request, carrying a status and the conference that was joined.
	/// </summary>
	[Serializable]
	public class Signal_LegacyJoinResp : BaseMessage<Signal_LegacyJoinResp>
	{
#region Message Parameters

		public int conferenceId;

#endregion

		public Signal_LegacyJoinResp() : base()
		{
			//Initialize empty message with default parameter values
			this.CommandId = CapSureRemoteCmd.Signal_LegacyJoinRespCmd;
			this.SourceEndpoint = ApplicationEndpoint.Unknown;
			this.DestinationEndpoint = ApplicationEndpoint.Unknown;
			// -1 means no conference ID has been assigned yet.
			this.conferenceId = -1;
		}

		/// <summary>
		/// Unlike the request, the reply carries a status that must be set by the caller.
		/// </summary>
		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, int _conferenceId)
		{
			this.SourceEndpoint = sourceEndpoint;
			this.DestinationEndpoint = destinationEndpoint;
			this.StatusResultId = statusResultId;
			this.conferenceId = _conferenceId;
		}
	
		public override byte[] GetTransportByteStream()
		{
            return GetByteStream(this);
		}

        /// <remarks>
        /// We do not use builtin serializer for XML because the XMLSerializer's reflection-based optimization is disabled for security reasons
        /// https://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer%28v=vs.110%29.aspx#ShareSection
        /// </remarks>
        public override byte[] GetXml()
        {
            byte[] retByteArray = null;
            System.Xml.XmlDocument xmlDocument = null;
            System.Xml.XmlNode commandNode = null;
            try
            {
                //1. Create the XML tree in memory
                CreateInitialXml(ref xmlDocument, ref commandNode);

                //8. Add our parameters to the XML tree
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_LegacyJoinResp>.X_COMMAND_ID, CommandId2Str());
                // The status is written as its integer value, and the reader casts that integer
                // back to the enum, so the numeric enum values must match on both ends.
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_LegacyJoinResp>.X_STATUS, (int)StatusResultId);
                // The conference ID is always written; a reply never sent with an ID carries -1.
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_LegacyJoinResp>.X_CONFERENCEID, conferenceId);

                //9. Create and return the byte array (.Save may throw - so need to call within a try block)
                retByteArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                retByteArray = null;
            }
            return retByteArray;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.Signal_LegacyJoinRespCmd)
                {
                    // Any integer casts to the enum without a check, so an unknown status code
                    // arrives as an undefined enum value rather than an error.
                    this.StatusResultId = (CapSureRemoteCmdResult)GetXmlValueInt(abstracts, BaseMessage<Signal_LegacyJoinResp>.X_STATUS);

					this.conferenceId = GetXmlValueInt(abstracts, BaseMessage<Signal_LegacyJoinResp>.X_CONFERENCEID);
				}
                else
                {
                    // A mismatched command ID leaves the message marked Fail with unknown
                    // endpoints.
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                //Clear parameters, etc as appropriate
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }

	}

}
