/*
 * Holds one state notification with an equalizer setting, equalizer on/off, level-lock flag, lock
 * level and a remote-equalizer-active flag. It turns the notification into JSON text, XML bytes or
 * a transport stream. The default constructor or Init fills the fields, the two writers read them,
 * and InitFromJSON and InitfromXmlInternal rebuild them from received data. Unlike the settings
 * request, there is no limiter value and nothing is clamped. Read failures are caught and show up
 * as false, null or a Fail status.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    public class SetClearStethStateNotif : BaseMessage<SetClearStethStateNotif>
    {
        public ClearStethEqEnum _eqSetting;
        public bool _enableEq;
        public bool _isLevelLocked;
        public int _lockLevel;
        public bool _remoteEqActive;

        /// <summary>
        /// Sets the command id that InitfromXmlInternal expects. All other fields get neutral
        /// values: Unknown endpoints and equalizer, zero level, false flags.
        /// </summary>
        public SetClearStethStateNotif()
        {
            this.CommandId = CapSureRemoteCmd.SetClearStethStateNotifCmd;
            this.SourceEndpoint = ApplicationEndpoint.Unknown;
            this.DestinationEndpoint = ApplicationEndpoint.Unknown;
            this._eqSetting = ClearStethEqEnum.Unknown;
            this._enableEq = false;
            this._isLevelLocked = false;
            this._lockLevel = 0;
            this._remoteEqActive = false;
        }

        /// <summary>
        /// Fills a notification for sending and resets the status to NoStatus. lockLevel is stored
        /// as given, with no range check.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint,
                         ClearStethEqEnum eqSetting, bool enableEq, bool isLevelLocked, int lockLevel, bool remoteEqActive)
        {
            this.SourceEndpoint = sourceEndpoint;
            this.DestinationEndpoint = destinationEndpoint;
            this._eqSetting = eqSetting;
            this._enableEq = enableEq;
            this._isLevelLocked = isLevelLocked;
            this._lockLevel = lockLevel;
            this._remoteEqActive = remoteEqActive;
            this.StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }


        public override byte[] GetTransportByteStream()
        {
            return GetByteStream(this);
        }


        /// <summary>
        /// Booleans are lowered to the JSON literals true/false, and the equalizer is emitted as
        /// its integer. For example, Unknown with all flags false gives
        /// "enableEq":false,"eqSetting":&lt;int&gt;, and so on.
        /// </summary>
        public string GetJSON()
        {
            return "{" + $"\"enableEq\":{this._enableEq.ToString().ToLower()},\"eqSetting\":{(int)this._eqSetting},\"isLevelLocked\":{this._isLevelLocked.ToString().ToLower()},\"lockLevel\":{this._lockLevel},\"remoteEqActive\":{this._remoteEqActive.ToString().ToLower()}" + "}";
        }

        /// <summary>
        /// The base setup runs before the members are copied. If a member is missing or does not
        /// convert, the exception is swallowed and false is returned. Members already copied at
        /// that point stay changed.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o)
        {
            base.InitFromJSON((object)json_o);
            bool ret = false;

            try
            {
                _enableEq = (bool)json_o.enableEq;
                _eqSetting = (ClearStethEqEnum)json_o.eqSetting;
                _lockLevel = json_o.lockLevel;
                _isLevelLocked = json_o.isLevelLocked;
                _remoteEqActive = json_o.remoteEqActive;
                ret = true;
            }
            catch (Exception) { /* ignore errors */ }

            return ret;
        }

        /// <summary>
        /// Produces the same integer form GetJSON uses, which the XML reader casts back to the
        /// enum.
        /// </summary>
        private string ClearStethEqEnum2Str(ClearStethEqEnum eqSetting)
        {
            return ((int)eqSetting).ToString();
        }

        /// <summary>
        /// Command id and status come first, then each field as a child element. On any exception
        /// the method returns null.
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
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_ENABLEEQ, _enableEq);
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_LOCKLEVEL, _lockLevel);
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_ISLEVELLOCKED, _isLevelLocked);
                AddXmlElementLevel2(ref xmlMsg, ref abstractNode, X_REMOTEEQACTIVE, _remoteEqActive);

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
        /// Only a matching command id fills the fields. A different id, or an exception outside the
        /// equalizer read, falls back to the three-argument Init with Unknown endpoints and a Fail
        /// status.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd)
        {
            try
            {
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.SetClearStethStateNotifCmd)
                {
                    int iStatus = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)iStatus;

                    // A bad equalizer value becomes Unknown here, and parsing continues with the
                    // remaining elements.
                    try
                    {
                        this._eqSetting = (ClearStethEqEnum)this.GetXmlValueInt(abstracts, X_EQSETTING);
                    }
                    catch
                    {
                        this._eqSetting = ClearStethEqEnum.Unknown;
                    }

                    this._enableEq = GetXmlValueBool(abstracts, X_ENABLEEQ);
                    this._lockLevel = GetXmlValueInt(abstracts, X_LOCKLEVEL);
                    this._isLevelLocked = GetXmlValueBool(abstracts, X_ISLEVELLOCKED);
                    this._remoteEqActive = GetXmlValueBool(abstracts, X_REMOTEEQACTIVE);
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
