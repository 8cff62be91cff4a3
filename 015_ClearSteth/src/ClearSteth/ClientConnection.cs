using CSConfiguration;
using ZalsaNex;
using ObleBex;

namespace ClearSteth
{
    /// <summary>
    /// The window's link to the EC hub: sends its notifications (ClearSteth -> EncounterConnect for the hub's
    /// UI, Collaborate_ClearSteth -> cCare_Lite for the far side) and hands the hub's messages to the window.
    /// </summary>
    class ClientConnection : ObleBex.BaseClientConnection
    {
        private MainWindow _mainWin;

        public ClientConnection(MainWindow mw, string subKey, string ipAddr, int port)
            : base(subKey, ipAddr, port)
        {
            _mainWin = mw;
        }

        public override void ProcessCapSureMsg(byte[] msg, ref bool bCloseConnection)
        {
            MessageHeaderData hdrData = MessageHeaderData.Factory.Create(msg);
            if (hdrData == null || !hdrData.IsXml)
                return;

            switch (hdrData.CommandId)
            {
                case CapSureRemoteCmd.eNCounterConnectionCallStatusNotifCmd:
                    eNCounterConnectionCallStatusNotif callStatus = new eNCounterConnectionCallStatusNotif();
                    callStatus.InitfromXml(msg, hdrData);
                    _mainWin.OnCallStateChange(callStatus._isOnCall ? MainWindow.EncounterConnectConnectionStatus.Connected : MainWindow.EncounterConnectConnectionStatus.NotConnected);
                    break;
                case CapSureRemoteCmd.AudioConnectionRespCmd:
                    AudioConnectionResp connResp = new AudioConnectionResp();
                    connResp.InitfromXml(msg, hdrData);
                    _mainWin.ProcessAudioConnectionResp(connResp);
                    break;
                case CapSureRemoteCmd.AudioConnectionEstabMsgCmd:
                    AudioConnectionEstabMsg estabMsg = new AudioConnectionEstabMsg();
                    estabMsg.InitfromXml(msg, hdrData);
                    _mainWin.ProcessAudioConnectionEstabMsg(estabMsg);
                    break;
                case CapSureRemoteCmd.AudioTerminateConnMsgCmd:
                case CapSureRemoteCmd.MercuryDisconnectMsg:
                    _mainWin.ProcessRemoteDisconnect();
                    break;
                case CapSureRemoteCmd.ClearStethConnectionMsgCmd:
                    ClearStethConnectionMsg connMsg = new ClearStethConnectionMsg();
                    connMsg.InitfromXml(msg, hdrData);
                    _mainWin.ProcessClearStethConnectionMsg(connMsg);
                    break;
                case CapSureRemoteCmd.GetClearStethConfigReqCmd:
                    _mainWin.ProcessGetClearStethConfigReq(hdrData.SourceEndpoint);
                    break;
                case CapSureRemoteCmd.ClearStethYesNoRespCmd:
                    ClearStethYesNoResp yesNoResp = new ClearStethYesNoResp();
                    yesNoResp.InitfromXml(msg, hdrData);
                    _mainWin.ClearStethYesNoRespResult = yesNoResp._result;
                    break;
                case CapSureRemoteCmd.QueryForLicensedAppsRespCmd:
                    QueryForLicensedAppsResp licResp = new QueryForLicensedAppsResp();
                    licResp.InitfromXml(msg, hdrData);
                    LicensingHelper.Instance.ProcessQueryForLicensedAppsResp(licResp);
                    break;
                case CapSureRemoteCmd.LocalizedLangUpdateNotifCmd:
                    LocalizedLangUpdateNotif langNotif = new LocalizedLangUpdateNotif();
                    langNotif.InitfromXml(msg, hdrData);
                    _mainWin.ProcessLocalizedLangUpdateNotif(langNotif);
                    break;
            }
        }

        private void Send(byte[] xml)
        {
            if (xml != null)
                SendToRemote(xml);
        }

        public void SendAudioConnectionEstabMsg(ApplicationEndpoint src, ApplicationEndpoint dst, bool established, int channelType)
        {
            AudioConnectionEstabMsg m = new AudioConnectionEstabMsg();
            m.Init(src, dst, established, channelType);
            Send(m.GetXml());
        }

        public void SendClearStethAudioMsg(ApplicationEndpoint src, ApplicationEndpoint dst, byte[] samples, int sampleRate)
        {
            ClearStethAudioMsg m = new ClearStethAudioMsg();
            m.Init(src, dst, samples, sampleRate);
            Send(m.GetXml());
        }

