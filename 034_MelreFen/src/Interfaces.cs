namespace MelreFen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    // Interfaces the classes of this assembly and its callers (037/038/039) name and nothing declared.
    // Those with a [TypeIdentifier] copy in 038/039 keep that copy's IID and members (the fullest copy).
    // The others appear with no IID anywhere in the tree: they are declared as plain interfaces, with
    // the members their *Class wrapper declares, rather than under an invented IID.

    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ISDKData
    {
        [DispId(0x15)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();
        [DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKParams GetParams([In] WASDKParamSetID id);
        [DispId(0x18)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }

    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ISDKConfig
    {
        [DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }

    [ComImport, Guid("D7FB4314-70A9-409B-A861-95F7136CE3EF"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ISDKParams
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        void Set([In] WASDKParamID id, [In, MarshalAs(UnmanagedType.Struct)] object newVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Get([In] WASDKParamID id);
    }

    /// <summary>
    /// Error details of the last failed reading (members as the callers read them).
    /// </summary>
    public interface WAErrorData
    {
        string Description { [return: MarshalAs(UnmanagedType.BStr)] get; }
        int ErrClassID { get; }
        int ErrorCode { get; }
        string ErrorText { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// A transport entry of the SDK configuration; no member is called.
    /// </summary>
    public interface WAConfigElement
    {
    }

    [ComImport, Guid("47136CA3-20FE-423D-A3E0-AED0E01A257D"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IWAConnectivity
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void Connect([In, Optional, MarshalAs(UnmanagedType.Struct)] object varPathname);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAConfigManager Configuration();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WADevices GetDevices();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        bool IsConnected();
    }

    public interface IComponents
    {
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object Item([In] WASDKObjectID id);
    }

    public interface IDatum
    {
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKData Item([In] WASDKObjectID id);
    }

    public interface IRecords
    {
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WARecordData Item([In] WASDKObjectID id);
    }

    public interface IConfigManager
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAConfigElement GetTransport([In] WASDKProtocol sdkProtocol, [In] WASDKTransport sdkTransport, [In, MarshalAs(UnmanagedType.BStr)] string transportKey);
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAConfigElement AddTransport([In] WASDKProtocol sdkProtocol, [In] WASDKTransport sdkTransport, [In, MarshalAs(UnmanagedType.BStr)] string transportKey);
        [DispId(3)]
        void RemoveTransport([In] WASDKProtocol sdkProtocol, [In] WASDKTransport sdkTransport, [In, MarshalAs(UnmanagedType.BStr)] string transportKey);
        [DispId(4)]
        void Load();
        [DispId(5)]
        void LoadFile([In, MarshalAs(UnmanagedType.BStr)] string bszConfigFile);
        [DispId(6)]
        void Save([In] bool bSaveAndRelease);
        [DispId(7)]
        void ReleaseConfig();
    }

    public interface ISessionData : ISDKData
    {
        [DispId(13)]
        int GetCount();
    }

    public interface IBatteryData : ISDKData { }
    public interface IRecordData : ISDKData { }
    public interface IRespData : ISDKData { }
    public interface IClinicianConfig : ISDKConfig { }
    public interface IDeviceConfig : ISDKConfig { }
    public interface IRespConfig : ISDKConfig { }
    public interface ITempConfig : ISDKConfig { }
    public interface IDeviceCommandParams : ISDKParams { }
    public interface IRecordIndexerParams : ISDKParams { }
    public interface ISessionMemoryParams : ISDKParams { }

    [ComImport, Guid("A80E6126-72C3-4612-A55A-66057D309DED"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IClinicianData : ISDKData
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(3)]
        ClinicianExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        ClinicianSource Source { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(5)]
        ClinicianMode Mode { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(6)]
        ClinicianMethod Method { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        string Identifier { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, Guid("B4CCD204-C9CA-40B7-9F0C-796980E72220"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ISpO2Config : ISDKConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        SpO2Module InstalledModule { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport, Guid("2101C8CF-C69D-4E8F-ACDB-12FDB8A600B5"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ISpO2Data : ISDKData
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(3)]
        int Sat { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        int HR { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(5)]
        SpO2ExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(6)]
        SpO2Module Source { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        SpO2Mode Mode { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(8)]
        SpO2Method Method { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport, Guid("A8F837E7-A335-4800-AE70-201AC1169298"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ITempData : ISDKData
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(3)]
        TempExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        TempModule Source { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(5)]
        TempMode Mode { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(6)]
        TempMethod Method { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        float TEMPERATURE { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport, Guid("DE3D517C-D208-486F-A25C-A4C3DF3C6086"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IWeightConfig : ISDKConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        bool ManualWeight { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(3)]
        WeightDisplayUnits DisplayUnits { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        int WeightDefault { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport, Guid("E4661275-9113-4BA8-B007-20875C7C3440"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IWeightData : ISDKData
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(3)]
        int WEIGHT { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        bool Stabilization { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(5)]
        WeightExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(6)]
        WeightMode Mode { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        WeightMethod Method { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(8)]
        WeightSource Source { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport, Guid("60919D88-E480-4A4B-B7C6-85B81F0F00A3"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IBMIConfig : ISDKConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        WeightDisplayUnits WeightDisplayUnits { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(3)]
        HeightDisplayUnits HeightDisplayUnits { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport, Guid("EDE381EB-223F-4FE8-9F78-BAEE94DBD523"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IBMIData : ISDKData
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(3)]
        int WEIGHT { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        int HEIGHT { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(6)]
        BMIExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        BMISource Source { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(8)]
        BMIMode Mode { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(9)]
        BMIMethod Method { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    // Coclass interfaces (tlbimp form): `new WAx()` creates WAxClass; each carries the IID of its default
    // interface where that IID is known.
    [ComImport, Guid("60919D88-E480-4A4B-B7C6-85B81F0F00A3"), CoClass(typeof(WABMIConfigClass))]
    public interface WABMIConfig : IBMIConfig { }
    [ComImport, Guid("EDE381EB-223F-4FE8-9F78-BAEE94DBD523"), CoClass(typeof(WABMIDataClass))]
    public interface WABMIData : IBMIData { }
    public interface WABatteryData : IBatteryData { }
    public interface WAClinicianConfig : IClinicianConfig { }
    [ComImport, Guid("A80E6126-72C3-4612-A55A-66057D309DED"), CoClass(typeof(WAClinicianDataClass))]
    public interface WAClinicianData : IClinicianData { }
    public interface WAComponents : IComponents { }
    public interface WAConfigManager : IConfigManager { }
    [ComImport, Guid("47136CA3-20FE-423D-A3E0-AED0E01A257D"), CoClass(typeof(WAConnectivityATLClass))]
    public interface WAConnectivityATL : IWAConnectivity { }
    public interface WADatum : IDatum { }
    public interface WADeviceCommandParams : IDeviceCommandParams { }
    public interface WADeviceConfig : IDeviceConfig { }
    [ComImport, Guid("709389AD-06F3-44CE-A991-5A80BF94B711"), CoClass(typeof(WADeviceDataClass))]
    public interface WADeviceData : IDeviceData { }
    [ComImport, Guid("D45A2074-C1E9-4D66-B1E4-D4C766074E5C"), CoClass(typeof(WADevicesClass))]
    public interface WADevices : IDevices, _IDevicesEvents_Event { }
    [ComImport, Guid("8B3096C6-6D05-4890-A73A-AE947F81D414"), CoClass(typeof(WAErrorDataParamsClass))]
    public interface WAErrorDataParams : IErrorDataParams { }
    [ComImport, Guid("A112D85F-02E4-4061-B21A-104D464DB251"), CoClass(typeof(WAHeightConfigClass))]
    public interface WAHeightConfig : IHeightConfig { }
    [ComImport, Guid("C6970441-6318-4FA2-8CAA-6B86917BBB40"), CoClass(typeof(WAHeightDataClass))]
    public interface WAHeightData : IHeightData { }
    [ComImport, Guid("FE8FFC98-F055-45A1-8ACE-90E1585689ED"), CoClass(typeof(WALocationClass))]
    public interface WALocation : ILocation { }
    [ComImport, Guid("8DA21CE6-3589-4AC9-AD2B-C393F2352ABB"), CoClass(typeof(WAModuleConfigClass))]
    public interface WAModuleConfig : IModuleConfig { }
    [ComImport, Guid("D6CD438A-8863-4E52-BAE2-06437E56822B"), CoClass(typeof(WAModuleDataClass))]
    public interface WAModuleData : IModuleData { }
    [ComImport, Guid("50ED434B-3E05-48E4-AD14-4A636F710348"), CoClass(typeof(WAModuleIndexerParamsClass))]
    public interface WAModuleIndexerParams : IModuleIndexerParams { }
    [ComImport, Guid("84F29C32-3366-4A50-9D34-A3910C510C1A"), CoClass(typeof(WAModulesClass))]
    public interface WAModules : IModules { }
    [ComImport, Guid("98C02F70-9EFD-4719-819E-54AAC5484D5E"), CoClass(typeof(WANIBPConfigClass))]
    public interface WANIBPConfig : INIBPConfig { }
    [ComImport, Guid("42511108-2F1B-48A4-ABAC-18A725F2F7FA"), CoClass(typeof(WANIBPDataClass))]
    public interface WANIBPData : INIBPData { }
    [ComImport, Guid("AB33AF75-5065-4084-9343-A1E761CA713F"), CoClass(typeof(WAPainConfigClass))]
    public interface WAPainConfig : IPainConfig { }
    [ComImport, Guid("FD38C42E-9655-42E2-A8F3-4726F990EF75"), CoClass(typeof(WAPainDataClass))]
    public interface WAPainData : IPainData { }
    [ComImport, Guid("6B727540-4CBC-4CC0-B66A-654F4DCB2261"), CoClass(typeof(WAPatientConfigClass))]
    public interface WAPatientConfig : IPatientConfig { }
    [ComImport, Guid("D263EC4E-FD05-46A9-8B33-2E36EBBFF0F2"), CoClass(typeof(WAPatientDataClass))]
    public interface WAPatientData : IPatientData { }
    [ComImport, Guid("AD6DB71F-9B84-414E-A882-8E37E951CFDD"), CoClass(typeof(WARecordConfigClass))]
    public interface WARecordConfig : IRecordConfig { }
    public interface WARecordData : IRecordData { }
    public interface WARecordIndexerParams : IRecordIndexerParams { }
    public interface WARecords : IRecords { }
    public interface WARespConfig : IRespConfig { }
    public interface WARespData : IRespData { }
    public interface WASessionData : ISessionData, _ISessionDataEvents_Event { }
    public interface WASessionMemoryParams : ISessionMemoryParams { }
    [ComImport, Guid("B4CCD204-C9CA-40B7-9F0C-796980E72220"), CoClass(typeof(WASpO2ConfigClass))]
    public interface WASpO2Config : ISpO2Config { }
    [ComImport, Guid("2101C8CF-C69D-4E8F-ACDB-12FDB8A600B5"), CoClass(typeof(WASpO2DataClass))]
    public interface WASpO2Data : ISpO2Data { }
    public interface WATempConfig : ITempConfig { }
    [ComImport, Guid("A8F837E7-A335-4800-AE70-201AC1169298"), CoClass(typeof(WATempDataClass))]
    public interface WATempData : ITempData { }
    [ComImport, Guid("DE3D517C-D208-486F-A25C-A4C3DF3C6086"), CoClass(typeof(WAWeightConfigClass))]
    public interface WAWeightConfig : IWeightConfig { }
    [ComImport, Guid("E4661275-9113-4BA8-B007-20875C7C3440"), CoClass(typeof(WAWeightDataClass))]
    public interface WAWeightData : IWeightData { }

    // Managed event side of the SDK's source interfaces (tlbimp form). Hooking an event on the COM
    // object goes through _IDevicesEvents_EventProvider, which advises a sink on the connection point.
    [ComEventInterface(typeof(_IDevicesEvents), typeof(_IDevicesEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IDevicesEvents_Event
    {
        event _IDevicesEvents_DeviceArrivalEventHandler DeviceArrival;
        event _IDevicesEvents_DeviceRemovalEventHandler DeviceRemoval;
    }

    [ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _ISessionDataEvents_Event
    {
        event _ISessionDataEvents_DataArrivalEventHandler DataArrival;
    }

    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IDevicesEvents_SinkHelper : _IDevicesEvents
    {
        public _IDevicesEvents_DeviceArrivalEventHandler m_DeviceArrivalDelegate;
        public _IDevicesEvents_DeviceRemovalEventHandler m_DeviceRemovalDelegate;
        public int m_dwCookie;

        public void DeviceArrival(string bszDeviceID, WADeviceData pDevice)
        {
            if (m_DeviceArrivalDelegate != null) m_DeviceArrivalDelegate(bszDeviceID, pDevice);
        }

        public void DeviceRemoval(string bszDeviceID)
        {
            if (m_DeviceRemovalDelegate != null) m_DeviceRemovalDelegate(bszDeviceID);
        }
    }

    internal sealed class _IDevicesEvents_EventProvider : _IDevicesEvents_Event, IDisposable
    {
        private readonly IConnectionPointContainer m_container;
        private IConnectionPoint m_connectionPoint;
        private readonly System.Collections.Generic.List<_IDevicesEvents_SinkHelper> m_sinks = new System.Collections.Generic.List<_IDevicesEvents_SinkHelper>();

        public _IDevicesEvents_EventProvider(object source)
        {
            m_container = (IConnectionPointContainer)source;
        }

        private _IDevicesEvents_SinkHelper Advise()
        {
            if (m_connectionPoint == null)
            {
                Guid iid = typeof(_IDevicesEvents).GUID;
                m_container.FindConnectionPoint(ref iid, out m_connectionPoint);
            }
            _IDevicesEvents_SinkHelper sink = new _IDevicesEvents_SinkHelper();
            m_connectionPoint.Advise(sink, out sink.m_dwCookie);
            m_sinks.Add(sink);
            return sink;
        }

        private void Unadvise(Predicate<_IDevicesEvents_SinkHelper> match)
        {
            _IDevicesEvents_SinkHelper sink = m_sinks.Find(match);
            if (sink != null)
            {
                m_connectionPoint.Unadvise(sink.m_dwCookie);
                m_sinks.Remove(sink);
            }
        }

        public event _IDevicesEvents_DeviceArrivalEventHandler DeviceArrival
        {
            add { lock (this) Advise().m_DeviceArrivalDelegate = value; }
            remove { lock (this) Unadvise(s => s.m_DeviceArrivalDelegate == value); }
        }

        public event _IDevicesEvents_DeviceRemovalEventHandler DeviceRemoval
        {
            add { lock (this) Advise().m_DeviceRemovalDelegate = value; }
            remove { lock (this) Unadvise(s => s.m_DeviceRemovalDelegate == value); }
        }

        public void Dispose()
        {
            lock (this)
            {
                foreach (_IDevicesEvents_SinkHelper sink in m_sinks) m_connectionPoint.Unadvise(sink.m_dwCookie);
                m_sinks.Clear();
            }
        }
    }
}
