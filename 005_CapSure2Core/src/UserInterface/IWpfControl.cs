namespace CapSure2.Core.UserInterface
{
    using System.Windows;

    /// <summary>
    /// A Wpfcontrol is able to give a UIElement (to put in a window)
    /// </summary>
    public interface IWpfControl
    {
        /// <summary>
        /// Returns the item representing the control inside the WPF window
        /// </summary>
        UIElement Control { get; }
    }
}
