using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
	/// <summary>
	/// Notice that a call ended. Carries caller, callee and conference numbers, but no video flag.
	/// </summary>
	[Serializable]
	public class CallEndNotif : BaseMessage<CallEndNotif>
	{
		// Defines the fields to the remote Draneren message protocol

		///<summary>Defines the Caller's user Id. </summary>
		public decimal _CallerUserId;

		///<summary>Defines the Callee's user Id. </summary>
		public decimal _CalleeUserId;

		///<summary>Defines the conference Id. </summary>
		public int _conferenceId;

		// Constructor

		public CallEndNotif():base()
		{
			// Init

			CommandId = DraneRenRemoteCmd.CallEndNotifCmd;

			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
			_CallerUserId = ((decimal)(0));
			_CalleeUserId = ((decimal)(0));
			_conferenceId = 0;
		}

		/// <summary>
		/// The status is always NoStatus, because a notice reports no outcome.
		/// </summary>
		public void Init(ApplicationEndpoint sourceEndpoint,
						ApplicationEndpoint destinationEndpoint,
						decimal callerUserId,
						decimal calleeUserId,
						int conferenceId)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			_CallerUserId = callerUserId;
			_CalleeUserId = calleeUserId;
			_conferenceId = conferenceId;
			StatusResultId = DraneRenRemoteCmdResult.NoStatus;
		}

		// Virtual functions begin here

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}  // End class function

		/// <summary>
		/// There is no Result member here, unlike the accept reply. A receiver cannot tell a status
		/// from the JSON alone.
		/// </summary>
		public string GetJSON()
		{
			return (
				"{" +
					"\"CallerUserId\":" + _CallerUserId.ToString() + "," +
					"\"CalleeUserId\":" + _CalleeUserId.ToString() + "," +
					"\"conferenceId\":" + _conferenceId.ToString() +
				"}");
		}  // End class function

		/// <summary>
		/// Returns false on a missing or mistyped member, and may leave the fields partly updated.
		/// The status is not read from the JSON.
		/// </summary>
		public override bool InitFromJSON(object json_o)
		{
			base.InitFromJSON(json_o);

			// Init

			bool result = false;

			try
			{
				// Verify validity of json structure and initialize accordingly

				dynamic json = json_o;

				_CallerUserId = (decimal)json.CallerUserId;
				_CalleeUserId = (decimal)json.CalleeUserId;
				_conferenceId = (int)json.conferenceId;

				result = true;
			}
			catch (Exception)
			{
			}

			return (
				result);
		}  // End class function

		public override byte[] GetXml()
		{
			// Init

			byte[] result = null;

			XmlDocument xmlDoc = null;
			XmlNode parentNode = null;

			// Build request Xml

			try
			{
				CreateInitialXml(ref xmlDoc, ref parentNode);

				// Add fields to Xml document

				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_COMMAND_ID, CommandId2Str());
				// The status is still written to XML, even though Init always sets it to NoStatus.
				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_STATUS, StatusResultId2Str());
				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_CALLERUSERID, _CallerUserId);
				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_CALLEEUSERID, _CalleeUserId);
				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_CONFERENCEID, _conferenceId);

				result = XmlDocument2ByteArray(xmlDoc);
			}
			catch
			{
				result = null;
			}

			return (
				result);
		}  // End function

		/// <summary>
		/// If the command does not match, or parsing throws, the object falls back to Unknown
		/// endpoints with a Fail status.
		/// </summary>
		protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
		{
			// Initialize object

			try
			{
				CommandId = cmd;

				if (CommandId == DraneRenRemoteCmd.CallEndNotifCmd)
				{
					// Init

					int result = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = 	((DraneRenRemoteCmdResult)(result));
					_CallerUserId = GetXmlValueDecimal(abstracts, X_CALLERUSERID);
					_CalleeUserId = GetXmlValueDecimal(abstracts, X_CALLEEUSERID);
					_conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
				}
				else
				{
					// Defaults

					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
				}
			}
			catch
			{
				// Defaults

				Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
			}
		}  // End class function
	}
}
