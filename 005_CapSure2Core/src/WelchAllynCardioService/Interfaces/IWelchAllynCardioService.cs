namespace CapSure2.Core.WelchAllynCardioService.Interfaces
{
    /// <summary>
    /// Implements the service to connect to the WACP server
    /// </summary>
    public interface IWelchAllynCardioService
    {
        /// <summary>
        /// Gets the IP Address of the WACP server
        /// </summary>
        string ServerIPAddress { get; }

        /// <summary>
        /// Gets the Login type state - Manual(0) or Auto(1)
        /// </summary>
        int LoginType { get; }

        /// <summary>
        /// Gets the user id to authenticate and connect to the WACP server
        /// </summary>
        string UserId { get; }

        /// <summary>
        /// Gets the password to authenticate and connect to the WACP server
        /// </summary>
        string Password { get; }

        /// <summary>
        /// Gets the handle to the bitmap output
        /// </summary>
        System.IntPtr ScreenBitmap { get; }

        /// <summary>
        /// Show the WACP Configuration window
        /// </summary>
        void ShowPopup();

        /// <summary>
        /// Hide the WACP Configuration Window
        /// </summary>
        void HidePopup();

        /// <summary>
        /// Toggle the WACP Configuration window
        /// </summary>
        void TogglePopup();
    }
}
