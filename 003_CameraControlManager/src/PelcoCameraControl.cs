using ZalsaNex;
using RenviVex;
using CapSure2.Core;
using System;
using System.Net.Sockets;
using System.Threading;

namespace CameraControlManager
{
    class PelcoCameraControl : ICameraControl
    {
        /// <summary>
        /// Replaced by each Connect that passes SetIsConnecting and set to null by Destroy, so code
        /// on other threads can see it change or vanish.
        /// </summary>
        private PS_Connection _PS_Connection;
        /// <summary>
        /// ps_IP and ps_PORT are the defaults used when the registry has no ServerIP or no readable
        /// ServerPort. PopulatePelcoServiceValsFromRegistry overwrites them before each new
        /// connection.
        /// </summary>
        private string ps_IP = "127.0.0.1";
        private int ps_PORT = 8890;
        /// <summary>
        /// Sent to the service in the Connect request and echoed by GenerateGetModeMessage; it
        /// stays empty until Create or SetCOMPort sets it.
        /// </summary>
        private string ps_COMPort = "";

        /// <summary>
        /// True from a successful SetIsConnecting until the connect thread finishes or Disconnect
        /// runs.
        /// </summary>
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

        public PelcoCameraControl()
        {
            _isconnecting = false;
            _isconn_lock = new Object();
        }

        #region ICameraControl implementation

        /// <summary>
        /// The COM port is stored even when the connection is already live, but it reaches the
        /// service only with the Connect request that follows a new connection.
        /// </summary>
        public void Create(SetCameraControlModeReq req)
        {
            ps_COMPort = req._comPort;

            // Reconnect if not already connected
            if (_PS_Connection == null || !_PS_Connection.IsConnected2EndPoint())
            {
                Connect();
            }
        }

        public void Create(ConfigData configData)
        {
            ps_COMPort = configData.COMPort;

            // Reconnect if not already connected
            if (_PS_Connection == null || !_PS_Connection.IsConnected2EndPoint())
            {
                Connect();
            }
        }

        /// <summary>
        /// No request is sent here, so the new value reaches the service only after the next
        /// reconnect.
        /// </summary>
        public void SetCOMPort(String comport)
        {
            ps_COMPort = comport;
        }

        public void Destroy()
        {
            // Stop(false) runs first, while the connection may still be open, so a moving camera
            // gets a Stop command; false keeps teardown from starting a reconnect.
            Stop(false);
            Disconnect();
            _PS_Connection = null;

            LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - Destroyed");
        }

        public GetCameraControlModeResp GenerateGetModeMessage(ApplicationEndpoint source, ApplicationEndpoint destination)
        {
            LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - Creating GetCameraControlModeResp");

            GetCameraControlModeResp res = new GetCameraControlModeResp();
            // Only the COM port carries a value; the address and credential fields are passed as
            // empty strings and -1.
            res.Init(source, destination, CameraControlMode.Pelco, CameraControlProtocol.PELCO,
                     "", "", -1, "", "", ps_COMPort, null);

            return res;
        }

        #endregion

        #region Pelco Server ops

        private void Connect()
        {
            // When a connect is already in progress, SetIsConnecting returns false and this call
            // does nothing, so repeated reconnect attempts from RouteMessage or Stop don't pile up
            // threads.
            if (SetIsConnecting())
            {           
                // Reading the registry before each new connection means a changed ServerIP or
                // ServerPort takes effect on the next reconnect.
                PopulatePelcoServiceValsFromRegistry();
                _PS_Connection = new PS_Connection(ps_IP, ps_PORT);
                _PS_Connection.SetMessageHandler(PS_MessageHandler);

                // Callers such as RouteMessage return at once, and as a background thread it
                // doesn't keep the process alive.
                Thread t = new Thread(ConnectToPelcoService);
                t.IsBackground = true;
                t.Start();
            }
        }

        private void Disconnect()
        {
            if (_PS_Connection != null)
            {
                _PS_Connection.CloseSocket();
            }
            // Clearing the flag lets the next Connect start at once, even if an earlier connect
            // thread is still running.
            IsConnecting = false;

            LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - Disconnect()");
        }

        /// <summary>
        /// The test and the set happen under one lock, so when two threads call Connect together
        /// only one gets true.
        /// </summary>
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

        private void ConnectToPelcoService()
        {
            Boolean success = _PS_Connection.ConnectToPelcoService();
            // Cleared whether or not the connect succeeded, so a failed attempt can be retried by
            // the next RouteMessage or Stop.
            IsConnecting = false;

            if (success)
            {
                // Send init message to validate COM port and set baud rate
                SendConnectReq();

                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - Successfully connected to the Pelco Service");
            }
            else
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - Failed to connect to the Pelco Service");
            }
        }

