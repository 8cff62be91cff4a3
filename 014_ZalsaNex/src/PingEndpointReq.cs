/*
 * Carries a request naming one application endpoint. The JSON and XML conversions write that
 * endpoint as its integer value and read it back by casting. Init sets source, destination and the
 * endpoint and resets the status to NoStatus. GetTransportByteStream passes the whole object to
 * the base class's byte-stream routine.
 */
using ZalsaNex.Utilities;
using System;
using System.Xml;
using System.Xml.Linq;
using ZalsaNex.Message;

namespace ZalsaNex
{
	[Serializable()]
	public class PingEndpointReq : BaseMessage<PingEndpointReq>
	{
		/// <summary>
		/// The endpoint carried as payload, separate from SourceEndpoint and DestinationEndpoint.
		/// </summary>
		public ApplicationEndpoint _appEndpoint;
		public PingEndpointReq() : base()
		{
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
			CommandId = DraneRenRemoteCmd.PingEndpointReqCmd;
			_appEndpoint = ApplicationEndpoint.Unknown;
        }

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ApplicationEndpoint appEndpoint)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			_appEndpoint = appEndpoint;

            StatusResultId = DraneRenRemoteCmdResult.NoStatus;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		/// <summary>
		/// Serialises only the payload, under the key appEndpoint; source, destination and status
		/// are not included.
		/// </summary>
		public string GetJSON()
		{
			var jsonStr = "{" +
				"\"appEndpoint\"" + ":" + (int)_appEndpoint +
				"}";
			return jsonStr;
		}

		/// <summary>
		/// Returns false and leaves _appEndpoint unchanged if reading or casting appEndpoint
		/// throws; the base reader's result is ignored.
		/// </summary>
		public override bool InitFromJSON(dynamic json_o)
		{
			base.InitFromJSON((object)json_o);
			var ret = false;
			try
			{
				var o = json_o;
				_appEndpoint = (ApplicationEndpoint)o.appEndpoint;
				ret = true;
			}
			catch (Exception)
			{
			}
			return ret;
		}

		public override Byte[] GetXml()
		{
			Byte[] ret = null;
			XmlDocument xmlDoc = null;
			XmlNode xmlRoot = null;
			try
			{
				CreateInitialXml(ref xmlDoc, ref xmlRoot);
				AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_STATUS, StatusResultId2Str());
				// Written as an integer, which is what the GetXmlValueInt read below expects.
				AddXmlElementLevel2(ref xmlDoc, ref xmlRoot, X_ENDPOINT, (int)_appEndpoint);

                ret = XmlDocument2ByteArray(xmlDoc);
			}
			catch
			{
				ret = null;
			}
			return ret;
		}

		protected override void InitfromXmlInternal(XElement abstracts, DraneRenRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;
				// Any other command id, or an exception while reading, resets the message to
				// Unknown endpoints with a Fail status.
				if (CommandId == DraneRenRemoteCmd.PingEndpointReqCmd)
				{
					var mode = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (DraneRenRemoteCmdResult)mode;
					_appEndpoint = (ApplicationEndpoint)GetXmlValueInt(abstracts, X_ENDPOINT);
                }
				else
				{
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
				}
			}
			catch 
			{
				Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, DraneRenRemoteCmdResult.Fail);
			}
		}
	}
}
