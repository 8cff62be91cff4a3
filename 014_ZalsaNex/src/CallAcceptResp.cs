/*
 * Represents a call-accept reply that carries a status result, the caller and callee user ids, a
 * conference id and a video flag. The message can be written as JSON text, as XML bytes or as the
 * base class's transport byte stream, and it can be read back from a dynamic JSON object or from
 * XML elements. The constructor sets the command id and zero defaults, and Init fills every field
 * before sending. The readers swallow exceptions: InitFromJSON reports failure by returning false,
 * and XML reading falls back to the three-argument Init with a Fail status.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex
{
	[Serializable]
	public class CallAcceptResp : BaseMessage<CallAcceptResp>
	{
		// Defines the fields to the remote Draneren message protocol

		///<summary>Defines the Caller's user Id. </summary>
		public decimal _CallerUserId;

		///<summary>Defines the Callee's user Id. </summary>
		public decimal _CalleeUserId;

		///<summary>Defines the conference Id. </summary>
		public int _conferenceId;

		///<summary> Defines if Video is enabled or not  </summary>
		public bool _isVideoEnabled;

		// Constructor

		public CallAcceptResp():base()
		{
			// Init

			CommandId = DraneRenRemoteCmd.CallAcceptRespCmd;

			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
			_CallerUserId = ((decimal)(0));
			_CalleeUserId = ((decimal)(0));
			_conferenceId = 0;
			_isVideoEnabled = false;
		}

		public void Init(ApplicationEndpoint sourceEndpoint,
						ApplicationEndpoint destinationEndpoint,
						DraneRenRemoteCmdResult statusResultId,
						decimal callerUserId,
						decimal calleeUserId,
						int conferenceId,
						bool isVideoEnabled)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			// Unlike the constructor, Init sets the status too, so GetJSON and GetXml emit the
			// value passed here.
			StatusResultId  =statusResultId;
			_CallerUserId = callerUserId;
			_CalleeUserId = calleeUserId;
			_conferenceId = conferenceId;
			_isVideoEnabled = isVideoEnabled;
		}

		// Virtual functions begin here

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}  // End class function

		public string GetJSON()
		{
			// The status enum is written as its underlying integer rather than by name.
			int result = ((int)(StatusResultId));

			// Every value is numeric or boolean, so plain concatenation needs no escaping, and the
			// lowercased bool gives the JSON literal, e.g. 12, 34, 5 and true produce
			// {"Result":n,"CallerUserId":12,"CalleeUserId":34,"conferenceId":5,"IsVideoEnabled":true}.
			return (
				"{" + "\"Result\":" + result.ToString() + "," +
					"\"CallerUserId\":" + _CallerUserId.ToString() + "," +
					"\"CalleeUserId\":" + _CalleeUserId.ToString() + "," +
					"\"conferenceId\":" + _conferenceId.ToString() + "," +
					"\"IsVideoEnabled\":" + _isVideoEnabled.ToString().ToLower() +
				"}");
		}  // End class function

		public override bool InitFromJSON(object json_o)
		{
			// The base call's return value is ignored, so the result reflects only the fields read
			// below.
			base.InitFromJSON(json_o);

			// Init

			bool result = false;

			try
			{
				// Verify validity of json structure and initialize accordingly

				dynamic json = json_o;

				// A missing member or a failed cast throws into the catch, and any fields assigned
				// before that point keep their new values while false is returned.
				StatusResultId = (DraneRenRemoteCmdResult)(json.Result);
				_CallerUserId = (decimal)json.CallerUserId;
				_CalleeUserId = (decimal)json.CalleeUserId;
				_conferenceId = (int)json.conferenceId;
				_isVideoEnabled = (bool)json.IsVideoEnabled;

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
				// Creates the document and the parent node that each following call appends one
				// child element to.
				CreateInitialXml(ref xmlDoc, ref parentNode);

				// Add fields to Xml document

				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_STATUS, StatusResultId2Str());
				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_CALLERUSERID, _CallerUserId);
				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_CALLEEUSERID, _CalleeUserId);
				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_CONFERENCEID, _conferenceId);
				AddXmlElementLevel2(ref xmlDoc, ref parentNode, X_ISVIDEOENABLED, _isVideoEnabled);

				result = XmlDocument2ByteArray(xmlDoc);
			}
			catch
			{
				result = null;
			}

			return (
				result);
		}  // End function

		protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
		{
			// Initialize object

			try
			{
				CommandId = cmd;

				// The fields are read only when the command id matches this message type. Any
				// other command, or any exception while reading, takes the default Init path
				// instead.
				if (CommandId == DraneRenRemoteCmd.CallAcceptRespCmd)
				{
					// Init

					int result = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = 	((DraneRenRemoteCmdResult)(result));
					_CallerUserId = GetXmlValueDecimal(abstracts, X_CALLERUSERID);
					_CalleeUserId = GetXmlValueDecimal(abstracts, X_CALLEEUSERID);
					_conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
					_isVideoEnabled = GetXmlValueBool(abstracts, X_ISVIDEOENABLED);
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
