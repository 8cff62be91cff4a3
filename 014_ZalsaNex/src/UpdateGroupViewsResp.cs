/*
 * Represents the reply to a group-view update, which carries only a status result and converts it
 * to and from JSON and XML. The constructor sets the response command id. Init sets the status and
 * both endpoints. Decoding XML with a different command id, or hitting any exception, sets the
 * status to Fail with unknown endpoints.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZalsaNex
{
	[Serializable]
	public class UpdateGroupViewsResp : BaseMessage<UpdateGroupViewsResp>
	{
		public UpdateGroupViewsResp()
		{
			CommandId = CapSureRemoteCmd.UpdateGroupViewsRespCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
			CapSureRemoteCmdResult status)
		{
			StatusResultId = status;
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			int s = (int)StatusResultId;
			// The status is written as its integer value. For example, a status of 2 gives
			// {"Result":2}.
			string jsonSerializedObject = @"{""Result"":"+ s +"}";
			 
			return jsonSerializedObject;
		}

		public override bool InitFromJSON(dynamic json_o)
		{
			// Base fields are read first. A missing or non-numeric Result then throws, the catch
			// swallows it, and the method returns false.
			base.InitFromJSON((object)json_o);
			bool success = false;

			try
			{
				dynamic json_o1 = json_o;
				StatusResultId = (CapSureRemoteCmdResult)json_o1.Result;		 
				success = true;
			}
			catch (Exception) { }
			return success;
		}

		public override byte[] GetXml()
		{
			byte[] returnBytes = null;

			XmlDocument xmlDocument = null;
			XmlNode baseXmlNode = null;

			try
			{
				CreateInitialXml(ref xmlDocument, ref baseXmlNode);

				AddXmlElementLevel2(ref xmlDocument, ref baseXmlNode, X_COMMAND_ID, CommandId2Str());
				// The XML holds only the command id and the status. The endpoints are not written
				// by this method.
				AddXmlElementLevel2(ref xmlDocument, ref baseXmlNode, X_STATUS, StatusResultId2Str());

				returnBytes = XmlDocument2ByteArray(xmlDocument);
			}
			catch
			{
				// Any exception yields null rather than partly built bytes.
				returnBytes = null;
			}

			return returnBytes;
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;
				// A mismatched command id is treated as a failure and does not throw.
				if (CommandId == CapSureRemoteCmd.UpdateGroupViewsRespCmd)
				{
					int intValue = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)intValue;
				}
				else
				{
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
				}
			}
			catch { Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail); }
		}
	}
}