        public void SendClearStethErrorNotif(ApplicationEndpoint src, ApplicationEndpoint dst, string line1, string translationId1,
            string line2, string translationId2, ErrorSource source)
        {
            ClearStethErrorNotif m = new ClearStethErrorNotif();
            m.Init(src, dst, ClearStethErrorEnum.NoError, line1, translationId1, line2, translationId2, source);
            Send(m.GetXml());
        }

        /// <summary>A scope error for the far side (ISteth's ErrorNotifRemoteDelegate).</summary>
        public void SendClearStethErrorNotif(string line1, string translationId1, string line2, string translationId2)
        {
            SendClearStethErrorNotif(ApplicationEndpoint.Collaborate_ClearSteth, ApplicationEndpoint.cCare_Lite,
                line1, translationId1, line2, translationId2, ErrorSource.Sender);
        }

        public void SendClearStethErrorClearToUINotif()
        {
            ClearStethErrorClearNotif m = new ClearStethErrorClearNotif();
            m.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect);
            Send(m.GetXml());
        }

        public void SendClearStethErrorClearToRemoteNotif()
        {
            ClearStethErrorClearCmd m = new ClearStethErrorClearCmd();
            m.Init(ApplicationEndpoint.Collaborate_ClearSteth, ApplicationEndpoint.cCare_Lite);
            Send(m.GetXml());
        }

        public void SendClearStethEventNotif(ApplicationEndpoint src, ApplicationEndpoint dst, ClearStethEventNotif.ClearStethEventCommand evt, string var1, string var2)
        {
            ClearStethEventNotif m = new ClearStethEventNotif();
            m.Init(src, dst, evt, var1, var2);
            Send(m.GetXml());
        }

        public void SendClearStethYesNoReq(ApplicationEndpoint src, ApplicationEndpoint dst, string line1, string line2)
        {
            ClearStethYesNoReq m = new ClearStethYesNoReq();
            m.Init(src, dst, line1, line2);
            Send(m.GetXml());
        }

        public void SendSendLockLevelSettingsNotif(ushort level)
        {
            SendLockLevelSettingsNotif m = new SendLockLevelSettingsNotif();
            m.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect, level, CSConfig.StateFlags.LevelLocked);
            Send(m.GetXml());
        }

        public void SendSetClearStethConfigNotif(ApplicationEndpoint src, ApplicationEndpoint dst, string audioInDev, string audioOutDev, int EQ2Type,
            string audioInDevList, string audioOutDevList, string ECIPAddress, int ECPort, string STUNIP, int STUNPort, string TURNIP_TCP, int TURNPort_TCP,
            bool BypassSTUNServer, bool EnableP2P, bool EnableUDPTurn, bool EnableTCPTurn, bool UseSSOIP, bool OverrideLocalIP, string CustomLocalIP,
            bool StartEC, int StethType, int AudioUDPPort, bool EQ2Enabled, bool IsLevelLocked, ushort LockLevel, string CurrentCylaroSteth,
            bool useProxy, string proxyIP, int proxyPort, int languageID)
        {
            SetClearStethConfigNotif m = new SetClearStethConfigNotif();
            m.Init(src, dst, audioInDev, audioOutDev, EQ2Type, audioInDevList, audioOutDevList, ECIPAddress, ECPort, STUNIP, STUNPort, TURNIP_TCP, TURNPort_TCP,
                BypassSTUNServer, EnableP2P, EnableUDPTurn, EnableTCPTurn, UseSSOIP, OverrideLocalIP, CustomLocalIP, StartEC, StethType, AudioUDPPort, EQ2Enabled,
                IsLevelLocked, LockLevel, CurrentCylaroSteth, useProxy, proxyIP, proxyPort, languageID);
            Send(m.GetXml());
        }

        public void SendeNCounterConnectionCallStatusNotif(ApplicationEndpoint src, ApplicationEndpoint dst, bool callActive)
        {
            eNCounterConnectionCallStatusNotif m = new eNCounterConnectionCallStatusNotif();
            m.Init(src, dst, CapSureRemoteCmdResult.NoStatus, callActive);
            Send(m.GetXml());
        }

        public void SendMercuryDisconnectMsg()
        {
            MercuryDisconnectMsg m = new MercuryDisconnectMsg();
            m.Init(ApplicationEndpoint.Collaborate_ClearSteth, ApplicationEndpoint.cCare_Lite);
            Send(m.GetXml());
        }

        public void SendQueryClearStethRcvrReq()
        {
            QueryClearStethRcvrReq m = new QueryClearStethRcvrReq();
            m.Init(ApplicationEndpoint.ClearSteth, ApplicationEndpoint.EncounterConnect);
            Send(m.GetXml());
        }
    }
}
