/*
 * Wraps the device SDK. The constructor creates the connectivity object and subscribes to device
 * arrival and removal, whose handlers set or clear the one current device object and the connected
 * flag. Callers connect through ConnectToSDK and then call the Get*Data readers. Each reader
 * builds a new out object, calls Request on one SDK object, copies its fields and maps the outcome
 * to a GM_WAStatusResult. While no device is present, or after a removal or Disconnect, every
 * reader returns FailNoDeviceConnectedToPC. Exceptions raised during a read are caught and turned
 * into status values, with the COM busy and not-open codes getting their own results.
 */
using System;
using System.Reflection;
using MelreFen;

namespace GM_WAVitalsManager
{
    class WA_Functions
    {
        /// <summary>
        /// COM error codes that every reader's catch block maps to FailDeviceBusy and
        /// FailDeviceNotOpen; any other COM error becomes plain Fail.
        /// </summary>
        const uint HR_DEVICEBUSY = 0x80045507;
        const uint HR_DEVICENOTOPEN = 0x80045508;

        /// <summary>
        /// Connectivity object assigned once in the constructor and never replaced; ConnectToSDK,
        /// IsConnectedToSDK and Disconnect all act on it.
        /// </summary>
        WAConnectivityATL m_oConnectivity;

        /// <summary>
        /// Device collection taken from the connectivity object; its DeviceArrival and
        /// DeviceRemoval events drive m_oDeviceData.
        /// </summary>
        WADevices m_oDevices;
        /// <summary>
        /// Current device. The arrival handler sets it, and the removal handler and Disconnect
        /// clear it. Every reader checks it for null before touching the SDK, and each new arrival
        /// replaces the previous device.
        /// </summary>
        WADeviceData m_oDeviceData;

        /// <summary>
        /// Mirrors whether m_oDeviceData is set. It is volatile so that IsDeviceConnected, on any
        /// thread, sees the latest write from the handlers or Disconnect.
        /// </summary>
        volatile bool m_bDeviceConnected;

        /// <summary>
        /// Optional sink for log text; when it is null, Log drops the message silently.
        /// </summary>
        Action<string> _logMethod;
        void Log(string message)
        {
            if (_logMethod != null)
            {
                _logMethod(message);
            }
        }

        /// <summary>
        /// Creates the SDK connectivity object (the SDK's COM class, or the managed type named by
        /// the "WAConnectivityType" app setting where the SDK is not installed) and follows its
        /// device arrivals and removals. Throws when the SDK cannot be created.
        /// </summary>
        public WA_Functions(Action<string> logMethod)
        {
            _logMethod = logMethod;
            // A missing or empty setting uses the SDK's own class. Otherwise the named type is
            // loaded: GetType with throwOnError true throws if the name cannot be resolved, and
            // the cast throws if the instance is not a WAConnectivityATL.
            string typeName = System.Configuration.ConfigurationManager.AppSettings["WAConnectivityType"];
            m_oConnectivity = String.IsNullOrEmpty(typeName) ? new WAConnectivityATL() : (WAConnectivityATL)Activator.CreateInstance(Type.GetType(typeName, true));
            // Both handlers are subscribed here and never unsubscribed; they are the only code
            // that puts a device into m_oDeviceData.
            m_oDevices = m_oConnectivity.GetDevices();
            m_oDevices.DeviceArrival += m_oDevices_DeviceArrival;
            m_oDevices.DeviceRemoval += m_oDevices_DeviceRemoval;
        }

        #region Welch Allyn event handling
        public void m_oDevices_DeviceArrival(string bszDeviceID, 
                                             WADeviceData pDevice)
        {

            // The SDK hands over the device object with the event, and storing it is what lets the
            // readers run. The device id is not kept, so a later arrival simply replaces the
            // stored device.
            m_oDeviceData = pDevice;
            m_bDeviceConnected = true;
            Log("Device Arrived");
        }

        public void m_oDevices_DeviceRemoval(string bszDeviceID)
        {
            // Any removal clears the current device whatever bszDeviceID names, because the id is
            // never compared with the stored device.
            m_oDeviceData = null;
            m_bDeviceConnected = false;
            Log("Device Removed");
        }
        #endregion

