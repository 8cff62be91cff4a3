// Stand-in for the vital-signs monitor that the connectivity SDK reaches (see WAConnectivity.cs).
// Its readings are set on its objects in SDK units: NIBP in 1/100 mmHg, temperature in kelvin,
// height in mm, weight in g. They start from the program's config where it gives them (appSettings
// "VitalsMonitor.<object>.<member>", e.g. "VitalsMonitor.NIBP.Systolic", same units), else from the
// defaults below. While the SDK is not connected every Request/Read fails with the
// SDK's "not initialised" HRESULT 0x80044008.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MelreFen;

namespace WAConnSDK
{
    public class VitalsMonitor : SdkData, WADeviceData
    {
        public static readonly VitalsMonitor Instance = new VitalsMonitor();

        public bool Connected;
        public System.DateTime DateTime { get; set; } = System.DateTime.Now;
        public int RunTime { get; set; } = 3600;
        public string ModelName { get; set; } = "Vitals Monitor";
        public string SerialNumber { get; set; } = "SN0001";
        public string DeviceGUID { get; set; } = "00000000-0000-0000-0000-000000000001";
        public string ModelNumber { get; set; } = "M1";

        public readonly PatientData Patient = new PatientData();
        public readonly ClinicianData Clinician = new ClinicianData();
        public readonly Location Location = new Location();
        public readonly ModuleData Firmware = new ModuleData();
        public readonly NIBPData NIBP = new NIBPData();
        public readonly TempData Temp = new TempData();
        public readonly SpO2Data SpO2 = new SpO2Data();
        public readonly HeightData Height = new HeightData();
        public readonly WeightData Weight = new WeightData();

