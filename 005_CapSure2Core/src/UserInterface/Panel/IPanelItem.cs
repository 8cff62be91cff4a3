namespace CapSure2.Core.UserInterface.Panel
{
    /// <summary>
    /// The interface to be added to a panel
    /// </summary>
    public interface IPanelItem : IWpfControl
    {
        /// <summary>
        /// Gets the Header of the TabItem that will be created in the panel
        /// </summary>
        string Header { get; }

        /// <summary>
        /// Gets or sets if this tabitem is visible or not
        /// </summary>
        bool isVisible { get; set; }

        /// <summary>
        /// Gets or sets if this tabitem is enabled or not
        /// </summary>
        bool isEnabled { get; set; }
    }
}
