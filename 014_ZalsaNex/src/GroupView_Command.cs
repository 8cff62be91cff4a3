/*
 * Add is 1 and Remove is 2, with None as the zero default.
 */
namespace ZalsaNex
{
    public enum GroupView_Command
    {
        None    = 0,
        Add     = 1,
        Remove  = 2
    }
}
