/*
 * Disabled is 0, so an uninitialized status reads as Disabled.
 */
namespace ZalsaNex
{
    public enum DeviceStatusEnum
    {
        Disabled = 0,
        Enabled  = 1
    };
}
