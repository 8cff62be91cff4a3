/*
 * Controls a camera over a Telnet text session: each movement method sends one fixed command line
 * through a TelnetProtocol when it reports connected, and otherwise starts a reconnect. Create
 * records the IP, port, username and password through SetConnection, which tears down the old
 * session when any of them changed, builds a protocol object on demand and connects if needed.
 * Connecting runs on a background thread, guarded by the IsConnecting flag so only one attempt
 * runs at a time; the flag is cleared when the attempt ends, even when it throws. Lines received
 * from the device go only to the debug log.
 */
using ZalsaNex;
using RenviVex;
using System;
using System.Linq;
using System.Threading;

namespace CameraControlManager
{
    class PolycomCameraControl : ICameraControl
    {
        /// <summary>
        /// Null until the first SetConnection and again after Destroy; a new TelnetProtocol is
        /// created whenever it is found null.
        /// </summary>
        private IProtocol protocol;
        private string _ipaddress;
        private int _port;
        private string _username;
        private string _password;
        private bool _isconnecting;
        private Object _isconn_lock;

        private Boolean IsConnecting {
            get {
                lock (_isconn_lock)
                {
                    return _isconnecting;
                }
            }
            set {
                lock (_isconn_lock)
                {
                    _isconnecting = value;
                }
            }
        }

        public PolycomCameraControl()
        {
            // The first SetConnection with real settings sees a change from these start values and
            // calls Destroy, which, with no protocol yet, does nothing but log.
            _ipaddress = "";
            _port = -1;
            _username = "";
            _password = "";
            _isconnecting = false;
            _isconn_lock = new Object();
        }

        public string IPAddress
        {
            get { return _ipaddress; }
        }

        public int Port
        {
            get { return _port; }
        }

        public string Username
        {
            get { return _username; }
        }

        public string Password
        {
            get { return _password; }
        }

        #region ICameraControl implementation

        public void Create(SetCameraControlModeReq req)
        {
            SetConnection(req._ipAddress, req._port, req._username, req._password);
        }

        public void Create(ConfigData configData)
        {
            SetConnection(configData.IP, configData.Port, configData.Username, configData.Password);
        }

        public void Destroy()
        {
            // Stop(false) sends the stop command while the session may still be open, and false
            // keeps teardown from starting a reconnect.
            Stop(false);
            Disconnect();

            // Dropping the protocol makes the next SetConnection build a fresh TelnetProtocol
            // instead of reusing the closed one.
            protocol = null;

            LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Destroyed");
        }

        public GetCameraControlModeResp GenerateGetModeMessage(ApplicationEndpoint source, ApplicationEndpoint destination)
        {
            LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Creating GetCameraControlModeResp");

            GetCameraControlModeResp res = new GetCameraControlModeResp();
            // Reports the stored endpoint and credentials, password included, with an empty COM
            // port.
            res.Init(source, destination, CameraControlMode.Polycom, CameraControlProtocol.Telnet,
                     "", _ipaddress, _port, _username, _password, "", null);

            return res;
        }

        #endregion


        #region Telnet operations

        private Boolean SetIsConnecting()
        {
            lock (_isconn_lock)
            {
                if (!_isconnecting)
                {
                    _isconnecting = true;
                    return true;
                }

                return false;
            }
        }

        private void SetConnection(string ip, int port, string username, string password)
        {
            // A difference in any of the four values ends the old session before the new values
            // are stored; an unchanged set keeps the current session.
            if (!_ipaddress.Equals(ip) || _port != port || !_username.Equals(username) || !_password.Equals(password))
            {
                Destroy();  // New values so disconnect from old first
            }

            if (protocol == null)
            {
                protocol = new TelnetProtocol();
                // The read callback is set on each new protocol object before any connect, so it
                // is in place when the reader thread starts.
                protocol.SetReadAction(ProtocolReadAction);
            }

            // The fields are updated before Connect because threadConnect reads them when it runs
            // on the other thread.
            _ipaddress = ip;
            _port = port;
            _username = username;
            _password = password;

            // A live session with unchanged settings is left alone; otherwise a background connect
            // starts.
            if (!protocol.IsConnected)
            {
                Connect();
            }
        }

        private void Connect()
        {
            // A second call while an attempt is running returns without starting a thread. The
            // movement methods depend on this, because they call Connect for every command issued
            // while disconnected.
            if (SetIsConnecting())
            {
                Thread t = new Thread(threadConnect);
                t.Name = "Polycom Connect()";
                t.IsBackground = true;
                t.Start();
            }
        }

        /// <summary>
        /// TelnetProtocol.Connect blocks for the TCP connect plus up to five seconds of login, and
        /// any exception is logged here instead of ending the thread unhandled.
        /// </summary>
        private void threadConnect()
        {
            try
            {
                protocol.Connect(_ipaddress, _port, _username, _password);
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Connected successfully");
            }
            catch (Exception e)
            {
                LogWrapper.Instance.Log(LogMsgSource.ERROR, "Polycom - Connect() threw exception: " + e.Message + ";" + e.StackTrace);
            }

            // Cleared after success and failure alike, so the next command on a dead session can
            // start another attempt.
            IsConnecting = false;
        }

        private void Disconnect()
        {
            if (protocol != null)
            {
                protocol.Disconnect();
            }

            LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Disconnect()");
        }

        private void ProtocolReadAction(string line)
        {
            LogWrapper.Instance.Log(LogMsgSource.DEBUG, line);
        }

        #endregion

        #region External functions

        public void TiltUp()
        {
            // A command issued while disconnected is neither sent nor queued; it only starts a
            // reconnect, so the user must repeat it. TelnetProtocol.IsConnected also stays false
            // while its own login is in progress.
            if (protocol != null && protocol.IsConnected)
            {
                protocol.SendCommand("camera near move up");
            }
            else
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Attempting to reset connection");
                Connect();
            }
        }

        public void TiltDown()
        {
            if (protocol != null && protocol.IsConnected)
            {
                protocol.SendCommand("camera near move down");
            }
            else
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Attempting to reset connection");
                Connect();
            }
        }

        public void PanLeft()
        {
            if (protocol != null && protocol.IsConnected)
            {
                protocol.SendCommand("camera near move left");
            }
            else
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Attempting to reset connection");
                Connect();
            }
        }

        public void PanRight()
        {
            if (protocol != null && protocol.IsConnected)
            {
                protocol.SendCommand("camera near move right");
            }
            else
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Attempting to reset connection");
                Connect();
            }
        }

        public void ZoomIn()
        {
            if (protocol != null && protocol.IsConnected)
            {
                protocol.SendCommand("camera near move zoom+");
            }
            else
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Attempting to reset connection");
                Connect();
            }
        }

        public void ZoomOut()
        {
            if (protocol != null && protocol.IsConnected)
            {
                protocol.SendCommand("camera near move zoom-");
            }
            else
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Attempting to reset connection");
                Connect();
            }
        }

        public void Stop(bool reset = true)
        {
            // With reset false, as Destroy passes, a missing session starts no reconnect.
            if (protocol != null && protocol.IsConnected)
            {
                protocol.SendCommand("camera near move stop");
            }
            else if (reset)
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Attempting to reset connection");
                Connect();
            }
        }

        public void ToggleScreenShare()
        {
            if (protocol != null && protocol.IsConnected)
            {
                // Uses the same reconnect fallback as the movement methods but sends a different
                // command.
                protocol.SendCommand("button graphics");
            }
            else
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Polycom - Attempting to reset connection");
                Connect();
            }
        }

        #endregion
    }
}
