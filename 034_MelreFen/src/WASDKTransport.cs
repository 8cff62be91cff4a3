/*
 * Transport choices 0 to 3; the default value selects TCPIP_TRANSPORT.
 */
namespace MelreFen
{
    using System.Diagnostics.CodeAnalysis;

    public enum WASDKTransport
    {
        TCPIP_TRANSPORT = 0,
        USB_TRANSPORT = 1,
        RS232_TRANSPORT = 2,
        VC_TRANSPORT = 3
    }
}
