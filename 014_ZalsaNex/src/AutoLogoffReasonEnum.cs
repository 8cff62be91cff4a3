namespace ZalsaNex
{
    /// <summary>
    /// The numbers travel as integers in XML and JSON, so existing values must not be renumbered.
    /// </summary>
    public enum AutoLogoffReasonEnum : int
    {
        FailedLicenseKeyVerification = 0,   // A host software failed to verify the license key provided by the client.
        Timeout = 1,                        // The host software closed the session because of inactivity.
        /// <summary>
        /// Set when no reason is given; kept apart from real reasons by a wide gap.
        /// </summary>
        Unknown = 99,
    }

}
