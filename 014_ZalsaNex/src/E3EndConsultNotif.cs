/*
 * Represents a notification whose only content is its command id and status, convertible to JSON,
 * XML and a transport byte stream. Init sets the endpoints and resets the status to NoStatus. The
 * JSON form is an empty object, while the XML form still writes the command id and status. Reading
 * XML for any other command, or XML that fails to parse, sets Fail with unknown endpoints.
 */
using System;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable]
	public class E3EndConsultNotif : BaseMessage<E3EndConsultNotif>
	{
		public E3EndConsultNotif() : base()
		{
			CommandId = CapSureRemoteCmd.E3EndConsultNotifCmd;

			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;

			StatusResultId = CapSureRemoteCmdResult.NoStatus;
		}
		
		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			// The JSON form has no fields, so neither the status nor the endpoints are sent this
			// way.
			return "{}";
		}

		public override bool InitFromJSON(object json_o)
		{
			base.InitFromJSON(json_o);
			bool retBool = false;
			try
			{
				// Nothing is read from the JSON, so once the base call returns, this returns true.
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
				// A failure in any XML step gives the caller null, not an exception.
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
				if (CommandId == CapSureRemoteCmd.E3EndConsultNotifCmd)
				{
					// The status is restored from XML, the only format here that carries it.
					int status = GetXmlValueInt(abstracts, X_STATUS);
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
