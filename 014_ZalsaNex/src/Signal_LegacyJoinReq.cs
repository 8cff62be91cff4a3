/*
 * Carries a join request made of an optional conference id, an optional far-side user id and a
 * user id, and converts it to and from the hand-built XML form. Nullable values are written as
 * empty text and come back as null, while the user id is always written as a value.
 * InitfromXmlInternal reads the fields only when the command id matches; otherwise, or when
 * parsing throws, it falls back to Init with Fail.
 */
using System;

namespace ZalsaNex
{
	[Serializable]
	public class Signal_LegacyJoinReq : BaseMessage<Signal_LegacyJoinReq>
	{
#region Message Parameters

		public int? conferenceId = null;
		public decimal? farSideUserId = null;
		/// <summary>
		/// Minus one is the value when no user id has been set.
		/// </summary>
		public decimal userId = decimal.MinusOne;

#endregion

		public Signal_LegacyJoinReq() : base()
		{
			//Initialize empty message with default parameter values
			this.CommandId = CapSureRemoteCmd.Signal_LegacyJoinReqCmd;
			this.SourceEndpoint = ApplicationEndpoint.Unknown;
			this.DestinationEndpoint = ApplicationEndpoint.Unknown;
			this.conferenceId = null;
			this.farSideUserId = null;
            this.userId = decimal.MinusOne;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, int? _conferenceId, decimal? _farSideUserId, decimal _userId)
		{
			this.SourceEndpoint = sourceEndpoint;
			this.DestinationEndpoint = destinationEndpoint;
			this.conferenceId = _conferenceId;
            this.farSideUserId = _farSideUserId;
            this.userId = _userId;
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
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_LegacyJoinReq>.X_COMMAND_ID, CommandId2Str());

                // Null is encoded as an empty string: conferenceId 42 is written as 42, and null
                // as an empty element, which InitfromXmlInternal maps back to null.
                string conferenceIdStr = (this.conferenceId != null ? this.conferenceId.Value.ToString() : "");
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_LegacyJoinReq>.X_CONFERENCEID, conferenceIdStr);

                string farSideUserIdStr = (this.farSideUserId != null ? this.farSideUserId.Value.ToString() : "");
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_LegacyJoinReq>.X_FARSIDEUSERPK, farSideUserIdStr);

                // The user id goes through the AddXmlElementLevel2 overload that takes the decimal
                // directly, unlike the two nullable ids, which are turned into strings first.
                AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<Signal_LegacyJoinReq>.X_USERPK, this.userId);

                //9. Create and return the byte array (.Save may throw - so need to call within a try block)
                retByteArray = XmlDocument2ByteArray(xmlDocument);
            }
            catch
            {
                // Null tells the caller the XML could not be built.
                retByteArray = null;
            }
            return retByteArray;
        }

        protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.Signal_LegacyJoinReqCmd)
                {
					string conferenceIdStr = GetXmlValueString(abstracts, BaseMessage<Signal_LegacyJoinReq>.X_CONFERENCEID);
					// Null or empty text means no conference id, which mirrors the empty string
					// GetXml writes for null.
					if (string.IsNullOrEmpty(conferenceIdStr))
					{
						this.conferenceId = null;
					}
					else
					{
						// Text that is not a number, such as abc, or a value outside the int range
						// throws here and lands in the catch below.
						this.conferenceId = Int32.Parse(conferenceIdStr);
					}

					string farSideUserIdStr = GetXmlValueString(abstracts, BaseMessage<Signal_LegacyJoinReq>.X_FARSIDEUSERPK);
					if (string.IsNullOrEmpty(farSideUserIdStr))
					{
						this.farSideUserId = null;
					}
					else
					{
						// Follows the same empty-to-null rule as the conference id but parses a
						// decimal, so a value too large for int still fits.
						this.farSideUserId = decimal.Parse(farSideUserIdStr);
					}

					this.userId = GetXmlValueDecimal(abstracts, BaseMessage<Signal_LegacyJoinReq>.X_USERPK);
				}
                else
                {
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
