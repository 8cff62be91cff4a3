/*
 * Declares .NET wrappers for COM classes so that managed code can create the native objects and
 * call them directly. Every class is marked ComImport and has only extern members, so the runtime
 * supplies each body and forwards the call to the COM object. The config classes expose Read and
 * Execute. The data classes add Request, Properties, GetParams, GetErrorData and read-only values,
 * and the params classes carry Set and Get keyed by WASDKParamID. WAModulesClass and
 * WARecordsClass return data objects by WASDKObjectID, and none of the classes has a field, so no
 * value is kept on the managed side.
 */
namespace MelreFen
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Creating this class with new makes COM instantiate the CLSID given in the Guid attribute.
    /// ClassInterfaceType.None stops the runtime from generating a class interface, so callers
    /// reach the members through the two implemented interfaces, and FHidden hides the type in
    /// type-library browsers.
    /// </summary>
    [ComImport, Guid("F93FA79C-D704-4173-9D9D-6008FD210313"), TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public class WAErrorDataParamsClass : IErrorDataParams, WAErrorDataParams
    {
        /// <summary>
        /// Set uses dispatch ID 20 (0x14) and Get uses 0x15 (21), so the pair holds two adjacent
        /// IDs. A late-bound caller that invokes by DispId depends on these numbers staying as they
        /// are.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        public virtual extern void Set([In] WASDKParamID id, [In, MarshalAs(UnmanagedType.Struct)] object newVal);
        /// <summary>
        /// The return is marshalled as a VARIANT and arrives as a boxed object, so the caller must
        /// cast or convert it to the type that matches the id it asked for.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)] [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object Get([In] WASDKParamID id);
    }

    /// <summary>
    /// Properties take dispatch IDs 1 to 4 and the methods take 0x15 and 0x16 (21 and 22), so the
    /// two ranges never overlap inside this interface. The attributes appear in a different order
    /// on each member, and that order has no effect.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden), Guid("207341CA-84A1-4AF0-B2E9-DF1F1EF290F8")]
    public class WAHeightConfigClass : IHeightConfig, WAHeightConfig
    {
        /// <summary>
        /// pParamSet is marked Optional and marshalled as a VARIANT, so a caller may leave it out,
        /// and any object that is passed is converted to a VARIANT before the COM call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        /// <summary>
        /// commandID crosses as the underlying integer of the WASDKCommandID enum, and pParams is
        /// an optional VARIANT, so a command that needs no arguments can be sent with commandID
        /// alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        /// <summary>
        /// Each getter is its own InternalCall, so every read crosses into the COM object. There
        /// are no setters, so none of these four values can be written from .NET.
        /// </summary>
        public virtual extern bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern bool ManualHeight { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        /// <summary>
        /// The COM integer comes back typed as HeightDisplayUnits, so a value outside the named
        /// members still arrives as an unnamed enum value rather than failing.
        /// </summary>
        public virtual extern HeightDisplayUnits DisplayUnits { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        public virtual extern int HeightDefault { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
    }

    /// <summary>
    /// The data classes share one layout: Request at 0x15 (21), Properties at 0x16, GetParams at
    /// 0x17, Execute at 0x18 and GetErrorData at 0x19 (25). Their read-only values are numbered
    /// from 1.
    /// </summary>
    [ComImport, Guid("F4C1C21E-EE6F-4587-B964-6685CD08E6D5"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WAHeightDataClass : IHeightData, WAHeightData
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        /// <summary>
        /// Properties returns an interface pointer marshalled with UnmanagedType.Interface, which
        /// the runtime wraps as ISDKConfig for the caller.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ISDKConfig Properties();
        /// <summary>
        /// GetParams selects a parameter set by its WASDKParamSetID and hands it back as an
        /// ISDKParams interface.
        /// </summary>
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [DispId(0x18), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// GetErrorData returns a WAErrorData interface, and its optional pParams VARIANT may be
        /// omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// STime has only a getter, and the runtime converts the COM date value it returns into
        /// System.DateTime.
        /// </summary>
        public virtual extern System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        /// <summary>
        /// HEIGHT is a plain int at dispatch ID 3, and the declaration attaches no unit to it.
        /// </summary>
        public virtual extern int HEIGHT { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        public virtual extern HeightExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
        public virtual extern HeightMode Mode { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
        public virtual extern HeightMethod Method { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; }
        public virtual extern HeightSource Source { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; }
    }

    /// <summary>
    /// Follows the data-class method layout from 0x15 to 0x19 and adds one string property at
    /// dispatch ID 1, which is converted from a BSTR.
    /// </summary>
    [ComImport, Guid("7FEBCA2F-DEB7-4EE5-80C4-39A651919126"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WALocationClass : ILocation, WALocation
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Request([In, MarshalAs(UnmanagedType.Struct), Optional] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        [DispId(0x19), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        public virtual extern string id { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Declares only Read and Execute, at 0x15 and 0x16, with no readable properties of its own.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None), Guid("4739A695-0456-4F08-B665-5C4D8A670C8A")]
    public class WAModuleConfigClass : IModuleConfig, WAModuleConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }

    /// <summary>
    /// Same five-method data layout as the other data classes, with two string properties at
    /// dispatch IDs 1 and 2.
    /// </summary>
    [ComImport, Guid("CE25452F-7A71-4A7D-A080-A15D7519C13E"), TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public class WAModuleDataClass : IModuleData, WAModuleData
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Request([In, MarshalAs(UnmanagedType.Struct), Optional] object pParamSet);
        [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern ISDKConfig Properties();
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        /// <summary>
        /// Version is returned as a BSTR and converted to a .NET string on every read.
        /// </summary>
        public virtual extern string Version { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        public virtual extern string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Same Set/Get shape as WAErrorDataParamsClass. The Set dispatch ID here is written 0x14,
    /// where that class writes 20, but both are the same number.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden), Guid("9E0600C9-8794-45A5-8C7F-2EFCA8BD9D41")]
    public class WAModuleIndexerParamsClass : IModuleIndexerParams, WAModuleIndexerParams
    {
        /// <summary>
        /// newVal is marshalled as a VARIANT, so it can be any value that COM can hold in a
        /// VARIANT.
        /// </summary>
        [DispId(0x14), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Set([In] WASDKParamID id, [In, MarshalAs(UnmanagedType.Struct)] object newVal);
        [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern object Get([In] WASDKParamID id);
    }

    /// <summary>
    /// Collection wrapper whose single member uses dispatch ID 2 rather than the 0x15 used for the
    /// first method of the config and data classes.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden), Guid("52847796-6BE3-4505-A083-34F204C5EE46")]
    public class WAModulesClass : IModules, WAModules
    {
        /// <summary>
        /// Item takes a WASDKObjectID and returns the matching WAModuleData as an interface pointer
        /// wrapped for .NET.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAModuleData Item([In] WASDKObjectID id);
    }

    /// <summary>
    /// Keeps the config shape, Read at 0x15 and Execute at 0x16, and adds two enum getters at 1 and
    /// 2.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden), Guid("CD41E394-C909-4E5A-818E-900DA3D7DFC4")]
    public class WANIBPConfigClass : INIBPConfig, WANIBPConfig
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        public virtual extern NIBPDisplayUnits DisplayUnits { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern NIBPMAPDisplay MAPDisplay { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
    }

    /// <summary>
    /// Its ten values use dispatch IDs 1 through 10, and its methods start at 0x15 (21), so the two
    /// ranges stay apart.
    /// </summary>
    [ComImport, Guid("6AFCEC12-50C4-4960-AAC2-DE55549F1707"), TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public class WANIBPDataClass : INIBPData, WANIBPData
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        [DispId(0x19), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        public virtual extern System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        /// <summary>
        /// Systolic, Diastolic and MAP are plain ints at IDs 3, 4 and 5, and the declarations carry
        /// no unit.
        /// </summary>
        public virtual extern int Systolic { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        public virtual extern int Diastolic { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
        public virtual extern int MAP { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
        public virtual extern int HR { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; }
        /// <summary>
        /// The four enum getters follow at IDs 7 to 10, where 10 is written in decimal rather than
        /// as 0x0A.
        /// </summary>
        public virtual extern NIBPExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; }
        public virtual extern NIBPSource Source { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; }
        public virtual extern NIBPMode Mode { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] get; }
        public virtual extern NIBPMethod Method { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)] get; }
    }

    /// <summary>
    /// The smallest config class: Read, Execute and a single Enabled flag at dispatch ID 1.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), Guid("895CE86A-F264-4B8F-8FB8-6FFEB595B5D6"), ClassInterface(ClassInterfaceType.None)]
    public class WAPainConfigClass : IPainConfig, WAPainConfig
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        public virtual extern bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
    }

    /// <summary>
    /// The data-class method layout plus six read-only values at dispatch IDs 1 to 7, with
    /// PainIndex at 7.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("585E079A-E953-4112-8C5B-1C88B1B36A4E"), TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WAPainDataClass : IPainData, WAPainData
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [DispId(0x18), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
        public virtual extern System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        /// <summary>
        /// ExtStatus, Source, Mode and Method sit at IDs 3 to 6 here, whereas the NIBP data class
        /// places its matching members at 7 to 10, so the ID of a member with the same name differs
        /// between classes.
        /// </summary>
        public virtual extern PainExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        public virtual extern PainSource Source { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
        public virtual extern PainMode Mode { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
        public virtual extern PainMethod Method { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; }
        public virtual extern int PainIndex { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; }
    }

    /// <summary>
    /// Declares only Read and Execute, with no properties.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), Guid("3D44FE79-45C0-4D08-A567-A59B0C81CF20"), ClassInterface(ClassInterfaceType.None)]
    public class WAPatientConfigClass : IPatientConfig, WAPatientConfig
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Read([In, MarshalAs(UnmanagedType.Struct), Optional] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }

    /// <summary>
    /// The data-class method layout with six values at IDs 1 to 7, the last being a string.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None), Guid("E814006D-095C-4BAA-9F0E-818E15CD0A0D")]
    public class WAPatientDataClass : IPatientData, WAPatientData
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        [DispId(0x19), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        public virtual extern System.DateTime STime { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
        public virtual extern DataStatus Status { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
        public virtual extern PatientExtStatus ExtStatus { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }
        public virtual extern PatientSource Source { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }
        public virtual extern PatientMode Mode { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
        public virtual extern PatientMethod Method { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; }
        /// <summary>
        /// Identifier is returned as a BSTR and converted to a .NET string on every read.
        /// </summary>
        public virtual extern string Identifier { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Record config keeps the bare Read/Execute pair at 0x15 and 0x16.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("A61577C9-0741-4BB2-A782-E18E9FA6A955"), TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WARecordConfigClass : IRecordConfig, WARecordConfig
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void Read([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }

    /// <summary>
    /// The only data class here that declares no value properties, so whatever it holds can only be
    /// reached through GetParams, Properties or GetErrorData.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), Guid("1EBFD342-9340-4D83-8E56-E14F43F58C7F"), ClassInterface(ClassInterfaceType.None)]
    public class WARecordDataClass : IRecordData, WARecordData
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Request([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParamSet);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKConfig Properties();
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ISDKParams GetParams([In] WASDKParamSetID id);
        [DispId(0x18), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Execute([In] WASDKCommandID commandID, [In, MarshalAs(UnmanagedType.Struct), Optional] object pParams);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x19)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WAErrorData GetErrorData([In, Optional, MarshalAs(UnmanagedType.Struct)] object pParams);
    }

    /// <summary>
    /// Set is at 20 and Get at 0x15, the same IDs as the other two params classes.
    /// </summary>
    [ComImport, Guid("E27360CE-AF12-4C89-9D33-89DE64FA3BAF"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public class WARecordIndexerParamsClass : IRecordIndexerParams, WARecordIndexerParams
    {
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Set([In] WASDKParamID id, [In, MarshalAs(UnmanagedType.Struct)] object newVal);
        [return: MarshalAs(UnmanagedType.Struct)] [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object Get([In] WASDKParamID id);
    }

    /// <summary>
    /// Collection wrapper like WAModulesClass, with a single Item member at dispatch ID 2.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None), Guid("58309A9D-5A59-46E3-9192-96B5A4F2E86C")]
    public class WARecordsClass : IRecords, WARecords
    {
        /// <summary>
        /// Item returns a WARecordData interface for the given WASDKObjectID.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WARecordData Item([In] WASDKObjectID id);
    }
}
