/*
 * Reads server address, port and device type from the registry, talks to a vitals server over TCP,
 * and keeps the latest vitals text in a cache for callers. The constructor loads the settings,
 * starts a thread that waits on two auto-reset events and prepares a BackgroundWorker that sends
 * socket commands. Reading VitalSignsData returns the cached text and sets the run event, which
 * makes the thread fetch new data; _core_OnShutDown sets the exit event to end that thread. Init
 * must run before the core raises its events, because it subscribes the handlers and gets the
 * logger. The cached strings share _accessVitalsStringLock, and _sendCommandLock lets only one
 * command use the shared socket at a time.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using CapSure2.Core;
using CapSure2.Core.Log;
using CapSure2.Core.UserInterface;
using CapSure2.Core.UserInterface.WorkSpace;
using GM_WAMessage;
using WPFLocalizeExtension.Extensions;

namespace CapSure2.WelchAllynControl
{
	[System.ComponentModel.Composition.Export(typeof(IService))]
	internal partial class WelchAllynService : CapSure2.Core.WelchAllynService.BaseClasses.WelchAllynServiceBase, IService, IModuleBase
	{
		string theCulture;

		/// <summary>
		/// These are indexes into evt and are what WaitAny returns; when both events are set,
		/// WaitAny reports the lowest index, so exit wins over run.
		/// </summary>
		const int EXIT_EVENT = 0;
		const int RUN_EVENT = 1;

		const string CONNECTED = "Connected";
		const string NOT_CONNECTED = "Not Connected";
		const string CONNECT_FAILED = "Connect Failed";
		const string CONNECT_EXCEPTION = "Connect Exception";
		const string DEFAULT_IP = "127.0.0.1";
		const int DEFAULT_PORT = 8888;

		/// <summary>
		/// WriteToSocket puts this byte before every outgoing message.
		/// </summary>
		const Byte C_SHARP_MESSAGE = 1;

		CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice dev;
		string LOCK_VITALS_STRING = "(Values Locked)";
		/// <summary>
		/// Character code 176 is the degree sign.
		/// </summary>
		string degreeSym = string.Format("{0}", (char)(176));
		/// <summary>
		/// Set in the constructor and read by worker threads, hence volatile.
		/// </summary>
		volatile string ServerIP;
		volatile int ServerPort;
		private ICore _core;
		private CapSure2.Core.Dicom.Interfaces.IDicomPatient _vitalsPanel;

		/// <summary>
		/// HandleSocketCommunications fills the group data on the worker thread, and the
		/// VitalSignsData getter reads it from the caller's thread.
		/// </summary>
		volatile string _cachedVitalsSignsGroupData;
		volatile string _cachedVitalsSignsReportData;

		/// <summary>
		/// Indexed by EXIT_EVENT and RUN_EVENT, and watched together by VitalsReqThread.
		/// </summary>
		EventWaitHandle[] evt = new EventWaitHandle[2];
		private delegate string GetVitalSignsGroupDataStrDelegate();
		private delegate string GetVitalSignsReportDataStrDelegate();
		private delegate void SetVitalSignsGroupDataStrDelegate(string value);
		private delegate void SetVitalSignsReportDataStrDelegate(string value);
		/// <summary>
		/// 7 * 1000 * 10 = 70,000 bytes, the same size as the local buffers the request methods
		/// allocate.
		/// </summary>
		private Byte[] _inStream = new Byte[7 * 1000 * 10];
		/// <summary>
		/// Held for a whole request and response in HandleSocketCommunications, so two commands
		/// never share clientSocket at once.
		/// </summary>
		private object _sendCommandLock = new Object();
		private object _accessVitalsStringLock = new Object();
		/// <summary>
		/// A BackgroundWorker runs one job at a time; RunWorkerAsync throws
		/// InvalidOperationException while busy, which is why SendAsyncCommand retries.
		/// </summary>
		private System.ComponentModel.BackgroundWorker _socketConnThread;
		private ILogger _logger;


		/// <summary>
		/// CloseSocketConnection swaps in a new instance, so code should not keep a reference to an
		/// old one.
		/// </summary>
		TcpClient clientSocket = new TcpClient();
		Button vitalSigns = new Button();

		/// <summary>
		/// Each value is read in its own try, so a missing or wrongly typed value falls back to its
		/// own default. For example, a ServerPort stored as a string fails the int cast and gives
		/// 8888, while ServerIP is still used.
		/// </summary>
		private void PopulateValsFromRegistry()
		{
			CapSure2.Core.QuickRegistry reg = new CapSure2.Core.QuickRegistry();
			bool keyOpened = false;
			// The && chain stops at the first key that fails to open, so keyOpened is true only
			// when all three levels exist.
			if (reg.OpenKey("HKEY_CURRENT_USER", "Software", false) && reg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false) && reg.OpenKeyFromCurrentKey("VitalSignsConfig", false))
			{
				keyOpened = true;
			}

			string ip = DEFAULT_IP;
			int port = DEFAULT_PORT;
			int device = 0;
			if (keyOpened)
			{
				try
				{
					ip = (string)reg.GetValue("ServerIP");
				}
				catch
				{
					ip = DEFAULT_IP;
				}
				try
				{
					port = (int)reg.GetValue("ServerPort");
				}
				catch
				{
					port = DEFAULT_PORT;
				}
				try
				{
					device = (int)reg.GetValue("VitalsDevice");
				}
				catch
				{
					device = 0;
				}
			}

			// A null or empty registry IP becomes 127.0.0.1.
			if (ip != null && ip != "")
			{
				ServerIP = ip;
			}
			else
			{
				ServerIP = DEFAULT_IP;
			}
			ServerPort = port;
			// The stored integer is cast straight to the enum, and 0 is used when the value is
			// absent or unreadable.
			dev = (CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice)device;
		}

		/// <summary>
		/// Welch Allyn Service Class
		/// </summary>
		public WelchAllynService()
		{
			// This must come first so that dev, ServerIP and ServerPort are set before the
			// connection attempt below.
			PopulateValsFromRegistry();
			LocExtension releaseLocalizationKey = new LocExtension("CapSure2:Translations:Values_Locked");
			releaseLocalizationKey.ResolveLocalizedValue(out LOCK_VITALS_STRING);
			// The localized text replaces the default and is wrapped in parentheses, e.g. "Values
			// Locked" becomes "(Values Locked)".
			LOCK_VITALS_STRING = "("+LOCK_VITALS_STRING+")";

			// Starts the cache at an empty string, so VitalSignsData returns "" rather than null
			// before any response is stored.
			SetVitalSignsGroupDataStr("");

			//threads
			evt[EXIT_EVENT] = new AutoResetEvent(false);
			evt[RUN_EVENT] = new AutoResetEvent(false);
			// This thread is not marked as background, so it keeps the process alive until
			// EXIT_EVENT is set in _core_OnShutDown.
			Thread thrd = new Thread(new ThreadStart(VitalsReqThread));
			thrd.Start();

			_socketConnThread = new System.ComponentModel.BackgroundWorker();
			// The command to send arrives as e.Argument, passed by SendAsyncCommand.
			_socketConnThread.DoWork += new System.ComponentModel.DoWorkEventHandler(HandleSocketCommunications);

			if (_logger != null)
			{
				_logger.Debug("WelchAllyn: Not Connected");
			}

			try
			{
				// Only the WAVitalsSDK device is contacted at construction, and any exception here
				// is swallowed so construction still completes.
				if (dev == CapSure2.Core.WelchAllynService.BaseClasses.VitalsDevice.WAVitalsSDK)
				{
					if (OpenSocketConnection())
					{
						Byte[] inStream = new Byte[7 * 1000 * 10];
						NetworkStream serverStream = clientSocket.GetStream();
						// Sends ConnectToSDK only when the server reports that the SDK is not yet
						// connected.
						bool sdkCon = IsConnectedToSDK(ref inStream, ref serverStream);
						if (!sdkCon)
						{
							sdkCon = ConnectToSDK(ref inStream, ref serverStream);
						}
					}
				}
			}
			catch (Exception) { }
		}

		private void HandleSocketCommunications(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			lock (_sendCommandLock)
			{
				GM_WA_Command cmd = (GM_WA_Command)e.Argument;
				string response = SendRequest(cmd);
				// Only the group data response is cached; the text returned for the other commands
				// is dropped.
				switch (cmd)
				{
					case GM_WA_Command.BloodPressureDataReqCmd:
						break;
					case GM_WA_Command.TemperatureDataReqCmd:
						break;
					case GM_WA_Command.DeviceDataReqCmd:
						break;
					case GM_WA_Command.SpO2DataReqCmd:
						break;
					case GM_WA_Command.GetVitalSignsGroupDataReq:
						SetVitalSignsGroupDataStr(response);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Tries up to three times, sleeping 200 ms after each failure. If the worker stays busy,
		/// that is three sleeps (about 600 ms) and the command is then dropped without notice.
		/// </summary>
		private void SendAsyncCommand(GM_WA_Command cmd)
		{
			const Int32 MAX_ATTEMPTS = 3;
			Boolean success = false;
			for (Int32 attempts = 0; !success && attempts < MAX_ATTEMPTS; ++attempts)
			{
				try
				{
					_socketConnThread.RunWorkerAsync(cmd);
					success = true;
				}
				catch (System.InvalidOperationException)
				{
				}
				if (!success)
				{
					Thread.Sleep(200);
				}
			}
		}

		/// <summary>
		/// All four accessors share one lock, so a read never overlaps a write of either cached
		/// string.
		/// </summary>
		private string GetVitalSignsGroupDataStr()
		{
			string data;
			lock (_accessVitalsStringLock)
			{
				data = _cachedVitalsSignsGroupData;
			}
			return data;
		}

		private void SetVitalSignsGroupDataStr(string value)
		{
			lock (_accessVitalsStringLock)
			{
				_cachedVitalsSignsGroupData = value;
			}
		}

		private string GetVitalSignsReportDataStr()
		{
			string data;
			lock (_accessVitalsStringLock)
			{
				data = _cachedVitalsSignsReportData;
			}
			return data;
		}

		private void SetVitalSignsReportDataStr(string value)
		{
			lock (_accessVitalsStringLock)
			{
				_cachedVitalsSignsReportData = value;
			}
		}


		#region IService Members

		public string Name
		{
			get { return "CapSure2.WelchAllynControl"; }

		}

		/// <summary>
		/// The logger service may be absent, which leaves _logger null; every log call in this
		/// class checks for that.
		/// </summary>
		public void Init(ICore core)
		{
			_core = core;
			_core.OnShutDown += _core_OnShutDown;
			_core.OnServicesLoaded += _core_OnServicesLoaded;
			_core.OnModulesLoaded += _core_OnModulesLoaded;
			ILoggerManagerService logger = core.ServiceManager.GetService("CapSure2.Logging") as ILoggerManagerService;
			if (logger != null)
			{
				_logger = logger.GetLogger(Name);
			}
		}

		/// <summary>
		/// Saves the panel values and removes the toolbar button, then sets EXIT_EVENT so
		/// VitalsReqThread leaves its loop.
		/// </summary>
		private void _core_OnShutDown(object sender, EventArgs e)
		{
			try
			{
				if (_logger != null)
				{
					_logger.Error("WelchAllyn: OnShutDown fired.");
				}
				if (_vitalsPanel != null)
				{
					_vitalsPanel.SaveValsToRegistry();
					IUserInterface userInterfaceService = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
					if (vitalSigns != null)
					{
						userInterfaceService.WorkSpaceManagerControl.ToolBar.UnregisterItem(vitalSigns);
					}
				}
				evt[EXIT_EVENT].Set();
			}
			catch (Exception ex)
			{
				if (_logger != null)
				{
					_logger.Error("WelchAllyn failed to shutdown: " + ex.Message);
				}
			}
		}

		/// <summary>
		/// The toolbar button is built only when the "CapSure2.Dicom" module implements
		/// IDicomPatient; it is registered in the Collapsed state.
		/// </summary>
		void _core_OnModulesLoaded(object sender, EventArgs e)
		{
			try
			{

				IUserInterface userInterfaceService = _core.ServiceManager.GetService("CapSure2.UserInterface") as IUserInterface;
				CapSure2.Core.Dicom.Interfaces.IDicomPatient dicomService = _core.ModuleManager.GetModule("CapSure2.Dicom") as CapSure2.Core.Dicom.Interfaces.IDicomPatient;
				userInterfaceService.WorkSpaceManagerControl.WorkSpaceManager.WorkSpaceChanged += new WorkSpaceChangedEventHandler(WorkSpaceManager_WorkSpaceChanged);
				if (dicomService != null)
				{
					_vitalsPanel = dicomService;
					Image vCamera = new Image();
					// The pack URI loads the image embedded as a resource in the
					// CapSure2.WelchAllynControl assembly.
					vCamera.Source = new ImageSourceConverter().ConvertFromString("pack://application:,,,/CapSure2.WelchAllynControl;component/Images/ShowHideVitals.png") as ImageSource;
					vitalSigns.Content = vCamera;
					LocExtension notTranslatedKey = new LocExtension("CapSure2:Translations:Show_Hide_Vitals");
					// The tooltip is bound to the localization key instead of being looked up
					// once, so its text follows the localization.
					notTranslatedKey.SetBinding(vitalSigns, System.Windows.Controls.ContentControl.ToolTipProperty);
					vitalSigns.Click += vitalSigns_Click;
					vitalSigns.Visibility = Visibility.Collapsed;
					userInterfaceService.WorkSpaceManagerControl.ToolBar.RegisterItem(vitalSigns);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		void _core_OnServicesLoaded(object sender, EventArgs e)
		{
		}

		private void WorkSpaceManager_WorkSpaceChanged(IWorkSpace oldWS, IWorkSpace newWS)
		{
		}

		#endregion

		/// <summary>
		/// Returns whatever the last refresh stored and only then signals RUN_EVENT, so each read
		/// sees the previous fetch. The first read returns "" and starts the first fetch.
		/// </summary>
		public override string VitalSignsData
		{
			get
			{
				string str = GetVitalSignsGroupDataStr();
				evt[RUN_EVENT].Set();
				return str;
			}
		}

		public override string VitalSignsDataForReport
		{
			get
			{
				return GetVitalSignsReportDataStr();
			}
		}

		/// <summary>
		/// Passes true through to the panel's ClearVitalsValues.
		/// </summary>
		public override void ClearVitalsValues()
		{
			if (_vitalsPanel != null)
			{
				_vitalsPanel.ClearVitalsValues(true);
			}
		}



		#region Communication Routines

		/// <summary>
		/// Builds the request, serializes it, writes it with the marker byte, reads the reply into
		/// the caller's buffer and parses it. Socket exceptions are not caught here.
		/// </summary>
		private GM_WAMessage.BloodPressureDataResp GetBloodPressureRespRecord(ref Byte[] inStream, ref NetworkStream serverStream)
		{
			GM_WAMessage.BloodPressureDataResp bpResp = null;
			GM_WAMessage.BloodPressureDataReq bpReq = new GM_WAMessage.BloodPressureDataReq();
			bpReq.Init();

			//send the request
			Byte[] by = bpReq.GetTransportByteStream();
			WriteToSocket(ref serverStream, ref by, by.Length);
			if (ReadFromSocket(ref inStream, ref serverStream) == true)
			{
				bpResp = new GM_WAMessage.BloodPressureDataResp();
				bpResp = bpResp.GetObjectInstance(inStream);
			}

			return bpResp;
		}

		private GM_WAMessage.TemperatureDataResp GetTemperatureRespRecord(ref Byte[] inStream, ref NetworkStream serverStream)
		{
			GM_WAMessage.TemperatureDataResp tempResp = null;
			GM_WAMessage.TemperatureDataReq tempReq = new GM_WAMessage.TemperatureDataReq();
			tempReq.Init();

			//send the request
			Byte[] by = tempReq.GetTransportByteStream();
			WriteToSocket(ref serverStream, ref by, by.Length);
			if (ReadFromSocket(ref inStream, ref serverStream) == true)
			{
				tempResp = new GM_WAMessage.TemperatureDataResp();
				tempResp = tempResp.GetObjectInstance(inStream);
			}

			return tempResp;
		}

		private GM_WAMessage.SpO2DataResp GetSpO2DataRespRecord(ref Byte[] inStream, ref NetworkStream serverStream)
		{
			GM_WAMessage.SpO2DataResp spResp = null;
			GM_WAMessage.SpO2DataReq spReq = new GM_WAMessage.SpO2DataReq();
			spReq.Init();

			//send the request
			Byte[] by = spReq.GetTransportByteStream();
			WriteToSocket(ref serverStream, ref by, by.Length);
			if (ReadFromSocket(ref inStream, ref serverStream) == true)
			{
				spResp = new GM_WAMessage.SpO2DataResp();
				spResp = spResp.GetObjectInstance(inStream);
			}

			return spResp;
		}

		/// <summary>
		/// Several Set calls made while GetVitalSignsData is running merge into one further run,
		/// because an AutoResetEvent holds only one signal.
		/// </summary>
		private void VitalsReqThread()
		{
			Int32 waitResult = -1;
			do
			{
				waitResult = WaitHandle.WaitAny(evt);

				if (waitResult == RUN_EVENT)
				{
					evt[RUN_EVENT].Reset();
					GetVitalSignsData();
				}
			}
			while (waitResult != EXIT_EVENT);

		}

		private bool ReadFromSocket(ref Byte[] inStream, ref NetworkStream serverStream)
		{
			bool retVal = false;
			// After 1500 ms with no data, Read throws an IOException; that exception leaves this
			// method and SendRequest catches it.
			serverStream.ReadTimeout = 1500;
			// The read takes at most the 70000-byte buffer's length. One call
			// may not return a whole message. The result is always true, so callers' false
			// branches never run.
			serverStream.Read(inStream, 0, inStream.Length);
			retVal = true;
			return retVal;
		}

		/// <summary>
		/// Frames a message as the marker byte followed by the first length bytes of stream. A
		/// 10-byte payload becomes 11 bytes, with b[0] = 1 and the payload in b[1..10].
		/// </summary>
		private void WriteToSocket(ref NetworkStream serverStream, ref Byte[] stream, Int32 length)
		{
			Byte[] b = new Byte[length + 1];
			b[0] = C_SHARP_MESSAGE;
			Buffer.BlockCopy(stream, 0, b, 1, length);

			serverStream.Write(b, 0, length + 1);
			serverStream.Flush();
		}

		/// <summary>
		/// Returns true only when the reply parses, its status is Success and it reports
		/// IsConnected. Any exception, including a read timeout, gives false instead of reaching
		/// the caller.
		/// </summary>
		private bool IsConnectedToSDK(ref Byte[] inStream, ref NetworkStream serverStream)
		{
			bool retVal = false;
			try
			{
				GM_WAMessage.IsConnectedToSDKReq connReq = new GM_WAMessage.IsConnectedToSDKReq();
				connReq.Init();

				//send the request
				Byte[] b = connReq.GetTransportByteStream();
				WriteToSocket(ref serverStream, ref b, b.Length);
				if (ReadFromSocket(ref inStream, ref serverStream) == true)
				{
					GM_WAMessage.IsConnectedToSDKResp connResp = new GM_WAMessage.IsConnectedToSDKResp();
					connResp = connResp.GetObjectInstance(inStream);
					if (connResp.GetStatusResult() == GM_WAStatusResult.Success)
					{
						retVal = connResp.IsConnected;
					}
				}
			}
			catch (Exception)
			{
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// Follows the same rules as IsConnectedToSDK: true only on a Success status with
		/// IsConnected set, and false on any exception.
		/// </summary>
		private bool ConnectToSDK(ref Byte[] inStream, ref NetworkStream serverStream)
		{
			bool retVal = false;
			try
			{
				GM_WAMessage.ConnectToSDKReq connReq = new GM_WAMessage.ConnectToSDKReq();
				connReq.Init();

				//send the request
				Byte[] b = connReq.GetTransportByteStream();
				WriteToSocket(ref serverStream, ref b, b.Length);
				if (ReadFromSocket(ref inStream, ref serverStream) == true)
				{
					GM_WAMessage.ConnectToSDKResp connResp = new GM_WAMessage.ConnectToSDKResp();
					connResp = connResp.GetObjectInstance(inStream);
					if (connResp.GetStatusResult() == GM_WAStatusResult.Success)
					{
						retVal = connResp.IsConnected;
					}
				}
			}
			catch (Exception)
			{
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// Turns the reply into newline-separated "Label: value" text. Failure statuses become a
		/// single Status line, and both RESTART_DEVICE and DAQ_STALLED map to the restart message.
		/// </summary>
		private string GetDeviceData(ref Byte[] inStream, ref NetworkStream serverStream)
		{
			string retVal;
			GM_WAMessage.DeviceDataReq req = new GM_WAMessage.DeviceDataReq();
			req.Init();

			//send the request
			Byte[] by = req.GetTransportByteStream();
			WriteToSocket(ref serverStream, ref by, by.Length);

			if (ReadFromSocket(ref inStream, ref serverStream) == true)
			{
				GM_WAMessage.DeviceDataResp resp = new GM_WAMessage.DeviceDataResp();
				resp = resp.GetObjectInstance(inStream);
				retVal = string.Empty;
				if (resp.GetStatusResult() == GM_WAStatusResult.Success)
				{
					retVal += "Date/Time: " + resp.DT.ToString() + "\n";

					retVal += "Device Guid: " + resp.DeviceGuid + "\n";
					retVal += "Model Name: " + resp.ModelName + "\n";
					retVal += "Model Num: " + resp.ModelNumber + "\n";
					retVal += "Run Time: " + resp.RunTime.ToString() + "\n";
					retVal += "Serial Num: " + resp.SerialNumber + "\n";
				}
				else if (resp.GetStatusResult() == GM_WAStatusResult.FAILURE_RESTART_DEVICE || resp.GetStatusResult() == GM_WAStatusResult.FAILURE_DAQ_STALLED)
				{
					retVal += "Status: Failure - Restart Spot Vital Signs LXi Device\n";
				}
				else if (resp.GetStatusResult() == GM_WAStatusResult.FailDeviceBusy)
				{
					retVal += "Status: Failure - Device busy\n";
				}
				else
				{
					retVal += "Status: Failure\n";
				}
			}
			else
			{
				retVal = "Status: Failure - socket error\n";
			}
			return retVal;
		}

		/// <summary>
		/// A closed TcpClient cannot connect again, so a new one is created and the next
		/// OpenSocketConnection makes a full connection.
		/// </summary>
		private void CloseSocketConnection()
		{
			try
			{
				clientSocket.Close();
				clientSocket = null;
				clientSocket = new TcpClient();

			}
			catch { }
		}

		/// <summary>
		/// Reads the server's first reply, sent as soon as the connection opens and before any
		/// request goes out.
		/// </summary>
		private GM_WAMessage.MgmtConnectResp GetConnectionResponse()
		{
			NetworkStream serverStream = clientSocket.GetStream();
			Byte[] inStream = new Byte[7 * 1000 * 10];
			serverStream.Read(inStream, 0, inStream.Length);
			GM_WAMessage.MgmtConnectResp connResp = new GM_WAMessage.MgmtConnectResp();
			connResp = connResp.GetObjectInstance(inStream);
			return connResp;
		}

		/// <summary>
		/// Connects only when the socket is not already connected, so an open connection is reused.
		/// A non-Success reply or a SocketException closes the socket, and the result is the
		/// socket's final Connected state.
		/// </summary>
		private bool OpenSocketConnection()
		{
			try
			{
				if (clientSocket.Connected == false)
				{
					clientSocket.Connect(ServerIP, ServerPort);
					GM_WAMessage.MgmtConnectResp connResp = GetConnectionResponse();
					if (connResp.GetStatusResult() == GM_WAStatusResult.Success)
					{
						if (_logger != null)
						{
							_logger.Debug("WelchAllyn: Connected");
						}
					}
					else
					{
						if (_logger != null)
						{
							_logger.Debug("WelchAllyn: Connect Failed");
						}
						CloseSocketConnection();
					}
				}
			}
			catch (System.Net.Sockets.SocketException ex)
			{
				if (_logger != null)
				{
					_logger.Debug("WelchAllyn: Connect Exception\n" + ex.Message);
				}
				CloseSocketConnection();
			}
			return clientSocket.Connected;
		}

		/// <summary>
		/// Sends the disconnect request without waiting for a reply, then closes and replaces the
		/// socket.
		/// </summary>
		private void Disconnect(ref Byte[] inStream, ref NetworkStream serverStream)
		{
			GM_WAMessage.MgmtDisconnectReq disReq = new GM_WAMessage.MgmtDisconnectReq();
			disReq.Init();

			//send the request
			Byte[] b = disReq.GetTransportByteStream();
			WriteToSocket(ref serverStream, ref b, b.Length);
			CloseSocketConnection();
			if (_logger != null)
			{
				_logger.Debug("WelchAllyn: Not Connected");
			}
		}

		/// <summary>
		/// Each call opens the socket if needed, makes sure the SDK is connected and returns the
		/// result as text. Blood pressure, temperature and SpO2 commands leave it "". Every
		/// exception closes the socket and becomes "Exception: ..." text, so
		/// HandleSocketCommunications never sees a throw.
		/// </summary>
		private string SendRequest(GM_WAMessage.GM_WA_Command cmd)
		{
			Byte[] inStream = new Byte[7 * 1000 * 10];
			string retVal = "";
			try
			{
				if (OpenSocketConnection() == true)
				{
					NetworkStream serverStream = clientSocket.GetStream();

					//check if SDK is connected
					bool isSDKConnected = false;
					isSDKConnected = IsConnectedToSDK(ref inStream, ref serverStream);
					if (!isSDKConnected)
					{
						isSDKConnected = ConnectToSDK(ref inStream, ref serverStream);
					}

					if (isSDKConnected == true)
					{
						switch (cmd)
						{
							case GM_WA_Command.BloodPressureDataReqCmd:
								break;
							case GM_WA_Command.TemperatureDataReqCmd:
								break;
							case GM_WA_Command.DeviceDataReqCmd:
								retVal = GetDeviceData(ref inStream, ref serverStream);
								break;
							case GM_WA_Command.SpO2DataReqCmd:
								break;
							case GM_WA_Command.GetVitalSignsGroupDataReq:
								retVal = GetVitalSignsGroupData(ref inStream, ref serverStream);
								break;
							case GM_WA_Command.MgmtDisconnectReqCmd:
								Disconnect(ref inStream, ref serverStream);
								retVal = "Disconnected from server.";
								break;
							default:
								retVal = "Unknown request!";
								break;
						}
					}
					else
					{
						retVal = "Not connected to SDK.";
					}
				}
			}
			catch (System.IO.IOException ex)
			{
				CloseSocketConnection();
				retVal = "Exception: " + ex.Message;
			}
			catch (Exception ex)
			{
				CloseSocketConnection();
				retVal = "Exception: " + ex.Message;
			}
			return retVal;
		}
		#endregion

		/// <summary>
		/// Does nothing until _core_OnModulesLoaded has found the panel.
		/// </summary>
		void vitalSigns_Click(object sender, RoutedEventArgs e)
		{
			if (_vitalsPanel != null)
			{
				_vitalsPanel.ToggleShowValuesState();
			}
		}
	}
}
