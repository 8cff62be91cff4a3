/*
 * A notification message that carries audio-device, stethoscope, network-traversal
 * (STUN/TURN/P2P), proxy and language settings between application endpoints. The settings can be
 * filled in three ways: through Init, from a dynamic JSON object, or from an XML element. They can
 * be written out three ways: as a hand-built JSON string, as XML bytes, or as the base class's
 * transport byte stream. Each reader and writer goes through the same set of fields in about the
 * same order. When a settings field is added, it must be added to Init, GetJSON, InitFromJSON,
 * GetXml and InitfromXmlInternal to survive a round trip.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.Linq;


namespace ZalsaNex
{
    public class SetClearStethConfigNotif : BaseMessage<SetClearStethConfigNotif>
    {
        public string _ECIpAddr { get; set; }
        public int _ECPort { get; set; }
        public int _eq2Type { get; set; }
        public string _audioInDev { get; set; }
        public string _audioOutDev { get; set; }
        public string _audioInDevList { get; set; }
        public string _audioOutDevList { get; set; }
        public bool _BypassSTUNServer { get; set; }
        public bool _EnableP2P { get; set; }
        public bool _EnableUDPTurn { get; set; }
        public bool _EnableTCPTurn { get; set; }
        public string _StunIP { get; set; }
        public int _StunPort { get; set; }
        public string _TurnIP_TCP { get; set; }
        public int _TurnPort_TCP { get; set; }
        public bool _overrideLocalIP { get; set; }
        public string _customLocalIP { get; set; }
        public bool _startEC { get; set; }
        public int _stethType { get; set; }
        public int _audioUDPPort { get; set; }
        public bool _eq2Enabled { get; set; }
        public bool _isLevelLocked { get; set; }
        public ushort _lockLevel { get; set; }
        /// <summary>
        /// The only plain field rather than an auto-property, and the only setting with a
        /// non-default start value. It stays true on a new instance until Init or one of the
        /// parsers overwrites it.
        /// </summary>
        public bool _useSSOIP = true;
        /// <summary>
        /// Reading this property has a side effect: a stored zero is replaced by 18340 and written
        /// back to _lockLevel. GetJSON and GetXml read _lockLevel directly, so a zero is serialized
        /// as 0 unless LockLevel was read first.
        /// </summary>
        public ushort LockLevel {
            get {
                if (_lockLevel == 0) {
                    _lockLevel = 18340;
                }
                return _lockLevel;
            }
            set {
                _lockLevel = value;
            }
        }

        public string _currentCylaroSteth { get; set; }

        public bool _useProxy { get; set; }
        public string _proxyIP { get; set; }
        public int _proxyPort { get; set; }
        public int _languageId { get; set; }
        public bool _thinkLabs { get; set; }

        // CS configuration mode
        public CSConfigModeType _csConfigMode { get; set; }

        /// <summary>
        /// Only the command id, the endpoints, the two selected audio devices and the config mode
        /// get values here. The other strings stay null and the numbers stay zero until Init or a
        /// parser fills them.
        /// </summary>
        public SetClearStethConfigNotif() {
            CommandId = CapSureRemoteCmd.SetClearStethConfigNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _audioInDev = "";
            _audioOutDev = "";
            _csConfigMode = CSConfigModeType.Unknown;
        }

        /// <summary>
        /// Copies every argument into its field one to one, with no checks. thinkLabs and
        /// csConfigMode are optional so that callers without them still compile. The status is
        /// reset to NoStatus, because this message is sent as a notification rather than a reply.
        /// </summary>
        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string audioInDev, string audioOutDev, int EQ2Type, string audioInDevList, string audioOutDevList, string ECIPAddress, int ECPort, string STUNIP, int STUNPort, string TURNIP_TCP, int TURNPort_TCP, bool BypassSTUNServer, bool EnableP2P, bool EnableUDPTurn, bool EnableTCPTurn, bool UseSSOIP, bool OverrideLocalIP, string CustomLocalIP, bool StartEC, int StethType, int AudioUDPPort, bool EQ2Enabled, bool IsLevelLocked, ushort LockLevel, string CurrentCylaroSteth, bool useProxy, string proxyIP, int proxyPort, int languageID, bool thinkLabs = false, CSConfigModeType csConfigMode = CSConfigModeType.Unknown) {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;

            _eq2Type = EQ2Type;
            _audioInDevList = audioInDevList;
            _audioOutDevList = audioOutDevList;
            _audioInDev = audioInDev;
            _audioOutDev = audioOutDev;
            _stethType = StethType;

            _ECIpAddr = ECIPAddress;
            _ECPort = ECPort;
            _BypassSTUNServer = BypassSTUNServer;
            _EnableP2P = EnableP2P;
            _EnableUDPTurn = EnableUDPTurn;
            _EnableTCPTurn = EnableTCPTurn;
            _useSSOIP = UseSSOIP;
            _StunIP = STUNIP;
            _StunPort = STUNPort;
            _TurnIP_TCP = TURNIP_TCP;
            _TurnPort_TCP = TURNPort_TCP;
            _overrideLocalIP = OverrideLocalIP;
            _customLocalIP = CustomLocalIP;
            _startEC = StartEC;
            _audioUDPPort = AudioUDPPort;
            _eq2Enabled = EQ2Enabled;
            _isLevelLocked = IsLevelLocked;
            _lockLevel = LockLevel;
            _currentCylaroSteth = CurrentCylaroSteth;
            _useProxy = useProxy;
            _proxyIP = proxyIP;
            _proxyPort = proxyPort;
            _languageId = languageID;
            _thinkLabs = thinkLabs;
            _csConfigMode = csConfigMode;
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
        }

        /// <summary>
        /// Delegates to the generic base serializer, passing the concrete instance so the base
        /// class can handle this message type.
        /// </summary>
        public override byte[] GetTransportByteStream() {
            return GetByteStream(this);
        }

        /// <summary>
        /// Built by string concatenation, so key order is fixed and every value is written as a
        /// JSON string, numbers included. For example, _ECPort 5060 gives "ECPort":"5060", a true
        /// bool gives "True", and the config mode is written as its integer value. Only the string
        /// fields pass through JavaScriptStringEncode, so quotes or backslashes in device names
        /// cannot break the JSON structure.
        /// </summary>
        public string GetJSON() {
            string _json = "{"
                + "\"audioInDev\":\"" + HttpUtility.JavaScriptStringEncode(_audioInDev)
                + "\",\"audioOutDev\":\"" + HttpUtility.JavaScriptStringEncode(_audioOutDev)
                + "\",\"eq2Type\":\"" + _eq2Type
                + "\",\"audioInDevList\":\"" + HttpUtility.JavaScriptStringEncode(_audioInDevList)
                + "\",\"audioOutDevList\":\"" + HttpUtility.JavaScriptStringEncode(_audioOutDevList)
                + "\",\"stethType\":\"" + _stethType

                + "\",\"ECIpAddr\":\"" + HttpUtility.JavaScriptStringEncode(_ECIpAddr)
                + "\",\"ECPort\":\"" + _ECPort
                + "\",\"BypassSTUNServer\":\"" + _BypassSTUNServer.ToString()
                + "\",\"EnableP2P\":\"" + _EnableP2P.ToString()
                + "\",\"EnableUDPTurn\":\"" + _EnableUDPTurn.ToString()
                + "\",\"EnableTCPTurn\":\"" + _EnableTCPTurn.ToString()
                + "\",\"useSSOIP\":\"" + _useSSOIP.ToString()
                + "\",\"StunIP\":\"" + HttpUtility.JavaScriptStringEncode(_StunIP)
                + "\",\"StunPort\":\"" + _StunPort
                + "\",\"TurnIP_TCP\":\"" + HttpUtility.JavaScriptStringEncode(_TurnIP_TCP)
                + "\",\"TurnPort_TCP\":\"" + _TurnPort_TCP
                + "\",\"overrideLocalIP\":\"" + _overrideLocalIP.ToString()
                + "\",\"customLocalIP\":\"" + HttpUtility.JavaScriptStringEncode(_customLocalIP)

                + "\",\"startEC\":\"" + _startEC.ToString()

                + "\",\"audioUDPPort\":\"" + _audioUDPPort
                + "\",\"eq2Enabled\":\"" + _eq2Enabled.ToString()
                + "\",\"isLevelLocked\":\"" + _isLevelLocked.ToString()
                + "\",\"lockLevel\":\"" + _lockLevel

                + "\",\"currentCylaroSteth\":\"" + HttpUtility.JavaScriptStringEncode(_currentCylaroSteth)

                + "\",\"useProxy\":\"" + _useProxy.ToString()
                + "\",\"proxyIP\":\"" + HttpUtility.JavaScriptStringEncode(_proxyIP)
                + "\",\"proxyPort\":\"" + _proxyPort
                + "\",\"languageId\":\"" + _languageId
                + "\",\"thinkLabs\":\"" + _thinkLabs.ToString()
                + "\",\"CSConfigMode\":\"" + ((int)_csConfigMode).ToString()
                + "\"}";

            return _json;
        }

        /// <summary>
        /// The base class reads its shared fields first; after that, each member of the dynamic
        /// object is assigned in turn. Returns true only when every assignment succeeds.
        /// </summary>
        public override bool InitFromJSON(dynamic json_o) {
            base.InitFromJSON((object)json_o);

            bool retval = false;
            try {
                // Each assignment below is bound at run time. A member whose value cannot convert
                // to the field's type throws, and that exception is caught below.
                dynamic json_obj = json_o;

                _audioInDev = json_obj.audioInDev;
                _audioOutDev = json_obj.audioOutDev;
                _eq2Type = json_obj.eq2Type;
                _audioInDevList = json_obj.audioInDevList;
                _audioOutDevList = json_obj.audioOutDevList;
                _stethType = json_obj.stethType;

                _ECIpAddr = json_obj.ECIpAddr;
                _ECPort = json_obj.ECPort;
                _BypassSTUNServer = json_obj.BypassSTUNServer;
                _EnableP2P = json_obj.EnableP2P;
                _EnableUDPTurn = json_obj.EnableUDPTurn;
                _EnableTCPTurn = json_obj.EnableTCPTurn;
                _useSSOIP = json_obj.useSSOIP;
                _StunIP = json_obj.StunIP;
                _StunPort = json_obj.StunPort;
                _TurnIP_TCP = json_obj.TurnIP_TCP;
                _TurnPort_TCP = json_obj.TurnPort_TCP;
                _overrideLocalIP = json_obj.overrideLocalIP;
                _customLocalIP = json_obj.customLocalIP;

                _startEC = json_obj.startEC;
                _audioUDPPort = json_obj.audioUDPPort;
                _eq2Enabled = json_obj.eq2Enabled;
                _isLevelLocked = json_obj.isLevelLocked;
                // The JSON value is converted straight to ushort at run time, so a value outside 0
                // to 65535 does not convert and lands in the catch.
                _lockLevel = json_obj.lockLevel;

                this._currentCylaroSteth = json_obj.currentCylaroSteth;

                _useProxy = json_obj.useProxy;
                _proxyIP = json_obj.proxyIP;
                _proxyPort = json_obj.proxyPort;
                _languageId = json_obj.languageId;
                // thinkLabs and CSConfigMode are the only members that fall back to a default when
                // they read as null, so input that lacks them can still parse.
                _thinkLabs = (json_obj.thinkLabs == null)?false:json_obj.thinkLabs;
                // The numeric mode is cast straight to the enum without a range check.
                _csConfigMode = (json_obj.CSConfigMode == null)?CSConfigModeType.Unknown:(CSConfigModeType)json_obj.CSConfigMode;
                
                // Reached only when no assignment threw. On a throw the method returns false, but
                // the fields set before the failing member keep their new values, so the object
                // may be half-updated.
                retval = true;
            } catch (System.Exception) {
            }

            return retval;
        }

        /// <summary>
        /// Used by the XML reader. A C# cast from int to an enum does not check membership, so a
        /// number with no named member, such as 99, is kept as (CSConfigModeType)99 rather than
        /// becoming Unknown.
        /// </summary>
        private CSConfigModeType Int2CSConfigModeType(int mode) {
            CSConfigModeType retval = CSConfigModeType.Unknown;
            try {
                retval = (CSConfigModeType)mode;
            } catch {
                retval = CSConfigModeType.Unknown;
            }
            return retval;
        }

        /// <summary>
        /// Builds a document with the base-class helpers, adds one second-level element per
        /// setting, and returns its bytes. Any exception along the way produces null instead of a
        /// partial document, so callers must check the result for null.
        /// </summary>
        public override byte[] GetXml() {
            byte[] u8Bytes = null;
            XmlDocument xDoc = null;
            XmlNode mainNode = null;

            try {
                // Creates xDoc and mainNode, which are passed by reference; every later
                // AddXmlElementLevel2 call attaches its element under that same mainNode.
                CreateInitialXml(ref xDoc, ref mainNode);

                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_AUDIOINDEVICE, _audioInDev);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_AUDIOOUTDEVICE, _audioOutDev);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_EQ2TYPE, _eq2Type);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_AUDIOINDEVICELIST, _audioInDevList);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_AUDIOOUTDEVICELIST, _audioOutDevList);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_STETHTYPE, _stethType);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_IP, _ECIpAddr);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_PORT, _ECPort);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_BYPASS_STUN_SERVER, _BypassSTUNServer);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_ENABLE_P2P, _EnableP2P);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_ENABLE_UDP_TURN, _EnableUDPTurn);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_ENABLE_TCP_TURN, _EnableTCPTurn);
                // The element order here matches the order the XML reader below uses, which keeps
                // the two methods easy to compare side by side.
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_USESSOIP, _useSSOIP);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_STUNIP, _StunIP);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_STUNPORT, _StunPort);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_TURNIP_TCP, _TurnIP_TCP);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_TURNPORT_TCP, _TurnPort_TCP);
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_OVERRIDE_LOCAL_IP, _overrideLocalIP);
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_CUSTOM_LOCAL_IP, _customLocalIP);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_START_EC, _startEC);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_AUDIOUDPPORT, _audioUDPPort);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_EQ2ENABLED, _eq2Enabled);
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_ISLEVELLOCKED, _isLevelLocked);
                // The ushort is widened to int to match the integer overload used for the other
                // numeric settings. The XML reader narrows it back.
                AddXmlElementLevel2(ref xDoc, ref mainNode,
                               X_LOCKLEVEL, (int)_lockLevel);
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_CURRENTCYLAROSTETH, _currentCylaroSteth);
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_USEPROXY, _useProxy);
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_PROXYIP, _proxyIP);
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_PROXYPORT, _proxyPort);
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_LANGUAGEID, _languageId);
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_THINKLABS, _thinkLabs);
                // The enum is written as its underlying integer. The reader restores it through
                // Int2CSConfigModeType.
                AddXmlElementLevel2(ref xDoc, ref mainNode, X_CSCONFIGMODE, (int)_csConfigMode);

                // The helper call turns the finished document into the byte array returned to the
                // caller.
                u8Bytes = XmlDocument2ByteArray(xDoc);
            } catch (Exception) {
                u8Bytes = null;
            }

            return u8Bytes;
        }

        /// <summary>
        /// Fills this instance from a parsed XML element once the caller has identified the
        /// command. Fields are read only when cmd is this message's own command; any other command,
        /// or any exception while reading, leaves the message marked as failed.
        /// </summary>
        protected override void InitfromXmlInternal(XElement abstracts, CapSureRemoteCmd cmd) {
            try {
                // Assigned before the check, so on the failure paths CommandId still records the
                // command that was received.
                this.CommandId = cmd;

                if (this.CommandId == CapSureRemoteCmd.SetClearStethConfigNotifCmd) {
                    // The status is read from the XML even though Init sets NoStatus for outgoing
                    // notifications, so a received message keeps whatever status its sender wrote.
                    int stin = GetXmlValueInt(abstracts, X_STATUS);
                    this.StatusResultId = (CapSureRemoteCmdResult)stin;

                    this._audioInDev = GetXmlValueString(abstracts, X_AUDIOINDEVICE);
                    this._audioOutDev = GetXmlValueString(abstracts, X_AUDIOOUTDEVICE);
                    this._eq2Type = GetXmlValueInt(abstracts, X_EQ2TYPE);
                    this._audioInDevList = GetXmlValueString(abstracts, X_AUDIOINDEVICELIST);
                    this._audioOutDevList = GetXmlValueString(abstracts, X_AUDIOOUTDEVICELIST);
                    this._stethType = GetXmlValueInt(abstracts, X_STETHTYPE);

                    this._ECIpAddr = GetXmlValueString(abstracts, X_IP);
                    this._ECPort = GetXmlValueInt(abstracts, X_PORT);
                    this._BypassSTUNServer = GetXmlValueBool(abstracts, X_BYPASS_STUN_SERVER);
                    this._EnableP2P = GetXmlValueBool(abstracts, X_ENABLE_P2P);
                    this._EnableUDPTurn = GetXmlValueBool(abstracts, X_ENABLE_UDP_TURN);
                    this._EnableTCPTurn = GetXmlValueBool(abstracts, X_ENABLE_TCP_TURN);
                    this._useSSOIP = GetXmlValueBool(abstracts, X_USESSOIP);
                    this._StunIP = GetXmlValueString(abstracts, X_STUNIP);
                    this._StunPort = GetXmlValueInt(abstracts, X_STUNPORT);
                    this._TurnIP_TCP = GetXmlValueString(abstracts, X_TURNIP_TCP);
                    this._TurnPort_TCP = GetXmlValueInt(abstracts, X_TURNPORT_TCP);
                    this._overrideLocalIP = GetXmlValueBool(abstracts, X_OVERRIDE_LOCAL_IP);
                    this._customLocalIP = GetXmlValueString(abstracts, X_CUSTOM_LOCAL_IP);

                    this._startEC = GetXmlValueBool(abstracts, X_START_EC);

                    this._audioUDPPort = GetXmlValueInt(abstracts, X_AUDIOUDPPORT);
                    this._eq2Enabled = GetXmlValueBool(abstracts, X_EQ2ENABLED);
                    this._isLevelLocked = GetXmlValueBool(abstracts, X_ISLEVELLOCKED);
                    // The cast is unchecked, so an XML value above 65535 wraps around instead of
                    // failing. For example, 70000 becomes 70000 - 65536 = 4464.
                    this._lockLevel = (ushort)GetXmlValueInt(abstracts, X_LOCKLEVEL);

                    this._currentCylaroSteth = GetXmlValueString(abstracts, X_CURRENTCYLAROSTETH);

                    this._useProxy = GetXmlValueBool(abstracts, X_USEPROXY);
                    this._proxyIP = GetXmlValueString(abstracts, X_PROXYIP);
                    this._proxyPort = GetXmlValueInt(abstracts, X_PROXYPORT);
                    this._languageId = GetXmlValueInt(abstracts, X_LANGUAGEID);
                    this._thinkLabs = GetXmlValueBool(abstracts, X_THINKLABS);
                    // Goes through the converter rather than a bare cast, but as shown there,
                    // out-of-range numbers still pass through unchanged.
                    this._csConfigMode = Int2CSConfigModeType(GetXmlValueInt(abstracts, X_CSCONFIGMODE));
                } else
                    Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            } catch (Exception) {
                // Calls the short three-argument Init rather than this class's long overload, so
                // it resets only the endpoints and the Fail status. Settings read before an
                // exception keep their parsed values.
                Init(ApplicationEndpoint.Unknown, ApplicationEndpoint.Unknown, CapSureRemoteCmdResult.Fail);
            }
        }
    }
}
