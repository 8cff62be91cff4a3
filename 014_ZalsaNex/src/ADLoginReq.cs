/*
 * Carries a login request made of a force flag and a conference id. It converts the request to and
 * from a transport byte stream, hand-built JSON and XML, using helpers of the BaseMessage base.
 * The constructor and Init set the fields, GetJSON and GetXml write them, and InitFromJSON and
 * InitfromXmlInternal read them back. When parsing fails, the JSON path returns false and the XML
 * path passes Fail to the three-argument Init.
 */
using System;
using System.Xml.Linq;
using System.Xml;

namespace ZalsaNex {
	[Serializable]
	public class ADLoginReq : BaseMessage<ADLoginReq> {

		#region Properties
		public bool Force;
		public int ConferenceId;
		#endregion

		#region Methods

		public ADLoginReq() {
			CommandId = CapSureRemoteCmd.ADLoginReqCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
			Force = false;
			// -1 matches the default that InitFromJSON uses when a sender leaves ConferenceId out.
			ConferenceId = -1;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool forceLogin, int confId = -1) {
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			Force = forceLogin;
			ConferenceId = confId;
		}

		public override byte[] GetTransportByteStream() {
			return (GetByteStream(this));
		}

		public string GetJSON() {
			// Lower-casing the bool text gives JSON literals, so Force true and ConferenceId 7
			// produce {"Force":true,"ConferenceId":7}.
			string str = "{" + "\"Force\":" + Force.ToString().ToLower() + ",\"ConferenceId\":" + ConferenceId + "}";
			return (str);
		}
		public override bool InitFromJSON(object json_o) {
			base.InitFromJSON(json_o);
			bool bret = false;
			try {
				dynamic obj = json_o;
				// If any read or cast throws, the catch returns false, but fields assigned before
				// the throw keep their new values.
				Force = (bool)obj.Force;

				// older senders may omit the ConferenceId, so default to -1
				ConferenceId = -1;
				if (obj.ConferenceId != null) ConferenceId = (int)obj.ConferenceId;
				bret = true;
			} catch (Exception ex) {
			}
			return (bret);
		}
		public override byte[] GetXml() {
			byte[] data = null;
			XmlDocument doc = null;
			XmlNode root = null;
			try {
				CreateInitialXml(ref doc, ref root);
				AddXmlElementLevel2(ref doc, ref root, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref doc, ref root, X_STATUS, StatusResultId2Str());
				// Elements follow the command id and status in a fixed order, and any exception
				// while building returns null instead of partial bytes.
				AddXmlElementLevel2(ref doc, ref root, X_FORCE, Force);
				AddXmlElementLevel2(ref doc, ref root, X_CONFERENCEID, ConferenceId);
				data = XmlDocument2ByteArray(doc);
			} catch {
				data = null;
			}
			return (data);
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
			try {
				// CommandId is stored before the check, so a mismatched command is still recorded;
				// a mismatch or read error passes unknown endpoints and Fail to the three-argument
				// Init.
				CommandId = cmd;
				if (CommandId == CapSureRemoteCmd.ADLoginReqCmd) {
					int status = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)status;
					Force = GetXmlValueBool(abstracts, X_FORCE);
					ConferenceId = GetXmlValueInt(abstracts, X_CONFERENCEID);
				} else {
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
				}
			} catch {
				Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
			}
		}

		#endregion
	}
}
