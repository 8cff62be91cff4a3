/*
 * Decodes raw messages received by the base connection and sends typed requests and notifications
 * back through it. Each incoming buffer's header is parsed first; XML messages are dispatched by
 * command id to a matching message object, parsed from the same bytes. That object goes to the
 * MainWindow supplied at construction, to the LicensingHelper singleton, or to a local handler
 * that sets fields on the MainWindow. The outgoing Send methods all follow one pattern: build a
 * message object, call Init with two endpoints and any payload, serialize it with GetXml, and pass
 * the bytes to the inherited SendToRemote.
 */
using System.Windows.Forms;
using ObleBex;

namespace MercuryControl
{
	/// <summary>
	/// Bridges the base client connection and the main window: received messages are routed to
	/// MainWindow handlers, and the window calls the Send methods here to reach the remote side.
	/// </summary>
	class ClientConnection : ObleBex.BaseClientConnection
	{
		/// <summary>
		/// The window that receives every dispatched message; it is set once in the constructor and
		/// is dereferenced without a null check by the handlers and by ProcessCapSureMsg.
		/// </summary>
		private MainWindow _mainWin = null;

		/// <summary>
		/// The subscription key, address and port go unchanged to the base class, which owns the
		/// transport; only the window reference is kept here.
		/// </summary>
		public ClientConnection(MainWindow mw, string subKey, string ipAddr, int port)
			: base(subKey, ipAddr, port)
		{
			_mainWin = mw;
		}

