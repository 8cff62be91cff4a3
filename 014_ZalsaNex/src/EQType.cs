/*
 * Bell is 0 here, not 3 as in ClearStethEqEnum.
 */
namespace ZalsaNex
{
    public enum EQType
    {
        Bell        = 0,
        Diaphragm   = 1,
        Extended    = 2
    };
}
