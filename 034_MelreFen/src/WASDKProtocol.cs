/*
 * Protocol choices 0 and 1; the default value selects WACP_PROTOCOL.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WASDKProtocol
    {
        WACP_PROTOCOL = 0,
        EXCHANGE_PROTOCOL = 1
    }
}
