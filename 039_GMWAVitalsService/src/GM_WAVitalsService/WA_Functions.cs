/*
 * Wraps the MelreFen vitals-device SDK in one lazily created shared object that connects to the
 * SDK, tracks device arrival and removal through SDK events, and copies device readings into
 * caller-supplied data objects. Callers first call ConnectToSDK, which creates the connectivity
 * object, hooks the device events and connects. The arrival handler then stores the device's data
 * object and signals the event that WaitForDeviceArrival waits on. MakeWADeviceRequest and
 * GetDeviceTemperature read from that stored device object, so they return data only after an
 * arrival has been seen. Each reader asks the SDK component to refresh with Request before copying
 * its properties, and SDK exceptions become GM_WAStatusResult values or an error string instead of
 * escaping.
 */
using System;
using System.Reflection;
using GM_WAMessage;
using RenviVex;

namespace GM_WAVitalsService
{
    class WA_Functions
    {
        /// <summary>
        /// The one shared instance, built by the Instance getter on first access; the private
        /// constructor keeps other code from making a second one.
        /// </summary>
        private static WA_Functions instance;
        /// <summary>
        /// Stays null until the first ConnectToSDK call; IsConnectedToSDK, Disconnect and
        /// WaitForDeviceArrival treat null as not connected.
        /// </summary>
        private MelreFen.WAConnectivityATL m_oConnectivity;
        private MelreFen.WADevices m_oDevices;
        /// <summary>
        /// Both handler delegates are held in fields, so the exact instances attached to the SDK
        /// events stay referenced for as long as this object lives.
        /// </summary>
        private MelreFen._IDevicesEvents_DeviceArrivalEventHandler m_oArrival;
        private MelreFen._IDevicesEvents_DeviceRemovalEventHandler m_oRemoval;
        /// <summary>
        /// Written only by the arrival handler, and read by MakeWADeviceRequest and
        /// GetDeviceTemperature; while it is null those two report that no device is available.
        /// </summary>
        private MelreFen.WADeviceData m_oDeviceData;
        /// <summary>
        /// Follows only the arrival and removal events; whether the SDK itself is connected is a
        /// separate state read through IsConnectedToSDK.
        /// </summary>
        private bool m_bDeviceConnected;

        /// <summary>
        /// A manual-reset event starts unsignalled. Nothing in this class resets it, so once the
        /// first arrival has signalled it, every later WaitForDeviceArrival returns true at once.
        /// </summary>
        private System.Threading.ManualResetEvent deviceArrivalEvent = new System.Threading.ManualResetEvent(false);

        private WA_Functions()
        {
            m_oConnectivity = null;
            m_oDevices = null;
            m_bDeviceConnected = false;
        }
        
