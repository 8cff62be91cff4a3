/*
 * Holds a snapshot notification with an identifier, a data string, an HD flag, a file name, a
 * distance and a type. It converts the notification to JSON text, reads it from a dynamic JSON
 * object, and writes and reads it in the hand-built XML form. Init sets the status to NoStatus
 * along with the endpoints and fields. In XML the status is written through StatusResultId2Str and
 * read back as an integer, and the flag and the last three strings map onto generic tag elements
 * in a fixed order.
 */
using System;

namespace ZalsaNex
{
	[Serializable]
	public class SnapshotNotif : BaseMessage<SnapshotNotif>
	{
		#region Message Parameters
		public String uid;
		public String data;
		public bool hd;
        public String fileName;
		public String distance;
		public String type;
		#endregion

		public SnapshotNotif() : base()
		{
			//Initialize empty message with default parameter values
			this.CommandId = CapSureRemoteCmd.SnapshotNotifCmd;
			this.SourceEndpoint = ApplicationEndpoint.Unknown;
			this.DestinationEndpoint = ApplicationEndpoint.Unknown;
			this.uid = "";
			this.data = "";
			this.hd = false;
            this.fileName = "";
			this.distance = "";
			this.type = "";
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, String _uid, String _data, bool _hd, String _fileName, String _distance, String _type)
		{
			this.SourceEndpoint = sourceEndpoint;
			this.DestinationEndpoint = destinationEndpoint;
			// Init always resets the status, so calling it after parsing discards the parsed
			// status.
			this.StatusResultId = CapSureRemoteCmdResult.NoStatus;

			this.uid = _uid;
			this.data = _data;
			this.hd = _hd;
            this.fileName = _fileName;
			this.distance = _distance;
			this.type = _type;
		}

		public override byte[] GetTransportByteStream()
		{
            return GetByteStream(this);
		}

		public String GetJSON()
		{
			// Built by plain concatenation: hd is written as a bare lowercase literal, so true
			// becomes "hd":true, while every other field is wrapped in quotes exactly as stored.
			String retString = "{" +
								"\"uid\":\"" + this.uid + "\"," +
								"\"data\":\"" + this.data + "\"," +
								"\"hd\":" + this.hd.ToString().ToLower() + "," +
								"\"fileName\":\"" + this.fileName + "\"," +
								"\"distance\":\"" + this.distance + "\"," +
								"\"type\":\"" + this.type + "\"}";

			return retString;
		}

		public override bool InitFromJSON(dynamic json_o)
		{
			// The base class reads its own part first; its return value is ignored, so retFlag
			// reflects only the fields read here.
			base.InitFromJSON((object)json_o);

			bool retFlag = false;
			try
			{
				this.uid = (String)json_o.uid;
				this.data = (String)json_o.data;
				// If any cast throws, retFlag stays false, and the fields assigned before the
				// failing one keep their new values.
				this.hd = (bool)json_o.hd;
                this.fileName = (String)json_o.fileName;
				this.distance = (String)json_o.distance;
				this.type = (String)json_o.type;

				retFlag = true;
			}
			catch (Exception)
			{
			}
			return retFlag;
		}

		/// <remarks>
		/// We do not use builtin serializer for XML because the XMLSerializer's reflection-based optimization is disabled for security reasons
		/// https://msdn.microsoft.com/en-us/library/system.xml.serialization.xmlserializer%28v=vs.110%29.aspx#ShareSection
		/// </remarks>
		public override byte[] GetXml()
		{
			byte[] retByteArray = null;
			System.Xml.XmlDocument xmlDocument = null;
			System.Xml.XmlNode commandNode = null;
			try
			{
				//1. Create the XML tree in memory
				CreateInitialXml(ref xmlDocument, ref commandNode);

				//8. Add our parameters to the XML tree  
				AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<SnapshotNotif>.X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<SnapshotNotif>.X_STATUS, StatusResultId2Str());
				AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<SnapshotNotif>.X_IDENTIFIER, this.uid);
				AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<SnapshotNotif>.X_BYTES, this.data);
				// The four tag elements carry hd, fileName, distance and type in that order;
				// InitfromXmlInternal reads the same tags into the same fields, so the two
				// mappings must change together.
				AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<SnapshotNotif>.X_TAG1, this.hd);
				AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<SnapshotNotif>.X_TAG2, this.fileName);
				AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<SnapshotNotif>.X_TAG3, this.distance);
				AddXmlElementLevel2(ref xmlDocument, ref commandNode, BaseMessage<SnapshotNotif>.X_TAG4, this.type);

				//9. Create and return the byte array (.Save may throw - so need to call within a try block)
				retByteArray = XmlDocument2ByteArray(xmlDocument);

			}
			catch
			{
				// Any failure while building or saving returns null instead of a partial byte
				// array.
				retByteArray = null;
			}
			return retByteArray;
		}

		protected override void InitfromXmlInternal(System.Xml.Linq.XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				this.CommandId = cmd;

				if (this.CommandId == CapSureRemoteCmd.SnapshotNotifCmd)
				{
					// The integer is cast straight to the enum, so any integer is accepted,
					// including one with no named value.
					int statusInt = GetXmlValueInt(abstracts, BaseMessage<SnapshotNotif>.X_STATUS);
					this.StatusResultId = (CapSureRemoteCmdResult)statusInt;

					this.uid = GetXmlValueString(abstracts, BaseMessage<SnapshotNotif>.X_IDENTIFIER);
					this.data = GetXmlValueString(abstracts, BaseMessage<SnapshotNotif>.X_BYTES);
					this.hd = GetXmlValueBool(abstracts, BaseMessage<SnapshotNotif>.X_TAG1);
					this.fileName = GetXmlValueString(abstracts, BaseMessage<SnapshotNotif>.X_TAG2);
					this.distance = GetXmlValueString(abstracts, BaseMessage<SnapshotNotif>.X_TAG3);
					this.type = GetXmlValueString(abstracts, BaseMessage<SnapshotNotif>.X_TAG4);
				}
				else
				{
					// A mismatched command id skips every field and sets the Fail result through
					// the three-argument Init overload, the same as the catch below.
					this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
				}
			}
			catch
			{
				//Clear parameters, etc as appropriate
				this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
			}
		}

	}

}
