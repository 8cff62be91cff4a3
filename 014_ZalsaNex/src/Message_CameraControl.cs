namespace ZalsaNex
{
    /// <summary>
    /// The control method the software will learn to control the camera 
    /// </summary>
    // **Warning** Do not change the order of the enum unless you change it on the Camera Control application as well.
    public enum CameraControlMode
    {
        /// <summary>
        /// The int value of each mode is its position, which the camera control application must
        /// match.
        /// </summary>
        Pelco,    // Verified  10/2012
        Logitech,
        Cisco,
        Polycom,
        /// <summary>
        /// TotalNumber is the count of modes and must stay last.
        /// </summary>
        TotalNumber
    };

    public enum CameraControlProtocol
    {
        /// <summary>
        /// Unknown is 0 so a default value never selects SSH or Telnet.
        /// </summary>
        Unknown = 0,
        SSH,
        Telnet,
        PELCO,
        CiscoSSH_WebSocket,
    }
}
