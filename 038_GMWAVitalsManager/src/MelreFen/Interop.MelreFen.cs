#pragma warning disable 1591

namespace MelreFen {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Reasons for the present data value
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute(@"e9c02186-8290-43f7-9626-d3e5b771351f", @"MelreFen.BMIExtStatus")]
    public enum BMIExtStatus {
        
        /// <summary>
        /// None
        /// </summary>
        BMIEXTSTATUS_NONE = 0,
    }
    
    /// <summary>
    /// Method of data acquisition
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute(@"e9c02186-8290-43f7-9626-d3e5b771351f", @"MelreFen.BMIMethod")]
    public enum BMIMethod {
        
        /// <summary>
        /// None
        /// </summary>
        BMIMETHOD_NONE = 0,
        
        /// <summary>
        /// Values are fixed by the SDK type library and must match it exactly.
        /// </summary>
        BMIMETHOD_UNKNOWN = 1,
        
        BMIMETHOD_MANUAL = 2,
        
        BMIMETHOD_DEVICE = 3,
        
        BMIMETHOD_REMOTE = 4,
    }
    
    /// <summary>
    /// Mode of data acquisition
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute(@"e9c02186-8290-43f7-9626-d3e5b771351f", @"MelreFen.BMIMode")]
    public enum BMIMode {
        
        /// <summary>
        /// None
        /// </summary>
        BMIMODE_NONE = 0,
        
        BMIMODE_UNKNOWN = 1,
    }
    
    /// <summary>
    /// Source of present data value
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute(@"e9c02186-8290-43f7-9626-d3e5b771351f", @"MelreFen.BMISource")]
    public enum BMISource {
        
        /// <summary>
        /// None
        /// </summary>
        BMISOURCE_NONE = 0,
        
        /// <summary>
        /// Computed is 10, not the next value, so these enums cannot be treated as contiguous.
        /// </summary>
        BMISOURCE_UNKNOWN = 1,
        
        /// <summary>
        /// Device computed
        /// </summary>
        COMPUTED = 10,
    }
    
    /// <summary>
    /// Reasons for the present datum status
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute(@"e9c02186-8290-43f7-9626-d3e5b771351f", @"MelreFen.ClinicianExtStatus")]
    public enum ClinicianExtStatus {
        
        /// <summary>
        /// None
        /// </summary>
        CLINICIANEXTSTATUS_NONE = 0,
    }
}
#pragma warning restore 1591
