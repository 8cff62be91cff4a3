/*
 * With implicit values, NoError is 0, UnknownError is 1 and UserDoesNotExist is 2, so reordering
 * the members renumbers them.
 */
namespace ZalsaNex
{
    public enum DeleteUserFailureEnum
    {
        NoError,
        UnknownError,
        UserDoesNotExist
    };
}
