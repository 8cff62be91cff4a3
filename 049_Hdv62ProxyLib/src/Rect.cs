/*
 * Holds a rectangle as four ints laid out sequentially in left, top, right, bottom order for
 * marshaling.
 */
namespace Hdv62ProxyLib
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    };
}
