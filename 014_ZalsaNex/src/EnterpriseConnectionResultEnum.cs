/*
 * Successful is 0, so a default-initialized result reads as success.
 */
namespace ZalsaNex
{
    public enum EnterpriseConnectionResultEnum
    {
        Successful 		= 0,
        ConnectionRejected	= 1,
        Unknown	= 2
    };
}
