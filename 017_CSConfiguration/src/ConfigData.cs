/*
 * Holds the program's persisted settings as one lazily created instance and moves them between
 * memory and an XML file. The constructor sets in-memory defaults. WriteConfigFile turns each
 * persisted field into one child element of a single root, using the base class's helpers, and
 * replaces the file on disk. ReadConfigFile parses that file and copies every element back into
 * the matching field. Both methods and the file path depend on ProjectName, so it must be set
 * before either one runs. Fields that neither method touches keep only their in-memory values.
 */
using System;

using System.IO;
using System.Xml.Linq;
using System.Xml;

namespace CSConfiguration
	{
	public class ConfigData : ConfigManager
		{
		/// <summary>
		/// The constructor copies these defaults into _ECIpAddr and _ECPort, which are then saved
		/// under the IP and Port elements.
		/// </summary>
		private const string ENCOUNTER_CONNECT_IP   = "127.0.0.1";
		private const int ENCOUNTER_CONNECT_PORT = 9104;
		/// <summary>
		/// The constructor copies this value once. Changing it after Instance is first accessed
		/// does not change the stored timeout.
		/// </summary>
		public static int RECEIVERSTARTTIMEOUTDEFAULT = 2500;

		// This object is a singleton and we will have a static to that instance
		private static ConfigData _instance;

		// We have delegate to the place that wants to know if a call to this changes a value
		public delegate void ConfigDataChangedDelegate();
		private ConfigDataChangedDelegate _ChangeDelegate;


		/// <summary>
		/// These are the element names that WriteConfigFile writes and ReadConfigFile reads. If a
		/// name changes, files already on disk no longer match it, and that setting reads back as
		/// null, 0 or false.
		/// </summary>
		private string X_IP = "IP";
		private string X_PORT = "Port";
		private string X_STUNIP = "STUNIP";
		private string X_STUNPORT = "STUNPort";
		private string X_TURNIP_TCP = "TURNIP_TCP";
		private string X_TURNPORT_TCP = "TURNPort_TCP";
		private string X_AUDIOUDPPORT = "AUDIOUDPPort";
		private string X_AUDIOOUT = "AudioOut";
		private string X_AUDIOIN = "AudioIn";
		private string X_RECORDINGENABLED = "RecordingEnabled";
		private string X_BYPASS_STUN_SERVER = "BypassSTUNServer";
		private string X_OVERRIDE_LOCAL_IP = "OverrideLocalIP";
		private string X_CUSTOM_LOCAL_IP = "CustomLocalIP";
		private string X_ENABLE_P2P = "EnableP2P";
		private string X_ENABLE_UDP_TURN = "EnableUDPTurn";
		private string X_ENABLE_TCP_TURN = "EnableTCPTurn";
		private string X_START_EC = "StartEC";
		private string X_STETHTYPE = "StethType";
		private string X_EQ2ENABLED = "Eq2Enabled";
		private string X_EQ2TYPE = "Eq2Type";
		private string X_EQ2LIMITER = "Eq2Limiter";
		private string X_ISCVL = "IsCVL";
		private string X_ISLEVELLOCKED = "IsLevelLocked";
		private string X_LOCKLEVEL = "LockLevel";
		private string X_CURRENTCYLAROSTETH = "CurrentCylaroSteth";
		private string X_USEPROXY = "UseProxy";
		private string X_PROXYIP = "ProxyIP";
		private string X_PROXYPORT = "ProxyPort";
		private string X_LANGUAGEID = "LangId";
		private string X_SYSTEMBUFFERSIZE = "SystemBufferSize";
		private string X_OUTPUTBUFFERSIZE = "OutputBufferSize";
		private string X_THINKLABSSTETH = "ThinkLabsSteth";
		private string X_OVERRIDE_LOCAL_PORT = "OverrideLocalPort";
		private string X_RESAMPLERBUFS = "ResamplerBufs";
		private string X_TURNDISCOVERY = "TURNDiscovery";
		private string X_TURNSERVERREQUEST = "TURNServerRequest";
		private string X_AUDIOCONNECTTIMEOUTSECONDS = "AudioConnectTimeoutSeconds";
		private string X_TURNSERVERECHOTIMEOUT = "TURNServerEchoTimeout";
		private string X_RECEIVERSTARTTIMEOUTSMILLISECONDS = "ReceiverStartTimeoutsMilliseconds";


		/// <summary>
		/// These are public fields, persisted under the IP and Port elements.
		/// </summary>
		public string _ECIpAddr;
		public int _ECPort;

		private string _audioInDev = "";
		private string _audioOutDev = "";
		/// <summary>
		/// Neither WriteConfigFile nor ReadConfigFile saves or loads this field, so it goes back to
		/// true each time the instance is created.
		/// </summary>
		public bool _useSSOIP = true;
		private bool _RecordingEnabled = false;
		private bool _BypassSTUNServer = false;
		private bool _EnableP2P = false;
		private bool _EnableUDPTurn = false;
		private bool _EnableTCPTurn = false;
		private bool _overrideLocalIP = false;
		private bool _overrideLocalPort = false;
		private string _customLocalIP = "";
		private bool _startEC = true;
		private int _stethType = 0;
		private int _audioUDPPort = 0;
		private bool _eq2Enabled = false;
		private int _sSOIPEQType = 0;
		private int _eq2Limiter = 0;
		private bool _isCVL = false;
		private bool _isLevelLocked = false;
		private ushort _lockLevel = 32767;
		private string _currentCylaroSteth = "";
		private int _systemBufferSize = 1024;
		/// <summary>
		/// The constructor runs after these initializers, so the output buffer actually starts at
		/// 4096, not 1024.
		/// </summary>
		private int _outputBufferSize = 1024;
		private bool _thinkLabsSteth = false;
		private string _projectName;
		private int _resamplerBufs;
		private bool _TURNDiscovery;
		private string _TURNServerRequest;
		private int _TURNServerEchoTimeout;
		private int _receiverStartTimeouts;
		private int _audioConnectTimeoutSeconds;
		/// <summary>
		/// This field and _optionsToDefeat are not written or read by the file methods. The same
		/// holds for _overrideLocalPort, so they last only for the life of the process.
		/// </summary>
		private bool _defeatRollover = false;
		private string _optionsToDefeat = "";

		/// <summary>
		/// The single instance is created on first access, which runs the private constructor and
		/// its defaults.
		/// </summary>
		public static ConfigData Instance
			{
			get
				{
				if (_instance == null)
					{
					_instance = new ConfigData();
					}
				return _instance;
				}
			}

		/// <summary>
		/// This property is write-only: a caller can replace the stored delegate but cannot read it
		/// back.
		/// </summary>
		public ConfigDataChangedDelegate ChangeDelegate 
			{ 
			set { _ChangeDelegate = value; } 
			}

		public string AudioInDev
			{
			get { return _audioInDev; }
			set 
				{
				_audioInDev = value;
				}
			}

		public string AudioOutDev
			{
			get { return _audioOutDev; }
			set 
				{
				_audioOutDev = value;
				}
			}


		public bool RecordingEnabled
			{
			get { return _RecordingEnabled; }
			set { _RecordingEnabled = value; }
			}

		public bool BypassSTUNServer
			{
			get { return _BypassSTUNServer; }
			set { _BypassSTUNServer = value; }
			}

		public bool EnableP2P
			{
			get { return _EnableP2P; }
			set { _EnableP2P = value; }
			}

		public bool EnableUDPTurn
			{
			get { return _EnableUDPTurn; }
			set { _EnableUDPTurn = value; }
			}

		public bool EnableTCPTurn
			{
			get { return _EnableTCPTurn; }
			set { _EnableTCPTurn = value; }
			}

		public bool OverrideLocalIP
			{
			get { return _overrideLocalIP; }
			set { _overrideLocalIP = value; }
			}

		public bool OverrideLocalPort
			{
			get { return _overrideLocalPort; }
			set { _overrideLocalPort = value; }
			}

		public string CustomLocalIP
			{
			get { return _customLocalIP; }
			set { _customLocalIP = value; }
			}

		public bool StartEC
			{
			get { return _startEC; }
			set { _startEC = value; }
			}

		public int StethType
			{
			get { return _stethType; }
			set { _stethType = value; }
			}

		public int AudioUDPPort
			{
			get { return _audioUDPPort; }
			set
				{
				_audioUDPPort = value;
				}
			}

		public bool Eq2Enabled
			{
			get { return _eq2Enabled; }
			set { _eq2Enabled = value; }
			}

		public int sSOIPEqType
			{
			get { return _sSOIPEQType; }
			set { _sSOIPEQType = value; }
			}

		public int Eq2Limiter
			{
			get { return _eq2Limiter; }
			set { _eq2Limiter = value; }
			}

		public bool IsCVL
			{
			get { return _isCVL; }
			set { _isCVL = value; }
			}

		public bool IsLevelLocked
			{
			get { return _isLevelLocked; }
			set { _isLevelLocked = value; }
			}

		public ushort LockLevel
			{
			// A stored zero is replaced by 0x47A4, and that replacement is saved in the field. A
			// missing LockLevel element reads as 0, so it becomes 0x47A4 the first time this
			// getter runs.
			get 
				{ 
				if (_lockLevel == 0)
					_lockLevel = 0x47A4;
				return _lockLevel; 
				}
			set { _lockLevel = value; }
			}

		public string CurrentCylaroSteth
			{
			get { return _currentCylaroSteth; }
			set { _currentCylaroSteth = value; }
			}

		public bool UseProxy { get; set; }
		public string ProxyIP { get; set; }
		public int ProxyPort { get; set; }
		public int LanguageId { get; set; }

		public int SystemBufferSize
			{
			get { return _systemBufferSize; }
			set { _systemBufferSize = value; }
			}

		public int OutputBufferSize
			{
			get { return _outputBufferSize; }
			set { _outputBufferSize = value; }
			}

		public bool ThinkLabsSteth
			{
			get { return _thinkLabsSteth; }
			set { _thinkLabsSteth = value; }
			}

		/// <summary>
		/// This property hides the base class's ProjectName and sets both copies. GetDir reads the
		/// base copy, so this must be set before reading, writing or checking for the file. Setting
		/// it through a ConfigManager reference updates only the base copy.
		/// </summary>
		public string ProjectName
			{
			set { _projectName = value; base.ProjectName = value;}
			}

		public int ResamplerBufs
			{
			get { return _resamplerBufs; }
			set { _resamplerBufs = value; }
			}

		public bool TURNDiscovery
			{
			get { return _TURNDiscovery; }
			set { _TURNDiscovery = value; }
			}

		public string TURNServerRequest
			{
			get { return _TURNServerRequest; }
			set { _TURNServerRequest = value; }
			}

		public int TURNServerEchoTimeout
			{
			get { return _TURNServerEchoTimeout; }
			set { _TURNServerEchoTimeout = value; }
			}

		public int ReceiverStartTimeouts
			{
			get { return _receiverStartTimeouts; }
			set { _receiverStartTimeouts = value; }
			}

		public int AudioConnectTimeoutSeconds
			{
			get { return _audioConnectTimeoutSeconds; }
			set { _audioConnectTimeoutSeconds = value; }
			}

		public bool DefeatRollover
			{
			get { return _defeatRollover; }
			set { _defeatRollover = value; }
			}

		public string OptionsToDefeat
			{
			get { return _optionsToDefeat; }
			set {  _optionsToDefeat = value; }
			}

		/// <summary>
		/// This constructor sets every default again explicitly, and these values override the
		/// field initializers. LockLevel, IsLevelLocked, OverrideLocalPort and SystemBufferSize are
		/// the exceptions and keep their initializer values.
		/// </summary>
		private ConfigData()
			{

			_ECIpAddr = ENCOUNTER_CONNECT_IP;
			_ECPort = ENCOUNTER_CONNECT_PORT;
			_audioUDPPort = 0;

			_audioInDev = "";
			_audioOutDev = "";
			_useSSOIP = true;
			_RecordingEnabled = false;
			_BypassSTUNServer = false;
			_EnableP2P = false;
			_EnableUDPTurn = false;
			_EnableTCPTurn = false;
			_overrideLocalIP = false;
			_customLocalIP = "";
			_startEC = true;
			_stethType = 0;
			_eq2Enabled = false;
			_sSOIPEQType = 0;
			_eq2Limiter = 0;
			_isCVL = false;
			_currentCylaroSteth = "";
			UseProxy = true;
			ProxyIP = "";
			ProxyPort = 0;
			LanguageId = 0;
			_systemBufferSize = 1024;
			// This value is 4096, while the initializer gives 1024. This assignment is the one
			// that takes effect.
			_outputBufferSize = 4096;
			_thinkLabsSteth = false;
			_resamplerBufs = 8;
			_TURNDiscovery = true;
			_TURNServerRequest = "https://staging.service.example/clearsteth/server_config.json";
			_TURNServerEchoTimeout = 1000;
			_defeatRollover = false;
			_optionsToDefeat = "";
			_audioConnectTimeoutSeconds = 7;
			_receiverStartTimeouts = RECEIVERSTARTTIMEOUTDEFAULT;
			}


		/// <summary>
		/// Builds the whole document in memory first, then makes sure the directory exists, deletes
		/// the old file and writes the new one. Any exception in any of these steps is caught and
		/// dropped, so the caller gets no result. If the delete succeeds and the write fails, no
		/// config file is left.
		/// </summary>
		public void WriteConfigFile()
			{
			XmlDocument doc = null;
			XmlNode commandNode = null;

			try
				{
				// Creates a fresh document with its declaration and root. Every element below is
				// added as a direct child of that root, in the order ReadConfigFile does not
				// depend on.
				CreateInitialXml(ref doc, ref commandNode);

				AddXmlElementLevel2(ref doc, ref commandNode, X_IP, _ECIpAddr);
				AddXmlElementLevel2(ref doc, ref commandNode, X_PORT, _ECPort);
				AddXmlElementLevel2(ref doc, ref commandNode, X_AUDIOUDPPORT, _audioUDPPort);
				AddXmlElementLevel2(ref doc, ref commandNode, X_AUDIOOUT, _audioOutDev);
				AddXmlElementLevel2(ref doc, ref commandNode, X_AUDIOIN, _audioInDev);
				AddXmlElementLevel2(ref doc, ref commandNode, X_RECORDINGENABLED, _RecordingEnabled);
				AddXmlElementLevel2(ref doc, ref commandNode, X_BYPASS_STUN_SERVER, _BypassSTUNServer);
				AddXmlElementLevel2(ref doc, ref commandNode, X_ENABLE_P2P, _EnableP2P);
				AddXmlElementLevel2(ref doc, ref commandNode, X_ENABLE_UDP_TURN, _EnableUDPTurn);
				AddXmlElementLevel2(ref doc, ref commandNode, X_ENABLE_TCP_TURN, _EnableTCPTurn);
				AddXmlElementLevel2(ref doc, ref commandNode, X_OVERRIDE_LOCAL_IP, _overrideLocalIP);
				AddXmlElementLevel2(ref doc, ref commandNode, X_CUSTOM_LOCAL_IP, _customLocalIP);
				AddXmlElementLevel2(ref doc, ref commandNode, X_START_EC, _startEC);
				AddXmlElementLevel2(ref doc, ref commandNode, X_STETHTYPE, _stethType);
				AddXmlElementLevel2(ref doc, ref commandNode, X_EQ2ENABLED, _eq2Enabled);
				AddXmlElementLevel2(ref doc, ref commandNode, X_EQ2TYPE, _sSOIPEQType);
				AddXmlElementLevel2(ref doc, ref commandNode, X_EQ2LIMITER, _eq2Limiter);
				AddXmlElementLevel2(ref doc, ref commandNode, X_ISCVL, _isCVL);
				AddXmlElementLevel2(ref doc, ref commandNode, X_ISLEVELLOCKED, _isLevelLocked);
				// The field is widened to int because the helpers have no ushort overload. The raw
				// field is saved, not the LockLevel getter, so a zero that the getter has not yet
				// replaced is written as 0.
				AddXmlElementLevel2(ref doc, ref commandNode, X_LOCKLEVEL, (int)_lockLevel);
				AddXmlElementLevel2(ref doc, ref commandNode, X_CURRENTCYLAROSTETH, _currentCylaroSteth);
				AddXmlElementLevel2(ref doc, ref commandNode, X_USEPROXY, UseProxy);
				AddXmlElementLevel2(ref doc, ref commandNode, X_PROXYIP, ProxyIP);
				AddXmlElementLevel2(ref doc, ref commandNode, X_PROXYPORT, ProxyPort);
				AddXmlElementLevel2(ref doc, ref commandNode, X_LANGUAGEID, LanguageId);
				AddXmlElementLevel2(ref doc, ref commandNode, X_SYSTEMBUFFERSIZE, _systemBufferSize);
				AddXmlElementLevel2(ref doc, ref commandNode, X_OUTPUTBUFFERSIZE, _outputBufferSize);
				AddXmlElementLevel2(ref doc, ref commandNode, X_THINKLABSSTETH, _thinkLabsSteth);
				AddXmlElementLevel2(ref doc, ref commandNode, X_RESAMPLERBUFS, _resamplerBufs);
				AddXmlElementLevel2(ref doc, ref commandNode, X_TURNDISCOVERY, _TURNDiscovery);
				AddXmlElementLevel2(ref doc, ref commandNode, X_TURNSERVERREQUEST, _TURNServerRequest);
				AddXmlElementLevel2(ref doc, ref commandNode, X_TURNSERVERECHOTIMEOUT, _TURNServerEchoTimeout);
				AddXmlElementLevel2(ref doc, ref commandNode, X_RECEIVERSTARTTIMEOUTSMILLISECONDS, _receiverStartTimeouts);
				AddXmlElementLevel2(ref doc, ref commandNode, X_AUDIOCONNECTTIMEOUTSECONDS, _audioConnectTimeoutSeconds);

				// The text is built before anything on disk changes, so an error while building it
				// leaves the existing file alone.
				string s = XmlDocument2String(doc);


				// MAke sure that the directory that we want to write the config file to exists
				string dirPath = GetDir();

				if (!System.IO.Directory.Exists(dirPath))
					{
					System.IO.Directory.CreateDirectory(dirPath);
					}

				// Now, first delete the old config file if it exists
				string configFilespec = dirPath + CONFIG_FILE;
				if (System.IO.File.Exists(configFilespec))
					System.IO.File.Delete(configFilespec);

				// And then write out the new one
				using (System.IO.StreamWriter sw = System.IO.File.CreateText(configFilespec))
					{
					sw.WriteLine(s);
					}
				}
			catch (Exception)
				{
				}
			}

		/// <summary>
		/// Returns false when the file is missing or when reading or parsing it throws. Otherwise
		/// it returns true, and an empty file changes nothing. Each element that is absent
		/// overwrites its field: strings become null, ints 0 and bools false. For example, a file
		/// with no TURNDiscovery element sets it to false, even though the default is true.
		/// </summary>
		public bool ReadConfigFile()
			{
			string configDir = GetDir();
			string filespec = configDir + CONFIG_FILE;
			if (System.IO.File.Exists(filespec))
				{
				try
					{
					string s = "";
					using (System.IO.StreamReader sr = new System.IO.StreamReader(filespec))
						{
						s = sr.ReadToEnd();
						}

					if (s != null && s != "")
						{
						// Parsing happens before any assignment, so a malformed file throws here
						// and leaves every field unchanged. The lookups below search only the
						// direct children of this root.
						XElement oneCommand = XElement.Parse(s);

						this._ECIpAddr = GetXmlValueString(oneCommand, X_IP);
						this._ECPort = GetXmlValueInt(oneCommand, X_PORT);
						this._audioOutDev = GetXmlValueString(oneCommand, X_AUDIOOUT);
						this._audioInDev = GetXmlValueString(oneCommand, X_AUDIOIN);
						this._RecordingEnabled = GetXmlValueBool(oneCommand, X_RECORDINGENABLED);
						this._BypassSTUNServer = GetXmlValueBool(oneCommand, X_BYPASS_STUN_SERVER);
						this._EnableP2P = GetXmlValueBool(oneCommand, X_ENABLE_P2P);
						this._EnableUDPTurn = GetXmlValueBool(oneCommand, X_ENABLE_UDP_TURN);
						this._EnableTCPTurn = GetXmlValueBool(oneCommand, X_ENABLE_TCP_TURN);
						this._audioUDPPort = GetXmlValueInt(oneCommand, X_AUDIOUDPPORT);
						this._overrideLocalIP = GetXmlValueBool(oneCommand, X_OVERRIDE_LOCAL_IP);
						this._customLocalIP = GetXmlValueString(oneCommand, X_CUSTOM_LOCAL_IP);
						this._startEC = GetXmlValueBool(oneCommand, X_START_EC);
						this._stethType = GetXmlValueInt(oneCommand, X_STETHTYPE);
						this._eq2Enabled = GetXmlValueBool(oneCommand, X_EQ2ENABLED);
						this._sSOIPEQType = GetXmlValueInt(oneCommand, X_EQ2TYPE);
						this._eq2Limiter = GetXmlValueInt(oneCommand, X_EQ2LIMITER);
						this._isCVL = GetXmlValueBool(oneCommand, X_ISCVL);
						this._isLevelLocked = GetXmlValueBool(oneCommand, X_ISLEVELLOCKED);
						// The int is cast to ushort without an overflow check, so it wraps: 70000
						// becomes 70000 − 65536 = 4464. A missing or bad value gives 0, which the
						// LockLevel getter later replaces.
						this._lockLevel = (ushort)GetXmlValueInt(oneCommand, X_LOCKLEVEL);
						this._currentCylaroSteth = GetXmlValueString(oneCommand, X_CURRENTCYLAROSTETH);
						this.UseProxy = GetXmlValueBool(oneCommand, X_USEPROXY);
						this.ProxyIP = GetXmlValueString(oneCommand, X_PROXYIP);
						this.ProxyPort = GetXmlValueInt(oneCommand, X_PROXYPORT);
						this.LanguageId = GetXmlValueInt(oneCommand, X_LANGUAGEID);
						this._systemBufferSize = GetXmlValueInt(oneCommand, X_SYSTEMBUFFERSIZE);
						this._outputBufferSize = GetXmlValueInt(oneCommand, X_OUTPUTBUFFERSIZE);
						this._thinkLabsSteth = GetXmlValueBool(oneCommand, X_THINKLABSSTETH);
						this._resamplerBufs = GetXmlValueInt(oneCommand, X_RESAMPLERBUFS);
						this._TURNDiscovery = GetXmlValueBool(oneCommand, X_TURNDISCOVERY);
						this._TURNServerRequest = GetXmlValueString(oneCommand, X_TURNSERVERREQUEST);
						this._TURNServerEchoTimeout = GetXmlValueInt(oneCommand, X_TURNSERVERECHOTIMEOUT);
						// A missing element gives 0 here, not RECEIVERSTARTTIMEOUTDEFAULT.
						this._receiverStartTimeouts = GetXmlValueInt(oneCommand, X_RECEIVERSTARTTIMEOUTSMILLISECONDS);
						this._audioConnectTimeoutSeconds = GetXmlValueInt(oneCommand, X_AUDIOCONNECTTIMEOUTSECONDS);
						}
					}
				catch (Exception)
					{
					return false;
					}
				}
			else
				return false;

			return true;
			}
		}
	}
