namespace ZalsaNex
{
    public enum AutoLogoffReasonEnum
    {
        /// <summary>
        /// Members after Unknown count up from 0, so adding a member in the middle changes every
        /// later value on the wire.
        /// </summary>
        Unknown = 0,
        ServerShutdown,         // sent across the network after a Server shutdown
        DuplicateUserLogon,     // sent across the network from the server to the original user logged on
        ForcedByAdmin,          // sent across the network from the server by an admin user account
    }
}
