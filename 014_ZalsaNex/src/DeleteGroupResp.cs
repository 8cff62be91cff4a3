/*
 * Reply to a group-delete request that carries only a status result and no payload. It converts
 * that status to and from JSON and XML through the BaseMessage helpers, and the sender chooses the
 * status through Init.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable]
	public class DeleteGroupResp : BaseMessage<DeleteGroupResp>
	{
		#region Variables
		#endregion

		#region Init

		public DeleteGroupResp()
		{
			CommandId = CapSureRemoteCmd.DeleteGroupRespCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
		}

		public void Init(ApplicationEndpoint sourceEndpoint,
							 ApplicationEndpoint destinationEndpoint,
							 CapSureRemoteCmdResult statusResultId
							)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			// Unlike the request types, the status here comes from the caller, so the outcome of
			// the delete is reported in it.
			StatusResultId = statusResultId;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		/// <summary>
		/// The status is written as its underlying integer, for example {"Result":0}, and
		/// InitFromJSON reads it back the same way.
		/// </summary>
		public string GetJSON()
		{
			int intResult = (int)StatusResultId;
			string json = "{\"Result\":" + intResult + "}";
			return json;
		}

		public override bool InitFromJSON(object json_o)
		{
			base.InitFromJSON(json_o);

			bool succeeded = false;
			try
			{
				dynamic oqson = json_o;
				// The number is cast to the enum with no range check. A missing Result throws and
				// is caught, so the method returns false.
				StatusResultId = (CapSureRemoteCmdResult)oqson.Result;
				succeeded = true;
			}
			catch (Exception)
			{
			}
			return succeeded;

		}

		public override byte[] GetXml()
		{
			byte[] buffer = null;
			XmlDocument xmlDoc = null;
			XmlNode rootNode = null;

			try
			{
				CreateInitialXml(ref xmlDoc, ref rootNode);

				AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_COMMAND_ID, base.CommandId2Str());
				AddXmlElementLevel2(ref xmlDoc, ref rootNode, X_STATUS, base.StatusResultId2Str());

				buffer = XmlDocument2ByteArray(xmlDoc);
			}
			catch
			{
				buffer = null;
			}

			return buffer;
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;
				// On a command-id mismatch or a read failure, this type's own Init is called and
				// sets Unknown endpoints with Fail status.
				if (CommandId == CapSureRemoteCmd.DeleteGroupRespCmd)
				{
					Int32 statusResult = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)statusResult;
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
		#endregion
	}
}
