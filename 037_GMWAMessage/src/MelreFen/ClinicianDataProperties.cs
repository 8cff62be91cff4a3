/*
 * Local enum definitions for the clinician fields. TypeIdentifier gives each enum a scope and
 * name, which lets the runtime treat it as equivalent to the matching interop type.
 */
using System.Runtime.InteropServices;

namespace MelreFen
{
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.ClinicianExtStatus")]
    public enum ClinicianExtStatus
    {
        CLINICIANEXTSTATUS_NONE = 0
    }
    [TypeIdentifier("e9c02186-8290-43f7-9626-d3e5b771351f", "MelreFen.ClinicianMethod")]
    public enum ClinicianMethod
    {
        CLINICIANMETHOD_NONE,
        CLINICIANMETHOD_UNKNOWN,
        CLINICIANMETHOD_MANUAL,
        CLINICIANMETHOD_DEVICE,
        CLINICIANMETHOD_REMOTE
    }






}
