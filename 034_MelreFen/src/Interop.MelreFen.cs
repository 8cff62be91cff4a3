/*
 * Declares the managed views of a native device SDK's COM dual interfaces so .NET code can call
 * into it: device, location and module objects, measurement readings, their configuration objects,
 * parameter bags and two indexed collections. Each interface is bound to its native counterpart by
 * its Guid, and casting a COM object wrapper to one of these interfaces makes the runtime issue
 * QueryInterface for that Guid. Data interfaces begin with the same five calls (Request,
 * Properties, GetParams, Execute, GetErrorData), config interfaces begin with Read and Execute,
 * and parameter interfaces hold only Set and Get. Read-only properties follow the shared calls.
 * Properties and GetParams return base-typed objects, so callers cast them to the more specific
 * config or params interfaces to reach their members.
 */
namespace MelreFen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Member order in a ComImport interface fixes the native vtable slot each call uses, so the
    /// five shared calls must stay first and in this order. Inserting, removing or reordering any
    /// member shifts every later slot and sends early-bound calls to the wrong native function.
    /// FDual also lets late-bound callers reach members by DispId, and FNonExtensible marks the
    /// dispatch set as fixed to these members.
    /// </summary>
    [ComImport, Guid("709389AD-06F3-44CE-A991-5A80BF94B711"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IDeviceData : ISDKData
    {
        /// <summary>
        /// pParamSet is optional and marshalled as a VARIANT, so any object passed reaches the
        /// native side wrapped in one. DispIds 0x15 to 0x19 (21 to 25) give these shared calls the
        /// same dispatch numbers in every data interface here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        /// <summary>
        /// Returns the configuration object typed as the base ISDKConfig. To reach members such as
        /// DisplayUnits, a caller casts it to a specific config interface; the cast goes through
        /// QueryInterface and throws InvalidCastException if the native object does not support
        /// that interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKConfig Properties();
        /// <summary>
        /// Picks a parameter bag by WASDKParamSetID and returns it as the base ISDKParams;
        /// IErrorDataParams and IModuleIndexerParams below extend that base.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISDKParams GetParams([In] WASDKParamSetID id);
        /// <summary>
        /// Runs the command chosen by WASDKCommandID, with an optional argument marshalled as a
        /// VARIANT in the same way as Request's.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// Returns the error object as an interface pointer wrapped by the runtime; the optional
        /// argument again travels as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// With no MarshalAs, the marshaler converts the native OLE Automation DATE to
        /// System.DateTime.
        /// </summary>
        [DispId(1)]
        System.DateTime DateTime { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        int RunTime { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// The marshaler copies the returned BSTR into a managed string and frees the native copy.
        /// The other string getters in this file work the same way.
        /// </summary>
        [DispId(3)]
        string ModelName { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(4)]
        string SerialNumber { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(5)]
        string DeviceGUID { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(6)]
        string ModelNumber { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// These getters, DispIds 7 to 12, each return another COM object as an interface pointer.
        /// The runtime wraps it in a callable wrapper that holds a reference to the native object
        /// until it is released.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAPatientData ActivePatient();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAClinicianData ActiveClinician();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAComponents GetComponents();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAModules GetModules();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WARecords GetRecords();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WADatum GetDatum();
    }
    /// <summary>
    /// Declares no base interface, so Item occupies the first custom vtable slot, right after
    /// IUnknown's and IDispatch's seven.
    /// </summary>
    [ComImport, Guid("D45A2074-C1E9-4D66-B1E4-D4C766074E5C"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IDevices
    {
        /// <summary>
        /// Takes a plain integer position. The valid range and whether counting starts at zero are
        /// set by the native collection, not by this declaration.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WADeviceData Item([In] int index);
    }
    /// <summary>
    /// Values are keyed by WASDKParamID. Set stores a VARIANT under an id, and Get returns the
    /// stored value as object, so callers must cast or unbox it to the type the native side holds.
    /// </summary>
    [ComImport, Guid("8B3096C6-6D05-4890-A73A-AE947F81D414"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IErrorDataParams : ISDKParams
    {
        /// <summary>
        /// DispId 20 is 0x14, so Set and Get take the adjacent dispatch numbers 20 and 21.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        void Set([In] WASDKParamID id, [In, MarshalAs(UnmanagedType.Struct)] object newVal);
        /// <summary>
        /// The VARIANT comes back as a boxed managed value; for example, a VT_I4 arrives as a boxed
        /// int, so (int)Get(id) works but (long)Get(id) throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Get([In] WASDKParamID id);
    }
    /// <summary>
    /// Config interfaces start with Read and Execute in that order, which fixes their vtable slots
    /// in the same way as the data interfaces' shared calls.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("A112D85F-02E4-4061-B21A-104D464DB251")]
    public interface IHeightConfig : ISDKConfig
    {
        /// <summary>
        /// Read takes an optional parameter set passed as a VARIANT. The properties after it have
        /// getters only, so this interface exposes no setters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        bool ManualHeight { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// The enum crosses the boundary as its underlying integer; a native value that names no
        /// member still converts without error, and Enum.IsDefined can check it.
        /// </summary>
        [DispId(3)]
        HeightDisplayUnits DisplayUnits { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        int HeightDefault { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
    /// <summary>
    /// A reading interface: after the five shared calls come its own getters, with DispIds 1 to 7.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("C6970441-6318-4FA2-8CAA-6B86917BBB40")]
    public interface IHeightData : ISDKData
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
        /// <summary>
        /// Converted from a native DATE to System.DateTime, like DateTime on IDeviceData.
        /// </summary>
        [DispId(1)]
        System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// DataStatus is shared with the NIBP, pain and patient readings, so code that checks it
        /// can be reused across those interfaces.
        /// </summary>
        [DispId(2)]
        DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(3)]
        int HEIGHT { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// ExtStatus, Mode, Method and Source arrive as raw integers cast to their enums, so an
        /// out-of-range native value does not raise an error here.
        /// </summary>
        [DispId(4)]
        HeightExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(5)]
        HeightMode Mode { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(6)]
        HeightMethod Method { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        HeightSource Source { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
    /// <summary>
    /// Adds a single string property to the five shared calls, which keep the same order and
    /// DispIds as on the other data interfaces.
    /// </summary>
    [ComImport, Guid("FE8FFC98-F055-45A1-8ACE-90E1585689ED"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface ILocation : ISDKData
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
        /// <summary>
        /// Returned as a BSTR that is copied into a managed string; callers must use the lower-case
        /// name exactly as declared.
        /// </summary>
        [DispId(1)]
        string id { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
    /// <summary>
    /// Offers only Read and Execute, with no properties of its own, so any module settings are
    /// reachable only through those two calls.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("8DA21CE6-3589-4AC9-AD2B-C393F2352ABB")]
    public interface IModuleConfig : ISDKConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }
    /// <summary>
    /// Version and Description follow the shared calls as DispIds 1 and 2; both are copied from
    /// BSTRs into managed strings.
    /// </summary>
    [ComImport, Guid("D6CD438A-8863-4E52-BAE2-06437E56822B"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IModuleData : ISDKData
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
        string Version { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(2)]
        string Description { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
    /// <summary>
    /// Has the same shape as IErrorDataParams but its own Guid, so a cast to this interface
    /// succeeds only on a native bag that implements this Guid, whatever members it happens to
    /// share.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("50ED434B-3E05-48E4-AD14-4A636F710348")]
    public interface IModuleIndexerParams : ISDKParams
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        void Set([In] WASDKParamID id, [In, MarshalAs(UnmanagedType.Struct)] object newVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Get([In] WASDKParamID id);
    }
    /// <summary>
    /// Item is keyed by a WASDKObjectID value rather than by a position, unlike IDevices.
    /// </summary>
    [ComImport, Guid("84F29C32-3366-4A50-9D34-A3910C510C1A"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IModules
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WAModuleData Item([In] WASDKObjectID id);
    }
    /// <summary>
    /// The two getters follow Read and Execute; both return enums converted from their underlying
    /// integers.
    /// </summary>
    [ComImport, Guid("98C02F70-9EFD-4719-819E-54AAC5484D5E"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface INIBPConfig : ISDKConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        NIBPDisplayUnits DisplayUnits { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(2)]
        NIBPMAPDisplay MAPDisplay { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
    /// <summary>
    /// Systolic, Diastolic, MAP and HR are separate getters, so reading all four makes four calls
    /// across the COM boundary. Nothing in this declaration ties those four values to one reading
    /// except the native object itself.
    /// </summary>
    [ComImport, Guid("42511108-2F1B-48A4-ABAC-18A725F2F7FA"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface INIBPData : ISDKData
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
        int Systolic { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        int Diastolic { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(5)]
        int MAP { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(6)]
        int HR { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        NIBPExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(8)]
        NIBPSource Source { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(9)]
        NIBPMode Mode { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(10)]
        NIBPMethod Method { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
    /// <summary>
    /// Holds only Enabled after the shared Read and Execute; like the other config interfaces it
    /// has no setters.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("AB33AF75-5065-4084-9343-A1E761CA713F")]
    public interface IPainConfig : ISDKConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [DispId(1)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
    /// <summary>
    /// PainIndex comes last, at DispId 7, after the four enum getters; moving it would change its
    /// vtable slot.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("FD38C42E-9655-42E2-A8F3-4726F990EF75")]
    public interface IPainData : ISDKData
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
        PainExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        PainSource Source { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(5)]
        PainMode Mode { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(6)]
        PainMethod Method { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        int PainIndex { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
    /// <summary>
    /// Same two-call shape as IModuleConfig, under a different Guid, so a cast to this interface
    /// works only on a native object that supports this Guid.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("6B727540-4CBC-4CC0-B66A-654F4DCB2261")]
    public interface IPatientConfig : ISDKConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }
    /// <summary>
    /// Identifier is returned as a BSTR copied into a managed string; the enum getters before it
    /// convert from integers without range checks.
    /// </summary>
    [ComImport, Guid("D263EC4E-FD05-46A9-8B33-2E36EBBFF0F2"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
    public interface IPatientData : ISDKData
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
        PatientExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(4)]
        PatientSource Source { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(5)]
        PatientMode Mode { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(6)]
        PatientMethod Method { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(7)]
        string Identifier { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
    /// <summary>
    /// Like the other config interfaces, the order of Read and Execute fixes their vtable slots, so
    /// new members must go after them.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual), Guid("AD6DB71F-9B84-414E-A882-8E37E951CFDD")]
    public interface IRecordConfig : ISDKConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }
}
