/*
 * Defines a callback signature that takes a ListBoxButtonsSetup sender and a list of WPF buttons.
 */
namespace CapSure2.Core.UserInterface.ListBoxSettings
{
    using System.Collections.Generic;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// ButtonBase lets the list carry plain, toggle and repeat buttons alike.
    /// </summary>
    public delegate void ListBoxButtonsSetupChangeDelegate(ListBoxButtonsSetup sender, IList<ButtonBase> btns);
}
