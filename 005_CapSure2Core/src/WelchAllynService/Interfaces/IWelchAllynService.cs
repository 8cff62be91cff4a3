namespace CapSure2.Core.WelchAllynService.Interfaces
{
    /// <summary>
    /// The WelchAllyn service interface
    /// </summary>
    public interface IWelchAllynService
    {
        /// <summary>
        /// Gets the vital signs with the units as string
        /// </summary>
        string VitalSignsData { get; }

        /// <summary>
        /// Gets the vital signs with the units as string for report
        /// </summary>
        string VitalSignsDataForReport { get; }

        /// <summary>
        /// Clears the vitals values
        /// </summary>
        void ClearVitalsValues();
    }
}
