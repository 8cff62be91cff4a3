using System;
using System.Xml;

namespace ZalsaNex
{
    /// <summary>
    /// Answer to GetClearStethConfigReq: the station's persistent ClearSteth settings (053
    /// MercuryControl's config.dat) as one snapshot.
    /// </summary>
    [Serializable]
    public class GetClearStethConfigResp : BaseMessage<GetClearStethConfigResp>
    {
        private const string X_ISCVL = "isCVL";
        private const string X_OUTPUTBUFFERSIZE = "outputBufferSize";

        public string _eCIpAddr;
        public int _eCPort;
        public string _audioInDev;
        public string _audioOutDev;
        public bool _recordingEnabled;
        public bool _bypassSTUNServer;
        public bool _enableP2P;
        public bool _enableUDPTurn;
        public bool _enableTCPTurn;
        public bool _useSSOIP;
        public bool _overrideLocalIP;
        public string _customLocalIP;
        public bool _startEC;
        public int _stethType;
        public int _audioUDPPort;
        public bool _eq2Enabled;
        public int _eq2Type;
        public int _eq2Limiter;
        public bool _isCVL;
        public bool _isLevelLocked;
        public ushort _lockLevel;
        public string _currentCylaroSteth;
        public bool _useProxy;
        public string _proxyIP;
        public int _proxyPort;
        public int _languageId;
        public int _systemBufferSize;
        public int _outputBufferSize;

        public GetClearStethConfigResp()
        {
            CommandId = CapSureRemoteCmd.GetClearStethConfigRespCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
        }

        public void Init(ApplicationEndpoint sourceEndpoint, ApplicationEndpoint destinationEndpoint, string ECIpAddr, int ECPort, string AudioInDev, string AudioOutDev, bool RecordingEnabled, bool BypassSTUNServer, bool EnableP2P, bool EnableUDPTurn, bool EnableTCPTurn, bool UseSSOIP, bool OverrideLocalIP, string CustomLocalIP, bool StartEC, int StethType, int AudioUDPPort, bool Eq2Enabled, int Eq2Type, int Eq2Limiter, bool IsCVL, bool IsLevelLocked, ushort LockLevel, string CurrentCylaroSteth, bool UseProxy, string ProxyIP, int ProxyPort, int LanguageId, int SystemBufferSize, int OutputBufferSize)
        {
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
            _eCIpAddr = ECIpAddr;
            _eCPort = ECPort;
            _audioInDev = AudioInDev;
            _audioOutDev = AudioOutDev;
            _recordingEnabled = RecordingEnabled;
            _bypassSTUNServer = BypassSTUNServer;
            _enableP2P = EnableP2P;
            _enableUDPTurn = EnableUDPTurn;
            _enableTCPTurn = EnableTCPTurn;
            _useSSOIP = UseSSOIP;
            _overrideLocalIP = OverrideLocalIP;
            _customLocalIP = CustomLocalIP;
            _startEC = StartEC;
            _stethType = StethType;
            _audioUDPPort = AudioUDPPort;
            _eq2Enabled = Eq2Enabled;
            _eq2Type = Eq2Type;
            _eq2Limiter = Eq2Limiter;
            _isCVL = IsCVL;
            _isLevelLocked = IsLevelLocked;
            _lockLevel = LockLevel;
            _currentCylaroSteth = CurrentCylaroSteth;
            _useProxy = UseProxy;
            _proxyIP = ProxyIP;
            _proxyPort = ProxyPort;
            _languageId = LanguageId;
            _systemBufferSize = SystemBufferSize;
            _outputBufferSize = OutputBufferSize;
            StatusResultId = CapSureRemoteCmdResult.Success;
        }

        public override byte[] GetTransportByteStream()
        { return GetByteStream(this); }

        public override byte[] GetXml()
        {
            byte[] retXml = null;
            XmlDocument doc = null;
            XmlNode rootNode = null;
            try
            {
                CreateInitialXml(ref doc, ref rootNode);
                AddXmlElementLevel2(ref doc, ref rootNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STATUS, StatusResultId2Str());
                AddXmlElementLevel2(ref doc, ref rootNode, X_IPADDRESS, _eCIpAddr);
                AddXmlElementLevel2(ref doc, ref rootNode, X_PORT, _eCPort.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_AUDIOINDEVICE, _audioInDev);
                AddXmlElementLevel2(ref doc, ref rootNode, X_AUDIOOUTDEVICE, _audioOutDev);
                AddXmlElementLevel2(ref doc, ref rootNode, X_RECORD, _recordingEnabled.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_BYPASS_STUN_SERVER, _bypassSTUNServer.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_ENABLE_P2P, _enableP2P.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_ENABLE_UDP_TURN, _enableUDPTurn.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_ENABLE_TCP_TURN, _enableTCPTurn.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_USESSOIP, _useSSOIP.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_OVERRIDE_LOCAL_IP, _overrideLocalIP.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_CUSTOM_LOCAL_IP, _customLocalIP);
                AddXmlElementLevel2(ref doc, ref rootNode, X_START_EC, _startEC.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_STETHTYPE, _stethType.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_AUDIOUDPPORT, _audioUDPPort.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_EQ2ENABLED, _eq2Enabled.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_EQ2TYPE, _eq2Type.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_LIMITERVALUE, _eq2Limiter.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_ISCVL, _isCVL.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_ISLEVELLOCKED, _isLevelLocked.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_LOCKLEVEL, _lockLevel.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_CURRENTCYLAROSTETH, _currentCylaroSteth);
                AddXmlElementLevel2(ref doc, ref rootNode, X_USEPROXY, _useProxy.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_PROXYIP, _proxyIP);
                AddXmlElementLevel2(ref doc, ref rootNode, X_PROXYPORT, _proxyPort.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_LANGUAGEID, _languageId.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_BUFFERSIZE, _systemBufferSize.ToString());
                AddXmlElementLevel2(ref doc, ref rootNode, X_OUTPUTBUFFERSIZE, _outputBufferSize.ToString());
                retXml = XmlDocument2ByteArray(doc);
            }
            catch
            { retXml = null; }
            return retXml;
        }
    }
}
