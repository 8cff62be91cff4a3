/*
 * Declares a managed view of an unmanaged SDK: interfaces that expose clinician, patient, device,
 * module, location, blood-pressure, SpO2, temperature, height and weight readings and settings,
 * plus the enums those members return. Code reaches an interface by casting a COM object to it.
 * The runtime then issues a QueryInterface for that interface's Guid. Each call goes to a slot or
 * DispId that must match the unmanaged type library. Several data interfaces return a base
 * ISDKConfig from Properties, which is cast on to the matching config interface. The module
 * interface hands out an ISDKParams object whose Set takes VARIANT values.
 */
using System.Runtime.InteropServices;

namespace MelreFen
{
    /// <summary>
    /// Casting a COM object to this type issues a QueryInterface for the Guid above, and throws
    /// InvalidCastException if the object refuses it. ComImport interfaces default to dual, so
    /// declaration order fixes the function-table slots, whatever the DispIds say. Request comes
    /// first even though its DispId is 21, and sorting members by DispId would shift every slot.
    /// .NET interop does not lay out base-interface members in a derived interface, so any member
    /// needed through this type has to be declared here.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("A80E6126-72C3-4612-A55A-66057D309DED")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IClinicianData : ISDKData
    {
        /// <summary>
        /// pParamSet travels as a VARIANT. Optional lets a caller leave it out, and a managed int,
        /// string or COM object becomes the matching VARIANT type.
        /// </summary>
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// The unmanaged DATE arrives as a System.DateTime with Kind Unspecified, so no time-zone
        /// conversion is applied.
        /// </summary>
        System.DateTime STime { [System.Runtime.InteropServices.DispId(1)] get; }

        DataStatus Status { [System.Runtime.InteropServices.DispId(2)] get; }

        ClinicianExtStatus ExtStatus { [System.Runtime.InteropServices.DispId(3)] get; }

        ClinicianSource Source { [System.Runtime.InteropServices.DispId(4)] get; }

        ClinicianMode Mode { [System.Runtime.InteropServices.DispId(5)] get; }

        ClinicianMethod Method { [System.Runtime.InteropServices.DispId(6)] get; }

        /// <summary>
        /// The marshaler copies the BSTR into a managed string and frees it. A null BSTR comes back
        /// as null, not as an empty string.
        /// </summary>
        string Identifier { [System.Runtime.InteropServices.DispId(7)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Inside this interface the name DateTime refers to the property below, so the property's type
    /// has to be written as System.DateTime to compile.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("709389AD-06F3-44CE-A991-5A80BF94B711")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IDeviceData : ISDKData
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        System.DateTime DateTime { [System.Runtime.InteropServices.DispId(1)] get; }

        int RunTime { [System.Runtime.InteropServices.DispId(2)] get; }

        string ModelName { [System.Runtime.InteropServices.DispId(3)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        string SerialNumber { [System.Runtime.InteropServices.DispId(4)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        string DeviceGUID { [System.Runtime.InteropServices.DispId(5)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        string ModelNumber { [System.Runtime.InteropServices.DispId(6)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        /// <summary>
        /// Each of these methods returns an interface pointer wrapped in a runtime callable
        /// wrapper. The wrapper keeps a reference on the unmanaged object until it is collected or
        /// released with Marshal.ReleaseComObject.
        /// </summary>
        [System.Runtime.InteropServices.DispId(7)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        WAPatientData ActivePatient();

        [System.Runtime.InteropServices.DispId(8)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        WAClinicianData ActiveClinician();

        [System.Runtime.InteropServices.DispId(9)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        WAComponents GetComponents();

        [System.Runtime.InteropServices.DispId(10)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        WAModules GetModules();

        [System.Runtime.InteropServices.DispId(12)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        WADatum GetDatum();
    }

    /// <summary>
    /// This is one of four config interfaces in this file that derive from ISDKConfig. A
    /// Properties() result from IHeightData is cast to it, and the cast throws InvalidCastException
    /// if the object underneath is a different config.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("A112D85F-02E4-4061-B21A-104D464DB251")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IHeightConfig : ISDKConfig
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Read([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// A VARIANT_BOOL is marshaled here, so zero reads as false and any nonzero value reads as
        /// true.
        /// </summary>
        bool Enabled { [System.Runtime.InteropServices.DispId(1)] get; }

        bool ManualHeight { [System.Runtime.InteropServices.DispId(2)] get; }

        HeightDisplayUnits DisplayUnits { [System.Runtime.InteropServices.DispId(3)] get; }

        int HeightDefault { [System.Runtime.InteropServices.DispId(4)] get; }
    }

    /// <summary>
    /// Properties returns only the base ISDKConfig. Reading Enabled, ManualHeight, DisplayUnits or
    /// HeightDefault takes a second cast, to IHeightConfig.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("C6970441-6318-4FA2-8CAA-6B86917BBB40")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IHeightData : ISDKData
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// The same Properties slot at DispId 22 appears on the height, blood-pressure, SpO2 and
        /// weight data interfaces, each returning ISDKConfig.
        /// </summary>
        [System.Runtime.InteropServices.DispId(22)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISDKConfig Properties();

        System.DateTime STime { [System.Runtime.InteropServices.DispId(1)] get; }

        DataStatus Status { [System.Runtime.InteropServices.DispId(2)] get; }

        int HEIGHT { [System.Runtime.InteropServices.DispId(3)] get; }

        HeightExtStatus ExtStatus { [System.Runtime.InteropServices.DispId(4)] get; }

        HeightMode Mode { [System.Runtime.InteropServices.DispId(5)] get; }

        HeightMethod Method { [System.Runtime.InteropServices.DispId(6)] get; }

        HeightSource Source { [System.Runtime.InteropServices.DispId(7)] get; }
    }

    /// <summary>
    /// Besides Request, the only member here is id. The lowercase name matters only to managed
    /// callers, because calls bind through DispId 1 or the slot position.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("FE8FFC98-F055-45A1-8ACE-90E1585689ED")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface ILocation : ISDKData
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        string id { [System.Runtime.InteropServices.DispId(1)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    }

    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("D6CD438A-8863-4E52-BAE2-06437E56822B")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IModuleData : ISDKData
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// The id is passed by value. The returned ISDKParams is its own COM object and has to be
        /// cast or called separately; its Set writes one value per call.
        /// </summary>
        [System.Runtime.InteropServices.DispId(23)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISDKParams GetParams([In] WASDKParamSetID id);

        string Version { [System.Runtime.InteropServices.DispId(1)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }

        string Description { [System.Runtime.InteropServices.DispId(2)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Both properties return two-member enums. An unexpected number from the unmanaged side is not
    /// rejected; it is kept as its raw value.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("98C02F70-9EFD-4719-819E-54AAC5484D5E")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface INIBPConfig : ISDKConfig
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Read([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        NIBPDisplayUnits DisplayUnits { [System.Runtime.InteropServices.DispId(1)] get; }

        NIBPMAPDisplay MAPDisplay { [System.Runtime.InteropServices.DispId(2)] get; }
    }

    /// <summary>
    /// Systolic, Diastolic, MAP and HR are separate getters. Each one is its own call across the
    /// COM boundary rather than a single snapshot read.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("42511108-2F1B-48A4-ABAC-18A725F2F7FA")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface INIBPData : ISDKData
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        [System.Runtime.InteropServices.DispId(22)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISDKConfig Properties();

        /// <summary>
        /// GetErrorData sits at DispId 25 on the blood-pressure, SpO2 and temperature data
        /// interfaces, and pParams is an optional VARIANT on each.
        /// </summary>
        [System.Runtime.InteropServices.DispId(25)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        WAErrorData GetErrorData([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParams);

        System.DateTime STime { [System.Runtime.InteropServices.DispId(1)] get; }

        DataStatus Status { [System.Runtime.InteropServices.DispId(2)] get; }

        int Systolic { [System.Runtime.InteropServices.DispId(3)] get; }

        int Diastolic { [System.Runtime.InteropServices.DispId(4)] get; }

        int MAP { [System.Runtime.InteropServices.DispId(5)] get; }

        int HR { [System.Runtime.InteropServices.DispId(6)] get; }

        NIBPExtStatus ExtStatus { [System.Runtime.InteropServices.DispId(7)] get; }

        NIBPSource Source { [System.Runtime.InteropServices.DispId(8)] get; }

        NIBPMode Mode { [System.Runtime.InteropServices.DispId(9)] get; }

        NIBPMethod Method { [System.Runtime.InteropServices.DispId(10)] get; }
    }

    /// <summary>
    /// Its DispIds 1 through 7 line up with IClinicianData member for member, apart from the enum
    /// types. The Guids differ, though, so an object that answers one cast need not answer the
    /// other.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("D263EC4E-FD05-46A9-8B33-2E36EBBFF0F2")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IPatientData : ISDKData
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        System.DateTime STime { [System.Runtime.InteropServices.DispId(1)] get; }

        DataStatus Status { [System.Runtime.InteropServices.DispId(2)] get; }

        PatientExtStatus ExtStatus { [System.Runtime.InteropServices.DispId(3)] get; }

        PatientSource Source { [System.Runtime.InteropServices.DispId(4)] get; }

        PatientMode Mode { [System.Runtime.InteropServices.DispId(5)] get; }

        PatientMethod Method { [System.Runtime.InteropServices.DispId(6)] get; }

        string Identifier { [System.Runtime.InteropServices.DispId(7)] [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// This interface does not derive from ISDKData. Set takes newVal as a VARIANT, so the managed
    /// type passed picks the VARIANT type: an int becomes VT_I4, a string VT_BSTR and a bool
    /// VT_BOOL.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("D7FB4314-70A9-409B-A861-95F7136CE3EF")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface ISDKParams
    {
        [System.Runtime.InteropServices.DispId(20)]
        void Set([In] WASDKParamID id, [In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object newVal);
    }

    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("B4CCD204-C9CA-40B7-9F0C-796980E72220")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface ISpO2Config : ISDKConfig
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Read([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        bool Enabled { [System.Runtime.InteropServices.DispId(1)] get; }

        /// <summary>
        /// InstalledModule uses the same SpO2Module enum as ISpO2Data.Source, so the two values can
        /// be compared directly without conversion.
        /// </summary>
        SpO2Module InstalledModule { [System.Runtime.InteropServices.DispId(2)] get; }
    }

    /// <summary>
    /// Sat and HR are plain ints, and the Source property is typed SpO2Module rather than a
    /// separate source enum.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("2101C8CF-C69D-4E8F-ACDB-12FDB8A600B5")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface ISpO2Data : ISDKData
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        [System.Runtime.InteropServices.DispId(22)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISDKConfig Properties();

        [System.Runtime.InteropServices.DispId(25)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        WAErrorData GetErrorData([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParams);

        System.DateTime STime { [System.Runtime.InteropServices.DispId(1)] get; }

        DataStatus Status { [System.Runtime.InteropServices.DispId(2)] get; }

        int Sat { [System.Runtime.InteropServices.DispId(3)] get; }

        int HR { [System.Runtime.InteropServices.DispId(4)] get; }

        SpO2ExtStatus ExtStatus { [System.Runtime.InteropServices.DispId(5)] get; }

        SpO2Module Source { [System.Runtime.InteropServices.DispId(6)] get; }

        SpO2Mode Mode { [System.Runtime.InteropServices.DispId(7)] get; }

        SpO2Method Method { [System.Runtime.InteropServices.DispId(8)] get; }
    }

    /// <summary>
    /// Unlike the height, blood-pressure, SpO2 and weight data interfaces, this one has no
    /// Properties method. Its reading is a float, not an int.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("A8F837E7-A335-4800-AE70-201AC1169298")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface ITempData : ISDKData
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        [System.Runtime.InteropServices.DispId(25)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        WAErrorData GetErrorData([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParams);

        System.DateTime STime { [System.Runtime.InteropServices.DispId(1)] get; }

        DataStatus Status { [System.Runtime.InteropServices.DispId(2)] get; }

        TempExtStatus ExtStatus { [System.Runtime.InteropServices.DispId(3)] get; }

        TempModule Source { [System.Runtime.InteropServices.DispId(4)] get; }

        TempMode Mode { [System.Runtime.InteropServices.DispId(5)] get; }

        TempMethod Method { [System.Runtime.InteropServices.DispId(6)] get; }

        /// <summary>
        /// This is a 32-bit float. Widening it to double is exact but shows binary rounding: 37.1f
        /// printed as a double comes out near 37.0999985.
        /// </summary>
        float TEMPERATURE { [System.Runtime.InteropServices.DispId(7)] get; }
    }

    /// <summary>
    /// As with IHeightConfig, this is reached by casting IWeightData.Properties() to this type.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("DE3D517C-D208-486F-A25C-A4C3DF3C6086")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IWeightConfig : ISDKConfig
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Read([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        bool Enabled { [System.Runtime.InteropServices.DispId(1)] get; }

        bool ManualWeight { [System.Runtime.InteropServices.DispId(2)] get; }

        WeightDisplayUnits DisplayUnits { [System.Runtime.InteropServices.DispId(3)] get; }

        int WeightDefault { [System.Runtime.InteropServices.DispId(4)] get; }
    }

    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("E4661275-9113-4BA8-B007-20875C7C3440")]
    [System.Runtime.InteropServices.TypeIdentifier]
    public interface IWeightData : ISDKData
    {
        [System.Runtime.InteropServices.DispId(21)]
        void Request([In][System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pParamSet);

        [System.Runtime.InteropServices.DispId(22)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ISDKConfig Properties();

        System.DateTime STime { [System.Runtime.InteropServices.DispId(1)] get; }

        DataStatus Status { [System.Runtime.InteropServices.DispId(2)] get; }

        int WEIGHT { [System.Runtime.InteropServices.DispId(3)] get; }

        /// <summary>
        /// Stabilization is marshaled from a VARIANT_BOOL like the other bool members.
        /// </summary>
        bool Stabilization { [System.Runtime.InteropServices.DispId(4)] get; }

        WeightExtStatus ExtStatus { [System.Runtime.InteropServices.DispId(5)] get; }

        WeightMode Mode { [System.Runtime.InteropServices.DispId(6)] get; }

        WeightMethod Method { [System.Runtime.InteropServices.DispId(7)] get; }

        WeightSource Source { [System.Runtime.InteropServices.DispId(8)] get; }
    }

    /// <summary>
    /// The TypeIdentifier scope GUID and name identify this enum for type equivalence, and every
    /// enum in this file shares that scope. Editing either string breaks equivalence with another
    /// assembly's copy. The values are sparse (0–4, 16–21, 32–33, 40, 48–49, 56, 192–194), so they
    /// cannot index an array. An unlisted number still casts without error: (ModuleSpecies)5 holds
    /// 5 and prints "5".
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.ModuleSpecies")]
    public enum ModuleSpecies
    {
        MODULE_STANDARD = 0,

        DEVICE_FIRMWARE = 1,

        HARDWARE = 2,

        BOOTLOADER = 3,

        BOOTRECOVERY = 4,

        NIBP_MODULE = 16,

        NIBP_SAFETYALG = 17,

        NIBP_STEPALG = 18,

        NIBP_FASTALG = 19,

        NIBP_NEONATSTEPALG = 20,

        NIBP_POEMALG = 21,

        TEMP_MODULE = 32,

        SURETEMPALG = 33,

        SPO2_MODULE = 40,

        ECG_MODULE = 48,

        MEANS = 49,

        SPIROMETRYMODULE = 56,

        FRONTEND = 192,

        PPP = 193,

        SECUREDIGITALCARD = 194,
    }

    /// <summary>
    /// Only 0 and 1 are named. Any other value cast to this type keeps its number, and
    /// Enum.IsDefined returns false for it.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.NIBPDisplayUnits")]
    public enum NIBPDisplayUnits
    {
        NIBP_MMHG = 0,

        NIBP_KPA = 1,
    }

    /// <summary>
    /// Only the zero member is named, so any nonzero status survives as a raw number. A switch over
    /// this enum needs a default branch to see it.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.NIBPExtStatus")]
    public enum NIBPExtStatus
    {
        NIBPEXTSTATUS_NONE = 0,
    }

    /// <summary>
    /// These members are 0 and 1, but they are not bool, so they cannot be cast straight to bool.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.NIBPMAPDisplay")]
    public enum NIBPMAPDisplay
    {
        NIBP_DISABLE = 0,

        NIBP_ENABLE = 1,
    }

    /// <summary>
    /// Values 0–4 (NONE, UNKNOWN, MANUAL, DEVICE, REMOTE) repeat in PatientMethod, SpO2Method and
    /// TempMethod, and the members specific to this measurement start at 10. For example, 11 reads
    /// as STEP_BP, while 5 has no name and prints as "5".
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.NIBPMethod")]
    public enum NIBPMethod
    {
        NIBPMETHOD_NONE = 0,

        NIBPMETHOD_UNKNOWN = 1,

        NIBPMETHOD_MANUAL = 2,

        NIBPMETHOD_DEVICE = 3,

        NIBPMETHOD_REMOTE = 4,

        FAST_BP = 10,

        STEP_BP = 11,

        NEONATAL_STEP_BP = 12,

        LINEAR_DEFLATION_BP = 13,
    }

    /// <summary>
    /// The 0 and 1 pair matches the NONE and UNKNOWN members of the other Mode enums, and named
    /// modes begin at 10.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.NIBPMode")]
    public enum NIBPMode
    {
        NIBPMODE_NONE = 0,

        NIBPMODE_UNKNOWN = 1,

        ADULT = 10,

        NEONATAL = 11,

        PEDIATRIC = 12,
    }

    /// <summary>
    /// Members past the generic pair start at 10. Their names are kept exactly as declared, because
    /// the TypeIdentifier match relies on the type and its values.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.NIBPSource")]
    public enum NIBPSource
    {
        NIBPSOURCE_NONE = 0,

        NIBPSOURCE_UNKNOWN = 1,

        CVSM = 10,

        MODB = 11,

        MODF = 12,

        POEM = 13,
    }

    /// <summary>
    /// Like NIBPExtStatus, this enum names only zero, so every nonzero status stays as a raw value.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.PatientExtStatus")]
    public enum PatientExtStatus
    {
        PATIENTEXTSTATUS_NONE = 0,
    }

    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.PatientMethod")]
    public enum PatientMethod
    {
        PATIENTMETHOD_NONE = 0,

        PATIENTMETHOD_UNKNOWN = 1,

        PATIENTMETHOD_MANUAL = 2,

        PATIENTMETHOD_DEVICE = 3,

        PATIENTMETHOD_REMOTE = 4,
    }

    /// <summary>
    /// Only NONE and UNKNOWN exist, so any value of 2 or more has no name.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.PatientMode")]
    public enum PatientMode
    {
        PATIENTMODE_NONE = 0,

        PATIENTMODE_UNKNOWN = 1,
    }

    /// <summary>
    /// BARCODE is 10, which leaves 2–9 unnamed, following the same layout as the other Source
    /// enums.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.PatientSource")]
    public enum PatientSource
    {
        PATIENTSOURCE_NONE = 0,

        PATIENTSOURCE_UNKNOWN = 1,

        PATIENTSOURCE_BARCODE = 10,
    }

    /// <summary>
    /// Its members run contiguously from 0 to 7. Along with TempExtStatus, it is one of only two
    /// ext-status enums here that name values past NONE.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.SpO2ExtStatus")]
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

    /// <summary>
    /// This enum uses the same 0–4 layout as NIBPMethod but has no members past REMOTE.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.SpO2Method")]
    public enum SpO2Method
    {
        SPO2METHOD_NONE = 0,

        SPO2METHOD_UNKNOWN = 1,

        SPO2METHOD_MANUAL = 2,

        SPO2METHOD_DEVICE = 3,

        SPO2METHOD_REMOTE = 4,
    }

    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.SpO2Mode")]
    public enum SpO2Mode
    {
        SPO2MODE_NONE = 0,

        SPO2MODE_UNKNOWN = 1,
    }

    /// <summary>
    /// SpO2Module serves as both ISpO2Data.Source and ISpO2Config.InstalledModule. Values 0 and 1
    /// are the generic pair, and 10–13 name specific modules.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.SpO2Module")]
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
    /// Values 1–5 carry the FINAL prefix and 6–10 the MONITOR prefix, each group in the same suffix
    /// order. Adding 5 maps a FINAL member to its MONITOR counterpart, for example FINAL_OVER_TEMP
    /// 2 + 5 = MONITOR_OVER_TEMP 7. The enum has no Flags attribute, so the values are not meant to
    /// be combined.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.TempExtStatus")]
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
    /// PREDICT, MONITOR and IR occupy 10–12, after the shared 0–4 block.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.TempMethod")]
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
    /// Named modes run contiguously from 10 to 15. CAL_KEY (13) sits among them even though its
    /// name differs from the rest.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.TempMode")]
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

    /// <summary>
    /// TempModule is the type of ITempData.Source. Values 10–13 name modules, and 0 and 1 are the
    /// generic pair.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.TempModule")]
    public enum TempModule
    {
        TEMPMOD_NONE = 0,

        TEMPMOD_UNKNOWN = 1,

        SURETEMP_SW = 10,

        SURETEMP = 11,

        SURETEMP_PLUS = 12,

        BRAUN_PRO4000 = 13,
    }
}