		/// <summary>
		/// Called with one received buffer at a time. The header is decoded first, and its
		/// CommandId selects which message class re-reads the full buffer through InitfromXml(msg,
		/// hdrData).
		/// </summary>
		public override void ProcessCapSureMsg(byte[] msg, ref bool bCloseConnection)
		{
			// A null header means the bytes could not be decoded as a message header, and the
			// whole buffer is then ignored without any logging.
			ZalsaNex.MessageHeaderData hdrData = ZalsaNex.MessageHeaderData.Factory.Create(
				msg);
			if (hdrData != null)
			{
				// Only XML-encoded messages are handled; a header that decodes but is not XML
				// leaves the buffer unprocessed.
				if (hdrData.IsXml)
				{
					// There is no default branch, so a command id with no matching case is dropped
					// silently and nothing is sent in reply.
					switch (hdrData.CommandId)
					{
						// This response and the status notification below both end in the same
						// on-call update. A reply to SendIseNcounterConnectionOnCallReq and an
						// unsolicited status change therefore move the window to the same states.
						case ZalsaNex.CapSureRemoteCmd.IseNcounterConnectionOnCallRespCmd:
							ZalsaNex.IseNcounterConnectionOnCallResp iseNcounterConnectionOnCallResp =
								new ZalsaNex.IseNcounterConnectionOnCallResp();
							iseNcounterConnectionOnCallResp.InitfromXml(msg, hdrData);
							this.ProcessIseNcounterConnectionOnCallUpdate(iseNcounterConnectionOnCallResp._isOnCall);
							break;
						case ZalsaNex.CapSureRemoteCmd.eNCounterConnectionCallStatusNotifCmd:
							ZalsaNex.eNCounterConnectionCallStatusNotif connCallStatusNotif =
								new ZalsaNex.eNCounterConnectionCallStatusNotif();
							connCallStatusNotif.InitfromXml(msg, hdrData);
							this.ProcessIseNcounterConnectionOnCallUpdate(connCallStatusNotif._isOnCall);
							break;
						// Handled locally rather than in the window: the parsed response only
						// updates a MainWindow field, and only for the endpoints filtered in
						// ProcessIsEndpointRunningResp.
						case ZalsaNex.CapSureRemoteCmd.IsEndpointRunningRespCmd:
							ZalsaNex.IsEndpointRunningResp isEndpointRunningResp =
								new ZalsaNex.IsEndpointRunningResp();
							isEndpointRunningResp.InitfromXml(msg, hdrData);
							this.ProcessIsEndpointRunningResp(isEndpointRunningResp);
							break;
						// Also handled locally; it sets the window's far-side state from the
						// start/stop status in the response.
						case ZalsaNex.CapSureRemoteCmd.StartStopEndpointRespCmd:
							ZalsaNex.StartStopEndpointResp startStopEndpointResp =
								new ZalsaNex.StartStopEndpointResp();
							startStopEndpointResp.InitfromXml(msg, hdrData);
							this.ProcessStartStopEndpointResp(startStopEndpointResp);
							break;
						// From this case on, most messages are parsed and passed straight to a
						// MainWindow handler with the same purpose, with no extra checks in this
						// class.
						case ZalsaNex.CapSureRemoteCmd.AudioConnectionReqCmd:
							ZalsaNex.AudioConnectionReq audioConnectionReq =
								new ZalsaNex.AudioConnectionReq();
							audioConnectionReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessAudioConnectionReq(audioConnectionReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.AudioConnectionRespCmd:
							ZalsaNex.AudioConnectionResp audioConnectionResp =
								new ZalsaNex.AudioConnectionResp();
							audioConnectionResp.InitfromXml(msg, hdrData);
							this._mainWin.ProcessAudioConnectionResp(audioConnectionResp);
							break;
						case ZalsaNex.CapSureRemoteCmd.AudioConnectionEstabMsgCmd:
							ZalsaNex.AudioConnectionEstabMsg aconnestMsg =
								new ZalsaNex.AudioConnectionEstabMsg();
							aconnestMsg.InitfromXml(msg, hdrData);
							this._mainWin.ProcessAudioConnectionEstabMsg(aconnestMsg);
							break;
						case ZalsaNex.CapSureRemoteCmd.AudioTerminateConnMsgCmd:
							ZalsaNex.AudioTerminateConnMsg atcMsg =
								new ZalsaNex.AudioTerminateConnMsg();
							atcMsg.InitfromXml(msg, hdrData);
							// The audio terminate message is passed to the window's UDP terminate
							// handler.
							this._mainWin.ProcessUdpTerminateConnMsg(atcMsg);
							break;
						case ZalsaNex.CapSureRemoteCmd.PingEndpointReqCmd:
							ZalsaNex.PingEndpointReq pingEndpointReq =
								new ZalsaNex.PingEndpointReq();
							pingEndpointReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessPingEndpointReq(pingEndpointReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.PingEndpointRespCmd:
							ZalsaNex.PingEndpointResp pingEndpointResp =
								new ZalsaNex.PingEndpointResp();
							pingEndpointResp.InitfromXml(msg, hdrData);
							this._mainWin.ProcessPingEndpointResp(pingEndpointResp);
							break;
						case ZalsaNex.CapSureRemoteCmd.IsMercuryAudioReceiveReadyReqCmd:
							ZalsaNex.IsMercuryAudioReceiveReadyReq isMercuryRdyReq =
								new ZalsaNex.IsMercuryAudioReceiveReadyReq();
							isMercuryRdyReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessIsMercuryAudioReceiveReadyReq(isMercuryRdyReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.IsMercuryAudioReceiveReadyRespCmd:
							ZalsaNex.IsMercuryAudioReceiveReadyResp isMercuryRdyResp =
								new ZalsaNex.IsMercuryAudioReceiveReadyResp();
							isMercuryRdyResp.InitfromXml(msg, hdrData);
							this._mainWin.ProcessIsMercuryAudioReceiveReadyResp(isMercuryRdyResp);
							break;
						case ZalsaNex.CapSureRemoteCmd.ChangeMercuryFreqReqCmd:
							ZalsaNex.ChangeMercuryFreqReq chgMercFreqReq =
								new ZalsaNex.ChangeMercuryFreqReq();
							chgMercFreqReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessChangeMercuryFreqReq(chgMercFreqReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.MercuryStateChangeNotifCmd:
							ZalsaNex.MercuryStateChangeNotif mercuryStateChangeNotif =
								new ZalsaNex.MercuryStateChangeNotif();
							mercuryStateChangeNotif.InitfromXml(msg, hdrData);
							this._mainWin.ProcessMercuryStateChangeNotif(mercuryStateChangeNotif);
							break;
						case ZalsaNex.CapSureRemoteCmd.IsEncounterConnectCloudBasedRespCmd:
							ZalsaNex.IsEncounterConnectCloudBasedResp isEnctCloudBasedResp =
								new ZalsaNex.IsEncounterConnectCloudBasedResp();
							isEnctCloudBasedResp.InitfromXml(msg, hdrData);
							this._mainWin.ProcessIsEncounterConnectCloudBasedResp(isEnctCloudBasedResp);
							break;
						case ZalsaNex.CapSureRemoteCmd.GetVersionRespCmd:
							ZalsaNex.GetVersionResp getVersionResp =
								new ZalsaNex.GetVersionResp();
							getVersionResp.InitfromXml(msg, hdrData);
							_mainWin.ProcessGetVersionResp(getVersionResp);
							break;
						case ZalsaNex.CapSureRemoteCmd.EnterpriseConnectionRespCmd:
							ZalsaNex.IsEncounterConnectCloudBasedResp createEnterpriseConnection =
								new ZalsaNex.IsEncounterConnectCloudBasedResp();
							createEnterpriseConnection.InitfromXml(msg, hdrData);
							_mainWin.ProcessEnterpriseConnectionRespCmd(createEnterpriseConnection);
							break;
						case ZalsaNex.CapSureRemoteCmd.MercuryDisconnectCmd:
							ZalsaNex.IsEncounterConnectCloudBasedResp mercDisconnect =
								new ZalsaNex.IsEncounterConnectCloudBasedResp();
							mercDisconnect.InitfromXml(msg, hdrData);
							_mainWin.ProcessMercuryDisconnectCmd(mercDisconnect);
							break;
						case ZalsaNex.CapSureRemoteCmd.IsManagedByeNcounterRespCmd:
							ZalsaNex.IsManagedByeNcounterResp isManaged =
								new ZalsaNex.IsManagedByeNcounterResp();
							isManaged.InitfromXml(msg, hdrData);
							_mainWin.ProcessIsManagedByeNcounterResp(isManaged);
							break;
						case ZalsaNex.CapSureRemoteCmd.ClearStethConnectionMsgCmd:
							ZalsaNex.ClearStethConnectionMsg csEncounterConn =
								new ZalsaNex.ClearStethConnectionMsg();
							csEncounterConn.InitfromXml(msg, hdrData);
							this._mainWin.ProcessClearStethConnectionMsg(csEncounterConn);
							break;
						case ZalsaNex.CapSureRemoteCmd.QueryClearStethRcvrRespCmd:
							ZalsaNex.QueryClearStethRcvrResp qryCsRcvrResp =
								new ZalsaNex.QueryClearStethRcvrResp();
							qryCsRcvrResp.InitfromXml(msg, hdrData);
							this._mainWin.ProcessQueryClearStethRcvrResp(qryCsRcvrResp);
							break;
						case ZalsaNex.CapSureRemoteCmd.GetClearStethEqSettingsReqCmd:
							ZalsaNex.GetClearStethEqSettingsReq getEqSettingsReq =
								new ZalsaNex.GetClearStethEqSettingsReq();
							getEqSettingsReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessGetClearStethEqSettingsReq(getEqSettingsReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.SetClearStethSettingsReqCmd:
							ZalsaNex.SetClearStethSettingsReq setClearStethSettingsReq =
								new ZalsaNex.SetClearStethSettingsReq();
							setClearStethSettingsReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessSetClearStethSettingsReq(setClearStethSettingsReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.ClearStethConnectErrorNotifCmd:
							ZalsaNex.ClearStethConnectErrorNotif csConnErrNotif =
								new ZalsaNex.ClearStethConnectErrorNotif();
							csConnErrNotif.InitfromXml(msg, hdrData);
							this._mainWin.ProcessClearStethConnectErrorNotif(csConnErrNotif);
							break;
						case ZalsaNex.CapSureRemoteCmd.SetTurnConferenceIdReqCmd:
							ZalsaNex.SetTurnConferenceIdReq setTurnConfId = new ZalsaNex.SetTurnConferenceIdReq();
							setTurnConfId.InitfromXml(msg, hdrData);
							this._mainWin.ProcessSetTurnConferenceId(setTurnConfId);
							break;
						// The destination endpoint is logged for every visibility request, before
						// the filter below, so requests meant for other endpoints still show up in
						// the log.
						case ZalsaNex.CapSureRemoteCmd.SetApplicationVisibilityReqCmd:
							RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ISE_BASE,
								"SET VISIBILITY. dest:" + hdrData.DestinationEndpoint);
							// Only requests whose header destination is ISE_CLEAR_STETH are parsed
							// and applied; for any other destination the case ends after logging.
							if (hdrData.DestinationEndpoint == ZalsaNex.ApplicationEndpoint.ISE_CLEAR_STETH)
							{
								ZalsaNex.SetApplicationVisibilityReq setViz =
									new ZalsaNex.SetApplicationVisibilityReq();
								setViz.InitfromXml(msg, hdrData);
								// The parsed visibility state is logged before the window applies
								// it.
								RenviVex.Logger.Instance.log(RenviVex.LogMsgSource.ISE_BASE,
									"SET VISIBILITY. vis:" + setViz._visibilityState);
								this._mainWin.ProcessSetApplicationVisibility(setViz);
							}
							break;
						// The licensed-apps response goes to the LicensingHelper singleton instead
						// of the main window.
						case ZalsaNex.CapSureRemoteCmd.QueryForLicensedAppsRespCmd:
							ZalsaNex.QueryForLicensedAppsResp queryForLicensedAppsResp = 
								new ZalsaNex.QueryForLicensedAppsResp();
							queryForLicensedAppsResp.InitfromXml(msg, hdrData);
							LicensingHelper.Instance.ProcessQueryForLicensedAppsResp(queryForLicensedAppsResp);
							break;
						case ZalsaNex.CapSureRemoteCmd.LocalizedLangUpdateNotifCmd:
							ZalsaNex.LocalizedLangUpdateNotif langNotif =
								new ZalsaNex.LocalizedLangUpdateNotif();
							langNotif.InitfromXml(msg, hdrData);
							this._mainWin.ProcessLocalizedLangUpdateNotif(langNotif);
							break;
						case ZalsaNex.CapSureRemoteCmd.StartMercurySessionReqCmd:
							ZalsaNex.StartMercurySessionReq startMercurySessionReq = 
								new ZalsaNex.StartMercurySessionReq();
							startMercurySessionReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessStartMercurySessionReq(startMercurySessionReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.GetClearStethAudioDeviceListReqCmd:
							ZalsaNex.GetClearStethAudioDeviceListReq getDeviceListReq =
								new ZalsaNex.GetClearStethAudioDeviceListReq();
							getDeviceListReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessGetClearStethAudioDeviceListReq(getDeviceListReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.GetClearStethConfigReqCmd:
							ZalsaNex.GetClearStethConfigReq getConfigReq =
								new ZalsaNex.GetClearStethConfigReq();
							getConfigReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessGetClearStethConfigReq(getConfigReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.ClearStethEventNotifCmd:
							ZalsaNex.ClearStethEventNotif csEventNotif =
								new ZalsaNex.ClearStethEventNotif();
							csEventNotif.InitfromXml(msg, hdrData);
							this._mainWin.ProcessClearStethEventNotif(csEventNotif);
							break;
						case ZalsaNex.CapSureRemoteCmd.SetEqStateNotifCmd:
							ZalsaNex.SetEqStateNotif setEqState =
								new ZalsaNex.SetEqStateNotif();
							setEqState.InitfromXml(msg, hdrData);
							this._mainWin.ProcessSetEqStateNotifCmd(setEqState);
							break;
						case ZalsaNex.CapSureRemoteCmd.GetClearStethVersionReqCmd:
							ZalsaNex.GetClearStethVersionReq getClearStethVersionReq = new ZalsaNex.GetClearStethVersionReq();
							getClearStethVersionReq.InitfromXml(msg, hdrData);
							this._mainWin.ProcessGetClearStethVersionReq(getClearStethVersionReq);
							break;
						case ZalsaNex.CapSureRemoteCmd.GetClearStethVersionRespCmd:
							ZalsaNex.GetClearStethVersionResp getClearStethVersionResp = new ZalsaNex.GetClearStethVersionResp();
							getClearStethVersionResp.InitfromXml(msg, hdrData);
							this._mainWin.ProcessGetClearStethVersionResp(getClearStethVersionResp);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Converts the boolean from either on-call message into the window's two-state status:
		/// true gives Connected, false gives NotConnected. Every call reports one of these two
		/// values, so the window is told of repeated values too, not only of changes.
		/// </summary>
		private void ProcessIseNcounterConnectionOnCallUpdate(bool isOnCall)
		{
			if (isOnCall)
			{
				this._mainWin.OnCallStateChange(
					MainWindow.EncounterConnectConnectionStatus.Connected);
			}
			else
				this._mainWin.OnCallStateChange(
					MainWindow.EncounterConnectConnectionStatus.NotConnected);
		}

		/// <summary>
		/// Asks the remote side whether the connection is on a call; the answer arrives later
		/// through ProcessCapSureMsg as IseNcounterConnectionOnCallRespCmd and ends in
		/// ProcessIseNcounterConnectionOnCallUpdate.
		/// </summary>
		public void SendIseNcounterConnectionOnCallReq()
		{
			ZalsaNex.IseNcounterConnectionOnCallReq connectioOnCallReq
				= new ZalsaNex.IseNcounterConnectionOnCallReq();          
			// The two endpoints given here are ISE_ENCOUNTER_CONNECT and ISE_BASE; most of the
			// other Send methods use the same Init order, endpoints first and then any payload.
			connectioOnCallReq.Init(ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
						  ZalsaNex.ApplicationEndpoint.ISE_BASE);          
	
			// GetXml is called only after Init, so the serialized bytes carry the endpoints set
			// above.
			byte[] xMessage = connectioOnCallReq.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// Stores the far side's running flag on the window. A null response, or one about an
		/// endpoint other than ISE_ENCOUNTER_CONNECT or ISE_CLEAR_STETH, leaves the flag unchanged.
		/// </summary>
		private void ProcessIsEndpointRunningResp(ZalsaNex.IsEndpointRunningResp resp)
		{
			if (resp != null)
			{
				if (resp._appEndpoint == ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT || 
					resp._appEndpoint == ZalsaNex.ApplicationEndpoint.ISE_CLEAR_STETH)
				{
					// Writes the window field directly; both endpoints accepted above share this
					// one field, so a reply about either overwrites it.
					this._mainWin._farSideMercuryIsRunning = resp._isRunning;
				}
			}
		}

		/// <summary>
		/// Same filter as ProcessIsEndpointRunningResp, but it stores the start/stop status. Null
		/// or unrelated-endpoint responses leave _farSideMercuryState unchanged.
		/// </summary>
		private void ProcessStartStopEndpointResp(ZalsaNex.StartStopEndpointResp resp)
		{
			if (resp != null)
			{
				if (resp._appEndpoint == ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT || 
					resp._appEndpoint == ZalsaNex.ApplicationEndpoint.ISE_CLEAR_STETH)
				{
					this._mainWin._farSideMercuryState = resp._startStopStatus;
				}
			}
		}

		/// <summary>
		/// The endpoint being asked about is the third Init argument, after the fixed
		/// ISE_ENCOUNTER_CONNECT and ISE_BASE pair; the reply is handled by
		/// ProcessIsEndpointRunningResp.
		/// </summary>
		public void SendIsEndpointRunningReq(ZalsaNex.ApplicationEndpoint ep)
		{
			ZalsaNex.IsEndpointRunningReq isEpRunningReq =
				new ZalsaNex.IsEndpointRunningReq();
			isEpRunningReq.Init(ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
						  ZalsaNex.ApplicationEndpoint.ISE_BASE, ep);

			byte[] xMessage = isEpRunningReq.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// Asks the remote side to start or stop the given endpoint; the result comes back as
		/// StartStopEndpointRespCmd and is stored by ProcessStartStopEndpointResp.
		/// </summary>
		public void SendStartStopEndpointReq(ZalsaNex.ApplicationEndpoint ep,
			ZalsaNex.EndpointStartStopAction action)
		{
			ZalsaNex.StartStopEndpointReq startStopEpReq =
				new ZalsaNex.StartStopEndpointReq();
			// The endpoint and action follow the fixed endpoint pair, and an empty string is
			// passed as the last argument.
			startStopEpReq.Init(ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
						  ZalsaNex.ApplicationEndpoint.ISE_BASE, ep, action, "");

			byte[] xMessage = startStopEpReq.GetXml();
			this.SendToRemote(xMessage);
		}

		public void SendEnterpriseConnectionReq()
		{
			ZalsaNex.EnterpriseConnectionReq createConnection =
				new ZalsaNex.EnterpriseConnectionReq();
		}

		/// <summary>
		/// The caller's endpoint fills both the second and the third Init argument, with
		/// ISE_ENCOUNTER_CONNECT as the first; a reply arrives as PingEndpointRespCmd and goes to
		/// the window.
		/// </summary>
		public void SendPingEndpointReq(ZalsaNex.ApplicationEndpoint ep)
		{
			ZalsaNex.PingEndpointReq pingEpReq =
				new ZalsaNex.PingEndpointReq();
			pingEpReq.Init(ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
						  ep, ep);

			byte[] xMessage = pingEpReq.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// Both endpoints are ISE_ENCOUNTER_CONNECT, and the Success result code is passed as the
		/// third argument even though this is a request.
		/// </summary>
		public void SendIsMercuryAudioReceiveReadyReq()
		{
			ZalsaNex.IsMercuryAudioReceiveReadyReq isMercuryRdyReq =
				new ZalsaNex.IsMercuryAudioReceiveReadyReq();
			isMercuryRdyReq.Init(
				ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
				ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
				ZalsaNex.CapSureRemoteCmdResult.Success);

			byte[] xMessage = isMercuryRdyReq.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// Same endpoint pair and Success result as the audio-ready request; the answer comes back
		/// as IsEncounterConnectCloudBasedRespCmd.
		/// </summary>
		public void SendIsEncounterConnectCloudBasedReq()
		{
			ZalsaNex.IsEncounterConnectCloudBasedReq isEncounterConnectCloudBased =
				new ZalsaNex.IsEncounterConnectCloudBasedReq();
			isEncounterConnectCloudBased.Init(
				ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
				ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
				ZalsaNex.CapSureRemoteCmdResult.Success);

			byte[] xMessage = isEncounterConnectCloudBased.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// The version reply is handled by the window through GetVersionRespCmd.
		/// </summary>
		public void SendGetVersionReq()
		{
			ZalsaNex.GetVersionReq evRequest = new ZalsaNex.GetVersionReq();
			evRequest.Init(ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT, 
				ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT);
            
			byte[] xMessage = evRequest.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// Built with the same ISE_ENCOUNTER_CONNECT pair and Success result as the other
		/// status-style requests.
		/// </summary>
		public void SendMercuryDisconnectMsg()
		{
			ZalsaNex.MercuryDisconnectMsg disconnectMercury =
				new ZalsaNex.MercuryDisconnectMsg();
			disconnectMercury.Init(
				ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
			   ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
				ZalsaNex.CapSureRemoteCmdResult.Success);

			byte[] xMessage = disconnectMercury.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// Uses the ISE_CLEAR_STETH and ISE_ENCOUNTER endpoint pair instead of the
		/// ISE_ENCOUNTER_CONNECT pair; the answer is dispatched as IsManagedByeNcounterRespCmd.
		/// </summary>
		public void SendIsManagedByeNcounterReq()
		{
			ZalsaNex.IsManagedByeNcounterReq isManaged =
				new ZalsaNex.IsManagedByeNcounterReq();
			isManaged.Init(ZalsaNex.ApplicationEndpoint.ISE_CLEAR_STETH,
						  ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER);

			byte[] xMessage = isManaged.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// Uses the same endpoint pair as SendIsManagedByeNcounterReq; its response is
		/// QueryClearStethRcvrRespCmd, which goes to the window.
		/// </summary>
		public void SendQueryClearStethRcvrReq()
		{
			ZalsaNex.QueryClearStethRcvrReq queryCsRcvr =
				new ZalsaNex.QueryClearStethRcvrReq();
			queryCsRcvr.Init(ZalsaNex.ApplicationEndpoint.ISE_CLEAR_STETH,
						  ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER);

			byte[] xMessage = queryCsRcvr.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// Sends the boolean state as the payload after the ISE_ENCOUNTER_CONNECT and ISE_BASE
		/// endpoints; no response type for this notification is handled in ProcessCapSureMsg.
		/// </summary>
		public void SendClearCastStateNotif(bool state)
		{
			ZalsaNex.ClearCastStateNotif clearCastCsRcvrNotif =
				new ZalsaNex.ClearCastStateNotif();
			clearCastCsRcvrNotif.Init(ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT, 
				ZalsaNex.ApplicationEndpoint.ISE_BASE, state);

			byte[] xMessage = clearCastCsRcvrNotif.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// The chosen language follows the ISE_FIRMWARE_UPDATE and ISE_ENCOUNTER endpoints;
		/// language update notifications come back separately as LocalizedLangUpdateNotifCmd.
		/// </summary>
		public void SendSetLocalizedLangReq(ZalsaNex.LanguageEnum Language)
		{
			ZalsaNex.SetLocalizedLangReq setLangReq =
				new ZalsaNex.SetLocalizedLangReq();
			setLangReq.Init(ZalsaNex.ApplicationEndpoint.ISE_FIRMWARE_UPDATE,
						  ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER, Language);

			byte[] xMessage = setLangReq.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// Both message strings are passed to Init unchanged after the message-box endpoint pair.
		/// </summary>
		public void SendShowAlertNotif(string Message1, string Message2)
		{
			ZalsaNex.ShowAlertNotif AlertNotif = new ZalsaNex.ShowAlertNotif();

			AlertNotif.Init(ZalsaNex.ApplicationEndpoint.ISE_EVENT_MESSAGE_BOX,
				ZalsaNex.ApplicationEndpoint.ISE_EVENT_MESSAGE_BOX_CLIENT, Message1, Message2);

			byte[] xMessage = AlertNotif.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// The list of points is given to Init as is, after the same message-box endpoint pair as
		/// SendShowAlertNotif.
		/// </summary>
		public void SendCSDisplayFrameNotif(System.Collections.Generic.List<decimal> NetPoints)
		{
			ZalsaNex.CSDisplayFrameNotif DisplayFrameNotif =
				new ZalsaNex.CSDisplayFrameNotif();
			DisplayFrameNotif.Init(ZalsaNex.ApplicationEndpoint.ISE_EVENT_MESSAGE_BOX,
				ZalsaNex.ApplicationEndpoint.ISE_EVENT_MESSAGE_BOX_CLIENT, NetPoints);

			byte[] xMessage = DisplayFrameNotif.GetXml();
			this.SendToRemote(xMessage);
		}

		/// <summary>
		/// This class can also receive GetClearStethVersionReqCmd and GetClearStethVersionRespCmd;
		/// both are forwarded to the window.
		/// </summary>
		public void SendGetClearStethVersionReq()
		{
			ZalsaNex.GetClearStethVersionReq getClearStethVersionReq =
				new ZalsaNex.GetClearStethVersionReq();
			getClearStethVersionReq.Init(ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT,
						  ZalsaNex.ApplicationEndpoint.ISE_ENCOUNTER_CONNECT);

			byte[] xMessage = getClearStethVersionReq.GetXml();
			this.SendToRemote(xMessage);
		}
	}
}
