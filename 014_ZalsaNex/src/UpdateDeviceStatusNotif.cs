/*
 * Carries a notification that a named device has changed status, as a message holding a command
 * id, a result status, the device status and the device name. A sender builds it with the
 * parameterless constructor and Init, then serializes it with GetXml or GetTransportByteStream. A
 * receiver fills it through InitfromXmlInternal, which reads back the same XML elements that
 * GetXml writes. The device status travels as the integer value of its enum.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
	#region Serialize/Deserialize Command
	[Serializable()]
	public class UpdateDeviceStatusNotif : BaseMessage<UpdateDeviceStatusNotif>
	{
		/// <summary>
		/// Written to and read from the XML as an integer, and starts as Disabled.
		/// </summary>
		public DeviceStatusEnum _deviceStatus;
		/// <summary>
		/// Device name, which starts as an empty string.
		/// </summary>
		public string _device;

		public UpdateDeviceStatusNotif() :
		base()
		{
			base.CommandId = CapSureRemoteCmd.UpdateDeviceStatusNotifCmd;

			base.SourceEndpoint = ApplicationEndpoint.Unknown;
			base.DestinationEndpoint = ApplicationEndpoint.Unknown;

			_deviceStatus = ZalsaNex.DeviceStatusEnum.Disabled;
			_device = "";
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, DeviceStatusEnum deviceStatus, string device)
		{
			base.SourceEndpoint = sourceEndpoint;
			base.DestinationEndpoint = destinationEndpoint;
			_deviceStatus = deviceStatus;
			_device = device;

			// A notification built through Init always carries NoStatus as its result, whatever
			// the object held before.
			base.StatusResultId = CapSureRemoteCmdResult.NoStatus;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		private string DeviceStatus2Str(DeviceStatusEnum deviceStatus)
		{
			// Casts to int and concatenates, so an enum whose underlying value is 3 becomes "3",
			// which InitfromXmlInternal turns back with GetXmlValueInt.
			string ret = "" + (int)deviceStatus;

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

				AddXmlElementLevel2(ref xdoc, ref root, X_DEVICESTATUS, DeviceStatus2Str(_deviceStatus));
				AddXmlElementLevel2(ref xdoc, ref root, X_DEVICE, _device);

				// convert to byte[]
				ret = XmlDocument2ByteArray(xdoc);
			}
			catch
			{
				// Any failure while building or converting the document yields null rather than a
				// partial array, so callers must check for null.
				ret = null;
			}

			return ret;
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				// CommandId is set before the check, so a message with another id keeps the
				// received id while the device fields keep their previous values.
				CommandId = cmd;

				if (CommandId == CapSureRemoteCmd.UpdateDeviceStatusNotifCmd)
				{
					// CommandResult
					int tmp = this.GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)tmp;

					_deviceStatus = (DeviceStatusEnum)this.GetXmlValueInt(abstracts, X_DEVICESTATUS);
					_device = this.GetXmlValueString(abstracts, X_DEVICE);
				}
				else
				{
					Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
				}
			}
			catch
			{
				// A read error in any element falls back to the same failure state as a mismatched
				// command id.
				Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
			}
		}
	}
	#endregion

}
