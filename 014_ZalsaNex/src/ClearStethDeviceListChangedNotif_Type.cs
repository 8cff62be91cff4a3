/*
 * Unknown is 0 here, so Input is 1 and Output is 2.
 */
namespace ZalsaNex
{
    public enum ClearStethDeviceListChangedNotif_Type
    {
        Unknown = 0,
        Input   = 1,
        Output  = 2
    };
}
