/*
 * Carries only a result status for a PDF-from-HTML reply, moving it through the same transport,
 * JSON and XML paths as the other BaseMessage types. Init sets the endpoints and status. GetJSON
 * and GetXml write the status, with GetXml adding the command id. InitFromJSON and
 * InitfromXmlInternal read it back and report failure through a false return or a Fail status.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex {
	[Serializable]
	public class GeneratePDFFromHTMLResp : BaseMessage<GeneratePDFFromHTMLResp> {

		#region Methods

		public GeneratePDFFromHTMLResp() {
			CommandId = CapSureRemoteCmd.GeneratePDFFromHTMLRespCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult status) {
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			StatusResultId = status;
		}

		public override byte[] GetTransportByteStream() {
			return (GetByteStream(this));
		}

		public string GetJSON() {
			int status = (int)StatusResultId;
			// The enum is written as its integer, so a status of 1 gives {"Result":1}.
			string str = "{" + "\"Result\":" + status + "}";
			return (str);
		}
		public override bool InitFromJSON(object json_o) {
			base.InitFromJSON(json_o);
			bool bret = false;
			try {
				dynamic obj = json_o;
				// A missing or non-convertible Result throws into the catch, leaving the return
				// value false.
				StatusResultId = (CapSureRemoteCmdResult)obj.Result;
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
				// Any exception while building the document returns null instead of partial bytes.
				data = XmlDocument2ByteArray(doc);
			} catch {
				data = null;
			}
			return (data);
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
			try {
				CommandId = cmd;
				// Any command other than this response's, or a failed read of the status, results
				// in Fail with unknown endpoints.
				if (CommandId == CapSureRemoteCmd.GeneratePDFFromHTMLRespCmd) {
					int status = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)status;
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
