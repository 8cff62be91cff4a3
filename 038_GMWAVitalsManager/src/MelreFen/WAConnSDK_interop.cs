#pragma warning disable 1591

namespace MelreFen
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.ClinicianMethod")]
    public enum ClinicianMethod
    {

        /// <summary>
        /// Value: 0
        /// </summary>
        CLINICIANMETHOD_NONE = 0,

        /// <summary>
        /// Value: 1
        /// </summary>
        CLINICIANMETHOD_UNKNOWN = 1,

        /// <summary>
        /// Value: 2
        /// </summary>
        CLINICIANMETHOD_MANUAL = 2,

        /// <summary>
        /// Value: 3
        /// </summary>
        CLINICIANMETHOD_DEVICE = 3,

        /// <summary>
        /// Value: 4
        /// </summary>
        CLINICIANMETHOD_REMOTE = 4,
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.ClinicianMode")]
    public enum ClinicianMode
    {

        /// <summary>
        /// Value: 0
        /// </summary>
        CLINICIANMODE_NONE = 0,

        /// <summary>
        /// Value: 1
        /// </summary>
        CLINICIANMODE_UNKNOWN = 1,
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.ClinicianSource")]
    public enum ClinicianSource
    {

        /// <summary>
        /// Value: 0
        /// </summary>
        CLINICIANSOURCE_NONE = 0,

        /// <summary>
        /// Value: 1
        /// </summary>
        CLINICIANSOURCE_UNKNOWN = 1,

        /// <summary>
        /// Value: 10
        /// </summary>
        BARCODE = 10,
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.DataStatus")]
    public enum DataStatus
    {

        /// <summary>
        /// Value: 0
        /// </summary>
        DATA_NOT_AVAIL = 0,

        /// <summary>
        /// Value: 1
        /// </summary>
        DATA_COMPLETE = 1,

        /// <summary>
        /// Value: 2
        /// </summary>
        DATA_FAILURE = 2,

        /// <summary>
        /// Value: 3
        /// </summary>
        DATA_EXCEPTION = 3,

        /// <summary>
        /// Value: 4
        /// </summary>
        DATA_PROCESSING = 4,
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.HeightDisplayUnits")]
    public enum HeightDisplayUnits
    {

        /// <summary>
        /// Value: 0
        /// </summary>
        UNITS_CENTIMETRES = 0,

        /// <summary>
        /// Value: 1
        /// </summary>
        UNITS_INCHES = 1,

        /// <summary>
        /// Value: 2
        /// </summary>
        UNITS_FEET_INCHES = 2,
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.HeightExtStatus")]
    public enum HeightExtStatus
    {

        /// <summary>
        /// Value: 0
        /// </summary>
        HEIGHTEXTSTATUS_NONE = 0,
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.HeightMethod")]
    public enum HeightMethod
    {

        /// <summary>
        /// Value: 0
        /// </summary>
        HEIGHTMETHOD_NONE = 0,

        /// <summary>
        /// Value: 1
        /// </summary>
        HEIGHTMETHOD_UNKNOWN = 1,

        /// <summary>
        /// Value: 2
        /// </summary>
        HEIGHTMETHOD_MANUAL = 2,

        /// <summary>
        /// Value: 3
        /// </summary>
        HEIGHTMETHOD_DEVICE = 3,

        /// <summary>
        /// Value: 4
        /// </summary>
        HEIGHTMETHOD_REMOTE = 4,
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.HeightMode")]
    public enum HeightMode
    {

        /// <summary>
        /// Value: 0
        /// </summary>
        HEIGHTMODE_NONE = 0,

        /// <summary>
        /// Value: 1
        /// </summary>
        HEIGHTMODE_UNKNOWN = 1,
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.HeightSource")]
    public enum HeightSource
    {

        /// <summary>
        /// Value: 0
        /// </summary>
        HEIGHTSOURCE_NONE = 0,

        /// <summary>
        /// Value: 1
        /// </summary>
        HEIGHTSOURCE_UNKNOWN = 1,
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("60919D88-E480-4A4B-B7C6-85B81F0F00A3")]
    [TypeIdentifier()]
    public interface IBMIConfig : ISDKConfig
    {

        /// <summary>
        /// Read shares DispId 21 with Read on the other config interfaces and with Request on the
        /// data interfaces, so a late-bound caller reaches the fetch step by the same dispatch id
        /// on every object. The parameter is marshaled as a VARIANT, and because it is Optional a
        /// caller may leave it out.
        /// </summary>
        [DispId(21)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// Getters take DispIds from 1 upward, apart from the 20s range the methods use. Keep every
        /// number exactly as declared, since late-bound calls through IDispatch find members by
        /// these ids, not by name or position.
        /// </summary>
        [DispId(1)]
        bool Enabled
        {
            get;
        }

        /// <summary>
        /// This getter returns the same enum type that IWeightConfig exposes as DisplayUnits, and
        /// the next one the type IHeightConfig exposes, so a unit code from either path compares
        /// directly.
        /// </summary>
        [DispId(2)]
        WeightDisplayUnits WeightDisplayUnits
        {
            get;
        }

        /// <summary>
        /// HeightDisplayUnits defines codes 0 to 2, but any other integer the native side returns
        /// still converts to the enum without error, so a switch on it needs a default branch.
        /// </summary>
        [DispId(3)]
        HeightDisplayUnits HeightDisplayUnits
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("EDE381EB-223F-4FE8-9F78-BAEE94DBD523")]
    [TypeIdentifier()]
    public interface IBMIData : ISDKData
    {

        /// <summary>
        /// The order of declaration sets each member's slot in this dual interface's vtable, and
        /// early-bound calls use those slots. Moving members around would send a call to a
        /// different native method even though every DispId stays the same.
        /// </summary>
        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// Returns the config only as the base ISDKConfig. Casting it to IBMIConfig to reach
        /// Enabled and the unit getters performs a QueryInterface on the wrapper, and the cast
        /// throws InvalidCastException if the object does not support that interface.
        /// </summary>
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();

        /// <summary>
        /// GetErrorData uses DispId 25 on every data interface that has it. DispIds 23 and 24 go
        /// unused here, and 23 belongs to GetParams on IModuleData.
        /// </summary>
        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        /// <summary>
        /// COM marshals this value as an OLE Automation DATE, a double that counts days with the
        /// fraction giving the time of day. Its range and precision follow that format rather than
        /// DateTime ticks.
        /// </summary>
        [DispId(1)]
        System.DateTime STime
        {
            get;
        }

        [DispId(2)]
        DataStatus Status
        {
            get;
        }

        /// <summary>
        /// WEIGHT and HEIGHT come back as plain ints with no unit in their type.
        /// </summary>
        [DispId(3)]
        int WEIGHT
        {
            get;
        }

        [DispId(4)]
        int HEIGHT
        {
            get;
        }

        /// <summary>
        /// DispId 5 is unused on this interface, so ExtStatus is 6. Numbers need not be contiguous,
        /// and closing the gap would change which member a late-bound call reaches.
        /// </summary>
        [DispId(6)]
        BMIExtStatus ExtStatus
        {
            get;
        }

        /// <summary>
        /// Source, Mode and Method appear on several data interfaces, but their DispIds differ: 7
        /// to 9 here, 4 to 6 on IClinicianData. Shared code must therefore call through each typed
        /// interface rather than assume fixed ids.
        /// </summary>
        [DispId(7)]
        BMISource Source
        {
            get;
        }

        [DispId(8)]
        BMIMode Mode
        {
            get;
        }

        [DispId(9)]
        BMIMethod Method
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("A80E6126-72C3-4612-A55A-66057D309DED")]
    [TypeIdentifier()]
    public interface IClinicianData : ISDKData
    {

        /// <summary>
        /// Unlike the measurement interfaces, this one has no Properties call. It offers only
        /// Request, error data and the identifier fields.
        /// </summary>
        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [DispId(1)]
        System.DateTime STime
        {
            get;
        }

        [DispId(2)]
        DataStatus Status
        {
            get;
        }

        [DispId(3)]
        ClinicianExtStatus ExtStatus
        {
            get;
        }

        /// <summary>
        /// ClinicianSource jumps from 1 to 10 for BARCODE. Codes 2 through 9, if reported, arrive
        /// as unnamed enum values.
        /// </summary>
        [DispId(4)]
        ClinicianSource Source
        {
            get;
        }

        [DispId(5)]
        ClinicianMode Mode
        {
            get;
        }

        [DispId(6)]
        ClinicianMethod Method
        {
            get;
        }

        /// <summary>
        /// The identifier arrives as a BSTR converted to a managed string, and a null BSTR becomes
        /// null, so check for null before using it.
        /// </summary>
        [DispId(7)]
        string Identifier
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("709389AD-06F3-44CE-A991-5A80BF94B711")]
    [TypeIdentifier()]
    public interface IDeviceData : ISDKData
    {

        /// <summary>
        /// A device object refreshes through the same DispId 21 Request as the measurement objects,
        /// but it has no Properties or GetErrorData.
        /// </summary>
        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// The file has no using System, so System.DateTime is written in full throughout,
        /// including here where the property shares the type's name.
        /// </summary>
        [DispId(1)]
        System.DateTime DateTime
        {
            get;
        }

        /// <summary>
        /// RunTime is a bare int, and nothing in its type states a unit.
        /// </summary>
        [DispId(2)]
        int RunTime
        {
            get;
        }

        [DispId(3)]
        string ModelName
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(4)]
        string SerialNumber
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// The device identifier is a string, not a System.Guid, so comparisons are textual and
        /// depend on the exact format the native side returns.
        /// </summary>
        [DispId(5)]
        string DeviceGUID
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(6)]
        string ModelNumber
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// These five parameterless methods return interface pointers typed by the WA-prefixed
        /// names. DispId 11 is skipped before GetDatum, which uses 12.
        /// </summary>
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAPatientData ActivePatient();

        [DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAClinicianData ActiveClinician();

        [DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAComponents GetComponents();

        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAModules GetModules();

        [DispId(12)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WADatum GetDatum();
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("A112D85F-02E4-4061-B21A-104D464DB251")]
    [TypeIdentifier()]
    public interface IHeightConfig : ISDKConfig
    {

        /// <summary>
        /// Declares Read with the same DispId 21 signature as the other config interfaces.
        /// </summary>
        [DispId(21)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(1)]
        bool Enabled
        {
            get;
        }

        /// <summary>
        /// ManualHeight and HeightDefault mirror ManualWeight and WeightDefault on IWeightConfig,
        /// using the same DispIds 2 and 4, while DisplayUnits sits at 3 on both.
        /// </summary>
        [DispId(2)]
        bool ManualHeight
        {
            get;
        }

        [DispId(3)]
        HeightDisplayUnits DisplayUnits
        {
            get;
        }

        [DispId(4)]
        int HeightDefault
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("C6970441-6318-4FA2-8CAA-6B86917BBB40")]
    [TypeIdentifier()]
    public interface IHeightData : ISDKData
    {

        /// <summary>
        /// Shares Request, Properties and GetErrorData, with DispIds 21, 22 and 25, with the other
        /// measurement interfaces. Properties returns the base ISDKConfig, so cast it to
        /// IHeightConfig to reach the height settings.
        /// </summary>
        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(22)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();

        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [DispId(1)]
        System.DateTime STime
        {
            get;
        }

        [DispId(2)]
        DataStatus Status
        {
            get;
        }

        [DispId(3)]
        int HEIGHT
        {
            get;
        }

        [DispId(4)]
        HeightExtStatus ExtStatus
        {
            get;
        }

        [DispId(5)]
        HeightMode Mode
        {
            get;
        }

        [DispId(6)]
        HeightMethod Method
        {
            get;
        }

        /// <summary>
        /// Here Source comes last at DispId 7, after Mode at 5 and Method at 6. On IBMIData and
        /// IPainData, Source precedes Mode and Method.
        /// </summary>
        [DispId(7)]
        HeightSource Source
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("FE8FFC98-F055-45A1-8ACE-90E1585689ED")]
    [TypeIdentifier()]
    public interface ILocation : ISDKData
    {

        /// <summary>
        /// Location exposes only Request and a lowercase id property. DispId 1 is what ties the
        /// property to the native member for late-bound calls.
        /// </summary>
        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(1)]
        string id
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("D6CD438A-8863-4E52-BAE2-06437E56822B")]
    [TypeIdentifier()]
    public interface IModuleData : ISDKData
    {

        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// Takes a parameter-set id and returns an ISDKParams whose Set writes one value per
        /// WASDKParamID. This is the only member using DispId 23.
        /// </summary>
        [DispId(23)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKParams GetParams([In] WASDKParamSetID id);

        [DispId(1)]
        string Version
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(2)]
        string Description
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("98C02F70-9EFD-4719-819E-54AAC5484D5E")]
    [TypeIdentifier()]
    public interface INIBPConfig : ISDKConfig
    {

        /// <summary>
        /// This config has no Enabled getter, so its DisplayUnits and MAPDisplay start at DispId 1.
        /// </summary>
        [DispId(21)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(1)]
        NIBPDisplayUnits DisplayUnits
        {
            get;
        }

        [DispId(2)]
        NIBPMAPDisplay MAPDisplay
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("42511108-2F1B-48A4-ABAC-18A725F2F7FA")]
    [TypeIdentifier()]
    public interface INIBPData : ISDKData
    {

        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(22)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();

        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [DispId(1)]
        System.DateTime STime
        {
            get;
        }

        [DispId(2)]
        DataStatus Status
        {
            get;
        }

        /// <summary>
        /// Systolic, Diastolic, MAP and HR are four separate ints. Each getter is its own COM call,
        /// so read them into locals once rather than repeatedly inside a loop.
        /// </summary>
        [DispId(3)]
        int Systolic
        {
            get;
        }

        [DispId(4)]
        int Diastolic
        {
            get;
        }

        [DispId(5)]
        int MAP
        {
            get;
        }

        [DispId(6)]
        int HR
        {
            get;
        }

        [DispId(7)]
        NIBPExtStatus ExtStatus
        {
            get;
        }

        [DispId(8)]
        NIBPSource Source
        {
            get;
        }

        [DispId(9)]
        NIBPMode Mode
        {
            get;
        }

        [DispId(10)]
        NIBPMethod Method
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("AB33AF75-5065-4084-9343-A1E761CA713F")]
    [TypeIdentifier()]
    public interface IPainConfig : ISDKConfig
    {

        [DispId(21)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(1)]
        bool Enabled
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("FD38C42E-9655-42E2-A8F3-4726F990EF75")]
    [TypeIdentifier()]
    public interface IPainData : ISDKData
    {

        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(22)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();

        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [DispId(1)]
        System.DateTime STime
        {
            get;
        }

        [DispId(2)]
        DataStatus Status
        {
            get;
        }

        [DispId(3)]
        PainExtStatus ExtStatus
        {
            get;
        }

        [DispId(4)]
        PainSource Source
        {
            get;
        }

        [DispId(5)]
        PainMode Mode
        {
            get;
        }

        [DispId(6)]
        PainMethod Method
        {
            get;
        }

        /// <summary>
        /// PainIndex is the reading itself, placed after the status fields at DispId 7, where other
        /// interfaces put their values before ExtStatus.
        /// </summary>
        [DispId(7)]
        int PainIndex
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("D263EC4E-FD05-46A9-8B33-2E36EBBFF0F2")]
    [TypeIdentifier()]
    public interface IPatientData : ISDKData
    {

        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [DispId(1)]
        System.DateTime STime
        {
            get;
        }

        [DispId(2)]
        DataStatus Status
        {
            get;
        }

        [DispId(3)]
        PatientExtStatus ExtStatus
        {
            get;
        }

        [DispId(4)]
        PatientSource Source
        {
            get;
        }

        [DispId(5)]
        PatientMode Mode
        {
            get;
        }

        [DispId(6)]
        PatientMethod Method
        {
            get;
        }

        [DispId(7)]
        string Identifier
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("D7FB4314-70A9-409B-A861-95F7136CE3EF")]
    [TypeIdentifier()]
    public interface ISDKParams
    {

        /// <summary>
        /// Set uses DispId 20 and takes its value as a VARIANT. Any boxed type compiles, and a
        /// mismatch shows up only when the call runs.
        /// </summary>
        [DispId(20)]
        void Set([In] WASDKParamID id, [In, MarshalAs(UnmanagedType.Struct)] object newVal);
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("B4CCD204-C9CA-40B7-9F0C-796980E72220")]
    [TypeIdentifier()]
    public interface ISpO2Config : ISDKConfig
    {

        [DispId(21)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        /// <summary>
        /// InstalledModule sits at DispId 2, and no member here takes 1. ISpO2Data.Source returns
        /// the same SpO2Module type, so the two compare directly.
        /// </summary>
        [DispId(2)]
        SpO2Module InstalledModule
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("2101C8CF-C69D-4E8F-ACDB-12FDB8A600B5")]
    [TypeIdentifier()]
    public interface ISpO2Data : ISDKData
    {

        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(22)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();

        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [DispId(1)]
        System.DateTime STime
        {
            get;
        }

        [DispId(2)]
        DataStatus Status
        {
            get;
        }

        /// <summary>
        /// Sat and HR are ints, read from the same object after a Request, each through a separate
        /// COM call.
        /// </summary>
        [DispId(3)]
        int Sat
        {
            get;
        }

        [DispId(4)]
        int HR
        {
            get;
        }

        [DispId(5)]
        SpO2ExtStatus ExtStatus
        {
            get;
        }

        /// <summary>
        /// Source is typed SpO2Module here, not a separate SpO2Source enum, so it shares codes with
        /// InstalledModule on ISpO2Config.
        /// </summary>
        [DispId(6)]
        SpO2Module Source
        {
            get;
        }

        [DispId(7)]
        SpO2Mode Mode
        {
            get;
        }

        [DispId(8)]
        SpO2Method Method
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("A8F837E7-A335-4800-AE70-201AC1169298")]
    [TypeIdentifier()]
    public interface ITempData : ISDKData
    {

        [DispId(21)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);

        [DispId(1)]
        System.DateTime STime
        {
            get;
        }

        [DispId(2)]
        DataStatus Status
        {
            get;
        }

        [DispId(3)]
        TempExtStatus ExtStatus
        {
            get;
        }

        /// <summary>
        /// Temperature's source is likewise typed by its module enum, TempModule.
        /// </summary>
        [DispId(4)]
        TempModule Source
        {
            get;
        }

        [DispId(5)]
        TempMode Mode
        {
            get;
        }

        [DispId(6)]
        TempMethod Method
        {
            get;
        }

        /// <summary>
        /// TEMPERATURE is the only reading typed float, a 4-byte single, unlike the int readings
        /// elsewhere. It widens to double implicitly but keeps only single precision.
        /// </summary>
        [DispId(7)]
        float TEMPERATURE
        {
            get;
        }
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("47136CA3-20FE-423D-A3E0-AED0E01A257D")]
    [TypeIdentifier()]
    public interface IWAConnectivity
    {

        /// <summary>
        /// Connect takes an optional VARIANT named varPathname that a caller may leave out.
        /// Disconnect and IsConnected let a caller end the session or check it, with no arguments.
        /// </summary>
        [DispId(1)]
        void Connect([In, Optional, MarshalAs(UnmanagedType.Struct)] object varPathname);

        [DispId(2)]
        void Disconnect();

        /// <summary>
        /// GetDevices uses DispId 4 and IsConnected uses 5, while DispId 3 is unused on this
        /// interface.
        /// </summary>
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WADevices GetDevices();

        /// <summary>
        /// The result crosses as a VARIANT_BOOL, the default for bool on a COM interface, and
        /// arrives as an ordinary bool.
        /// </summary>
        [DispId(5)]
        bool IsConnected();
    }

    /// <summary>
    /// Target Namespace: MelreFen
    /// </summary>
    [ComImport]
    [Guid("DE3D517C-D208-486F-A25C-A4C3DF3C6086")]
    [TypeIdentifier()]
    public interface IWeightConfig : ISDKConfig
    {

        [DispId(21)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);

        [DispId(1)]
        bool Enabled
        {
            get;
        }

        /// <summary>
        /// ManualWeight and WeightDefault mirror ManualHeight and HeightDefault at the same
        /// DispIds, so weight and height settings read the same way.
        /// </summary>
        [DispId(2)]
        bool ManualWeight
        {
            get;
        }

        [DispId(3)]
        WeightDisplayUnits DisplayUnits
        {
            get;
        }

        [DispId(4)]
        int WeightDefault
        {
            get;
        }
    }
}
#pragma warning restore 1591