        /// <summary>
        /// Creates the object on the first read and returns that same object on every later read.
        /// </summary>
        public static WA_Functions Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WA_Functions();
                }
                return instance;
            }
        }

        /// <summary>
        /// Keeps the arriving device's data object for later requests, wakes any caller blocked in
        /// WaitForDeviceArrival, then marks the device as connected.
        /// </summary>
        public void m_oDevices_DeviceArrival(String bszDeviceID, MelreFen.WADeviceData pDevice)
        {
            m_oDeviceData = pDevice;
            deviceArrivalEvent.Set();
            m_bDeviceConnected = true;
        }

        /// <summary>
        /// Only the flag is cleared, and m_oDeviceData keeps the last arrived device. Requests
        /// after a removal therefore still go to that object, and IsDeviceConnected is what
        /// reflects the removal.
        /// </summary>
        public void m_oDevices_DeviceRemoval(String bszDeviceID)
        {
            m_bDeviceConnected = false;
        }

        /// <summary>
        /// Creates the SDK connectivity object on first use and hooks its device events, then connects
        /// with the given SDK configuration file. Any failure gives FailToConnectToSDK.
        /// </summary>
        public GM_WAStatusResult ConnectToSDK(string cfgFile, ref bool isConnected)
        {
            GM_WAStatusResult result = GM_WAStatusResult.FailToConnectToSDK;
            try
            {
                // The SDK object is created and the events are hooked only on the first call;
                // later calls reuse both, so each handler is attached once.
                if (m_oConnectivity == null)
                {
                    m_oConnectivity = CreateConnectivity();
                    m_oDevices = m_oConnectivity.GetDevices();
                    m_oArrival = new MelreFen._IDevicesEvents_DeviceArrivalEventHandler(m_oDevices_DeviceArrival);
                    m_oRemoval = new MelreFen._IDevicesEvents_DeviceRemovalEventHandler(m_oDevices_DeviceRemoval);
                    m_oDevices.DeviceArrival += m_oArrival;
                    m_oDevices.DeviceRemoval += m_oRemoval;
                }
                // Connect is skipped when the SDK already reports a connection, so calling
                // ConnectToSDK repeatedly does no harm.
                if (!m_oConnectivity.IsConnected())
                {
                    m_oConnectivity.Connect(cfgFile);
                }
                // The outcome is read back from the SDK instead of being assumed after Connect,
                // and only a true answer turns the result into Success.
                isConnected = m_oConnectivity.IsConnected();
                if (isConnected)
                {
                    result = GM_WAStatusResult.Success;
                }
            }
            catch (Exception e)
            {
                // On any exception the out flag is forced to false and the result stays
                // FailToConnectToSDK. Only the message is logged.
                isConnected = false;
                Logger.Instance.log(LogMsgSource.CI_LOG_ERROR, "ConnectToSDK() - exception: " + e.Message);
            }
            return result;
        }

        /// <summary>
        /// The SDK's COM class, or the managed type named by the "WAConnectivityType" app setting
        /// (the SDK stand-in where the SDK is not installed).
        /// </summary>
        private static MelreFen.WAConnectivityATL CreateConnectivity()
        {
            string typeName = System.Configuration.ConfigurationManager.AppSettings["WAConnectivityType"];
            if (String.IsNullOrEmpty(typeName))
            {
                return new MelreFen.WAConnectivityATL();
            }
            // With throwOnError set to true, a type name that does not resolve throws here. A type
            // that is not a WAConnectivityATL throws at the cast. ConnectToSDK catches both and
            // reports FailToConnectToSDK.
            return (MelreFen.WAConnectivityATL)Activator.CreateInstance(Type.GetType(typeName, true));
        }

        public Boolean IsConnectedToSDK()
        {
            Boolean result = false;
           
            // Stays false until ConnectToSDK has created the connectivity object; after that the
            // SDK's own answer is returned.
            if (m_oConnectivity != null)
            {
                result = m_oConnectivity.IsConnected();
            }
            return result;
        }

        public Boolean Disconnect()
        {
            Boolean result = false;

            // With no connectivity object the method returns false, so a caller cannot tell "never
            // connected" apart from a failed disconnect.
            if (m_oConnectivity != null)
            {
                if (m_oConnectivity.IsConnected()) 
                { 
                    m_oConnectivity.Disconnect();
                }
                // Success is judged by asking the SDK again after Disconnect, not by the call
                // returning. A connection that was already down also gives true.
                if (m_oConnectivity.IsConnected()) 
                { 
                    result = false; 
                } 
                else 
                { 
                    result = true; 
                }
            }
            
            return result;
        }

        public Boolean WaitForDeviceArrival()
        {
            // Returns false at once without an SDK connection, since no arrival event can come
            // without one.
            if ((m_oConnectivity == null) || ( m_oConnectivity.IsConnected() == false ) )
            {
                return false;
            }

            // Waits at most 2000 ms. WaitOne gives true if an arrival has signalled the event,
            // before or during the wait, and false on timeout.
            return deviceArrivalEvent.WaitOne(2*1000);
        }

        /// <summary>
        /// Each Get* reader follows the same pattern: take a component from the device data by SDK
        /// object ID, cast it to its interface, refresh it with Request, then copy its properties.
        /// A failed cast or SDK call throws to MakeWADeviceRequest.
        /// </summary>
        private void GetLocationData(MelreFen.WADeviceData deviceData, ref LocationData locData)
        {
            MelreFen.WAComponents waComps = deviceData.GetComponents();
            MelreFen.ILocation ourLocation = (MelreFen.ILocation)waComps.Item(MelreFen.WASDKObjectID.WA_LocationID);
            // Request refreshes the component from the device, so id is read after the update and
            // not from stale state.
            ourLocation.Request(null);
            locData.Location = ourLocation.id;
       }
        private void GetFirmwareData(MelreFen.WADeviceData deviceData, ref FirmwareData firmwareData)
        {
            MelreFen.WAModules waModules = deviceData.GetModules();
            MelreFen.WAModuleData waModuleData = waModules.Item(MelreFen.WASDKObjectID.WA_ModuleDataID);
            MelreFen.ISDKParams sdkParams = waModuleData.GetParams(MelreFen.WASDKParamSetID.WA_ModuleIndexerParamsID);            
            // The parameter set picks the firmware module, and the next Request is sent with it,
            // so Description and Version describe the firmware module.
            sdkParams.Set(MelreFen.WASDKParamID.DeviceCommandSpeciesParam, MelreFen.ModuleSpecies.DEVICE_FIRMWARE);
            
            waModuleData.Request(sdkParams);
            firmwareData.Description = waModuleData.Description;
            firmwareData.Version = waModuleData.Version;            
        }
        
        private void GetTemperatureData(MelreFen.WADeviceData deviceData, ref TemperatureData tempData)
        {
            MelreFen.WADatum waData = deviceData.GetDatum();
            MelreFen.WATempData tempDat = (MelreFen.WATempData)waData.Item(MelreFen.WASDKObjectID.WA_TempDataID);
            tempDat.Request(null);

            tempData.ExtStatus = tempDat.ExtStatus;
            tempData.Method = tempDat.Method;
            tempData.Mode = tempDat.Mode;            
            tempData.Source = tempDat.Source;
            tempData.Status = tempDat.Status;
            tempData.STime = tempDat.STime;
            tempData.Temperature = tempDat.TEMPERATURE;

            // Missing.Value is the usual way to leave out an optional COM argument, so
            // GetErrorData runs with its default.
            System.Object missingValue = System.Reflection.Missing.Value;
            MelreFen.WAErrorData errorData = tempDat.GetErrorData(missingValue);
            tempData.Description = errorData.Description;            
            tempData.ErrClassID = errorData.ErrClassID;
            tempData.ErrorCode = errorData.ErrorCode;
            tempData.ErrorText = errorData.ErrorText;
        }

        /// <summary>
        /// Besides the reading, this also reads the SpO2 configuration and the component's error
        /// data into the same object.
        /// </summary>
        private void GetSpO2Data(MelreFen.WADeviceData deviceData, ref SpO2Data spO2Data)
        {
            MelreFen.WADatum waData = deviceData.GetDatum();            
            MelreFen.ISpO2Data spo2Dat = (MelreFen.ISpO2Data)waData.Item(MelreFen.WASDKObjectID.WA_SpO2DataID);
            spo2Dat.Request(null);
            spO2Data.ExtStatus = spo2Dat.ExtStatus;
            spO2Data.Method = spo2Dat.Method;
            spO2Data.Mode = spo2Dat.Mode;
            spO2Data.Source = spo2Dat.Source;
            spO2Data.Status = spo2Dat.Status;
            spO2Data.STime = spo2Dat.STime;
            spO2Data.HR = spo2Dat.HR;
            spO2Data.Sat = spo2Dat.Sat;
            // The configuration object comes from Properties() and is refreshed with Read before
            // Enabled and InstalledModule are copied.
            MelreFen.ISpO2Config spO2Config = (MelreFen.ISpO2Config)spo2Dat.Properties();
            spO2Config.Read(null);
            spO2Data.Enabled = spO2Config.Enabled;
            spO2Data.InstalledModule = spO2Config.InstalledModule;

            System.Object missingValue = System.Reflection.Missing.Value;
            MelreFen.WAErrorData errorData = spo2Dat.GetErrorData(missingValue);
            spO2Data.Description = errorData.Description;
            spO2Data.ErrClassID = errorData.ErrClassID;
            spO2Data.ErrorCode = errorData.ErrorCode;
            spO2Data.ErrorText = errorData.ErrorText;
            return;

        }
        private void GetBloodPressureData(MelreFen.WADeviceData deviceData, ref BloodPressureData bpData)
        {
            MelreFen.WADatum waData = deviceData.GetDatum();
            MelreFen.INIBPData nibpData = (MelreFen.INIBPData)waData.Item(MelreFen.WASDKObjectID.WA_NIBPDataID);
            nibpData.Request(null);
            bpData.Diastolic = nibpData.Diastolic;
            bpData.ExtStatus = nibpData.ExtStatus;
            bpData.HR = nibpData.HR;
            bpData.MAP = nibpData.MAP;
            bpData.Method = nibpData.Method;
            bpData.Mode = nibpData.Mode;
            bpData.Source = nibpData.Source;
            bpData.Status = nibpData.Status;
            bpData.STime = nibpData.STime;
            bpData.Systolic = nibpData.Systolic;
            // The display settings come from the configuration object, which is refreshed with
            // Read first, in the same way as the SpO2 configuration.
            MelreFen.INIBPConfig nibpConfig = (MelreFen.INIBPConfig)nibpData.Properties();
            nibpConfig.Read(null);
            bpData.DisplayUnits = nibpConfig.DisplayUnits;
            bpData.MAPDisplay = nibpConfig.MAPDisplay;

            System.Object missingValue = System.Reflection.Missing.Value;
            MelreFen.WAErrorData errorData = nibpData.GetErrorData(missingValue);
            bpData.Description = errorData.Description;
            bpData.ErrClassID = errorData.ErrClassID;
            bpData.ErrorCode = errorData.ErrorCode;
            bpData.ErrorText = errorData.ErrorText;
            return;
        }
        /// <summary>
        /// Unlike temperature, SpO2 and blood pressure, the height and weight readers copy no error
        /// data, only the reading and its configuration.
        /// </summary>
        private void GetHeightData(MelreFen.WADeviceData deviceData, ref HeightData hData)
        {
            MelreFen.WADatum waData = deviceData.GetDatum();
            MelreFen.IHeightData heightData = (MelreFen.IHeightData)waData.Item(MelreFen.WASDKObjectID.WA_HeightDataID);
            heightData.Request(null);
            hData.ExtStatus = heightData.ExtStatus;
            hData.HEIGHT = heightData.HEIGHT;
            hData.Method = heightData.Method;
            hData.Mode = heightData.Mode;
            hData.Source = heightData.Source;
            hData.Status = heightData.Status;
            hData.STime = heightData.STime;
            MelreFen.IHeightConfig hConfig = (MelreFen.IHeightConfig)heightData.Properties();
            hConfig.Read(null);
            hData.DisplayUnits = hConfig.DisplayUnits;
            hData.Enabled = hConfig.Enabled;
            hData.HeightDefault = hConfig.HeightDefault;
            hData.ManualHeight = hConfig.ManualHeight;
            return;
        }
        private void GetWeightData(MelreFen.WADeviceData deviceData, ref WeightData wData)
        {
            MelreFen.WADatum waData = deviceData.GetDatum();
            MelreFen.IWeightData weightData = (MelreFen.IWeightData)waData.Item(MelreFen.WASDKObjectID.WA_WeightDataID);
            weightData.Request(null);
            wData.WEIGHT = weightData.WEIGHT;
            wData.Stabilization = weightData.Stabilization;
            wData.Status = weightData.Status;
            wData.STime = weightData.STime;
            wData.ExtStatus = weightData.ExtStatus;
            wData.Method = weightData.Method;
            wData.Mode = weightData.Mode;
            wData.Source = weightData.Source;
            MelreFen.IWeightConfig wConfig = (MelreFen.IWeightConfig)weightData.Properties();
            wConfig.Read(null);
            wData.DisplayUnits = wConfig.DisplayUnits;
            wData.Enabled = wConfig.Enabled;
            wData.WeightDefault = wConfig.WeightDefault;
            wData.ManualWeight = wConfig.ManualWeight;
            return;
        }
        
        /// <summary>
        /// Clinician and patient come from ActiveClinician and ActivePatient on the device data,
        /// not from GetDatum, and only their identifier and status fields are copied.
        /// </summary>
        private void GetClinicianData(MelreFen.WADeviceData deviceData, ref ClinicianData cData)
        {
            MelreFen.IClinicianData cDat = deviceData.ActiveClinician();
            cDat.Request(null);
            cData.ExtStatus = cDat.ExtStatus;
            cData.Identifier = cDat.Identifier;
            cData.Method = cDat.Method;
            cData.Mode = cDat.Mode;
            cData.Source = cDat.Source;
            cData.Status = cDat.Status;
            cData.STime = cDat.STime;
            return;
        }
        
        private void GetPatientData(MelreFen.WADeviceData deviceData, ref PatientData pData)
        {
            MelreFen.IPatientData pDat = deviceData.ActivePatient();
            pDat.Request(null);
            pData.ExtStatus = pDat.ExtStatus;
            pData.Identifier = pDat.Identifier;
            pData.Method = pDat.Method;
            pData.Mode = pDat.Mode;
            pData.Source = pDat.Source;
            pData.Status = pDat.Status;
            pData.STime = pDat.STime;
            return;
        }
        
        /// <summary>
        /// Fills obj with the data named by cmd. obj must be of the type that matches the command,
        /// or the cast throws and the result is Fail.
        /// </summary>
        public GM_WAStatusResult MakeWADeviceRequest(GM_WA_Command cmd, ref Object obj)
        {
            GM_WAStatusResult result = GM_WAStatusResult.Fail;
            // Without an arrival there is no device object to ask, so this gives
            // FailNoDeviceConnectedToPC before any SDK call.
            if (m_oDeviceData == null)
            {
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;
            }

            Boolean isUnknownState = false;
            // The field is copied into a local, so the whole request uses one device object even
            // if an arrival replaces the field during the call.
            MelreFen.WADeviceData waDeviceData = m_oDeviceData;
            try
            {
                isUnknownState = false;
                DeviceData deviceData;
                FirmwareData firmwareData;
                LocationData locData;
                TemperatureData tData;
                SpO2Data spO2Data;
              
                BloodPressureData bpData;
                HeightData hData;
                WeightData wData;
                ClinicianData cData;
                PatientData pData;

                switch (cmd)
                {
                    case GM_WA_Command.DeviceDataReqCmd:
                        // The filled values reach the caller only through the object that obj
                        // refers to, because the local is not written back to obj.
                        deviceData = (DeviceData)obj;
                        GetDeviceData(waDeviceData, ref deviceData);
                        break;
                    case GM_WA_Command.FirmwareDataReqCmd:
                        firmwareData = (FirmwareData)obj;
                        GetFirmwareData(waDeviceData, ref firmwareData);
                        break;
                    case GM_WA_Command.LocationDataReqCmd:
                        locData = (LocationData)obj;
                        GetLocationData(waDeviceData, ref locData);
                        break;
                    case GM_WA_Command.TemperatureDataReqCmd:
                        tData = (TemperatureData)obj;
                        GetTemperatureData(waDeviceData, ref tData);
                        break;
                    case GM_WA_Command.SpO2DataReqCmd:
                        spO2Data = (SpO2Data)obj;
                        GetSpO2Data(waDeviceData, ref spO2Data);
                        break;
                    case GM_WA_Command.BloodPressureDataReqCmd:
                        bpData = (BloodPressureData)obj;
                        GetBloodPressureData(waDeviceData, ref bpData);
                        break;
                    case GM_WA_Command.HeightDataReqCmd:
                        hData = (HeightData)obj;
                        GetHeightData(waDeviceData, ref hData);
                        break;
                    case GM_WA_Command.WeightDataReqCmd:
                        wData = (WeightData)obj;
                        GetWeightData(waDeviceData, ref wData);
                        break;
                    case GM_WA_Command.ClinicianDataReqCmd:
                        cData = (ClinicianData)obj;
                        GetClinicianData(waDeviceData, ref cData);
                        break;
                    case GM_WA_Command.PatientDataReqCmd:
                        pData = (PatientData)obj;
                        GetPatientData(waDeviceData, ref pData);
                        break;
                    default:
                        // An unrecognised command makes no SDK call and ends as Fail.
                        isUnknownState = true;
                        break;
                }

                if (!isUnknownState)
                {
                    result = GM_WAStatusResult.Success;
                }
                else
                {
                    result = GM_WAStatusResult.Fail;
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // The COM ErrorCode is a signed int. Casting it to uint keeps the same bits, so it
                // can be compared with the unsigned hex constants below.
                uint errorCode = (uint)e.ErrorCode;

                // The code maps this HRESULT to ServiceNotRunning and the next one to
                // SDKNotInitialized. Any other COM error gives Fail.
                if (errorCode == 0x80044007u)
                {
                    result = GM_WAStatusResult.ServiceNotRunning;
                }
                else if (errorCode == 0x80044008u)
                {
                    result = GM_WAStatusResult.SDKNotInitialized;
                }
                else
                {
                    result = GM_WAStatusResult.Fail;
                }
            }
            catch (Exception)
            {                
                // Every other exception, including an InvalidCastException from a mismatched obj
                // or SDK component, also gives Fail.
                result = GM_WAStatusResult.Fail;
            }

            return result;
        }

        private void GetDeviceData(MelreFen.WADeviceData deviceData, ref DeviceData devData)
        {
            // Force update
            deviceData.Request(null);

            devData.DT = deviceData.DateTime;
            devData.DeviceGUID = deviceData.DeviceGUID;
            devData.ModelName = deviceData.ModelName;
            devData.ModelNumber = deviceData.ModelNumber;
            devData.RunTime = deviceData.RunTime;
            devData.SerialNumber = deviceData.SerialNumber;
        }

        private float Kelvin2Fahrenheit( float fKelvinTemp)
        {            
            // The input is treated as Kelvin less 273, then scaled by 1.8 and offset by 32. For
            // example, 310 gives 37, then 66.6, then 98.6.
            double celTemp = ((1.8 * ((fKelvinTemp) - 273)) + 32);
            return (float)celTemp;
        }

        private String DataStatus2Str( MelreFen.DataStatus ds)
        {
            String status = "DATA_NOT_AVAIL";
            switch (ds)
            {
                case MelreFen.DataStatus.DATA_NOT_AVAIL:
                    status = "DATA_NOT_AVAIL";
                    break;
                case MelreFen.DataStatus.DATA_COMPLETE:
                    status = "DATA_COMPLETE";
                    break;
                case MelreFen.DataStatus.DATA_FAILURE:
                    status = "DATA_FAILURE";
                    break;
                case MelreFen.DataStatus.DATA_EXCEPTION:
                    status = "DATA_EXCEPTION";
                    break;
                case MelreFen.DataStatus.DATA_PROCESSING:
                    status = "DATA_PROCESSING";
                    break;
                // A status not listed above gives the same text as the initial value, so an
                // unknown status reads as DATA_NOT_AVAIL.
                default:
                    status = "DATA_NOT_AVAIL";
                    break;

            }
            return status;
        }
                
        /// <summary>
        /// Returns "status, value" text such as "DATA_COMPLETE, 98.6" for a reading of 310. It
        /// returns "Error, Error" when no device has arrived or any call throws.
        /// </summary>
        public String GetDeviceTemperature()
        {
            String toReturn = "Error, Error";

            if( m_oDeviceData == null)
            {
                return toReturn;
            }
            MelreFen.WADeviceData waDeviceData = m_oDeviceData;

            try
            {                
                // Reads the temperature component directly, without MakeWADeviceRequest, so SDK
                // errors here become the error string instead of a status code.
                MelreFen.WATempData tempData = (MelreFen.WATempData)waDeviceData.GetDatum().Item(MelreFen.WASDKObjectID.WA_TempDataID);
                
                tempData.Request(null);
                toReturn = DataStatus2Str(tempData.Status) + ", ";
                // A value is shown only for complete or still-processing data. Other statuses,
                // such as DATA_FAILURE, give "DATA_FAILURE, No Temp".
                if (tempData.Status == MelreFen.DataStatus.DATA_COMPLETE ||
                    tempData.Status == MelreFen.DataStatus.DATA_PROCESSING) 
                { 
                    float tempC = tempData.TEMPERATURE; 
                    float tempF = Kelvin2Fahrenheit(tempC);
                    // float.ToString uses the current culture, so the decimal separator follows
                    // the machine's locale settings.
                    toReturn += tempF.ToString();
                }
                else
                {
                    toReturn += "No Temp";
                }
            }
            catch (Exception) 
            {
                // Any exception, even one raised after the status text was built, replaces the
                // whole string with "Error, Error".
                toReturn = "Error, Error";
            }

            return toReturn;
        }

        /// <summary>
        /// Reports what the arrival and removal events last said, and not whether the SDK
        /// connection is up.
        /// </summary>
        public Boolean IsDeviceConnected()
        {
            return m_bDeviceConnected;
        }
    }
}
