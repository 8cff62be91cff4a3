namespace CapSure2.UserInterface
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Tab of the right panel holding one IPanelItem; Visible shows or collapses the tab.
    /// </summary>
    public class CustomTabItem : TabItem
    {
        public bool Visible
        {
            get { return this.Visibility == Visibility.Visible; }
            set { this.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
