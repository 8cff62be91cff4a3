using ZalsaNex;
using RenviVex;

namespace CameraControl
{
    /// <summary>
    /// Link of the camera pad to the local hub (127.0.0.1:9104, started through the registry key
    /// of EncounterConnection). Incoming messages are parsed and handed to the window; the Send*
    /// methods build the requests the window asks for.
    /// </summary>
    class ClientConnection : ObleBex.BaseClientConnection
    {
        private MainWindow _mainWin = null;

        public ClientConnection(MainWindow mw)
            : base("EncounterConnection", "127.0.0.1", 9104)
        {
            _mainWin = mw;
        }

        public override void ProcessCapSureMsg(MessageHeaderData hdrData, byte[] msg)
        {
            if (hdrData == null || !hdrData.IsXml)
                return;

            switch (hdrData.CommandId)
            {
                case CapSureRemoteCmd.PelcoFarSideStatusNotifCmd:
                    PelcoFarSideStatusNotif farSideNotif = new PelcoFarSideStatusNotif();
                    farSideNotif.InitfromXml(msg, hdrData);
                    _mainWin.ProcessPelcoFarSideStatusNotif(farSideNotif);
                    break;
                case CapSureRemoteCmd.GetCameraControlModeRespCmd:
                    GetCameraControlModeResp modeResp = new GetCameraControlModeResp();
                    modeResp.InitfromXml(msg, hdrData);
                    _mainWin.ProcessGetCameraControlModeResp(modeResp);
                    break;
                case CapSureRemoteCmd.GetPelcoFarSideCtrlReqCmd:
                    GetPelcoFarSideCtrlReq farSideReq = new GetPelcoFarSideCtrlReq();
                    farSideReq.InitfromXml(msg, hdrData);
                    _mainWin.ProcessGetPelcoFarSideCtrlReq(farSideReq);
                    break;
                case CapSureRemoteCmd.GetPelcoFarSideCtrlRespCmd:
                    GetPelcoFarSideCtrlResp farSideResp = new GetPelcoFarSideCtrlResp();
                    farSideResp.InitfromXml(msg, hdrData);
                    _mainWin.ProcessGetPelcoFarSideCtrlResp(farSideResp);
                    break;
                case CapSureRemoteCmd.IseNcounterConnectionOnCallRespCmd:
                    IseNcounterConnectionOnCallResp onCallResp = new IseNcounterConnectionOnCallResp();
                    onCallResp.InitfromXml(msg, hdrData);
                    _mainWin.OnCallStateChange(onCallResp._isOnCall);
                    break;
            }
        }

        /// <summary>
        /// Asks the hub (AGGREGATE_LOCAL) to start or stop an endpoint.
        /// </summary>
        public void SendStartStopEndpointReq_Local(ApplicationEndpoint ep, EndpointStartStopAction action)
        {
            StartStopEndpointReq req = new StartStopEndpointReq();
            req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.AGGREGATE_LOCAL, ep, action, "");
            SendToRemote(req.GetXml());
        }

        /// <summary>
        /// The answer arrives as IseNcounterConnectionOnCallRespCmd and ends up in OnCallStateChange.
        /// </summary>
        public void SendIseNcounterConnectionOnCallReq()
        {
            IseNcounterConnectionOnCallReq req = new IseNcounterConnectionOnCallReq();
            req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.EncounterConnect);
            SendToRemote(req.GetXml());
        }

        /// <summary>
        /// Mode requests go to the camera control manager (003), which registers as EncounterConnection;
        /// its answer comes back to PelcoGUI.
        /// </summary>
        public void SendGetCameraControlModeReq()
        {
            GetCameraControlModeReq req = new GetCameraControlModeReq();
            req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.EncounterConnection);
            SendToRemote(req.GetXml());
        }

        public void SendSetCameraControlModeReq_Pelco(CameraControlMode mode, string comPort)
        {
            SendSetCameraControlModeReq(mode, CameraControlProtocol.PELCO, "", "", -1, "", "", comPort);
        }

        public void SendSetCameraControlModeReq_Logitech(string cameraName)
        {
            SendSetCameraControlModeReq(CameraControlMode.Logitech, CameraControlProtocol.Unknown, cameraName, "", -1, "", "", "");
        }

        public void SendSetCameraControlModeReq_CiscoSSH(string ip, int port, string username, string password)
        {
            SendSetCameraControlModeReq(CameraControlMode.Cisco, CameraControlProtocol.SSH, "", ip, port, username, password, "");
        }

        public void SendSetCameraControlModeReq_CiscoTelnet(string ip, int port, string username, string password)
        {
            SendSetCameraControlModeReq(CameraControlMode.Cisco, CameraControlProtocol.Telnet, "", ip, port, username, password, "");
        }

        public void SendSetCameraControlModeReq_PolycomTelnet(string ip, int port, string username, string password)
        {
            SendSetCameraControlModeReq(CameraControlMode.Polycom, CameraControlProtocol.Telnet, "", ip, port, username, password, "");
        }

        private void SendSetCameraControlModeReq(CameraControlMode mode, CameraControlProtocol protocol,
            string cameraName, string ip, int port, string username, string password, string comPort)
        {
            Logger.Instance.log(LogMsgSource.MW, "ClientConnection.SendSetCameraControlModeReq() - mode: " + mode);

            SetCameraControlModeReq req = new SetCameraControlModeReq();
            req.Init(ApplicationEndpoint.PelcoGUI, ApplicationEndpoint.EncounterConnection,
                mode, protocol, cameraName, ip, port, username, password, comPort);
            SendToRemote(req.GetXml());
        }
    }
}
