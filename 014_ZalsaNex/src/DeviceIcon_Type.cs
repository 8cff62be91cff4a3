/*
 * Two icon variants: Normal is 0, so it is the default, and Gray is 1.
 */
namespace ZalsaNex
{
    public enum DeviceIcon_Type
    {
        Normal  = 0,
        Gray    = 1
    };
}
