using System;
using CapSure2.Core.RenbeTorCardioService.Interfaces;

namespace CapSure2.Core.RenbeTorCardioService.BaseClasses
{
    /// <summary>
    /// Contract for cardiology-system login details, screen capture and popup control; this base
    /// class adds no behaviour.
    /// </summary>
    public abstract class RenbeTorCardioServiceBase : IRenbeTorCardioService
    {
        public abstract string ServerIPAddress { get; }
        
        public abstract int LoginType { get; }
        
        public abstract string UserId { get; }
        
        public abstract string Password { get; }

        /// <summary>
        /// A raw handle, not a managed image.
        /// </summary>
        public abstract IntPtr ScreenBitmap { get; }

        /// <summary>
        /// Show the Popup.
        /// </summary>
        public abstract void ShowPopup();

        /// <summary>
        /// Hide the Popup.
        /// </summary>
        public abstract void HidePopup();

        /// <summary>
        /// Toggle the state of the Popup.
        /// </summary>
        public abstract void TogglePopup();
    }
}