        public GM_WAStatusResult ConnectToSDK(string sdkConfigFile)
        {
            // Starts as Fail, so a call made while already connected returns Fail rather than
            // Success. Only a new connection that IsConnected then confirms yields Success.
            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                if (!m_oConnectivity.IsConnected())
                {
                    ((IWAConnectivity)m_oConnectivity).Connect(sdkConfigFile);

                    // Connect returning without an exception is not taken as proof. The state is
                    // read back, and a still-disconnected SDK leaves ret at Fail.
                    if (m_oConnectivity.IsConnected())
                        ret = GM_WAStatusResult.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception from IsConnected or Connect, COM or not, becomes
                // FailToConnectToSDK and is logged with its message.
                ret = GM_WAStatusResult.FailToConnectToSDK;
                Log("WA_Functions.ConnectToSDK() threw exception: " + ex.Message);
            }

            return ret;
        }


        public bool IsConnectedToSDK()
        {
            bool retVal = false;

            // With no connectivity object, the SDK counts as not connected instead of throwing.
            if (m_oConnectivity != null)
            {
                retVal = m_oConnectivity.IsConnected();
            }

            return retVal;
        }

        public bool Disconnect()
        {
            // Allows to disconnect device while still connected
            // This is needed to close SpO2 module so that battery will be preserved
            m_oDeviceData = null;
            // Clearing the device before the SDK call makes every reader return
            // FailNoDeviceConnectedToPC at once, even if the SDK disconnect below throws.
            m_bDeviceConnected = false;
     
            if (m_oConnectivity != null)
            {
                // The SDK Disconnect is called only while connected, so a second call skips it and
                // still returns true.
                if (m_oConnectivity.IsConnected())
                    m_oConnectivity.Disconnect();

                // The result is read back from IsConnected: true once the SDK reports
                // disconnected, false if it stays connected or the connectivity object is null.
                if (!m_oConnectivity.IsConnected())
                    return true;
            }
            return false;
        }

