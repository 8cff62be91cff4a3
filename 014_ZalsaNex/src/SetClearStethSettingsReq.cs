/*
 * Holds one request message with an equalizer setting, equalizer on/off, limiter value, level-lock
 * flag and lock level, and turns it into JSON text, XML bytes or a transport stream. The default
 * constructor or Init fills the fields. GetJSON and GetXml read them, and InitFromJSON and
 * InitfromXmlInternal write them back from received data. The limiter goes through a property that
 * clamps it to 0–240. Read failures are caught, so callers see a false result, a null buffer or a
 * Fail status rather than an exception.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class SetClearStethSettingsReq : BaseMessage<SetClearStethSettingsReq>
    {
        public ClearStethEqEnum _eqSetting;
        /// <summary>
        /// Backing store for _limiterValue; GetJSON reads it directly.
        /// </summary>
        private int _internalLimiterValue;
        public bool _enableEq;
        public bool _isLevelLocked;
        public int _lockLevel;

        /// <summary>
        /// Clamps on write: -5 is stored as 0 and 300 as 240. Values 0–240 pass through unchanged.
        /// </summary>
        public int _limiterValue
        {
            get
            {
                return _internalLimiterValue;
            }
            set
            {
                int setVal = value;

                if (setVal < 0)
                {
                    setVal = 0;
                }
                else if (setVal > 240)
                {
                    setVal = 240;
                }

                _internalLimiterValue = setVal;
            }
        }

        /// <summary>
        /// Starts with the command id that InitfromXmlInternal later checks for. Every other field
        /// is neutral: Unknown endpoints and equalizer, zero limiter and level, false flags.
        /// </summary>
        public SetClearStethSettingsReq()
        {
            this.CommandId = CapSureRemoteCmd.SetClearStethSettingsReqCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._eqSetting = ClearStethEqEnum.Unknown;
            this._limiterValue = 0;
            this._enableEq = false;
            this._isLevelLocked = false;
            this._lockLevel = 0;
        }


        /// <summary>
        /// Fills a message for sending and resets the status to NoStatus. limiterValue goes through
        /// the clamping property, so 250 becomes 240.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                         ClearStethEqEnum eqSetting, int limiterValue, bool enableEq, bool isLevelLocked, int lockLevel)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._eqSetting = eqSetting;
            this._limiterValue = limiterValue;
            this._enableEq = enableEq;
            this._isLevelLocked = isLevelLocked;
            this._lockLevel = lockLevel;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }

        /// <summary>
        /// The fields are formatted by hand. bool.ToString gives "True"/"False", and ToLower turns
        /// these into the JSON literals true/false. The equalizer is written as its integer value.
        /// </summary>
        public string GetJSON()
        {
            int jsonEqSetting = (int)this._eqSetting;

            return "{" + $"\"limiter\":{this._internalLimiterValue},\"enableEq\":{this._enableEq.ToString().ToLower()},\"eqSetting\":{jsonEqSetting},\"isLevelLocked\":{this._isLevelLocked.ToString().ToLower()},\"lockLevel\":{this._lockLevel}" + "}";
        }

        /// <summary>
        /// Runs the base JSON setup first, then copies each member in order. A missing member or a
        /// failed conversion throws and is caught, so the method returns false. Fields assigned
        /// before the failure keep their new values.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret = false;

            try
            {
                _internalLimiterValue = (int)json_o.limiter;
                _enableEq = (bool)json_o.enableEq;
                _eqSetting = (ClearStethEqEnum)json_o.eqSetting;
                _lockLevel = json_o.lockLevel;
                _isLevelLocked = json_o.isLevelLocked;
                ret = true;
            }
            catch (Exception) { /* ignore errors */ }

            return ret;
        }

        /// <summary>
        /// Writes the enum as its decimal integer, the same form GetJSON uses. InitfromXmlInternal
        /// casts that integer back.
        /// </summary>
        private string ClearStethEqEnum2Str(ClearStethEqEnum eqSetting)
        {
            return ((int)eqSetting).ToString();
        }

        /// <summary>
        /// Writes command id and status first, then one child element per field. Any exception
        /// during building or conversion makes the method return null instead of a partial buffer.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] byteBuffer = null;
            XmlDocument xmlMsg = null;
            XmlNode abstractNode = null;

            try
            {
                CreateInitialXml(ref xmlMsg, ref abstractNode);

                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_COMMAND_ID, this.CommandId2Str());
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_STATUS, this.StatusResultId2Str());
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_EQSETTING, this.ClearStethEqEnum2Str(_eqSetting));
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_LIMITERVALUE, _limiterValue);
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_ENABLEEQ, _enableEq);
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_LOCKLEVEL, _lockLevel);
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_ISLEVELLOCKED, _isLevelLocked);

                // convert
                byteBuffer = XmlDocument2ByteArray(xmlMsg);
            }
            catch
            {
                byteBuffer = null;
            }

            return byteBuffer;
        }

        /// <summary>
        /// Reads the fields only when cmd is this message's command. Any other command, or a
        /// failure on a non-equalizer field, goes to the three-argument Init with Unknown endpoints
        /// and a Fail status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.SetClearStethSettingsReqCmd)
                {
                    int iStatus = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)iStatus;

                    // A bad or missing equalizer value falls back to Unknown without abandoning
                    // the rest of the parse.
                    try
                    {
                        this._eqSetting = (ClearStethEqEnum)this.GetXmlValueInt(abstracts, X_EQSETTING);
                    }
                    catch
                    {
                        this._eqSetting = ClearStethEqEnum.Unknown;
                    }

                    // Assigned through the property, so an XML value of 300 is stored as 240.
                    this._limiterValue = GetXmlValueInt(abstracts, X_LIMITERVALUE);
                    this._enableEq = GetXmlValueBool(abstracts, X_ENABLEEQ);
                    this._lockLevel = GetXmlValueInt(abstracts, X_LOCKLEVEL);
                    this._isLevelLocked = GetXmlValueBool(abstracts, X_ISLEVELLOCKED);
                }
                else
                {
                    this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                this.Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }


    }
}
