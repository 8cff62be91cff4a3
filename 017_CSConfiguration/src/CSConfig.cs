using System;


namespace CSConfiguration
	{
	/// <summary>
	/// Singleton reached through Instance. StateFlags below is a separate static, shared whether or
	/// not Instance was ever created.
	/// </summary>
	public class CSConfig
		{
		// This object is a singleton and we will have a static to that instance
		private static CSConfig _instance;

		System.Version FirstRNKtoCylaroVersion = new System.Version("1.2.2.0"); // THE FIRST VERSION THAT SUPPORTS CYLARO
		System.Version FirstHalfBufferVersion = new System.Version("1.2.3.0");    // THE FIRST VERSION THAT SUPPORTS HALF-BUFFER TABLE

		private CSConfig () { }

		public static CSConfig Instance
			{
			get
				{
				if (_instance == null)
					{
					_instance = new CSConfig();
					}
				return _instance;
				}
			}

		public static _StateFlags StateFlags = new _StateFlags();

		/// <summary>
		/// Runtime state only. Nothing here is written to the config file.
		/// </summary>
		public class _StateFlags
			{
			public bool SendingAudioToRemote;
			public CSConfig.SourceStethoscopeType StethType;
			public bool muteToggle;
			public bool EQActive;
			public bool LevelLocked;
			public ushort LockLevel;
			public CSConfig.MercuryRole Role;
			public bool RemoteEQActive;  // So we remember the state of this at the remote station
			public CSConfig.sSOIP_TYPES EQType;
			public CSConfig.sSOIP_TYPES RemoteEQType;  // So we remember the type of this at the remote station

			public ClearStethRcvrEnum _clearStethRcvrType;

			public double LimiterValue;
			public double RemoteLimiterValue;

			public AudioOutputType OutputType;

			public bool ThinklabsSteth;
			public int ResamplerBufs;

			public AudioConnectionStatus AudioIsConnected;
			public bool GotTURNServers;
			public bool TURNDiscovery;

			public System.Version VersionNumber;
			public System.Version RemoteVersionNumber;

			public _StateFlags()
				{
				EQType = CSConfig.sSOIP_TYPES.SSOIP_BELL;
				RemoteEQType = CSConfig.sSOIP_TYPES.SSOIP_BELL;
				LimiterValue = 240;
				RemoteLimiterValue = 240;
				LockLevel = 0x3FFF;
				ThinklabsSteth = false;
				AudioIsConnected = AudioConnectionStatus.NotConnected;
				GotTURNServers = false;
				TURNDiscovery = true;
				}
			}

		public enum SourceStethoscopeType
			{
			STETHTYPE_PCP_USB,
			STETHTYPE_TYPE2,
			STETHTYPE_CYLARO,
			STETHTYPE_CONNECTION_SHUT_DOWN
			}

		public enum MercuryRole
			{
			RoleNone,
			RoleSender,
			RoleReceiver,
			RoleStandalone
			}

		/// <summary>
		/// Numbering starts at 1, so an int 0 cast to this type matches no named member.
		/// </summary>
		public enum sSOIP_TYPES
			{
			SSOIP_BELL = 1,
			SSOIP_DIAPHRAGM,
			SSOIP_EXTENDED_RANGE,
			eEQTypePrivateLabel
			}

		public enum AudioOutputType
			{
			RNKSteth = 0,
			CylaroSteth,
			NotConfigured
			}

		public enum AudioConnectionStatus
			{
			NotConnected = 0,
			Connected
			}

		/// <summary>
		/// Values are implicit, so inserting a member anywhere renumbers every member after it.
		/// </summary>
		public enum ClearStethRcvrEnum
			{
			Unknown = 0,
			ClearSteth,
			ClearCast,
			Cylaro,
			None,
			Unused1,
			Unused2,
			Unused3,
			Unused4,
			Unused5,
			Unused6,
			Enhanced
			}
		}
	}
