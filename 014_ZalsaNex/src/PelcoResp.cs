/*
 * Carries a message whose only payload is a result status, under the PelcoRespCmd command id. The
 * XML form holds the command id and the status, and the reader restores the status. Callers build
 * one with the constructor and then call Init to set endpoints and status.
 */
using ZalsaNex.Utilities;
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
	[Serializable()]
	public class PelcoResp : BaseMessage<PelcoResp>
	{
		public PelcoResp() : base()
		{
			CommandId = DraneRenRemoteCmd.PelcoRespCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
		}

		/// <summary>
		/// Unlike the request classes, this Init takes the status from its argument instead of
		/// clearing it.
		/// </summary>
		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DraneRenRemoteCmdResult statusResultId)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;

			StatusResultId = statusResultId;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		/// <summary>
		/// Writes only the command id and the status; any failure returns null.
		/// </summary>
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
				// A different command id, or any read failure caught below, leaves the message
				// with Unknown endpoints and a Fail status.
				if (CommandId == DraneRenRemoteCmd.PelcoRespCmd)
				{
					var mode = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (DraneRenRemoteCmdResult)mode;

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
