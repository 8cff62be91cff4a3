/*
 * Add is 1 and Remove is 2, with Unknown as the zero default.
 */
namespace ZalsaNex
{
    public enum CarouselAction
    {
        Unknown = 0,
        Add = 1,
        Remove = 2
    }
}
