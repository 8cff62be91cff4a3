/*
 * Reports the power state: whether AC power is present, the battery level, and whether the drawer
 * is locked. Init fills the three values and fixes the status to NoStatus. The object is then
 * written out as JSON, XML or transport bytes and rebuilt from JSON or XML by InitFromJSON and
 * InitfromXmlInternal. The readers signal bad input through a false return or a Fail status.
 */
namespace ZalsaNex
{
    using System;
    using System.Xml;
    using System.Xml.Linq;
    using ZalsaNex;

    [Serializable]
	public class PdbStateNotif : BaseMessage<PdbStateNotif>
	{
        public bool _isACPower;
        /// <summary>
        /// The level is held as a decimal, so the scale it was given is kept when it is written
        /// out; no range is enforced here.
        /// </summary>
        public decimal _batteryLevel;
        public bool _isDrawerLocked;

        public PdbStateNotif()
		{
            this.CommandId = CapSureRemoteCmd.PdbStateNotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._isACPower = false;
            this._batteryLevel = 0;
            this._isDrawerLocked = false;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, bool isACPower, decimal batteryLevel, bool isDrawerLocked)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._isACPower = isACPower;
            this._batteryLevel = batteryLevel;
            this._isDrawerLocked = isDrawerLocked;
            // The status is fixed to NoStatus, so XML built after Init writes that value.
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        public string GetJSON()
        {
            string str;

            // Booleans are lowered to JSON literals. The decimal is written with the invariant
            // culture, so its separator is always a period.
            str = "{" + "\"IsACPower\":" + this._isACPower.ToString().ToLower() + ",\"BatteryLevel\":" + this._batteryLevel.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"IsDrawerLocked\":" + this._isDrawerLocked.ToString().ToLower() + "}";
            // For true, 87.50 and false the string is
            // {"IsACPower":true,"BatteryLevel":87.50,"IsDrawerLocked":false}, because a decimal
            // keeps its trailing zeros.
            return str;
        }

        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool success = false;

            try
            {
                // All three casts must succeed for success to be true. If any cast fails, success
                // stays false and fields assigned before it keep their new values.
                this._isACPower = ((bool)json_o.IsACPower);
                this._batteryLevel = (decimal)json_o.BatteryLevel;
                this._isDrawerLocked = ((bool)json_o.IsDrawerLocked);
                success = true;
            }
            catch (System.Exception)
            {
            }

            return success;
        }

        public override byte[] GetXml()
        {
            byte[] bytes = null;
            XmlDocument xmlDoc = null;
            XmlNode domElement = null;

            try
            {
                CreateInitialXml(ref xmlDoc, ref domElement);

                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_ISACPOWER, _isACPower);
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_BATTERYLEVEL, _batteryLevel);
                AddXmlElementLevel2(ref xmlDoc, ref domElement, X_ISDRAWERLOCKED, _isDrawerLocked);

                bytes = XmlDocument2ByteArray(xmlDoc);
            }
            catch
            {
                // A failed build returns null rather than throwing.
                bytes = null;
            }

            return bytes;
        }

        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                CommandId = cmd;

                // Only a state notification's command is parsed; any other command resets the
                // object with unknown endpoints and a Fail status.
                if (CommandId == CapSureRemoteCmd.PdbStateNotifCmd)
                {
                    int statusResult = GetXmlValueInt(abstracts, X_STATUS);
                    StatusResultId = (CapSureRemoteCmdResult)statusResult;
                    _isACPower = GetXmlValueBool(abstracts, X_ISACPOWER);
                    // The battery level is read as a decimal to match the type written in GetXml.
                    _batteryLevel = GetXmlValueDecimal(abstracts, X_BATTERYLEVEL);
                    _isDrawerLocked = GetXmlValueBool(abstracts, X_ISDRAWERLOCKED);
                }
                else
                {
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Exceptions from any of the reads end in the same Fail reset.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
