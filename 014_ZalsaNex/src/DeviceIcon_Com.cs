/*
 * Four icon operations, Add through Delete, numbered 0 to 3.
 */
namespace ZalsaNex
{
    public enum DeviceIcon_Com
    {
        Add     = 0,
        Get     = 1,
        Update  = 2,
        Delete  = 3
    };
}
