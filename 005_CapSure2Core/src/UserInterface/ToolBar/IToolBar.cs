namespace CapSure2.Core.UserInterface.ToolBar
{
    using System.Windows;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// The tool bar
    /// </summary>
    public interface IToolBar
    {
        /// <summary>
        /// Register a ButtonBase item to the tool bar
        /// </summary>
        /// <param name="item">Item to register</param>
        void RegisterItem(ButtonBase item);

        /// <summary>
        /// Register a Welch Allyn item at the top of toolbar
        /// </summary>
        /// <param name="item">Welch Allyn item to register</param>
        /// <param name="pos">WA ingetrated at the given pos</param>
        void RegisterWFItem(ButtonBase item, int pos);

        /// <summary>
        /// Unregister a ButtonBase item from the tool bar
        /// </summary>
        /// <param name="item">Item to unregister</param>
        void UnregisterItem(ButtonBase item);

        /// <summary>
        /// Switch the visibility of a given button
        /// </summary>
        /// <param name="item">Specified button</param>
        /// <param name="i">Index of the specified button</param>
        /// <param name="isVisible">Visibability</param>
        void SetButtonVisibility(ButtonBase item, int i, Visibility isVisible);

        /// <summary>
        /// Switch the visibility of a given button
        /// </summary>
        /// <param name="item">Specified button</param>
        /// <param name="isVisible">Visibability</param>
        void SetButtonVisibility(ButtonBase item, Visibility isVisible);

        /// <summary>
        /// Get the name of the current Active(checked) toggle button in the Tool bar
        /// </summary>
        /// <returns>Name of the active button</returns>
        string GetActiveRadioButtonName();

        /// <summary>
        /// Called when drag starts
        /// </summary>
        void DragStart();

        /// <summary>
        /// Called when drag ends
        /// </summary>
        void DragEnd();

        /// <summary>
        /// Show the tool bar
        /// </summary>
        void ShowToolbar();

        /// <summary>
        /// Hide the tool bar so that the full video is visible in the workspace
        /// </summary>
        void HideToolbar();

        /// <summary>
        /// When mouse leave the simple tools 
        /// </summary>
        event System.EventHandler DLeaveEvent;
    }
}
