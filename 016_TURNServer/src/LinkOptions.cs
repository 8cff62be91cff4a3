namespace TURNServer
{
    enum TCPLinkOption
    {
        SIMPLETCPLINK2
    }

    enum UDPLinkOption
    {
        SIMPLEUDPLINK
    }

    enum LinkCheckerOption
    {
        CHECKLINKBYFILE
    }
}