        #region Data Retrieval
        public GM_WAStatusResult GetLocationData(out LocationData locData)
        {
            // The out object is created before any check, so the caller always receives a new
            // object, even on the early return or a failure.
            locData = new LocationData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            // Stays Fail unless the id is read without an exception.
            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                // Get the Welch Allyn device
                WAComponents comp = m_oDeviceData.GetComponents();
                // Location comes from the device's component collection, not from the datum
                // collection that the vital-sign readers use.
                ILocation objLocation = (ILocation)comp.Item(WASDKObjectID.WA_LocationID);
                
                // Important NOTE: Unhandled exception occurs when calling
                // location.Request() below with the initial Welch Allyn DLLs:
                // An unhandled exception of type 'System.Runtime.InteropServices.COMException' 
                // occurred in MelreFen.dll: 'The device could not be fully initialized.'
                // It turns out to occur when using the IP150; the updated Welch Allyn DLLs
                // contain the bug fix that solves the problem
                objLocation.Request(null);
                // Only the id is copied, and no status on the location object is examined.
                locData.Id = objLocation.id;
                ret = GM_WAStatusResult.Success;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // ErrorCode is a signed int; the unchecked cast to uint keeps its bits so it can
                // be compared with the uint constants. The same three-way mapping recurs in every
                // reader below.
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                // Non-COM exceptions, such as an InvalidCastException from the interface casts
                // above, give plain Fail.
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetFirmwareData(out FirmwareData firmwareData)
        {
            firmwareData = new FirmwareData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            // As with location, this stays Fail unless the read completes without an exception.
            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                // Gets the module data object from the device's modules, then its indexer
                // parameter set, which is filled in and passed to Request.
                WAModuleData objEcgFirmware = m_oDeviceData.GetModules().Item(WASDKObjectID.WA_ModuleDataID);
                ISDKParams objParams = objEcgFirmware.GetParams(WASDKParamSetID.WA_ModuleIndexerParamsID);

                // Setting the species parameter to DEVICE_FIRMWARE has to happen before Request,
                // because objParams is the argument Request receives.
                objParams.Set(WASDKParamID.DeviceCommandSpeciesParam, ModuleSpecies.DEVICE_FIRMWARE);
                ((IModuleData)objEcgFirmware).Request(objParams);

                // Description and Version are read back from the same module object the request
                // went through.
                firmwareData.Description = objEcgFirmware.Description;
                firmwareData.Version = objEcgFirmware.Version;
                ret = GM_WAStatusResult.Success;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetTemperatureData(out TemperatureData tempData)
        {
            tempData = new TemperatureData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            // Any status not matched by the checks below leaves Fail, even though the value fields
            // have already been copied into tempData.
            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                // The datum is used both as the WATempData class, for its fields, and as
                // ITempData, for Request and GetErrorData; both refer to the same object.
                WATempData objTempData = (WATempData) m_oDeviceData.GetDatum().Item(WASDKObjectID.WA_TempDataID);

                ((ITempData)objTempData).Request(null);
                tempData.ExtStatus = objTempData.ExtStatus;
                tempData.Method = objTempData.Method;
                tempData.Mode = objTempData.Mode;
                tempData.Source = objTempData.Source;
                tempData.Status = objTempData.Status;
                tempData.STime = objTempData.STime;
                // The raw TEMPERATURE is kept as Kelvin and also converted. For example, 310.15
                // gives 98.6 F and 37.0 C, give or take float rounding.
                tempData.Temperature_K = objTempData.TEMPERATURE;
                // Temperature in Fahrenheit and Celsius
                tempData.Temperature_F = Kelvin2Fahrenheit(objTempData.TEMPERATURE);
                tempData.Temperature_C = Kelvin2Celsius(objTempData.TEMPERATURE);

                // Exception and failure statuses copy the SDK's error details and return Fail,
                // while the measured fields above stay filled in for the caller.
                if (objTempData.Status == DataStatus.DATA_EXCEPTION || objTempData.Status == DataStatus.DATA_FAILURE)
                {
                    WAErrorData objError = ((ITempData)objTempData).GetErrorData();
                    tempData.Description = objError.Description;
                    tempData.ErrClassID = objError.ErrClassID;
                    tempData.ErrorCode = objError.ErrorCode;
                    tempData.ErrorText = objError.ErrorText;

                    ret = GM_WAStatusResult.Fail;
                }
                else if (objTempData.Status == DataStatus.DATA_COMPLETE ||
                         objTempData.Status == DataStatus.DATA_PROCESSING)
                {
                    // Temperature, SpO2 and blood pressure accept DATA_PROCESSING as well as
                    // DATA_COMPLETE, so an in-progress reading counts as Success. Height, weight,
                    // clinician, patient, pain and BMI accept only DATA_COMPLETE.
                    ret = GM_WAStatusResult.Success;
                }
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetSpO2Data(out SpO2Data spO2Data)
        {
            spO2Data = new SpO2Data();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                // The SpO2 datum carries both heart rate and saturation; its Properties object
                // gives the config that is read afterwards.
                ISpO2Data objSpo2Data = (ISpO2Data) m_oDeviceData.GetDatum().Item(WASDKObjectID.WA_SpO2DataID);

                objSpo2Data.Request(null);
                spO2Data.ExtStatus = objSpo2Data.ExtStatus;
                spO2Data.Method = objSpo2Data.Method;
                spO2Data.Mode = objSpo2Data.Mode;
                spO2Data.Source = objSpo2Data.Source;
                spO2Data.Status = objSpo2Data.Status;
                spO2Data.STime = objSpo2Data.STime;
                // HR and Sat are copied as delivered, with no scaling, unlike the blood pressure
                // values.
                spO2Data.HR = objSpo2Data.HR;
                spO2Data.Sat = objSpo2Data.Sat;

                ISpO2Config objSpO2Config = (ISpO2Config) objSpo2Data.Properties();
                // The config must be Read before InstalledModule is taken from it. A Read that
                // throws goes to the catch blocks, and the status checks below are skipped.
                objSpO2Config.Read(null);

                // The Enabled, InstalledModule and LeadOff flags were not adjusted by Interim release.
                spO2Data.Enabled = (objSpo2Data.Status == DataStatus.DATA_PROCESSING);
                // InstalledModule is the only flag here taken from the config. Enabled above and
                // LeadOff below both come from whether the datum status is DATA_PROCESSING, so
                // they match.
                spO2Data.InstalledModule = objSpO2Config.InstalledModule;
                spO2Data.LeadOff = (objSpo2Data.Status == DataStatus.DATA_PROCESSING);

                // Same status handling as temperature: error details and Fail on exception or
                // failure, Success on complete or processing.
                if (objSpo2Data.Status == DataStatus.DATA_EXCEPTION || objSpo2Data.Status == DataStatus.DATA_FAILURE)
                {
                    WAErrorData objError = objSpo2Data.GetErrorData();
                    spO2Data.Description = objError.Description;
                    spO2Data.ErrClassID = objError.ErrClassID;
                    spO2Data.ErrorCode = objError.ErrorCode;
                    spO2Data.ErrorText = objError.ErrorText;

                    ret = GM_WAStatusResult.Fail;
                }
                else if (objSpo2Data.Status == DataStatus.DATA_COMPLETE ||
                         objSpo2Data.Status == DataStatus.DATA_PROCESSING)
                {
                    ret = GM_WAStatusResult.Success;
                }
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetBloodPressureData(out BloodPressureData bpData)
        {
            bpData = new BloodPressureData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                // Systolic, diastolic and MAP are read as integers scaled by 100 and rounded to
                // whole numbers below.
                INIBPData objNibpData = (INIBPData) m_oDeviceData.GetDatum().Item(WASDKObjectID.WA_NIBPDataID);

                objNibpData.Request(null);
                // Divides by 100 and rounds halves away from zero: 12050 gives 120.5 and then 121,
                // whereas the default banker's rounding would give 120.
                bpData.Diastolic = (int)Math.Round(objNibpData.Diastolic / 100.0f, 0, MidpointRounding.AwayFromZero);
                bpData.ExtStatus = objNibpData.ExtStatus;
                bpData.HR = objNibpData.HR;
                // Same scaling and rounding as Diastolic; HR above is copied without scaling.
                bpData.MAP = (int)Math.Round(objNibpData.MAP / 100.0f, 0, MidpointRounding.AwayFromZero);
                bpData.Method = objNibpData.Method;
                bpData.Mode = objNibpData.Mode;
                bpData.Source = objNibpData.Source;
                bpData.Status = objNibpData.Status;
                bpData.STime = objNibpData.STime;
                bpData.Systolic = (int)Math.Round(objNibpData.Systolic / 100.0f, 0, MidpointRounding.AwayFromZero);

                // Display units and the MAP display setting come from the NIBP config, which needs
                // its own Read after the datum Request.
                INIBPConfig objNibpConfig = (INIBPConfig)objNibpData.Properties();
                objNibpConfig.Read(null);

                bpData.DisplayUnits = objNibpConfig.DisplayUnits;
                bpData.MAPDisplay = objNibpConfig.MAPDisplay;

                if (objNibpData.Status == DataStatus.DATA_EXCEPTION || objNibpData.Status == DataStatus.DATA_FAILURE)
                {
                    WAErrorData objError = objNibpData.GetErrorData();
                    bpData.Description = objError.Description;
                    bpData.ErrClassID = objError.ErrClassID;
                    bpData.ErrorCode = objError.ErrorCode;
                    bpData.ErrorText = objError.ErrorText;

                    ret = GM_WAStatusResult.Fail;
                }
                else if (objNibpData.Status == DataStatus.DATA_COMPLETE ||
                         objNibpData.Status == DataStatus.DATA_PROCESSING)
                {
                    ret = GM_WAStatusResult.Success;
                }
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetHeightData(out HeightData hData)
        {
            hData = new HeightData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                IHeightData objHeightData = (IHeightData) m_oDeviceData.GetDatum().Item(WASDKObjectID.WA_HeightDataID);

                objHeightData.Request(null);
                hData.ExtStatus = objHeightData.ExtStatus;
                // Height_mm holds the raw HEIGHT value unchanged; inches are derived from it.
                hData.Height_mm = objHeightData.HEIGHT;
                // Millimetres to inches, rounded to one decimal: 1750 × 0.0393701 = 68.897675,
                // stored as 68.9.
                hData.Height_in = (float)Math.Round(objHeightData.HEIGHT * 0.0393701, 1); // conversion (1mm = 0.0393701 in)
                hData.Method = objHeightData.Method;
                hData.Mode = objHeightData.Mode;
                hData.Source = objHeightData.Source;
                hData.Status = objHeightData.Status;
                hData.STime = objHeightData.STime;

                IHeightConfig objHeightConfig = (IHeightConfig) objHeightData.Properties();
                // The config supplies display units, the enabled flag, the default height and the
                // manual-height setting, and must be Read before they are copied.
                objHeightConfig.Read(null);

                hData.DisplayUnits = objHeightConfig.DisplayUnits;
                hData.Enabled = objHeightConfig.Enabled;
                hData.HeightDefault = objHeightConfig.HeightDefault;
                hData.ManualHeight = objHeightConfig.ManualHeight;

                if (objHeightData.Status == DataStatus.DATA_EXCEPTION || objHeightData.Status == DataStatus.DATA_FAILURE)
                {
                    WAErrorData objError = objHeightData.GetErrorData();
                    hData.Description = objError.Description;
                    hData.ErrClassID = objError.ErrClassID;
                    hData.ErrorCode = objError.ErrorCode;
                    hData.ErrorText = objError.ErrorText;

                    ret = GM_WAStatusResult.Fail;
                }
                else if (objHeightData.Status == DataStatus.DATA_COMPLETE)
                {
                    // Unlike temperature, SpO2 and blood pressure, height requires DATA_COMPLETE,
                    // so DATA_PROCESSING yields Fail.
                    ret = GM_WAStatusResult.Success;
                }
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetWeightData(out WeightData wData)
        {
            wData = new WeightData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                IWeightData objWeightData = (IWeightData) m_oDeviceData.GetDatum().Item(WASDKObjectID.WA_WeightDataID);

                objWeightData.Request(null);
                // WEIGHT is divided by 1000 for kilograms, and pounds are derived from that. For
                // example, 72500 gives 72.5 kg, and 72.5 × 2.20462 = 159.83495, rounded to
                // 159.835.
                wData.Weight_KG = objWeightData.WEIGHT / 1000.0f;
                wData.Weight_LB = (float)Math.Round(wData.Weight_KG * 2.20462, 3); // conversion (1kg = 2.2046226 lb)
                wData.Stabilization = objWeightData.Stabilization;
                wData.Status = objWeightData.Status;
                wData.STime = objWeightData.STime;
                wData.ExtStatus = objWeightData.ExtStatus;
                wData.Method = objWeightData.Method;
                wData.Mode = objWeightData.Mode;
                wData.Source = objWeightData.Source;

                IWeightConfig objWeightConfig = (IWeightConfig)objWeightData.Properties();
                objWeightConfig.Read(null);

                wData.DisplayUnits = objWeightConfig.DisplayUnits;
                wData.Enabled = objWeightConfig.Enabled;
                // WeightDefault gets the same divide-by-1000 as the measured weight, while
                // ManualWeight is copied unscaled.
                wData.WeightDefault = objWeightConfig.WeightDefault / 1000.0f;
                wData.ManualWeight = objWeightConfig.ManualWeight;

                if (objWeightData.Status == DataStatus.DATA_EXCEPTION || objWeightData.Status == DataStatus.DATA_FAILURE)
                {
                    WAErrorData objError = objWeightData.GetErrorData();
                    wData.Description = objError.Description;
                    wData.ErrClassID = objError.ErrClassID;
                    wData.ErrorCode = objError.ErrorCode;
                    wData.ErrorText = objError.ErrorText;

                    ret = GM_WAStatusResult.Fail;
                }
                else if (objWeightData.Status == DataStatus.DATA_COMPLETE)
                {
                    // As with height, only DATA_COMPLETE is Success here.
                    ret = GM_WAStatusResult.Success;
                }
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetClinicianData(out ClinicianData cData)
        {
            cData = new ClinicianData();   // Clears contents

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {

                // The clinician comes from ActiveClinician on the device rather than the datum
                // collection, and no config is read for it.
                IClinicianData objClinicianData = (IClinicianData)m_oDeviceData.ActiveClinician();

                objClinicianData.Request(null);
                cData.ExtStatus = objClinicianData.ExtStatus;
                cData.Identifier = objClinicianData.Identifier;
                cData.Method = objClinicianData.Method;
                cData.Mode = objClinicianData.Mode;
                cData.Source = objClinicianData.Source;
                cData.Status = objClinicianData.Status;
                cData.STime = objClinicianData.STime;

                if (objClinicianData.Status == DataStatus.DATA_EXCEPTION || objClinicianData.Status == DataStatus.DATA_FAILURE)
                {
                    WAErrorData objError = objClinicianData.GetErrorData();
                    cData.Description = objError.Description;
                    cData.ErrClassID = objError.ErrClassID;
                    cData.ErrorCode = objError.ErrorCode;
                    cData.ErrorText = objError.ErrorText;

                    ret = GM_WAStatusResult.Fail;
                }
                else if (objClinicianData.Status == DataStatus.DATA_COMPLETE)
                {
                    ret = GM_WAStatusResult.Success;
                }
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetPatientData(out PatientData pData)
        {
            pData = new PatientData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                // Patient data likewise comes from ActivePatient. Its Identifier and status fields
                // are copied before the status decides the result.
                IPatientData objPatientData = (IPatientData) m_oDeviceData.ActivePatient();

                objPatientData.Request(null);
                pData.ExtStatus = objPatientData.ExtStatus;
                pData.Identifier = objPatientData.Identifier;
                pData.Method = objPatientData.Method;
                pData.Mode = objPatientData.Mode;
                pData.Source = objPatientData.Source;
                pData.Status = objPatientData.Status;
                pData.STime = objPatientData.STime;

                if (objPatientData.Status == DataStatus.DATA_EXCEPTION || objPatientData.Status == DataStatus.DATA_FAILURE)
                {
                    WAErrorData objError = objPatientData.GetErrorData();
                    pData.Description = objError.Description;
                    pData.ErrClassID = objError.ErrClassID;
                    pData.ErrorCode = objError.ErrorCode;
                    pData.ErrorText = objError.ErrorText;

                    ret = GM_WAStatusResult.Fail;
                }
                else if (objPatientData.Status == DataStatus.DATA_COMPLETE)
                {
                    ret = GM_WAStatusResult.Success;
                }
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetDeviceData(out DeviceData devData)
        {
            devData = new DeviceData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                // The stored device object is itself requested through its IDeviceData interface;
                // the fields are then read from m_oDeviceData directly.
                IDeviceData objDevice = (IDeviceData) m_oDeviceData;
                objDevice.Request(null);

                devData.DT = m_oDeviceData.DateTime;
                devData.DeviceGUID = m_oDeviceData.DeviceGUID;
                devData.ModelName = m_oDeviceData.ModelName;
                devData.ModelNumber = m_oDeviceData.ModelNumber;
                devData.RunTime = m_oDeviceData.RunTime;
                devData.SerialNumber = m_oDeviceData.SerialNumber;

                // No status is checked, so the result is Success whenever Request and the property
                // reads finish without an exception.
                ret = GM_WAStatusResult.Success;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        public GM_WAStatusResult GetPainData(out PainData pData)
        {
            pData = new PainData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                // Pain follows the same sequence as weight: datum Request, then config Read for
                // Enabled, with Success only on DATA_COMPLETE.
                IPainData objPainData = (IPainData) m_oDeviceData.GetDatum().Item(WASDKObjectID.WA_PainDataID);

                objPainData.Request(null);
                pData.ExtStatus = objPainData.ExtStatus;
                pData.Method = objPainData.Method;
                pData.Mode = objPainData.Mode;
                pData.PainIndex = objPainData.PainIndex;
                pData.Source = objPainData.Source;
                pData.Status = objPainData.Status;
                pData.STime = objPainData.STime;

                IPainConfig objPainConfig = (IPainConfig)objPainData.Properties();
                objPainConfig.Read(null);

                pData.Enabled = objPainConfig.Enabled;

                if (objPainData.Status == DataStatus.DATA_EXCEPTION || objPainData.Status == DataStatus.DATA_FAILURE)
                {
                    WAErrorData objError = objPainData.GetErrorData();
                    pData.Description = objError.Description;
                    pData.ErrClassID = objError.ErrClassID;
                    pData.ErrorCode = objError.ErrorCode;
                    pData.ErrorText = objError.ErrorText;

                    ret = GM_WAStatusResult.Fail;
                }
                else if (objPainData.Status == DataStatus.DATA_COMPLETE)
                {
                    ret = GM_WAStatusResult.Success;
                }
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }
        #endregion

        public GM_WAStatusResult GetBMIData(out BMIData bData)
        {
            bData = new BMIData();

            if (m_oDeviceData == null)
                return GM_WAStatusResult.FailNoDeviceConnectedToPC;

            GM_WAStatusResult ret = GM_WAStatusResult.Fail;

            try
            {
                IBMIData objBMIData = (IBMIData)m_oDeviceData.GetDatum().Item(WASDKObjectID.WA_BMIDataID);

                objBMIData.Request(null);
                // Computed from the raw datum values as WEIGHT / (HEIGHT × HEIGHT / 1000). For
                // example, WEIGHT 70000 and HEIGHT 1750 give 3062.5 and then 70000 / 3062.5 ≈
                // 22.86. The float casts keep the divisor in float arithmetic whatever HEIGHT's
                // type.
                bData.BodyMassIndex = objBMIData.WEIGHT / ((float)objBMIData.HEIGHT * (float)objBMIData.HEIGHT / 1000.0f);
                bData.ExtStatus = objBMIData.ExtStatus;
                bData.HEIGHT = objBMIData.HEIGHT;
                bData.Method = objBMIData.Method;
                bData.Mode = objBMIData.Mode;
                bData.Source = objBMIData.Source;
                bData.Status = objBMIData.Status;
                bData.STime = objBMIData.STime;
                bData.WEIGHT = objBMIData.WEIGHT;

                // Height and weight display units for BMI come from the BMI config, not from the
                // height or weight readers.
                IBMIConfig objBMIConfig = (IBMIConfig)objBMIData.Properties();
                objBMIConfig.Read(null);

                bData.Enabled = objBMIConfig.Enabled;
                bData.HDisplayUnits = objBMIConfig.HeightDisplayUnits;
                bData.WDisplayUnits = objBMIConfig.WeightDisplayUnits;

                if (objBMIData.Status == DataStatus.DATA_EXCEPTION || objBMIData.Status == DataStatus.DATA_FAILURE)
                {
                    WAErrorData objError = objBMIData.GetErrorData();
                    bData.Description = objError.Description;
                    bData.ErrClassID = objError.ErrClassID;
                    bData.ErrorCode = objError.ErrorCode;
                    bData.ErrorText = objError.ErrorText;

                    ret = GM_WAStatusResult.Fail;
                }
                else if (objBMIData.Status == DataStatus.DATA_COMPLETE)
                {
                    ret = GM_WAStatusResult.Success;
                }
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                uint ec = (uint)ex.ErrorCode;
                if (ec == HR_DEVICEBUSY)
                    ret = GM_WAStatusResult.FailDeviceBusy;
                else if (ec == HR_DEVICENOTOPEN)
                    ret = GM_WAStatusResult.FailDeviceNotOpen;
                else
                    ret = GM_WAStatusResult.Fail;
            }
            catch (Exception)
            {
                ret = GM_WAStatusResult.Fail;
            }

            return ret;
        }

        private float Kelvin2Fahrenheit(float fKelvinTemp)
        {
            // Computed in double and cast back to float: 273.15 K gives 491.67 − 459.67 = 32 F.
            double fTempF = fKelvinTemp * 1.8 - 459.67;
            return (float)fTempF;
        }

        private float Kelvin2Celsius(float fKelvinTemp)
        {
            // Subtracts the Celsius offset in double: 273.15 K gives 0 C and 310.15 K gives 37 C.
            double fTempC = fKelvinTemp - 273.15;
            return (float) fTempC;
        }

        public bool IsDeviceConnected()
        {
            // Returns the flag kept by the arrival, removal and Disconnect paths without querying
            // the SDK, unlike IsConnectedToSDK.
            return m_bDeviceConnected;
        }

    }
}
