/*
 * Declares the enums and COM coclass wrappers this program uses to talk to an external component
 * through COM interop. Every method, property and event is extern with InternalCall, so it has no
 * managed body: the runtime forwards each call to the COM object registered under the class Guid
 * and dispatches by the given DispId. WAConnectivityATLClass is the only class marked FCanCreate,
 * so it is where the object graph starts. Configuration returns the transport settings manager,
 * and GetDevices returns a collection whose Item(index) gives per-device wrappers. From a device,
 * ActivePatient, ActiveClinician, GetComponents, GetModules, GetRecords and GetDatum return
 * further wrappers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ComTypes=System.Runtime.InteropServices.ComTypes;

namespace MelreFen
{
    /// <summary>
    /// Enum constants are plain integers; wherever they are exchanged with the COM component each
    /// one must keep its number. The NONE=0, UNKNOWN=1, MANUAL=2, DEVICE=3, REMOTE=4 layout is
    /// repeated in RespMethod, SpO2Method and TempMethod.
    /// </summary>
    public enum PatientMethod
    {
        PATIENTMETHOD_NONE = 0,
        PATIENTMETHOD_UNKNOWN = 1,
        PATIENTMETHOD_MANUAL = 2,
        PATIENTMETHOD_DEVICE = 3,
        PATIENTMETHOD_REMOTE = 4,
    }

    public enum PatientMode
    {
        PATIENTMODE_NONE = 0,
        PATIENTMODE_UNKNOWN = 1,
    }

    /// <summary>
    /// Values jump from 1 to 10, so 2 through 9 have no name; casting such an integer still yields
    /// a PatientSource that matches no constant, so a switch over it needs a default branch.
    /// </summary>
    public enum PatientSource
    {
        PATIENTSOURCE_NONE = 0,
        PATIENTSOURCE_UNKNOWN = 1,
        PATIENTSOURCE_BARCODE = 10,
    }

    /// <summary>
    /// Three exclusive choices with AUTO_OVERWRITE at 0, so default(RecordOverwriteAction) is
    /// AUTO_OVERWRITE.
    /// </summary>
    public enum RecordOverwriteAction
    {
        AUTO_OVERWRITE = 0,
        ASK_OVERWRITE = 1,
        DO_NOT_OVERWRITE = 2,
    }

    public enum RecordSaveMethod
    {
        SAVE_AUTOMATIC = 0,
        SAVE_MANUAL = 1,
    }

    /// <summary>
    /// There is no Flags attribute, so MEDIA_ALL is meant to be compared as one value; note that
    /// MEDIA_USB | MEDIA_TCPIP is 1 | 2 = 3, which equals MEDIA_ALL, while MEDIA_RS232 is 0 and
    /// adds nothing to any bit combination.
    /// </summary>
    public enum RecordSendMedia
    {
        MEDIA_RS232 = 0,
        MEDIA_USB = 1,
        MEDIA_TCPIP = 2,
        MEDIA_ALL = 3,
    }

    public enum RecordSendMethod
    {
        SEND_AUTOMATIC = 0,
        SEND_MANUAL = 1,
    }

    /// <summary>
    /// RECORD_STANDARD is 0 and the measurement kinds run consecutively from 1 to 9, so a value
    /// above 9 names no constant here.
    /// </summary>
    public enum RecordSpecies
    {
        RECORD_STANDARD = 0,
        NIBP = 1,
        TEMPERATURE = 2,
        SPO2 = 3,
        HEIGHT = 4,
        WEIGHT = 5,
        CO2 = 6,
        RESTING_ECG = 7,
        STRESS_ECG = 8,
        SPIROMETRY = 9,
    }

    public enum RespExtStatus
    {
        RESPEXTSTATUS_NONE = 0,
    }

    public enum RespMethod
    {
        RESPMETHOD_NONE = 0,
        RESPMETHOD_UNKNOWN = 1,
        RESPMETHOD_MANUAL = 2,
        RESPMETHOD_DEVICE = 3,
        RESPMETHOD_REMOTE = 4,
    }

    public enum RespMode
    {
        RESPMODE_NONE = 0,
        RESPMODE_UNKNOWN = 1,
    }

    public enum RespSource
    {
        RESPSOURCE_NONE = 0,
        RESPSOURCE_UNKNOWN = 1,
    }

    /// <summary>
    /// Numbered 0 to 2 with ECGTEST as the default value of the type.
    /// </summary>
    public enum SessionSpecies
    {
        ECGTEST = 0,
        ULTRARECORD = 1,
        SPIROTEST = 2,
    }

    /// <summary>
    /// Zero means no extended status; 1 through 7 each name one distinct condition, not bits to
    /// combine.
    /// </summary>
    public enum SpO2ExtStatus
    {
        SPO2EXTSTATUS_NONE = 0,
        SPO2_NOPROBE = 1,
        SPO2_NOTAVAIL = 2,
        SPO2_OUT_OF_TRACK = 3,
        SPO2_BAD = 4,
        SPO2_WAIT = 5,
        SPO2_SENSOR_BAD = 6,
        SPO2_FROZEN = 7,
    }

    public enum SpO2Method
    {
        SPO2METHOD_NONE = 0,
        SPO2METHOD_UNKNOWN = 1,
        SPO2METHOD_MANUAL = 2,
        SPO2METHOD_DEVICE = 3,
        SPO2METHOD_REMOTE = 4,
    }

    public enum SpO2Mode
    {
        SPO2MODE_NONE = 0,
        SPO2MODE_UNKNOWN = 1,
    }

    /// <summary>
    /// Only 0, 1 and 10 through 13 are named; the module constants start at 10 just as in
    /// PatientSource and TempModule.
    /// </summary>
    public enum SpO2Module
    {
        SPO2SOURCE_NONE = 0,
        SPO2SOURCE_UNKNOWN = 1,
        NONIN = 10,
        NELLCOR_MP205 = 11,
        NELLCOR_MP506 = 12,
        MASIMO_MS11 = 13,
    }

    /// <summary>
    /// DEG_F is 0, so an unset TempDisplayUnits field or default(TempDisplayUnits) reads as
    /// Fahrenheit, not Celsius.
    /// </summary>
    public enum TempDisplayUnits
    {
        DEG_F = 0,
        DEG_C = 1,
    }

    /// <summary>
    /// The FINAL_ group (1–5) and MONITOR_ group (6–10) list the same five conditions in the same
    /// order, so each MONITOR_ value is its FINAL_ counterpart plus 5: FINAL_OVER_TEMP 2 pairs with
    /// MONITOR_OVER_TEMP 7, and FINAL_UNDER_TEMP_POSITION 5 with MONITOR_UNDER_TEMP_POSITION 10.
    /// </summary>
    public enum TempExtStatus
    {
        TEMPEXTSTATUS_NONE = 0,
        FINAL_POSITION = 1,
        FINAL_OVER_TEMP = 2,
        FINAL_OVER_TEMP_POSITION = 3,
        FINAL_UNDER_TEMP = 4,
        FINAL_UNDER_TEMP_POSITION = 5,
        MONITOR_POSITION = 6,
        MONITOR_OVER_TEMP = 7,
        MONITOR_OVER_TEMP_POSITION = 8,
        MONITOR_UNDER_TEMP = 9,
        MONITOR_UNDER_TEMP_POSITION = 10,
    }

    /// <summary>
    /// Shares 0 through 4 with the other Method enums and adds PREDICT, MONITOR and IR from 10
    /// upward.
    /// </summary>
    public enum TempMethod
    {
        TEMPMETHOD_NONE = 0,
        TEMPMETHOD_UNKNOWN = 1,
        TEMPMETHOD_MANUAL = 2,
        TEMPMETHOD_DEVICE = 3,
        TEMPMETHOD_REMOTE = 4,
        PREDICT = 10,
        MONITOR = 11,
        IR = 12,
    }

    /// <summary>
    /// Site constants run from 10 to 15 after the shared NONE and UNKNOWN.
    /// </summary>
    public enum TempMode
    {
        TEMPMODE_NONE = 0,
        TEMPMODE_UNKNOWN = 1,
        ORAL = 10,
        RECTAL = 11,
        PED_AXIL = 12,
        CAL_KEY = 13,
        ADULT_AXIL = 14,
        TYMPANIC = 15,
    }

    public enum TempModule
    {
        TEMPMOD_NONE = 0,
        TEMPMOD_UNKNOWN = 1,
        SURETEMP_SW = 10,
        SURETEMP = 11,
        SURETEMP_PLUS = 12,
        BRAUN_PRO4000 = 13,
    }

    /// <summary>
    /// Numbered apart from TempMode, so casting between the two is wrong: SURETEMP_ADULT_AXIL is 11
    /// while TempMode.ADULT_AXIL is 14, and 11 in TempMode is RECTAL; only PED_AXIL happens to be
    /// 12 in both.
    /// </summary>
    public enum TempSureTempMode
    {
        SURETEMP_NONE = 0,
        SURETEMP_UNKNOWN = 1,
        SURETEMP_ORAL = 10,
        SURETEMP_ADULT_AXIL = 11,
        SURETEMP_PED_AXIL = 12,
        SURETEMP_LAST = 13,
    }

    /// <summary>
    /// ClassInterfaceType.None means no class interface is generated, so the members are reached
    /// through the implemented interfaces; FHidden only hides the type from type-library browsers.
    /// Config wrappers put Read at DispId 0x15 and Execute at 0x16, and their properties start at
    /// DispId 1.
    /// </summary>
    [ComImport,
     Guid("5E97F905-6B21-441F-B9E0-18626A94E873"),
     ClassInterface(ClassInterfaceType.None),
     TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WABMIConfigClass : IBMIConfig, WABMIConfig
    {
        /// <summary>
        /// The MarshalAs(UnmanagedType.Struct) on an object parameter sends it as a VARIANT, and
        /// Optional lets callers omit it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        public virtual extern void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// Pairs a command identifier with an optional VARIANT of parameters; the same Execute
        /// signature recurs on every config and data wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// Getter-only properties, so these settings can be read but not changed through this
        /// wrapper.
        /// </summary>
        public virtual extern bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern WeightDisplayUnits WeightDisplayUnits { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        public virtual extern HeightDisplayUnits HeightDisplayUnits { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
    }

    /// <summary>
    /// The data wrappers share one layout: Request 0x15, Properties 0x16, GetParams 0x17, Execute
    /// 0x18 and GetErrorData 0x19, with read-only properties numbered from DispId 1.
    /// </summary>
    [ComImport,
     ClassInterface(ClassInterfaceType.None),
     TypeLibType(TypeLibTypeFlags.FHidden),
     Guid("41C1EBEC-C73E-4327-9F3B-86B7D709D3E6")]
    public class WABMIDataClass : IBMIData, WABMIData
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// The returned interface pointer is wrapped in a runtime callable wrapper, so the caller
        /// gets an ISDKConfig reference to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();

        /// <summary>
        /// Selects one parameter set by its WASDKParamSetID and returns it as an ISDKParams
        /// interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// A System.DateTime property on a COM type is marshalled as an OLE DATE value.
        /// </summary>
        public virtual extern System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        /// <summary>
        /// WEIGHT and HEIGHT come back as raw integers; this wrapper applies no unit conversion.
        /// </summary>
        public virtual extern int WEIGHT { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        public virtual extern int HEIGHT { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
        public virtual extern BMIExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; }
        public virtual extern BMISource Source { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; }
        public virtual extern BMIMode Mode { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; }
        public virtual extern BMIMethod Method { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] get; }
    }

    /// <summary>
    /// Has only the five shared data methods and no properties of its own, so any battery values
    /// must come through those methods.
    /// </summary>
    [ComImport,
     Guid("B4A1C953-E771-4C21-99B4-D47364A5E1FB"),
     ClassInterface(ClassInterfaceType.None),
     TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WABatteryDataClass : IBatteryData, WABatteryData
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }

    /// <summary>
    /// Has only Read and Execute and no properties, unlike WABMIConfigClass.
    /// </summary>
    [ComImport,
     TypeLibType(TypeLibTypeFlags.FHidden),
     ClassInterface(ClassInterfaceType.None),
     Guid("56263FD5-FAD9-4AD6-9F6F-85961B5F5A0B")]
    public class WAClinicianConfigClass : IClinicianConfig, WAClinicianConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        public virtual extern void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }

    /// <summary>
    /// Same five-method data layout as the other data wrappers, with properties at DispIds 1 to 7.
    /// </summary>
    [ComImport,
     TypeLibType(TypeLibTypeFlags.FHidden),
     Guid("E6A2F933-D715-4320-8932-7FF74C9EB4AC"),
     ClassInterface(ClassInterfaceType.None)]
    public class WAClinicianDataClass : IClinicianData, WAClinicianData
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        public virtual extern System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        public virtual extern ClinicianExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        public virtual extern ClinicianSource Source { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
        public virtual extern ClinicianMode Mode { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
        public virtual extern ClinicianMethod Method { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; }
        /// <summary>
        /// The BStr return marshalling turns the COM string into a managed string.
        /// </summary>
        public virtual extern string Identifier { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Item returns the element as a raw IUnknown, so the caller must cast it to the expected
    /// interface; that cast makes the runtime query the COM object and throws InvalidCastException
    /// if the interface is not supported.
    /// </summary>
    [ComImport,
     TypeLibType(TypeLibTypeFlags.FHidden),
     ClassInterface(ClassInterfaceType.None),
     Guid("F0C4030F-184F-4D92-ACE1-09CF54F6D2C5")]
    public class WAComponentsClass : IComponents, WAComponents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        public virtual extern object Item([In] WASDKObjectID id);
    }

    /// <summary>
    /// Transports are addressed by the triple of protocol, transport type and string key;
    /// GetTransport, AddTransport and RemoveTransport all take that same triple.
    /// </summary>
    [ComImport,
     ClassInterface(ClassInterfaceType.None),
     Guid("C6393D6C-EFBB-44BA-80A6-97AF341698CB"),
     TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WAConfigManagerClass : IConfigManager, WAConfigManager
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAConfigElement GetTransport(
            [In] WASDKProtocol sdkProtocol,
            [In] WASDKTransport sdkTransport,
            [In, MarshalAs(UnmanagedType.BStr)] string transportKey);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAConfigElement AddTransport(
            [In] WASDKProtocol sdkProtocol,
            [In] WASDKTransport sdkTransport,
            [In, MarshalAs(UnmanagedType.BStr)] string transportKey);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void RemoveTransport(
            [In] WASDKProtocol sdkProtocol,
            [In] WASDKTransport sdkTransport,
            [In, MarshalAs(UnmanagedType.BStr)] string transportKey);

        /// <summary>
        /// Load takes no argument, while LoadFile names the configuration file to read explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void Load();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void LoadFile([In, MarshalAs(UnmanagedType.BStr)] string bszConfigFile);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void Save([In] bool bSaveAndRelease);
        /// <summary>
        /// Exposed as its own call, separate from Save and its bSaveAndRelease flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void ReleaseConfig();
    }

    /// <summary>
    /// As the only creatable class here, constructing it with new makes the runtime create the COM
    /// object by its Guid, which needs that class registered on the machine. The other wrappers are
    /// returned by its methods.
    /// </summary>
    [ComImport,
     Guid("68ABACA1-017C-4738-AAB4-03B13DC751F7"),
     ClassInterface(ClassInterfaceType.None),
     TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class WAConnectivityATLClass : IWAConnectivity, WAConnectivityATL
    {
        /// <summary>
        /// The path argument is an optional VARIANT and may be left out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void Connect([In, Optional, MarshalAs(UnmanagedType.Struct)] object varPathname);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void Disconnect();

        /// <summary>
        /// Returns the WAConfigManager whose transport methods are declared in
        /// WAConfigManagerClass.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAConfigManager Configuration();

        /// <summary>
        /// Returns the WADevices collection, the object that raises DeviceArrival and
        /// DeviceRemoval.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WADevices GetDevices();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern bool IsConnected();
    }

    /// <summary>
    /// Unlike WAComponentsClass.Item, this Item is already typed, returning ISDKData for a
    /// WASDKObjectID.
    /// </summary>
    [ComImport,
     Guid("34168B33-3AE2-4E22-84D7-8CADB7151361"),
     ClassInterface(ClassInterfaceType.None),
     TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WADatumClass : IDatum, WADatum
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKData Item([In] WASDKObjectID id);
    }

    /// <summary>
    /// Set uses DispId 20, which is 0x14, so Set and Get (0x15) are adjacent dispatch numbers; both
    /// are keyed by a WASDKParamID with the value passed as a VARIANT.
    /// </summary>
    [ComImport,
     Guid("41146466-F7F7-4E5C-AE33-0F204B83A369"),
     ClassInterface(ClassInterfaceType.None),
     TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WADeviceCommandParamsClass : IDeviceCommandParams, WADeviceCommandParams
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern void Set([In] WASDKParamID id, [In, MarshalAs(UnmanagedType.Struct)] object newVal);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object Get([In] WASDKParamID id);
    }

    /// <summary>
    /// Config wrapper with only Read and Execute, like WAClinicianConfigClass.
    /// </summary>
    [ComImport,
     ClassInterface(ClassInterfaceType.None),
     TypeLibType(TypeLibTypeFlags.FHidden),
     Guid("08B79412-57EC-4078-B714-DB913AF95787")]
    public class WADeviceConfigClass : IDeviceConfig, WADeviceConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        public virtual extern void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }

    /// <summary>
    /// Adds navigation methods at DispIds 7 to 12 and device description properties at 1 to 6 to
    /// the shared data-method layout at 0x15 to 0x19.
    /// </summary>
    [ComImport,
     ClassInterface(ClassInterfaceType.None),
     TypeLibType(TypeLibTypeFlags.FHidden),
     Guid("985AE982-C747-4853-8CE7-536E67730F10")]
    public class WADeviceDataClass : IDeviceData, WADeviceData
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x15)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        /// <summary>
        /// Returns the patient data wrapper tied to this device; ActiveClinician below does the
        /// same for clinician data.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAPatientData ActivePatient();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAClinicianData ActiveClinician();

        /// <summary>
        /// GetComponents and GetDatum return the collections whose Item lookups are keyed by
        /// WASDKObjectID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAComponents GetComponents();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAModules GetModules();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WARecords GetRecords();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WADatum GetDatum();
        /// <summary>
        /// The property is named DateTime, so inside this class the bare name would refer to the
        /// property; the type is written as System.DateTime to avoid that clash.
        /// </summary>
        public virtual extern System.DateTime DateTime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        /// <summary>
        /// Returned as a plain integer, with no unit given in this wrapper.
        /// </summary>
        public virtual extern int RunTime { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        public virtual extern string ModelName { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        public virtual extern string SerialNumber { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        public virtual extern string DeviceGUID { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        public virtual extern string ModelNumber { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// ComSourceInterfaces names _IDevicesEvents as the COM event source, listed in a
    /// null-separated string that ends with a double null. Implementing _IDevicesEvents_Event lets
    /// managed code subscribe to its events.
    /// </summary>
    [ComImport,
     ClassInterface(ClassInterfaceType.None),
     Guid("3DAAAE77-6882-44B1-AB11-6277F1A7F81F"),
     TypeLibType(TypeLibTypeFlags.FHidden),
     ComSourceInterfaces("MelreFen._IDevicesEvents\0\0")]
    public class WADevicesClass : IDevices, WADevices, _IDevicesEvents_Event
    {
        /// <summary>
        /// Devices are looked up by integer position, not by WASDKObjectID as in the components and
        /// datum collections.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WADeviceData Item([In] int index);
        /// <summary>
        /// Adding a handler with += goes through the runtime's COM event glue, which links the
        /// delegate to the _IDevicesEvents source; DeviceRemoval below works the same way.
        /// </summary>
        public virtual extern event _IDevicesEvents_DeviceArrivalEventHandler DeviceArrival;
        public virtual extern event _IDevicesEvents_DeviceRemovalEventHandler DeviceRemoval;
    }
}
