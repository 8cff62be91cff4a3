namespace CapSure2.Core.UserInterface.Panel
{
    using System.Windows.Controls;
    using CapSure2.Core.Util;

    /// <summary>
    /// The interface to been the panel that can hold itemspanel
    /// </summary>
    public interface IPanel : IItemHolder<IPanelItem>, IWpfControl
    {
        /// <summary>
        /// Gets or sets the TabControl of the Panel
        /// </summary>
        TabControl TabControl { get; set; }
        
        /// <summary>
        /// Displays the tab respectively based on its name and its state
        /// If tabSelect is true, the tab is displayed and selected
        /// </summary>
        /// <param name="tabName">string: tab name</param>
        /// <param name="tabSelect">true for display and select the tab, false just for display</param>
        void ShowTab(string tabName, bool tabSelect);
    }
}
