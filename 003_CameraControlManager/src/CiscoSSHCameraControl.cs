/*
 * Drives a remote camera over a line-based SSH or Telnet session by sending fixed command strings,
 * implementing ICameraControl. Create passes the connection settings to SetConnection, which
 * destroys and rebuilds the protocol object whenever any setting differs, then starts a background
 * connect. Each control method sends its command only when the protocol reports a live connection;
 * otherwise it logs and calls Connect to retry. Connect and its worker thread share the
 * _isconnecting flag under _isconn_lock, so at most one connect attempt runs at a time.
 */
using RenviVex;

using System;

using ZalsaNex;

using System.Threading;


namespace CameraControlManager
{
	internal class CiscoSSHCameraControl: ICameraControl
	{
		
		//----------------------------------------------------------------
		//  PRIVATE DATA MEMBERS
		//----------------------------------------------------------------
		private IProtocol protocol;

		private CameraControlProtocol _protoType;
		private string _ipaddress;
		private int _port;
		private string _username;
		private string _password;

		/// <summary>
		/// True from the moment Connect claims an attempt until threadConnect finishes, whether the
		/// attempt succeeded or threw; only read or written under _isconn_lock.
		/// </summary>
		private bool _isconnecting;
		private object _isconn_lock;

		//----------------------------------------------------------------
		//  PUBLIC PROPERTIES
		//----------------------------------------------------------------
		public string IPAddress
		{
			get
			{
				return this._ipaddress;
			}
		}
		public int Port
		{
			get
			{
				return this._port;
			}
		}
		public string Username
		{
			get
			{
				return this._username;
			}
		}
		public string Password
		{
			get
			{
				return this._password;
			}
		}
		/// <summary>
		/// The worker thread uses this accessor to clear the flag. Claiming the flag goes through
		/// SetIsConnecting instead, because a separate read and then write here could let two
		/// callers both see false.
		/// </summary>
		private bool IsConnecting
		{
			get
			{
				lock (_isconn_lock) 
				{
					return _isconnecting;
				}
			}
			set
			{
				lock (_isconn_lock) {
					_isconnecting = value;
				}
			}
		}


		//----------------------------------------------------------------
		//  CLASS CONSTRUCTOR
		//----------------------------------------------------------------
		public CiscoSSHCameraControl()            
        {
			// With these defaults the first SetConnection call reports a change unless the caller
			// passes these same values; in both cases protocol is still null, so a protocol object
			// is created.
			_protoType = CameraControlProtocol.Unknown;
			_ipaddress = "";
			_port = -1;
			_username = "";
			_password = "";


			_isconnecting = false;
			_isconn_lock = new Object();
        }

		//----------------------------------------------------------------
		//  PUBLIC METHODS
		//----------------------------------------------------------------
		public void Create(SetCameraControlModeReq req)
		{
			SetConnection (req._protocol, req._ipAddress, req._port, req._username, req._password);
		}

		public void Create(ConfigData configData)
		{
			SetConnection (configData.Protocol, configData.IP, configData.Port, configData.Username, configData.Password);
		}

		/// <summary>
		/// Stop(false) sends the stop commands if connected but never starts a reconnect, and it
		/// runs before Disconnect so the commands can still go out. Clearing protocol makes the
		/// next SetConnection build a fresh one.
		/// </summary>
		public void Destroy()
		{			
			Stop (false);
			Disconnect ();

			protocol = null;

			LogWrapper.Instance.Log (LogMsgSource.Control, "Cisco - Destroyed");
		}

		/// <summary>
		/// Reports the stored connection settings back in a mode response; the empty strings and
		/// null are passed as they are.
		/// </summary>
		public GetCameraControlModeResp GenerateGetModeMessage(ZalsaNex.ApplicationEndpoint source, ZalsaNex.ApplicationEndpoint destination)
		{
			LogWrapper.Instance.Log (LogMsgSource.Control, "Cisco - Creating GetCameraControlModeResp");

			GetCameraControlModeResp gcc = new GetCameraControlModeResp();

			gcc.Init(source, destination, CameraControlMode.Cisco, _protoType, "", _ipaddress, _port, _username, _password, "", null);
			
			return gcc;
		}



