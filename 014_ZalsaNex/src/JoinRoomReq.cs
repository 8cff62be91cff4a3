/*
 * JoinRoomReq holds a room-join request (join id, conference id, user pk, display name and a
 * secondary signaling flag) and converts it to and from JSON text and XML bytes. The constructor
 * or Init sets the fields first. GetJSON and GetXml then serialize them, and InitFromJSON or
 * InitfromXmlInternal fill them back from a received message. Both readers set the signaling flag
 * to true when it is missing, which matches the constructor default.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable]
	public class JoinRoomReq : BaseMessage<JoinRoomReq>
	{
		public string joinId;
		public int conferenceId;
		public decimal userPk;
		public string displayName;
		public bool isUsingSecondarySignalingConnection;

		public JoinRoomReq()
		{
			CommandId = CapSureRemoteCmd.JoinRoomReqCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;

			// -1 means no conference: GetJSON leaves ConferenceId out while the value is negative,
			// and InitFromJSON restores -1 when the key is absent.
			conferenceId = -1;
			joinId = "";
			userPk = 0;
			displayName = "";
			isUsingSecondarySignalingConnection = true;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string jId, int confId = -1, decimal upk = 0, string dn = "", bool _isUsingSecondarySignalingConnection=true)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			conferenceId = confId;
			joinId = jId;
			userPk = upk;
			displayName = dn;
			isUsingSecondarySignalingConnection = _isUsingSecondarySignalingConnection;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			// joinId is placed between the quotes unchanged, with no JSON escaping.
			string info = "{\"JoinId\":\"" + joinId + "\"";

			if (conferenceId >= 0)
			{
				info += ",\"ConferenceId\":" + conferenceId;
			}

			// With userPk 0 the UserPk key is omitted, and a reader keeps its current userPk.
			if (userPk != 0)
			{
				info += ",\"UserPk\":" + userPk;
			}

			// The display name is written only when userPk is non-zero. It is percent-encoded, so
			// "Ann Lee" becomes "Ann%20Lee", and InitFromJSON decodes it with UnescapeDataString.
			if (userPk != 0)
			{
				info += ",\"DisplayName\":\"" + Uri.EscapeDataString(displayName) + "\"";
			}

			// bool.ToString gives "True" or "False"; lowering it produces the JSON literals true
			// or false.
			info += ",\"isUsingSecondarySignalingConnection\":" + isUsingSecondarySignalingConnection.ToString().ToLower();
			info += "}";

			return info;
		}

		public override bool InitFromJSON(dynamic json_o)
		{
			base.InitFromJSON((object)json_o);

			bool ret = false;

			try
			{
				joinId = (string)json_o.JoinId;

				// Resetting to -1 first keeps a conference id from an earlier message from
				// surviving when the key is absent.
				conferenceId = -1;
				if (json_o.ConferenceId != null) conferenceId = (int)json_o.ConferenceId;

				if (json_o.UserPk != null) userPk = (decimal)json_o.UserPk;

				if (json_o.DisplayName != null) displayName = Uri.UnescapeDataString((string)json_o.DisplayName);

				// A missing key reads as null, and the ?? turns that into true.
				isUsingSecondarySignalingConnection = (bool)(json_o.isUsingSecondarySignalingConnection ?? true);

				// ret becomes true only if every cast succeeded; on an exception it stays false,
				// but fields assigned before the failure keep their new values.
				ret = true;
			}

			catch (Exception)
			{
			}

			return ret;
		}

		public override byte[] GetXml()
		{
			byte[] bytes = null;
			XmlDocument xmlDoc = null;
			XmlNode _xmlNodeLv1 = null;

			try
			{
				CreateInitialXml(ref xmlDoc, ref _xmlNodeLv1);

				AddXmlElementLevel2(ref xmlDoc, ref _xmlNodeLv1, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref xmlDoc, ref _xmlNodeLv1, X_STATUS, StatusResultId2Str());
				AddXmlElementLevel2(ref xmlDoc, ref _xmlNodeLv1, X_CONFERENCEID, conferenceId);
				AddXmlElementLevel2(ref xmlDoc, ref _xmlNodeLv1, X_JOINID, joinId);
				AddXmlElementLevel2(ref xmlDoc, ref _xmlNodeLv1, X_USERPK, userPk);
				AddXmlElementLevel2(ref xmlDoc, ref _xmlNodeLv1, X_USERNAME, displayName);
				AddXmlElementLevel2(ref xmlDoc, ref _xmlNodeLv1, X_ISUSINGSECONDARYSIGNALINGCONNECTION, isUsingSecondarySignalingConnection);

				bytes = XmlDocument2ByteArray(xmlDoc);
			}
			catch
			{
				// Any failure returns null instead of throwing, so callers must check for null.
				bytes = null;
			}

			return bytes;
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;

				// Only JoinRoomReqCmd is parsed; any other command id is reset through the Init
				// overload with a Fail result.
				if (CommandId == CapSureRemoteCmd.JoinRoomReqCmd)
				{
					int statusResultId = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)statusResultId;

					conferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
					joinId = GetXmlValueString(abstracts, X_JOINID);
					userPk = GetXmlValueDecimal(abstracts, X_USERPK);
					displayName = GetXmlValueString(abstracts, X_USERNAME);

					String isUsingSecondarySignalingConnectionStr = GetXmlValueString(abstracts, X_ISUSINGSECONDARYSIGNALINGCONNECTION);
					if (!String.IsNullOrEmpty(isUsingSecondarySignalingConnectionStr))
					{
						// TryParse writes false when it fails, so the field is set back to true
						// explicitly.
						if(Boolean.TryParse(isUsingSecondarySignalingConnectionStr, out isUsingSecondarySignalingConnection) == false)
						{
							isUsingSecondarySignalingConnection = true;
						}
					}
					else
					{
						isUsingSecondarySignalingConnection = true;
					}

				}
				else
				{
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
				}
			}
			catch
			{
				// An exception while reading values also ends in a Fail result.
				Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
			}
		}
	}
}
