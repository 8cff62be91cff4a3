/*
 * Connects the Dicom panel to a local message channel. Incoming messages are decoded by command
 * id: web service results are copied into the shared WSRInterface singleton, and remote actions
 * become commands on the DicomPanelViewModel singleton. Each web service case decodes the
 * response, stores its JSON, error number and a status string, and then writes a "Done" value
 * through Utility.WriteRegistry as its last step. Outgoing requests are each built with Init,
 * turned into bytes with GetXml and passed to the inherited SendToRemote. The class holds no
 * fields of its own, so everything it learns ends up in the two singletons or the registry values.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;

using ZalsaNex;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Every outgoing message here leaves through the inherited SendToRemote, and incoming ones are
    /// handled by the ProcessCapSureMsg override below.
    /// </summary>
    public class ClientConnection : ObleBex.BaseClientConnection
    {
        public ClientConnection() : base("EncounterConnection", "127.0.0.1", 9104)
        {
        }

        /// <summary>
        /// Dispatches one message on mhd.CommandId. A null header is ignored, and a command id with
        /// no case falls out of the switch with no effect. Any exception from decoding or from a
        /// view-model command is caught at the end and logged, so it does not propagate out of this
        /// method.
        /// </summary>
        public override void ProcessCapSureMsg(ZalsaNex.MessageHeaderData mhd, byte[] msg)
        {
            try
            {
                if (mhd != null)
                {
                    switch (mhd.CommandId)
                    {
                        case CapSureRemoteCmd.WebServiceIsActiveRespCmd:
                            {
                                WebServiceIsActiveResp r = new WebServiceIsActiveResp();
                                // GetObjectInstance returns the filled-in response, so r is
                                // replaced by its result. The object built on the line above
                                // serves only to make that call. Every web service case below
                                // decodes in these same two steps.
                                r = r.GetObjectInstance(msg, mhd);
                                DicomPanelViewModel.Instance.Logger.Debug("IsActive Response Received: " + r.Active.ToString());
                                WSRInterface.Instance.SessionActive = r.Active;
                                // A user name that int.Parse accepts marks an anonymous session. "
                                // 42 " and "-7" parse, so the stored name becomes "Anonymous User"
                                // with an empty password. "jdoe", an empty or null name, and
                                // "99999999999" (beyond int range) all throw and fall to the
                                // catch, which keeps the received name and password.
                                try
                                {
                                    int.Parse(r.UserName);
                                    WSRInterface.Instance.WS_Username = "Anonymous User";
                                    WSRInterface.Instance.WS_Password = "";
                                    WSRInterface.Instance.AnonLogin = true;
                                }
                                catch
                                {
                                    // Reached when int.Parse throws. AnonLogin is written only in
                                    // the branch above, so on this path it keeps whatever value it
                                    // already had.
                                    WSRInterface.Instance.WS_Username = r.UserName;
                                    WSRInterface.Instance.WS_Password = r.Password;
                                }
                                // The status comes from ErrorReport, not from Active, so an
                                // inactive session reported without error still counts as
                                // "success".
                                if (r.ErrorReport == ErrorReportEnum.None)
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "success";
                                }
                                else
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "failed";
                                    DicomPanelViewModel.Instance.Logger.Debug("IsActive Web Service call failed");
                                }

                                // The JSON and error number are stored whatever the status, so
                                // they are also available after a failed call.
                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;
                                // Done is written only after every WSRInterface field for this
                                // response is set, so all results are already in place when the
                                // value changes. Each web service case keeps this order.
                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServiceIsLoggedInRespCmd:
                            {
                                WebServiceIsLoggedInResp r = new WebServiceIsLoggedInResp();
                                r = r.GetObjectInstance(msg, mhd);
                                // Unlike the IsActive case, this response carries no credentials
                                // and writes no log entry; only LoggedIn and the status fields
                                // change.
                                WSRInterface.Instance.LoggedIn = r.LoggedIn;
                                if (r.ErrorReport == ErrorReportEnum.None)
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "success";
                                }
                                else
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "failed";
                                }

                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;
                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServiceLoginRespCmd:
                            {
                                WebServiceLoginResp r = new WebServiceLoginResp();
                                r = r.GetObjectInstance(msg, mhd);

                                // Login results take the status and error text from the response
                                // as they are, instead of deriving "success" or "failed" from
                                // ErrorReport as the IsActive and IsLoggedIn cases do.
                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                WSRInterface.Instance.WebServiceResponseStatus = r.LoginStatus;
                                WSRInterface.Instance.WebServiceResponseError = r.ErrorMessage;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;


                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServiceEmergencyLoginRespCmd:
                            {
                                WebServiceEmergencyLoginResp r = new WebServiceEmergencyLoginResp();
                                r = r.GetObjectInstance(msg, mhd);
                                // Handled exactly like a normal login. Both cases write the same
                                // fields, so WSRInterface alone does not show which of the two
                                // responses arrived.
                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                WSRInterface.Instance.WebServiceResponseStatus = r.LoginStatus;
                                WSRInterface.Instance.WebServiceResponseError = r.ErrorMessage;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;

                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServiceLogoutRespCmd:
                            {
                                WebServiceLogoutResp r = new WebServiceLogoutResp();
                                r = r.GetObjectInstance(msg, mhd);
                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                // The logout status is likewise copied straight from the
                                // response's LogoutStatus string.
                                WSRInterface.Instance.WebServiceResponseStatus = r.LogoutStatus;
                                WSRInterface.Instance.WebServiceResponseError = r.ErrorMessage;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;

                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServiceSavePatientRespCmd:
                            {
                                WebServiceSavePatientResp r = new WebServiceSavePatientResp();
                                r = r.GetObjectInstance(msg, mhd);
                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;
                                WSRInterface.Instance.WebServiceResponseError = r.Error;

                                // Success is checked first, so it wins when both flags are set.
                                // Success=1 and Failed=1 give "success", Success=0 and Failed=2
                                // give "failed", and both zero give "other". ErrorReport plays no
                                // part in this status.
                                if (r.Success != 0)
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "success";
                                }
                                else if (r.Failed != 0)
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "failed";
                                }
                                else
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "other";
                                }

                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServiceListPatientsRespCmd:
                            {
                                WebServiceListPatientsResp r = new WebServiceListPatientsResp();
                                r = r.GetObjectInstance(msg, mhd);
                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                WSRInterface.Instance.WebServiceResponseError = r.error;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;

                                // The patient list is handed to the view model before the status
                                // and Done are written, so the list is ready by the time Done
                                // changes.
                                DicomPanelViewModel.Instance.CreatePatientResponseList(r.Patients);

                                if (r.ErrorReport == ErrorReportEnum.None)
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "success";
                                }
                                else
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "failed";
                                }
                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServiceListPhysiciansRespCmd:
                            {
                                WebServiceListPhysiciansResp r = new WebServiceListPhysiciansResp();
                                r = r.GetObjectInstance(msg, mhd);
                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                // The JSON is also kept in WebServiceRequestJsonLP, which no other
                                // case here writes. It therefore survives later responses that
                                // overwrite WebServiceRequestJson.
                                WSRInterface.Instance.WebServiceRequestJsonLP = r.JSON;
                                WSRInterface.Instance.WebServiceResponseError = r.error;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;

                                // The response's Physicians value is assigned straight to the view
                                // model and replaces what was there.
                                DicomPanelViewModel.Instance.Physicians = r.Physicians;

                                if (r.ErrorReport == ErrorReportEnum.None)
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "success";
                                }
                                else
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "failed";
                                }
                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServiceAssignPhysicianRespCmd:
                            {
                                WebServiceAssignPhysicianResp r = new WebServiceAssignPhysicianResp();
                                r = r.GetObjectInstance(msg, mhd);
                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                WSRInterface.Instance.WebServiceResponseError = r.Error;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;

                                // Uses the same Success-then-Failed order as the save-patient
                                // case: a nonzero Success gives "success" even if Failed is also
                                // nonzero.
                                if (r.Success != 0)
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "success";
                                }
                                else if (r.Failed != 0)
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "failed";
                                }
                                else
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "other";
                                }

                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServicePatientPhysiciansRespCmd:
                            {
                                WebServicePatientPhysiciansResp r = new WebServicePatientPhysiciansResp();
                                r = r.GetObjectInstance(msg, mhd);
                                WSRInterface.Instance.WebServiceRequestJson = r.JSON;
                                WSRInterface.Instance.WebServiceResponseError = r.error;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;
                                // PatientPhysicians replaces the view model's value in the same
                                // way, before the status is set.
                                DicomPanelViewModel.Instance.PatientPhysicians = r.PatientPhysicians;
                                if (r.ErrorReport == ErrorReportEnum.None)
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "success";
                                }
                                else
                                {
                                    WSRInterface.Instance.WebServiceResponseStatus = "failed";
                                }
                                Utility.WriteRegistry("Done", 1);
                                break;
                            }
                        case CapSureRemoteCmd.WebServiceVerifyRespCmd:
                            {
                                DicomPanelViewModel.Instance.Logger.Debug("Response from Encounter Connect received.");
                                WebServiceVerifyResp r = new WebServiceVerifyResp();
                                r = r.GetObjectInstance(msg, mhd);
                                // Verify results go to their own WSRVerify fields rather than the
                                // general response fields. Only the error number is shared with
                                // the other cases.
                                WSRInterface.Instance.WSRVerifyStatus = r.VerifyStatus;
                                WSRInterface.Instance.WSRVerifyError = r.ErrorMessage;
                                WSRInterface.Instance.WSRVerifyJson = r.JSON;
                                WSRInterface.Instance.WebServiceResponseErrorNum = r.ErrorReport;
                                // The comparison ignores case, so "Success" or "SUCCESS" counts as
                                // success and skips the log. Any other status logs the full JSON.
                                if (r.VerifyStatus.ToLower() != "success")
                                {
                                    DicomPanelViewModel.Instance.Logger.Debug("Verify returned with json= " + r.JSON);
                                }
                                // When the pending request is "Verify" itself, the usual Done
                                // value is written. Otherwise VerifyDone is written and Done is
                                // left untouched.
                                if (WSRInterface.Instance.WebServiceRequest == "Verify")
                                {
                                    Utility.WriteRegistry("Done", 1);
                                }
                                else
                                {
                                    Utility.WriteRegistry("VerifyDone", 1);
                                }
                                break;
                            }
                        //Endpoint Control
                        case CapSureRemoteCmd.IsEndpointRunningRespCmd:
                            {
                                IsEndpointRunningResp resp = new IsEndpointRunningResp();
                                // Endpoint control and all later cases decode with InitfromXml on
                                // the new object instead of with GetObjectInstance.
                                resp.InitfromXml(msg, mhd);
                                ProcessIsEndpointRunningResp(resp);
                                break;
                            }
                        case CapSureRemoteCmd.StartStopEndpointRespCmd:
                            {
                                StartStopEndpointResp resp = new StartStopEndpointResp();
                                resp.InitfromXml(msg, mhd);
                                ProcessStartStopEndpointResp(resp);
                                break;
                            }
                        case CapSureRemoteCmd.ECGStatusRespCmd:
                            {
                                ECGStatusResp resp = new ECGStatusResp();
                                resp.InitfromXml(msg, mhd);
                                string s = resp.GetStatusResult().ToString();
                                // Only a SessionClosed result has an effect; any other status is
                                // ignored. The notification case below and the "ecgmanagerclosing"
                                // action run the same ECGManagerClosingCmd.
                                if (resp.GetStatusResult() == CapSureRemoteCmdResult.SessionClosed)
                                {
                                    DicomPanelViewModel.Instance.ECGManagerClosingCmd.Execute(null);
                                }
                                break;
                            }
                        case CapSureRemoteCmd.ECGStatusNotifCmd:
                            {
                                ECGStatusNotif notif = new ECGStatusNotif();
                                // Unsolicited status notifications are decoded like the response
                                // and also act only on SessionClosed.
                                notif.InitfromXml(msg, mhd);
                                if (notif.GetStatusResult() == CapSureRemoteCmdResult.SessionClosed)
                                {
                                    DicomPanelViewModel.Instance.ECGManagerClosingCmd.Execute(null);
                                }
                                break;
                            }
                        case CapSureRemoteCmd.CreatePatientRespCmd:
                            {
                                CreatePatientResp resp = new CreatePatientResp();
                                resp.InitfromXml(msg, mhd);
                                // ECGPatientAdded is true only for Success; every other result
                                // sets it to false. The result name is logged either way.
                                DicomPanelViewModel.Instance.ECGPatientAdded = (resp.GetStatusResult() == CapSureRemoteCmdResult.Success) ? true : false;
                                DicomPanelViewModel.Instance.Logger.Debug(resp.GetStatusResult().ToString());
                                break;
                            }
                        case CapSureRemoteCmd.SendFileRespCmd:
                            {
                                SendFileResp resp = new SendFileResp();
                                resp.InitfromXml(msg, mhd);
                                // This is the reply to the request sent by SendPDFPath.
                                ProcessSendPDFFileResponse(resp);
                                break;
                            }
                        case CapSureRemoteCmd.EncounterActionReqCmd:
                            {
                                EncounterActionReq req = new EncounterActionReq();
                                req.InitfromXml(msg, mhd);
                                // The five request parameters are read as a flat list of tokens. A
                                // keyword that needs a value takes it from the entry that follows.
                                List<string> param = new List<string>();

                                param.Add(req._param1);
                                param.Add(req._param2);
                                param.Add(req._param3);
                                param.Add(req._param4);
                                param.Add(req._param5);

                                // Each entry is matched ignoring case, and value entries are
                                // visited too but act only if they equal a keyword. Example:
                                // "AddVideoSource", "Cam2", "", "", "" runs AddVideoSourceCommand
                                // with "Cam2" at i=0, and the other four entries match nothing.
                                for (int i = 0; i < param.Count; i++)
                                {
                                    switch (param[i].ToLower())
                                    {
                                        //Video Source commands
                                        case "setmainvideosource":
                                            // The value passed is the next entry in its original
                                            // case, not a lowercased copy.
                                            DicomPanelViewModel.Instance.SetMainVideoSourceCommand.Execute(param[i + 1]);
                                            break;
                                        case "addvideosource":
                                            DicomPanelViewModel.Instance.AddVideoSourceCommand.Execute(param[i + 1]);
                                            break;
                                        case "clearvideosources":
                                            DicomPanelViewModel.Instance.ClearVideoSourcesCommand.Execute(null);
                                            break;

                                        //Workflow Control
                                        case "worklistselection":
                                            DicomPanelViewModel.Instance.WorkflowWorklistSelectionCommand.Execute(null);
                                            break;
                                        case "vitalsigns":
                                            DicomPanelViewModel.Instance.WorkflowVitalSignsCommand.Execute(null);
                                            break;
                                        case "imaging":
                                            DicomPanelViewModel.Instance.WorkflowImagingCommand.Execute(null);
                                            break;
                                        case "ecgmanager":
                                            DicomPanelViewModel.Instance.WorkflowStartECGCommand.Execute(null);
                                            break;
                                        case "discontinueworklist":
                                            DicomPanelViewModel.Instance.WorkflowDiscontinueWorklistCommand.Execute(null);
                                            break;
                                        case "endsession":
                                            {
                                                // End-session runs on a BackgroundWorker, so the
                                                // command executes on a pool thread and this loop
                                                // moves on without waiting for it.
                                                BackgroundWorker worker = new BackgroundWorker();
                                                worker.DoWork += new DoWorkEventHandler(delegate (object o, DoWorkEventArgs args)
                                                {
                                                    DicomPanelViewModel.Instance.WorkflowEndSessionCommand.Execute(null);
                                                });
                                                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(delegate (object o, RunWorkerCompletedEventArgs args)
                                                {
                                                });
                                                worker.RunWorkerAsync();
                                            }
                                            break;
                                        case "sendpdf":
                                            // Builds and sends the session report path. An
                                            // exception while building it is caught by the outer
                                            // catch of ProcessCapSureMsg.
                                            SendPDFPath();
                                            break;
                                        case "ecgmanagerclosing":
                                            DicomPanelViewModel.Instance.ECGManagerClosingCmd.Execute(null);
                                            break;

                                        case "snapimage":
                                            DicomPanelViewModel.Instance.SnapImageCmd.Execute(null);
                                            break;

                                        // Sends back video sources
                                        case "sendvideosources":
                                            DicomPanelViewModel.Instance.SendVideoSourcesCmd.Execute(null);
                                            break;
                                    }
                                    // The pause follows every entry, matched or not, so a request
                                    // with five entries blocks this handler for about 2.5 seconds
                                    // (5 × 500 ms).
                                    System.Threading.Thread.Sleep(500);
                                }
                                break;
                            }

                        // Each session action maps to one image command and logs it first. Actions
                        // with no case here are ignored.
                        case CapSureRemoteCmd.CVLC2SessionCtrlReqCmd:
                            CVLC2SessionCtrlReq req_sess = new CVLC2SessionCtrlReq();
                            req_sess.InitfromXml(msg, mhd);
                            switch (req_sess._sessionAction)
                            {
                                case C2SessionActionEnum.MoveLeft:
                                    DicomPanelViewModel.Instance.Logger.Debug("CVL Session Command : Move Left received");
                                    DicomPanelViewModel.Instance.SelectPreviousImageCommand.Execute(null);
                                break;

                                case C2SessionActionEnum.MoveRight:
                                    DicomPanelViewModel.Instance.Logger.Debug("CVL Session Command : Move Right received");
                                    DicomPanelViewModel.Instance.SelectNextImageCommand.Execute(null);
                                    break;

                                case C2SessionActionEnum.ViewImg:
                                    DicomPanelViewModel.Instance.Logger.Debug("CVL Session Command : View Image received");
                                    DicomPanelViewModel.Instance.ViewImageCommand.Execute(null);
                                    break;

                                case C2SessionActionEnum.DeleteImg:
                                    DicomPanelViewModel.Instance.Logger.Debug("CVL Session Command : Delete Image received");
                                    DicomPanelViewModel.Instance.DeleteImageCommand.Execute(null);
                                    break;
                            }
                            break;
                        case CapSureRemoteCmd.SetPrimaryCameraReqCmd:
                            SetPrimaryCameraReq req_layout = new SetPrimaryCameraReq();
                            req_layout.InitfromXml(msg, mhd);
                            // The camera name goes to ChangeMainVideoSourceCommand, a different
                            // command from the SetMainVideoSourceCommand used by the
                            // "setmainvideosource" action.
                            DicomPanelViewModel.Instance.ChangeMainVideoSourceCommand.Execute(req_layout._cameraName);
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the command id or the stack trace.
                DicomPanelViewModel.Instance.Logger.Error("Exception in processing message. " + ex.Message);
            }
        }

        #region SettingsRequest

        /// <summary>
        /// Every sender passes PatientConnect as the first endpoint to Init. This one addresses
        /// ECGManager, and its reply arrives as ECGStatusRespCmd, where only SessionClosed has an
        /// effect.
        /// </summary>
        public void SendECGStatusReq()
        {
            ECGStatusReq req = new ECGStatusReq();
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.ECGManager);
            byte[] bytes = req.GetXml();
            base.SendToRemote(bytes);
        }

        public void SendSetCamerasReq()
        {                  
            EncounterActionReq req = new EncounterActionReq();
            // Sends an EncounterActionReq from PatientConnect to PatientConnect whose parameters
            // include "SnapImage". That string matches the "snapimage" keyword ignoring case, if
            // it comes back through the EncounterActionReqCmd case.
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.PatientConnect, "z", "SnapImage", "", "", "", "");
            byte[] bytes = req.GetXml();
            base.SendToRemote(bytes);
        }
        #endregion SettingsRequest

        #region EndpointControl

        private void ProcessIsEndpointRunningResp(IsEndpointRunningResp resp)
        {
        }

        private void ProcessStartStopEndpointResp(StartStopEndpointResp resp)
        {
        }

        public void SendIsEndpointRunningReq(ApplicationEndpoint ep)
        {
            IsEndpointRunningReq req = new IsEndpointRunningReq();
            // The request is addressed to the Shutdown endpoint, with ep passed as a further
            // argument after the two fixed endpoints.
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.Shutdown, ep);
            byte[] bytes = req.GetXml();
            base.SendToRemote(bytes);
        }
        public void SendStartStopEndpointReq(ApplicationEndpoint ep, EndpointStartStopAction action)
        {
            StartStopEndpointReq req = new StartStopEndpointReq();

            DicomPanelViewModel.Instance.Logger.Debug("Attempting to start: " + ep.ToString());
            // Routed the same way as SendIsEndpointRunningReq, with the action and an empty
            // trailing string added. The log says "start" whatever the action is.
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.Shutdown, ep, action, "");
            byte[] bytes = req.GetXml();
            base.SendToRemote(bytes);
        }
        public void SendEPShutdownReq(ApplicationEndpoint ep)
        {
            EPShutdownReq req = new EPShutdownReq();
            // Here ep fills both the second endpoint position and the third argument, so the
            // request is addressed to the endpoint it names.
            req.Init(ApplicationEndpoint.PatientConnect, ep, ep);
            byte[] bytes = req.GetXml();
            base.SendToRemote(bytes);
        }

        #endregion EndpointControl

        #region ECGManager
        public void SendCreatePatientReq(string name, string number, string gender, string birthdate, string loggedInUserName, string referringPhys)
        {
            CreatePatientReq req = new CreatePatientReq();
            DicomPanelViewModel.Instance.Logger.Debug("Attempting to send Creaste Patient Request to ECG Manager ");
            // All six strings are passed through unchanged with no format check here. The reply
            // arrives as CreatePatientRespCmd and sets ECGPatientAdded.
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.ECGManager, name, number, gender, birthdate, loggedInUserName, referringPhys);
            byte[] bytes = req.GetXml();
            base.SendToRemote(bytes);
        }
        private void SendPDFPath()
        {
            // The path joins RootStoreFolder, the active session's FolderName and a fixed file
            // name with backslashes. A root of "D:\Store" and a folder of "S12" give
            // "D:\Store\S12\Session Report Shared.pdf".
            string path = DicomPanelViewModel.Instance.RootStoreFolder + @"\" + DicomPanelViewModel.Instance.SessionManager.ActiveSession.FolderName + "" + @"\" + "Session Report Shared.pdf";
            DicomPanelViewModel.Instance.Logger.Debug("Sending PDF Report with path: " + path);

            SendFileReq req = new SendFileReq();
            // Addressed to the Shutdown endpoint, like the endpoint-control requests. The reply is
            // handled by ProcessSendPDFFileResponse.
            req.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.Shutdown, path);
            byte[] bytes = req.GetXml();
            base.SendToRemote(bytes);
            DicomPanelViewModel.Instance.Logger.Debug("PDF Report request sent eNcounterConnection_Local.");
        }

        private void ProcessSendPDFFileResponse(SendFileResp resp)
        { 
            // A null response or a Success result produces nothing. Every other result is logged
            // as an error with its name.
            if (resp != null)
            {
                if (resp.GetStatusResult() != CapSureRemoteCmdResult.Success)
                {
                    DicomPanelViewModel.Instance.Logger.Error("PDF Report send failed. " + resp.GetStatusResult().ToString());
                }
            }

        }

        #endregion ECGManager

        public void SendWorkflow(string workflow)
        {
        }

        public void SendEndSessionEnable()
        {
        }

        public void SendVideoSources(string sources)
        {
        }

        public void SendCurrentCapSureMode(string mode)
        {
        }

        public void SendNextStep(string nextStep)
        {
        }

        public void SendShowWorkflowButton()
        {
        }

        public void SendWorkflowWindowExpanded()
        {
        }

        #region CVL SharedData
        public void SendC2CVLStates(C2StatesEnum state, string mainCam, List<string> pipCams, List<string> availCams, string patientName)
        {
            CVLDataNotif notif = new CVLDataNotif();
            notif.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.CapSureVL, state, mainCam, pipCams, availCams, patientName); 
            byte[] bytes = notif.GetXml();
        }

        public void SendCVLVitalsValues(bool bpEnabled, bool bpManual, int systolic, int diastolic, bool tempEnabled, bool tempManual, decimal temp, bool isCelcius, bool pulseEnabled, bool pulseManual, int pulse, bool spO2Enabled, bool spO2Manual, int spO2)
        {
            CVLVitalsNotif notif = new CVLVitalsNotif();
            notif.Init(ApplicationEndpoint.PatientConnect, ApplicationEndpoint.CapSureVL, bpEnabled, bpManual, systolic, diastolic, tempEnabled, tempManual, temp, isCelcius, pulseEnabled, pulseManual, pulse, spO2Enabled, spO2Manual, spO2);
            byte[] bytes = notif.GetXml();
        }
        #endregion                
    }
}
