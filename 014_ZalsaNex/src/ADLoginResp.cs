/*
 * Carries the reply to a login request: a result status and a token string. It is serialized to a
 * transport byte stream, JSON and XML, and parsed back from JSON and XML under the same field
 * names. Fields come from the constructor defaults, from Init, or from one of the two parse
 * methods. A failed parse is marked by a false return or a Fail status.
 */
using System;
using System.Xml.Linq;
using System.Xml;
namespace ZalsaNex {
	[Serializable]
	public class ADLoginResp : BaseMessage<ADLoginResp> {

		#region Properties
		public string jwtToken;
	    #endregion

		#region Methods

		public ADLoginResp() {
			CommandId = CapSureRemoteCmd.ADLoginRespCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
			// Starts empty rather than null, so the token has a defined value before Init or a
			// parse fills it.
			jwtToken = "";
	    }

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, string jwt) {
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			StatusResultId = statusResultId;
			jwtToken = jwt;
		}

		public override byte[] GetTransportByteStream() {
			return (GetByteStream(this));
		}

		public string GetJSON() {
			int status = (int)StatusResultId;
			// The status is written as its integer and the token is quoted as is, so status 2 with
			// token abc gives {"Result":2,"jwtToken":"abc"}.
			string str = "{" + "\"Result\":" + status +  ",\"jwtToken\":" + "\"" + jwtToken + "\"" + "}";
			return (str);
		}
		public override bool InitFromJSON(object json_o) {
			base.InitFromJSON(json_o);
			bool bret = false;
			try {
				dynamic obj = json_o;
				// If the Result or token cast throws, the method returns false, and StatusResultId
				// may already hold the new value.
				StatusResultId = (CapSureRemoteCmdResult)obj.Result;
			
			    jwtToken  = (String) (obj.jwtToken);
				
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
				AddXmlElementLevel2(ref doc, ref root, X_TOKEN, jwtToken);
				data = XmlDocument2ByteArray(doc);
			} catch {
				data = null;
			}
			return (data);
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
			try {
				CommandId = cmd;
				// Only a matching command reads status and token; any other command, or a read
				// error, sends unknown endpoints and Fail to the three-argument Init.
				if (CommandId == CapSureRemoteCmd.ADLoginRespCmd) {
					int status = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)status;
					jwtToken = GetXmlValueString(abstracts, X_TOKEN);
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
