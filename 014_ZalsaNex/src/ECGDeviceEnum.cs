/*
 * Device kinds with Unknown at 0 and three named devices at 1 to 3. Unknown4 to Unknown8 take the
 * values matching their names.
 */
namespace ZalsaNex
{
    public enum ECGDeviceEnum
    {
        Unknown                = 0,
        TelemedTotalECG        = 1,
        WACardioPerfect        = 2,
        WASpiroPerfect         = 3,
        Unknown4               = 4,
        Unknown5               = 5,
        Unknown6               = 6,
        Unknown7               = 7,
        Unknown8               = 8
    };
}
