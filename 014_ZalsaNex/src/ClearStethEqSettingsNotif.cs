/*
 * Holds an equalizer notification made of three values (a setting, an on/off flag and a limiter
 * level) and converts it to and from JSON text and XML. The limiter property clamps every value
 * written through it to 0–240. GetJSON, GetXml and GetTransportByteStream produce outgoing data.
 * InitFromJSON and InitfromXmlInternal apply incoming data, and the XML path falls back to a Fail
 * status when the command id does not match or reading throws.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
	public class ClearStethEqSettingsNotif : BaseMessage<ClearStethEqSettingsNotif>
	{
		private int _internalLimiterValue;
		public ClearStethEqEnum _eqSetting;
		public bool _enableEq;
		/// <summary>
		/// The setter clamps the value before storing it, so setting 300 stores 240 and setting -5
		/// stores 0.
		/// </summary>
		public int _limiterValue
		{
			get
			{
				return _internalLimiterValue;
			}
			set
			{
				int limiterValue = value;
				if (limiterValue < 0)
				{
					limiterValue = 0;
				}
				else if (limiterValue > 240)
				{
					limiterValue = 240;
				}
				_internalLimiterValue = limiterValue;
			}
		}

		public ClearStethEqSettingsNotif()
		{
			// Defaults give an unknown setting, a limiter of 0 and the equalizer off until Init or
			// one of the readers fills them.
			CommandId = CapSureRemoteCmd.ClearStethEqSettingsNotifCmd;
			SourceEndpoint = ApplicationEndpoint.Unknown;
			DestinationEndpoint = ApplicationEndpoint.Unknown;
			_eqSetting = ClearStethEqEnum.Unknown;
			_limiterValue = 0;
			_enableEq = false;
		}

		public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, ClearStethEqEnum eqSetting, int limiterValue, bool enableEq)
		{
			SourceEndpoint = sourceEndpoint;
			DestinationEndpoint = destinationEndpoint;
			_eqSetting = eqSetting;
			_limiterValue = limiterValue;
			_enableEq = enableEq;
			StatusResultId = CapSureRemoteCmdResult.NoStatus;
		}

		public override byte[] GetTransportByteStream()
		{
			return GetByteStream(this);
		}

		public string GetJSON()
		{
			// The enum is sent as its integer, and the bool is lowered because bool.ToString gives
			// "True". For example, limiter 120, enabled and a setting whose value is 2 give
			// {"limiter":120,"enableEq":true,"eqSetting":2}.
			int settingByte = (int)(_eqSetting);
			return "{\"limiter\":" + _internalLimiterValue +
				",\"enableEq\":" + _enableEq.ToString().ToLower() +
				",\"eqSetting\":" + settingByte + "}";
		}

		public override bool InitFromJSON(Object json_o)
		{
			base.InitFromJSON(json_o);
			bool success = false;
			try
			{
				dynamic json = json_o;
				// Fields are assigned in order, so a missing or mistyped member leaves the earlier
				// fields already changed while the method returns false. The limiter goes straight
				// to the backing field, so the 0–240 clamp is not applied on this path.
				_internalLimiterValue = (int)json.limiter;
				_enableEq = (bool)json.enableEq;
				_eqSetting = (ClearStethEqEnum)json.eqSetting;
				success = true;
			}
			catch (Exception)
			{

			}
			return success;
		}

		private string ClearStethEqEnum2Str(ClearStethEqEnum eqSetting)
		{
			// To prevent confusion we serilize the Enums as int values. It's the same as in Json.
			return ((int)eqSetting).ToString();
		}

		public override byte[] GetXml()
		{
			byte[] returnValue = null;
			XmlDocument xdoc = null;
			XmlNode root = null;
			try
			{
				CreateInitialXml(ref xdoc, ref root);
				AddXmlElementLevel2(ref xdoc, ref root, X_COMMAND_ID, CommandId2Str());
				AddXmlElementLevel2(ref xdoc, ref root, X_STATUS, StatusResultId2Str());
				AddXmlElementLevel2(ref xdoc, ref root, X_EQSETTING, ClearStethEqEnum2Str(_eqSetting));
				AddXmlElementLevel2(ref xdoc, ref root, X_LIMITERVALUE, _limiterValue);
				AddXmlElementLevel2(ref xdoc, ref root, X_ENABLEEQ, _enableEq);
				returnValue = XmlDocument2ByteArray(xdoc);
			}
			catch
			{
				// Any exception while building the document yields null rather than partial XML.
				returnValue = null;
			}
			return returnValue;
		}

		protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
		{
			try
			{
				CommandId = cmd;
				if (CommandId == CapSureRemoteCmd.ClearStethEqSettingsNotifCmd)
				{
					int rstEnum = GetXmlValueInt(abstracts, X_STATUS);
					StatusResultId = (CapSureRemoteCmdResult)rstEnum;
					try
					{
						// A missing or unreadable equalizer element falls back to Unknown and does
						// not fail the rest of the message.
						_eqSetting = (ClearStethEqEnum)GetXmlValueInt(abstracts, X_EQSETTING);
					}
					catch
					{
						_eqSetting = ClearStethEqEnum.Unknown;
					}
					// Written through the property, so out-of-range values read from XML are
					// clamped to 0–240.
					_limiterValue = GetXmlValueInt(abstracts, X_LIMITERVALUE);
					_enableEq = GetXmlValueBool(abstracts, X_ENABLEEQ);
				}
				else
				{
					// A command id that belongs to another message ends in the Fail result with
					// unknown endpoints.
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