        /// <summary>The appSettings value "VitalsMonitor." + name of the program's config, or the default.</summary>
        internal static T Setting<T>(string name, T value)
        {
            string s = System.Configuration.ConfigurationManager.AppSettings["VitalsMonitor." + name];
            return s == null ? value : (T)Convert.ChangeType(s, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static void Check()
        {
            if (!Instance.Connected)
                throw new COMException("SDK not initialized", unchecked((int)0x80044008));
        }

        public WAPatientData ActivePatient() { return Patient; }
        public WAClinicianData ActiveClinician() { return Clinician; }
        public WAComponents GetComponents() { return new Components(); }
        public WAModules GetModules() { return new Modules(); }
        public WARecords GetRecords() { return null; }
        public WADatum GetDatum() { return new Datum(); }
    }

    public class SdkData : ISDKData
    {
        protected ISDKConfig config;
        public System.DateTime STime { get; set; } = System.DateTime.Now;
        public DataStatus Status { get; set; } = DataStatus.DATA_COMPLETE;
        public readonly ErrorData Error = new ErrorData();

        public void Request(object pParamSet) { VitalsMonitor.Check(); }
        public ISDKConfig Properties() { return config; }
        public ISDKParams GetParams(WASDKParamSetID id) { return new Params(); }
        public void Execute(WASDKCommandID commandID, object pParams) { }
        public WAErrorData GetErrorData(object pParams) { return Error; }
    }

    public class SdkConfig : ISDKConfig
    {
        public bool Enabled { get; set; } = true;
        public void Read(object pParamSet) { VitalsMonitor.Check(); }
        public void Execute(WASDKCommandID commandID, object pParams) { }
    }

    public class ErrorData : WAErrorData
    {
        public string Description { get; set; } = "";
        public int ErrClassID { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorText { get; set; } = "";
    }

    public class Params : ISDKParams
    {
        private readonly Dictionary<WASDKParamID, object> _values = new Dictionary<WASDKParamID, object>();
        public void Set(WASDKParamID id, object newVal) { _values[id] = newVal; }
        public object Get(WASDKParamID id) { object v; _values.TryGetValue(id, out v); return v; }
    }

    public class Datum : WADatum
    {
        public ISDKData Item(WASDKObjectID id)
        {
            VitalsMonitor m = VitalsMonitor.Instance;
            switch (id)
            {
                case WASDKObjectID.WA_NIBPDataID: return m.NIBP;
                case WASDKObjectID.WA_TempDataID: return m.Temp;
                case WASDKObjectID.WA_SpO2DataID: return m.SpO2;
                case WASDKObjectID.WA_HeightDataID: return m.Height;
                case WASDKObjectID.WA_WeightDataID: return m.Weight;
                default: return null;
            }
        }
    }

    public class Components : WAComponents
    {
        public object Item(WASDKObjectID id) { return id == WASDKObjectID.WA_LocationID ? VitalsMonitor.Instance.Location : null; }
    }

    public class Modules : WAModules
    {
        public WAModuleData Item(WASDKObjectID id) { return VitalsMonitor.Instance.Firmware; }
    }

    public class Location : SdkData, WALocation
    {
        public string id { get; set; } = "Room 1";
    }

    public class ModuleData : SdkData, WAModuleData
    {
        public string Version { get; set; } = "1.0.0";
        public string Description { get; set; } = "Device firmware";
    }

    public class PatientData : SdkData, WAPatientData
    {
        public PatientExtStatus ExtStatus { get; set; }
        public PatientSource Source { get; set; } = PatientSource.PATIENTSOURCE_BARCODE;
        public PatientMode Mode { get; set; }
        public PatientMethod Method { get; set; } = PatientMethod.PATIENTMETHOD_DEVICE;
        public string Identifier { get; set; } = "P0001";
    }

    public class ClinicianData : SdkData, WAClinicianData
    {
        public ClinicianExtStatus ExtStatus { get; set; }
        public ClinicianSource Source { get; set; } = ClinicianSource.BARCODE;
        public ClinicianMode Mode { get; set; }
        public ClinicianMethod Method { get; set; } = ClinicianMethod.CLINICIANMETHOD_DEVICE;
        public string Identifier { get; set; } = "C0001";
    }

    public class NIBPConfig : SdkConfig, WANIBPConfig
    {
        public NIBPDisplayUnits DisplayUnits { get; set; } = NIBPDisplayUnits.NIBP_MMHG;
        public NIBPMAPDisplay MAPDisplay { get; set; } = NIBPMAPDisplay.NIBP_ENABLE;
    }

    public class NIBPData : SdkData, WANIBPData
    {
        public readonly NIBPConfig Config = new NIBPConfig();
        public NIBPData() { config = Config; }
        public int Systolic { get; set; } = VitalsMonitor.Setting("NIBP.Systolic", 12000);
        public int Diastolic { get; set; } = VitalsMonitor.Setting("NIBP.Diastolic", 8000);
        public int MAP { get; set; } = VitalsMonitor.Setting("NIBP.MAP", 9333);
        public int HR { get; set; } = VitalsMonitor.Setting("NIBP.HR", 72);
        public NIBPExtStatus ExtStatus { get; set; }
        public NIBPSource Source { get; set; } = NIBPSource.CVSM;
        public NIBPMode Mode { get; set; } = NIBPMode.ADULT;
        public NIBPMethod Method { get; set; } = NIBPMethod.STEP_BP;
    }

    public class TempData : SdkData, WATempData
    {
        public TempExtStatus ExtStatus { get; set; }
        public TempModule Source { get; set; } = TempModule.SURETEMP_PLUS;
        public TempMode Mode { get; set; } = TempMode.ORAL;
        public TempMethod Method { get; set; } = TempMethod.PREDICT;
        public float TEMPERATURE { get; set; } = VitalsMonitor.Setting("Temp.TEMPERATURE", 310.15f);
    }

    public class SpO2Config : SdkConfig, WASpO2Config
    {
        public SpO2Module InstalledModule { get; set; } = SpO2Module.NONIN;
    }

    public class SpO2Data : SdkData, WASpO2Data
    {
        public readonly SpO2Config Config = new SpO2Config();
        public SpO2Data() { config = Config; }
        public int Sat { get; set; } = VitalsMonitor.Setting("SpO2.Sat", 98);
        public int HR { get; set; } = VitalsMonitor.Setting("SpO2.HR", 72);
        public SpO2ExtStatus ExtStatus { get; set; }
        public SpO2Module Source { get; set; } = SpO2Module.NONIN;
        public SpO2Mode Mode { get; set; }
        public SpO2Method Method { get; set; } = SpO2Method.SPO2METHOD_DEVICE;
    }

    public class HeightConfig : SdkConfig, WAHeightConfig
    {
        public bool ManualHeight { get; set; }
        public HeightDisplayUnits DisplayUnits { get; set; } = HeightDisplayUnits.UNITS_CENTIMETRES;
        public int HeightDefault { get; set; }
    }

    public class HeightData : SdkData, WAHeightData
    {
        public readonly HeightConfig Config = new HeightConfig();
        public HeightData() { config = Config; }
        public int HEIGHT { get; set; } = VitalsMonitor.Setting("Height.HEIGHT", 1750);
        public HeightExtStatus ExtStatus { get; set; }
        public HeightMode Mode { get; set; }
        public HeightMethod Method { get; set; } = HeightMethod.HEIGHTMETHOD_DEVICE;
        public HeightSource Source { get; set; }
    }

    public class WeightConfig : SdkConfig, WAWeightConfig
    {
        public bool ManualWeight { get; set; }
        public WeightDisplayUnits DisplayUnits { get; set; } = WeightDisplayUnits.UNITS_KG;
        public int WeightDefault { get; set; }
    }

    public class WeightData : SdkData, WAWeightData
    {
        public readonly WeightConfig Config = new WeightConfig();
        public WeightData() { config = Config; }
        public int WEIGHT { get; set; } = VitalsMonitor.Setting("Weight.WEIGHT", 70000);
        public bool Stabilization { get; set; } = true;
        public WeightExtStatus ExtStatus { get; set; }
        public WeightMode Mode { get; set; }
        public WeightMethod Method { get; set; } = WeightMethod.WEIGHTMETHOD_DEVICE;
        public WeightSource Source { get; set; } = WeightSource.TANITA;
    }
}
