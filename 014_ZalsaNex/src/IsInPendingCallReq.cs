/*
 * Defines a request with no payload. Beyond the addressing and status from BaseMessage it carries
 * nothing, so its JSON is an empty object and its XML holds only the command id.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable]
	public class IsInPendingCallReq : BaseMessage<IsInPendingCallReq>
	{
		public IsInPendingCallReq()
		{
			CommandId = CapSureRemoteCmd.IsInPendingCallReqCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			// No outcome exists yet for a request, hence NoStatus.
			StatusResultId = CapSureRemoteCmdResult.NoStatus;
		}


		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			return "{}";
		}

		public override bool InitFromJSON(dynamic json_o)
		{
			base.InitFromJSON((object)json_o);

			var success = false;

			try
			{
				// Nothing is read here, so once base.InitFromJSON returns, this method always
				// reports true, whatever the base result.
				success = true;
			}
			catch (Exception)
			{
			}

			return success;
		}

		public override byte[] GetXml()
		{
			byte[] byte_array = null;

			XmlDocument doc = null;
			XmlNode root_node = null;
			try
			{
				CreateInitialXml(ref doc, ref root_node);
				// Unlike the other messages, no status element is written, and InitfromXmlInternal
				// reads none.
				AddXmlElementLevel2(ref doc, ref root_node, X_COMMAND_ID, CommandId2Str());

				byte_array = XmlDocument2ByteArray(doc);
			}
			catch
			{
				byte_array = null;
			}

			return byte_array;
		}


		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;
				if (CommandId != CapSureRemoteCmd.IsInPendingCallReqCmd)
				{
					// A matching command needs no further reading. Any other command, or an
					// exception, sends Unknown endpoints and Fail to BaseMessage's three-argument
					// Init.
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