		//----------------------------------------------------------------
		//  PRIVATE METHODS
		//----------------------------------------------------------------
		private bool SetIsConnecting()
		{
			lock (_isconn_lock) 
			{
				if (_isconnecting == false) 
				{
					_isconnecting = true;
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Any difference in the five settings destroys the current protocol. For example,
		/// switching from SSH to Telnet replaces the SSHProtocol with a TelnetProtocol, and Unknown
		/// is treated as SSH. The new values are stored before Connect because the worker thread
		/// reads the fields, not these arguments.
		/// </summary>
		private void SetConnection(CameraControlProtocol pt, string ip, int port, string username, string password)
		{
			bool hasChanged = (
				! _ipaddress.Equals (ip)
			  || _port != port
			  || ! _username.Equals (username)
			  || ! _password.Equals (password)
				|| _protoType != pt
			);

			if (hasChanged) 
			{
				Destroy ();
			}
				
			if (protocol == null) 
			{
				if (pt == CameraControlProtocol.SSH || pt == CameraControlProtocol.Unknown) {
					protocol = new SSHProtocol ();
				} 
				else {
					protocol = new TelnetProtocol ();
				}

				// Every line the protocol reads is handed to ProtocolReadAction, which only logs
				// it.
				protocol.SetReadAction (ProtocolReadAction);
			} 
				
			_protoType = pt;
			_ipaddress = ip;
			_port = port;
			_username = username;
			_password = password;

			// Identical settings on a live connection skip the reconnect.
			if (!protocol.IsConnected)
			{
				Connect ();
			}
		}

		private void Connect()
		{
			// Returns at once if another attempt holds the flag. Otherwise the attempt runs on a
			// background thread, so callers never block on the network and the thread does not
			// keep the process alive.
			if (SetIsConnecting () == false) {
				return;
			}

			Thread gmThread = new Thread(threadConnect);
			gmThread.Name = "Cisco Connect()";
			gmThread.IsBackground = true;
			gmThread.Start();
		}

		private void threadConnect()
		{
			try
			{				
				// Failures are logged, not rethrown, since nothing would catch an exception on
				// this thread.
				protocol.Connect( _ipaddress, _port, _username, _password );

				LogWrapper.Instance.Log (LogMsgSource.Control, "Cisco - Connected successfully");
			}
			catch(Exception e)
			{				
				LogWrapper.Instance.Log (LogMsgSource.Error, "Cisco - Connect() threw exception: " + e.Message + ";" + e.StackTrace);
			}

			// Cleared after success and after failure alike, so the next control call can retry.
			IsConnecting = false;
		}			

		private void Disconnect()
		{
			if (protocol != null) {
				protocol.Disconnect ();
			}

			LogWrapper.Instance.Log (LogMsgSource.Control, "Cisco - Disconnect()");
		}

		private void ProtocolReadAction(string line)
		{
			LogWrapper.Instance.Log (LogMsgSource.Control, line);
		}



		//----------------------------------------------------------------
		//  PUBLIC METHODS TO CONTROL CAMERA
		//----------------------------------------------------------------
		public void TiltUp()
		{
			// Every movement method follows this pattern: send when connected, otherwise request a
			// reconnect. The command itself is dropped, not queued.
			if (protocol != null && protocol.IsConnected) {
				protocol.SendCommand ("xCommand Camera Ramp CameraId:1 Tilt:Up");
			} 
			else {

				LogWrapper.Instance.Log (LogMsgSource.Control, "Attempting to reset connection");

				Connect ();

			}
		}

		public void TiltDown()
		{
			if (protocol != null && protocol.IsConnected) {
				protocol.SendCommand ("xCommand Camera Ramp CameraId:1 Tilt:Down");
			} else {

				LogWrapper.Instance.Log (LogMsgSource.Control, "Attempting to reset connection");

				Connect ();

			}
		}

		public void PanLeft()
		{
			if (protocol != null && protocol.IsConnected) {
				protocol.SendCommand ("xCommand Camera Ramp CameraId:1 Pan:Left");
			}
			else {

				LogWrapper.Instance.Log (LogMsgSource.Control, "Attempting to reset connection");

				Connect ();

			}
		}

		public void PanRight()
		{
			if (protocol != null && protocol.IsConnected) {
				protocol.SendCommand ("xCommand Camera Ramp CameraId:1 Pan:Right");
			}
			else {

				LogWrapper.Instance.Log (LogMsgSource.Control, "Attempting to reset connection");

				Connect ();

			}
		}

		public void ZoomIn()
		{
			if (protocol != null && protocol.IsConnected) {
				protocol.SendCommand ("xCommand Camera Ramp CameraId:1 Zoom:In");
			}
			else {

				LogWrapper.Instance.Log (LogMsgSource.Control, "Attempting to reset connection");

				Connect ();

			}
		}

		public void ZoomOut()
		{
			if (protocol != null && protocol.IsConnected) {
				protocol.SendCommand ("xCommand Camera Ramp CameraId:1 Zoom:Out");
			}
			else {

				LogWrapper.Instance.Log (LogMsgSource.Control, "Attempting to reset connection");

				Connect ();

			}
		}

		//	True means a lost connection is reset when the camera cannot be stopped.
		//	False means we are stopping the camera while it is being destroyed.
		public void Stop(bool reset = true)
		{			
			// Stops tilt, pan and zoom in turn, so whichever ramp is running halts.
			if (protocol != null && protocol.IsConnected) {

				protocol.SendCommand ("xCommand Camera Ramp CameraId:1 Tilt:Stop");
				protocol.SendCommand ("xCommand Camera Ramp CameraId:1 Pan:Stop");
				protocol.SendCommand ("xCommand Camera Ramp CameraId:1 Zoom:Stop");


			}
			else {

				if (reset) {
					
					LogWrapper.Instance.Log (LogMsgSource.Control, "Attempting to reset connection");

					Connect ();

				}
			}

		}



		public void ToggleScreenShare()
		{
			// A single key-click command; it reconnects the same way the movement methods do when
			// not connected.
			if (protocol != null && protocol.IsConnected) {
				protocol.SendCommand ("xCommand Key Click Key:Presentation");
			}
			else {

				LogWrapper.Instance.Log (LogMsgSource.Control, "Attempting to reset connection");

				Connect ();
			}
		}
	}
}
