namespace CapSure2.Core.UserInterface
{
    using System.Windows.Controls;
    using CapSure2.Core.UserInterface.ToolBar;

    /// <summary>
    /// Window displaying the Overview
    /// </summary>
    public interface IWorkSpaceManagerControl
    {
        /// <summary>
        /// The Workspace manager 
        /// </summary>
        IWorkSpaceManager WorkSpaceManager { get; }

        /// <summary>
        /// The vertical tool bar 
        /// </summary>
        IToolBar ToolBar { get; }

        /// <summary>
        /// Gets the canvas for the minimized secondary workspaces
        /// </summary>
        Canvas SecondarySourceCanvas { get; }

        /// <summary>
        /// Gets the stackpanel for notifications
        /// </summary>
        StackPanel NotificationStackPanel { get; }

        /// <summary>
        /// Second patient information grid, held by the manager control. It is separate from the
        /// PatientInfoGrid that each workspace exposes.
        /// </summary>
        Grid PatientInfoGrid2 { get; }

        /// <summary>
        /// Gets the grid for the camera
        /// </summary>
        Grid CameraGrid { get; }

        /// <summary>
        /// Gets the grid for comm info
        /// </summary>
        Grid CommunicationInfoGrid { get; }

        /// <summary>
        /// Gets the grid for aet notifications
        /// </summary>
        Grid AetNotificationGrid { get; }

    }
}
