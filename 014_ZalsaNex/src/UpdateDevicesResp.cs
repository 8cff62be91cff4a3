/*
 * Represents the reply to a device update request, carrying only a result status alongside the
 * command id and the endpoints. The status can be written and read in two formats: XML through
 * GetXml and InitfromXmlInternal, and JSON through GetJSON and InitFromJSON. Both formats hold the
 * integer value of the result.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable()]
	public class UpdateDevicesResp : BaseMessage<UpdateDevicesResp>
	{
		public UpdateDevicesResp() 
		:base()
		{
			base.CommandId = CapSureRemoteCmd.UpdateDevicesRespCmd;

			base.SourceEndpoint = ApplicationEndpoint.Unknown;
			base.DestinationEndpoint = ApplicationEndpoint.Unknown;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult status)
		{
			base.StatusResultId = status;
			base.SourceEndpoint = sourceEndpoint;
			base.DestinationEndpoint = destinationEndpoint;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			string ret = null;

			int status = (int)base.StatusResultId;

			// Builds the JSON by hand, so a result whose integer value is 1 gives {"Result":1}.
			string _resultValue = "{\"Result\":" + status + "}";

			ret = _resultValue;

			return ret;
		}

		public override bool InitFromJSON(dynamic json_o)
		{
			// The base call runs outside the try, so its exceptions propagate and its return value
			// is ignored.
			base.InitFromJSON((object)json_o);

			bool ret = false;

			try
			{
				dynamic _o = json_o;

				// If Result is missing or cannot be converted, the exception is swallowed,
				// StatusResultId keeps its previous value and the method returns false.
				base.StatusResultId = (CapSureRemoteCmdResult)_o.Result;

				ret = true;
			}
			catch (Exception)
			{
			}

			return ret;
		}

		public override byte[] GetXml()
		{
			byte[] ret = null;
			XmlDocument xdoc = null;
			XmlNode root = null;

			try
			{
				CreateInitialXml(ref xdoc, ref root);

				AddXmlElementLevel2(ref xdoc, ref root, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref xdoc, ref root, X_STATUS, StatusResultId2Str());

				// convert to byte[]
				ret = XmlDocument2ByteArray(xdoc);
			}
			catch
			{
				// Any failure returns null instead of throwing.
				ret = null;
			}

			return ret;
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;

				if (CommandId == CapSureRemoteCmd.UpdateDevicesRespCmd)
				{
					// CommandResult
					int tmp = this.GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)tmp;
				}
				else
				{
					// A command id other than this reply's id, or any read error, falls back to
					// Init with unknown endpoints and a Fail result.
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
