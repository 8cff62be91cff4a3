/*
 * Selects one camera-control back end by mode, loads its settings from a config file, and acts on
 * messages from the remote connection. The constructor fills a controller array indexed by mode
 * and registers the message handler. It then reads or creates the config and creates the active
 * controller. EC_MessageHandler dispatches incoming commands: Pelco requests, mode changes that
 * destroy one controller and create the next, and mode queries answered with the available COM
 * ports. AlwaysConnectedToEncounterConnection loops forever, so it blocks whichever thread calls
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalsaNex;
using ObleBex;
using CapSure2.Core;

using System.Threading;

namespace CameraControlManager
{
	internal class CameraControlManager
	{	

		//----------------------------------------------------------------
		//  PRIVATE DATA MEMBERS
		//----------------------------------------------------------------
		private EC_Connection 		_EC_Connection;

		/// <summary>
		/// Index of the active entry in controller; set from the config at startup and replaced by
		/// SetCameraControlModeReqCmd.
		/// </summary>
		private CameraControlMode 	_mode;

		/// <summary>
		/// Indexed by (int)CameraControlMode; any slot the constructor leaves unfilled stays null,
		/// and HasController then reports no controller for that mode.
		/// </summary>
		private ICameraControl[] controller;

		//	config file info
		private ConfigData configData;
		/// <summary>
		/// Set in PopulateValuesFromConfigFile; SaveToConfigFile and SaveCOMPort write through it,
		/// so the constructor must run that method first.
		/// </summary>
		private ConfigManager configManager;
		

		//	Don't log these messages here
		private CapSureRemoteCmd[] MessageBlackList = new CapSureRemoteCmd[]{
			CapSureRemoteCmd.EncounterConnectEstablish,
			CapSureRemoteCmd.EncounterConnectHeartbeat,
			CapSureRemoteCmd.EncounterConnectAck
		};


		public CameraControlManager ()
		{
			// Sized by TotalNumber so every mode value below it has a slot.
			controller = new ICameraControl[(int)CameraControlMode.TotalNumber];
			controller [(int)CameraControlMode.Pelco] = new PelcoCameraControl ();
			controller [(int)CameraControlMode.Cisco] = new CiscoSSHCameraControl ();
			controller [(int)CameraControlMode.Polycom] = new PolycomCameraControl ();

			_EC_Connection = new EC_Connection ();
			_EC_Connection.SetMessageHandler (EC_MessageHandler);

			// Runs after the array is filled, because it calls Create on the controller for the
			// configured mode.
			PopulateValuesFromConfigFile ();
		}

		/// <summary>
		/// Retries the connection every 1000 ms and never returns.
		/// </summary>
		public void AlwaysConnectedToEncounterConnection ()
		{
			while (true) {
				_EC_Connection.ConnectToEncounterConnection ();

				Thread.Sleep (1000);
			}
		}



		//----------------------------------------------------------------
		//		PRIVATE METHODS
		//----------------------------------------------------------------
		private bool HasController()
		{
			// The length test keeps a mode at or beyond TotalNumber from indexing past the array;
			// the null test covers modes with no back end.
			return ((int)_mode < controller.Length) && (controller[(int)_mode] != null);
		}


		//----------------------------------------------------------------
		//		CONFIG FILE
		//----------------------------------------------------------------
		private void PopulateValuesFromConfigFile()
		{			
			configData = new ConfigData ();

			LogWrapper.Instance.Log (RenviVex.LogMsgSource.Internal, "PopulateValuesFromConfigFile()");

			configManager = new ConfigManager ("CameraControlManager");

			// A missing file is first written with the default ConfigData values.
			if (configManager.DoesConfigFileExist () == false) 
			{
				LogWrapper.Instance.Log (RenviVex.LogMsgSource.Internal, "PopulateValuesFromConfigFile()- config file does not exist. Creating config file.");

				configManager.WriteConfigFile (configData);
			}

			// Checked again so a failed write is detected rather than read.
			if (configManager.DoesConfigFileExist () == true) 
			{
				LogWrapper.Instance.Log (RenviVex.LogMsgSource.Internal, "PopulateValuesFromConfigFile()- populating data from config file.");
				configData = configManager.ReadConfigFile ();
			} 
			else
			{
				// The defaults created above stay in configData.
				LogWrapper.Instance.Log (RenviVex.LogMsgSource.Error, "PopulateValuesFromConfigFile()- config file was not created.");
			}


			// initialize local data members			
			_mode = configData.Mode;

			if (HasController ()) {
				controller [(int)_mode].Create (configData);
			}


		}

		/// <summary>
		/// Replaces configData entirely with the request fields; a null request leaves both the
		/// file and configData unchanged.
		/// </summary>
		private void SaveToConfigFile(SetCameraControlModeReq req)
		{
			
			if (req != null) 
			{
				configData = new ConfigData ();

				configData.Mode = req._mode;
				configData.Protocol = req._protocol;
				configData.CameraName = req._cameraName;
				configData.IP = req._ipAddress;
				configData.Port = req._port;
				configData.Username = req._username;
				configData.Password = req._password;
				configData.COMPort = req._comPort;

				configManager.WriteConfigFile (configData);
			}
		}

		/// <summary>
		/// Changes only the COM port and keeps the other saved fields.
		/// </summary>
		private void SaveCOMPort(string comport)
		{
			configData.COMPort = comport;
			configManager.WriteConfigFile (configData);
		}
			

		//----------------------------------------------------------------
		//  MESSAGE HANDLERS
		//----------------------------------------------------------------
		private void EC_MessageHandler (ref byte[] msg, ref MessageHeaderData mhd)
		{			
			
			// Connection setup and heartbeat traffic is skipped to keep the log readable.
			if (!MessageBlackList.Contains(mhd.CommandId))
				LogWrapper.Instance.Log (RenviVex.LogMsgSource.Control, "EC_MessageHandler():" + mhd.CommandId);

			try
			{
				switch (mhd.CommandId)
				{						
					case CapSureRemoteCmd.PelcoReqCmd:
					{						
						// In Pelco mode the raw message goes to the serial controller; in other
						// modes the request is translated into generic pan, tilt and zoom calls by
						// ProcessPelcoReq.
						if (_mode == CameraControlMode.Pelco)
						{
							if (HasController())							
							{
								PelcoReq pelcoReq = new PelcoReq ();							
								pelcoReq.InitfromXml (msg, mhd);						

								// Cast implementer of ICameraControl to PelcoCameraControl in order to invoke RouteMessage.
								// RouteMessage will encapsulate the message and send it to the COM port.
								PelcoCameraControl pcc = controller[(int)_mode] as PelcoCameraControl;
								pcc.RouteMessage (msg);
							
								// The new COM port is applied now and also saved so it survives a
								// restart.
								if (pelcoReq.PelcoCommand == PelcoCommandEnm.SetPelcoCOMPort_0xD)
								{
									pcc.SetCOMPort (pelcoReq.COMPort);

									SaveCOMPort (pelcoReq.COMPort);
								}		
							
							}															
						}
						else
						{
							PelcoReq pelcoReq = new PelcoReq ();							
							pelcoReq.InitfromXml (msg, mhd);	

							ProcessPelcoReq (pelcoReq);
						}
		

					}
					break;
					
					case CapSureRemoteCmd.SetCameraControlModeReqCmd:
					{
						SetCameraControlModeReq scm = new SetCameraControlModeReq();
						scm.InitfromXml(msg, mhd);

						LogWrapper.Instance.Log (RenviVex.LogMsgSource.Control, "SETMODE: " + scm._mode);



						// Destroy must run before _mode is overwritten, because it targets the
						// controller of the old mode.
						if (HasController()) {							
							controller[(int)_mode].Destroy();
						}

						_mode = scm._mode;

						// Saved before Create, so the file records the new mode even if Create
						// throws and the catch below logs it.
						SaveToConfigFile (scm);

						if (HasController()) {

							controller[(int)_mode].Create (scm);
						}


					}
					break;


					case CapSureRemoteCmd.GetCameraControlModeReqCmd:
					{
						if (HasController())
						{
							// Endpoints are swapped so the reply goes back to whoever sent the
							// request.
							GetCameraControlModeResp gcmr = controller[(int)_mode].GenerateGetModeMessage(mhd.DestinationEndpoint, mhd.SourceEndpoint);

							//Get list of available com ports because only this module has registry access in order to get com port names.
							gcmr._comPortCol = GetComPortsfromRegistry();

							byte[] data = gcmr.GetXml();

							_EC_Connection.SendToRemote(data);
						}
					}
					break;					
				}
			}
			catch(Exception ex)
			{
				// Every exception is logged and swallowed, so a bad message never propagates into
				// the connection that invoked the handler.
				LogWrapper.Instance.Log (RenviVex.LogMsgSource.Error, "EC_MessageHandler() threw exception: " + ex.Message + ";" + ex.StackTrace);
			}
		}

		/// <summary>
		/// Maps Pelco commands onto the generic controller interface; commands with no case are
		/// ignored.
		/// </summary>
		private void ProcessPelcoReq(PelcoReq req)
		{
			if (HasController ()) {

				switch (req.PelcoCommand)
				{
					case PelcoCommandEnm.MoveUp:
						controller[(int)_mode].TiltUp();
						break;

					case PelcoCommandEnm.MoveDown:
						controller[(int)_mode].TiltDown();
						break;

					case PelcoCommandEnm.MoveLeft:
						controller[(int)_mode].PanLeft();
					break;

					case PelcoCommandEnm.MoveRight:
						controller[(int)_mode].PanRight();
						break;

					case PelcoCommandEnm.ZoomIn:
						controller[(int)_mode].ZoomIn();
						break;

					case PelcoCommandEnm.ZoomOut:
						controller[(int)_mode].ZoomOut();
						break;

					case PelcoCommandEnm.Stop:
						controller[(int)_mode].Stop();
						break;

					case PelcoCommandEnm.Connect:
					// These two commands are handled only in the Pelco branch of
					// EC_MessageHandler.
					case PelcoCommandEnm.SetPelcoCOMPort_0xD:
						//NO ACTION BECAUSE ONLY USED IN PELCO MODE.						
					break;

					case PelcoCommandEnm.ToggleScreenShare:
						controller[(int)_mode].ToggleScreenShare ();
						break;
				}
			
			}
		}

		/// <summary>
		/// Returns an empty list if any registry key fails to open or holds no values.
		/// </summary>
		private List<string> GetComPortsfromRegistry()
		{
			//	This looks for available COM ports that are stored in the registry key:   HKEY_LOCAL_MACHINE/Hardware/DeviceMap/SERIALCOMM
			//	The number of items under the key varies so GetValueNames is used to get all of the names.
		
			List<string> comPortCol = new List<string>();

			QuickRegistry key = new QuickRegistry();
			bool OpenOK = false;
			// Each nested open runs only if the previous one succeeded; OpenOK becomes true only
			// when all three opens succeed.
			if (key.OpenKey("HKEY_LOCAL_MACHINE", "Hardware", false))   // Open this key read/only
				if (key.OpenKeyFromCurrentKey("DEVICEMAP", false)) //  Open the subkey read/only
					if (key.OpenKeyFromCurrentKey("SERIALCOMM", false)) //  Open the subkey read/only
						OpenOK = true;
	 
			if (OpenOK)
			{
				string[] valueNames = key.GetValueNames();
				if (valueNames != null && valueNames.Length> 0)
				{
					for (int i = 0; i < valueNames.Length; i++)
					{
						string portName = "";
						try
						{
							portName = (string)key.GetValue(valueNames[i]);         // have to cast what comes back as string so it can handle nulls without creating a hidden exception
							if (!String.IsNullOrEmpty(portName))
							{
								comPortCol.Add(portName);
							}
						}
						catch(Exception ex)
						{
							// A failing value is logged and skipped, so the remaining ports are
							// still collected.
							portName = "";
							LogWrapper.Instance.Log (RenviVex.LogMsgSource.Error, "Pelco - GetComPortsfromRegistry() - Exception getting com port as string: " + ex.Message);
						}
					}
				}
			}

			// Sorted by string comparison, so "COM10" comes before "COM2" because '1' sorts before
			// '2'.
			comPortCol.Sort();

			return comPortCol;



		}


	}
}