        private void SendConnectReq()
        {
            PelcoReq cm = new PelcoReq();
            // The Connect command carries the stored COM port to the service.
            cm.Init(ApplicationEndpoint.PELCO_HANDLER, ApplicationEndpoint.CAMERACONTROLMANAGER,
                PelcoCommandEnm.Connect, PelcoSpeedEnm.Slow, ps_COMPort);
            byte[] msg = cm.GetXml();
            // The field is copied to a local so that a Destroy on another thread, setting it to
            // null between the check and the send, can't cause a NullReferenceException.
            PS_Connection conn = _PS_Connection;
            if (conn != null)
            {
                conn.SendToRemote(msg);
            }
        }

        private void PS_MessageHandler(ref byte[] msg, ref MessageHeaderData mhd)
        {
            LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - MessageHandler(): " + mhd.CommandId);

            switch (mhd.CommandId)
            {
            }
        }

        private void PopulatePelcoServiceValsFromRegistry()
        {
            QuickRegistry reg = new QuickRegistry();
            bool hasRegValues = false;
            // The Pelco subkey is looked for under the vendor key in HKLM\Software first and, when
            // the vendor key isn't found there, under Software\Wow6432Node, where 32-bit registry
            // entries are kept on 64-bit Windows; hasRegValues becomes true only when the final
            // Pelco subkey opens.
            if (reg.OpenKey("HKEY_LOCAL_MACHINE", "Software", false))
            {
                if (reg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false))
                {
                    if (reg.OpenKeyFromCurrentKey("Pelco", false))
                    {
                        hasRegValues = true;
                    }
                }
                else if (reg.OpenKeyFromCurrentKey("Wow6432Node", false) &&
                         reg.OpenKeyFromCurrentKey("LANLEDEX GROUP,LLC", false) &&
                         reg.OpenKeyFromCurrentKey("Pelco", false))
                {
                    hasRegValues = true;
                }
            }

            string stringvalue = "";
            if (hasRegValues)
            {
                // A missing or empty ServerIP keeps the current address.
                stringvalue = (string)reg.GetValue("ServerIP");
                if (stringvalue != null && !stringvalue.Equals(""))
                {
                    this.ps_IP = stringvalue;
                }

                try
                {
                    // Unboxing throws when ServerPort is absent or not stored as an int, for
                    // example as a string; the empty catch then keeps the current port, 8890 by
                    // default.
                    this.ps_PORT = (int)reg.GetValue("ServerPort");
                }
                catch
                {
                }

                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - PS Registry Values: IP=" + ps_IP + ", Port=" + ps_PORT);
            }
        }

        public void RouteMessage(byte[] msg)
        {
            // Bytes are forwarded unchanged when connected; otherwise the message is dropped and
            // only a reconnect starts, so the caller must send it again.
            if (_PS_Connection != null && _PS_Connection.IsConnected2EndPoint())
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - RouteMessage()");
                _PS_Connection.SendToRemote(msg);
            }
            else
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - Attempting to reset connection");
                Connect();
            }
        }

        #endregion

        #region External functions

        public void TiltUp()
        {
          
        }

        public void TiltDown()
        {
           
        }

        public void PanLeft()
        {
           
        }

        public void PanRight()
        {
            
        }

        public void ZoomIn()
        {
          
        }

        public void ZoomOut()
        {
    
        }

        /// <summary>
        /// reset decides whether a missing connection starts a reconnect; Destroy passes false.
        /// </summary>
        public void Stop(bool reset = true)
        {
            LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - Stop()");
            
            if (_PS_Connection != null && _PS_Connection.IsConnected2EndPoint())
            {
               
                PelcoReq cm = new PelcoReq();

                 // Unlike SendConnectReq, the Stop request uses the router endpoint as both source
                 // and destination and carries an empty COM port.
                 cm.Init(ApplicationEndpoint.CAMERAMANAGER_MSG_ROUTER, ApplicationEndpoint.CAMERAMANAGER_MSG_ROUTER,
                     PelcoCommandEnm.Stop, PelcoSpeedEnm.Slow, ""); 
                byte[] msg = cm.GetXml();
                _PS_Connection.SendToRemote(msg);
            }
            else if (reset)
            {
                LogWrapper.Instance.Log(LogMsgSource.DEBUG, "Pelco - Attempting to reset connection");
                Connect();
            }
        }

        public void ToggleScreenShare()
        {

        }
    }

 

    #endregion
}
