/*
 * Five change kinds numbered 0 to 4, with Unknown as the zero default.
 */
namespace ZalsaNex
{
    public enum ChangeActionEnum
    {
        Unknown           = 0,
        UserAdded         = 1,
        UserLeaving       = 2,
        ConfClosing       = 3,
        UserPending		  = 4,
    };
}
