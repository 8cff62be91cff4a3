/*
 * Holds a reply naming one application endpoint and whether that endpoint is running, alongside
 * the status kept by BaseMessage. Init fills it before sending, and GetXml and GetJSON write it
 * out. InitFromJSON and InitfromXmlInternal fill it from received data, and both pass the endpoint
 * number through Int2ApplicationEndpoint.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable]
	public class IsEndpointConnectedResp : BaseMessage<IsEndpointConnectedResp>
	{
		public bool _isRunning;
		public ApplicationEndpoint _appEndpoint;

		public IsEndpointConnectedResp()
		{
			// Set in the constructor so that a fresh instance already serializes as this reply.
			CommandId = CapSureRemoteCmd.IsEndpointConnectedRespCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
			_isRunning = false;
			_appEndpoint = ApplicationEndpoint.Unknown;
		}


		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, CapSureRemoteCmdResult statusResultId, ApplicationEndpoint appEndpoint, bool isRunning)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			StatusResultId = statusResultId;
			_appEndpoint = appEndpoint;
			_isRunning = isRunning;
		}


		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			var endpoint = (int)_appEndpoint;
			// bool.ToString gives True or False, so ToLower turns them into JSON literals: a
			// running endpoint of value 3 gives {"IsRunning":true,"Endpoint":3}.
			return "{\"IsRunning\":" + _isRunning.ToString().ToLower() + ",\"Endpoint\":" + endpoint.ToString() + "}";
		}

		public override bool InitFromJSON(dynamic json_o)
		{
			base.InitFromJSON((object)json_o);

			var success = false;

			try
			{
				// IsRunning is stored before Endpoint is read, so a missing or non-numeric
				// Endpoint leaves the new IsRunning set while false is returned.
				_isRunning = (bool) json_o.IsRunning;
				_appEndpoint = Int2ApplicationEndpoint((int) json_o.Endpoint);

				success = true;
			}
			catch (Exception)
			{
			}

			return success;
		}

		private ApplicationEndpoint Int2ApplicationEndpoint(int iAppEp)
		{
			var appEp = ApplicationEndpoint.Unknown;

			try
			{
				appEp = (ApplicationEndpoint) iAppEp;
			}
			catch
			{
				appEp = ApplicationEndpoint.Unknown;
			}

			return appEp;
		}

		public override byte[] GetXml()
		{
			byte[] byte_array = null;

			XmlDocument doc = null;
			XmlNode root_node = null;
			try
			{
				CreateInitialXml(ref doc, ref root_node);
				AddXmlElementLevel2(ref doc, ref root_node, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref doc, ref root_node, X_STATUS, StatusResultId2Str());
				// The endpoint is written as its integer value, which matches what
				// InitfromXmlInternal reads back with GetXmlValueInt.
				AddXmlElementLevel2(ref doc, ref root_node, X_ENDPOINT, (Int32) _appEndpoint);
				AddXmlElementLevel2(ref doc, ref root_node, X_ISRUNNING, _isRunning);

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
				if (CommandId == CapSureRemoteCmd.IsEndpointConnectedRespCmd)
				{

					var iStatusInt = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult) iStatusInt;

					_appEndpoint = Int2ApplicationEndpoint(GetXmlValueInt(abstracts, X_ENDPOINT));

					_isRunning = GetXmlValueBool(abstracts, X_ISRUNNING);

				}
				else
				{
					// This class only declares a five-argument Init, so this three-argument call
					// reaches BaseMessage's Init with Unknown endpoints and Fail. CommandId keeps
					// the received value.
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
