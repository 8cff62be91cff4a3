/*
 * Carries the result status of a session-delete operation, convertible to JSON, XML or a transport
 * byte stream and readable back from JSON or XML. The status is the only payload, and XML adds the
 * command id. If the XML names another command or cannot be read, the message falls back to a Fail
 * status with unknown endpoints.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable]
	public class E3DeleteSessionResp : BaseMessage<E3DeleteSessionResp>
	{
		public E3DeleteSessionResp() : base()
		{
			CommandId = CapSureRemoteCmd.E3DeleteSessionRespCmd;

			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			// Writes the enum's numeric value, so a status of 3 becomes {"Result":3}, the same
			// number InitFromJSON reads back.
			int result = (int)StatusResultId;
			return "{\"Result\":" + result + "}";
		}

		public override bool InitFromJSON(object json_o)
		{
			base.InitFromJSON(json_o);
			bool retBool = false;
			try
			{
				// Any exception from the dynamic lookup or the enum cast is swallowed, which
				// leaves the status unchanged and makes the method return false.
				StatusResultId = (CapSureRemoteCmdResult)((dynamic)json_o).Result;
				retBool = true;
			}
			catch (Exception)
			{
			}
			return (retBool);
		}

		public override byte[] GetXml()
		{
			byte[] xmlAsByteArray = null;
			System.Xml.XmlDocument xmlDocument = null;

			System.Xml.XmlNode xmlNode = null;

			try
			{
				CreateInitialXml(ref xmlDocument, ref xmlNode);

				AddXmlElementLevel2(ref xmlDocument, ref xmlNode, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref xmlDocument, ref xmlNode, X_STATUS, StatusResultId2Str());

				xmlAsByteArray = XmlDocument2ByteArray(xmlDocument);
			}
			catch
			{
				// Callers get null instead of an exception when any XML step fails.
				xmlAsByteArray = null;
			}
			return xmlAsByteArray;
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				// Command Id
				CommandId = cmd;
				if (CommandId == CapSureRemoteCmd.E3DeleteSessionRespCmd)
				{
					int status = GetXmlValueInt(abstracts, X_STATUS);
					// Casting an int to an enum does no range check, so a number with no matching
					// member is kept as it is.
					StatusResultId = (CapSureRemoteCmdResult)status;
				}
				else
				{
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
				}

			}
			catch
			{
				Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
			}
		}
	}
}
