namespace MelreFen
{
    /// <summary>
    /// Enums that stood only as [TypeIdentifier] copies in 037/038/039 (values as in those copies), and the
    /// Pain enums that 038 uses and no copy declares (numbered like their Weight/Height siblings).
    /// Numeric values cross into native code; do not renumber.
    /// </summary>
    public enum DataStatus
    {
        DATA_NOT_AVAIL = 0,
        DATA_COMPLETE = 1,
        DATA_FAILURE = 2,
        DATA_EXCEPTION = 3,
        DATA_PROCESSING = 4,
    }

    public enum BMIExtStatus { BMIEXTSTATUS_NONE = 0 }

    public enum BMIMethod
    {
        BMIMETHOD_NONE = 0,
        BMIMETHOD_UNKNOWN = 1,
        BMIMETHOD_MANUAL = 2,
        BMIMETHOD_DEVICE = 3,
        BMIMETHOD_REMOTE = 4,
    }

    public enum BMIMode { BMIMODE_NONE = 0, BMIMODE_UNKNOWN = 1 }

    public enum BMISource { BMISOURCE_NONE = 0, BMISOURCE_UNKNOWN = 1, COMPUTED = 10 }

    public enum ClinicianExtStatus { CLINICIANEXTSTATUS_NONE = 0 }

    public enum ClinicianMethod
    {
        CLINICIANMETHOD_NONE = 0,
        CLINICIANMETHOD_UNKNOWN = 1,
        CLINICIANMETHOD_MANUAL = 2,
        CLINICIANMETHOD_DEVICE = 3,
        CLINICIANMETHOD_REMOTE = 4,
    }

    public enum ClinicianMode { CLINICIANMODE_NONE = 0, CLINICIANMODE_UNKNOWN = 1 }

    public enum ClinicianSource { CLINICIANSOURCE_NONE = 0, CLINICIANSOURCE_UNKNOWN = 1, BARCODE = 10 }

    public enum HeightDisplayUnits { UNITS_CENTIMETRES = 0, UNITS_INCHES = 1, UNITS_FEET_INCHES = 2 }

    public enum HeightExtStatus { HEIGHTEXTSTATUS_NONE = 0 }

    public enum HeightMethod
    {
        HEIGHTMETHOD_NONE = 0,
        HEIGHTMETHOD_UNKNOWN = 1,
        HEIGHTMETHOD_MANUAL = 2,
        HEIGHTMETHOD_DEVICE = 3,
        HEIGHTMETHOD_REMOTE = 4,
    }

    public enum HeightMode { HEIGHTMODE_NONE = 0, HEIGHTMODE_UNKNOWN = 1 }

    public enum HeightSource { HEIGHTSOURCE_NONE = 0, HEIGHTSOURCE_UNKNOWN = 1 }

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

    public enum NIBPDisplayUnits { NIBP_MMHG = 0, NIBP_KPA = 1 }

    public enum NIBPExtStatus { NIBPEXTSTATUS_NONE = 0 }

    public enum NIBPMAPDisplay { NIBP_DISABLE = 0, NIBP_ENABLE = 1 }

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

    public enum NIBPMode { NIBPMODE_NONE = 0, NIBPMODE_UNKNOWN = 1, ADULT = 10, NEONATAL = 11, PEDIATRIC = 12 }

    public enum NIBPSource { NIBPSOURCE_NONE = 0, NIBPSOURCE_UNKNOWN = 1, CVSM = 10, MODB = 11, MODF = 12, POEM = 13 }

    public enum PainExtStatus { PAINEXTSTATUS_NONE = 0 }

    public enum PainMethod { PAINMETHOD_NONE = 0, PAINMETHOD_UNKNOWN = 1 }

    public enum PainMode { PAINMODE_NONE = 0, PAINMODE_UNKNOWN = 1 }

    public enum PainSource { PAINSOURCE_NONE = 0, PAINSOURCE_UNKNOWN = 1 }

    public enum PatientExtStatus { PATIENTEXTSTATUS_NONE = 0 }
}
