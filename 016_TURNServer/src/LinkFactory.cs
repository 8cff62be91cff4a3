/*
 * Builds UDP and TCP link objects from option values. Each method handles one option,
 * SIMPLEUDPLINK or SIMPLETCPLINK2, creating a fresh instance per call; any other option yields
 * null.
 */
namespace TURNServer
{
    class LinkFactory<TKey>
    {
        public static IUDPLink<TKey> CreateUDPLink(UDPLinkOption option)
        {
            IUDPLink<TKey> udpLink = null;
            switch (option)
            {
                case UDPLinkOption.SIMPLEUDPLINK:
                    udpLink = new SimpleUdpLink<TKey>();
                    break;
            }
            return udpLink;
        }

        public static ITCPLink<TKey> CreateTCPLink(TCPLinkOption option)
        {
            ITCPLink<TKey> tcpLink = null;
            switch (option)
            {
                case TCPLinkOption.SIMPLETCPLINK2:
                    tcpLink = new SimpleTCPLink2<TKey>();
                    break;
            }
            return tcpLink;
        }

       
    }
}
