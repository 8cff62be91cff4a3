namespace CapSure2.Core.UserInterface.WorkSpace
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using CapSure2.Core.PictureInPicture;
    using CapSure2.Core.VideoService.Interfaces;

    /// <summary>
    /// State of the Workspace
    /// </summary>
    public enum WorkSpaceState
    {
        /// <summary>State is unknow</summary>
        Undefined,

        /// <summary>Main State the workspace = 'main view'</summary>
        Main,

        /// <summary>Secondary State the workspace = 'second view'</summary>
        Secondary,

        Activated,
        Deactivated,
        Occupied,
        DrawingMode,
        DrawingAndCalibrating,
        Maximized,
        Minimized
    }

    /// <summary>
    /// A delegate method that passes notification when the state of a workspace has changed
    /// </summary>
    /// <param name="ws"> the Workspace that changed </param>
    /// <param name="st"> the new State of the Workspace</param>
    public delegate void WorkSpaceStateChanged(IWorkSpace ws, WorkSpaceState st);

    /// <summary>
    /// WorkSpace is a workspace is able to display one or multiple sources in one or multiple wpf ContentControl.
    /// </summary>
    public interface IWorkSpace : IQueryableObject
    {  
        /// <summary>
        /// Gets or sets the State for this Workspace
        /// </summary>
        WorkSpaceState State { get; set; }

        /// <summary>
        /// A Workspace change its status you can receive a message when it happen.
        /// </summary>
        event WorkSpaceStateChanged StateChanged;

        /// <summary>
        /// When the WorkAreaGrid size is changed (if pipcontent video present)
        /// </summary>
        event SizeChangedEventHandler BaseWorkAreaGridSizeChanged;

        /// <summary>
        /// Return the content of the main workarea
        /// </summary>
        UIElement WorkSpaceContent { get; }

        /// <summary>
        /// Check if the workspace has no source 
        /// </summary>
        /// <returns>true if the workspace is empty</returns>
        bool IsEmpty();

        /// <summary>
        /// Gets or sets the PIP content of the workspace
        /// </summary>
        IPictureInPictureContent PipContent { get; set; }

        /// <summary>
        /// Gets the AnnotationLayer of the workspace
        /// </summary>
        ContentPresenter AnnotationLayer { get; }

        /// <summary>
        /// Gets the DrawingLayer of the workspace
        /// </summary>
        ContentPresenter DrawingLayer { get; }

        /// <summary>
        /// Render the main content of the WorkSpace.
        /// </summary>
        /// <returns>The rendered source</returns>
        BitmapSource RenderMainWorkArea();

        /// <summary>
        /// Render the main content of the WorkSpace cropped to the workarea rectangle.
        /// </summary>
        /// <returns>The rendered source</returns>
        BitmapSource RenderMainWorkAreaCropped();

        /// <summary>
        /// Gets the viewbox for this WorkSpace allow to zoom the content of this workspace
        /// </summary>
        Viewbox CanvasViewbox { get; }

        /// <summary>
        /// Gets the primary video layer of the workspace
        /// </summary>
        ContentPresenter PrimaryVideoLayer { get; }

        /// <summary>
        /// Gets the Main Layers of the workspace
        /// </summary>
        UIElement BaseWorkArea { get; }

        /// <summary>
        /// Gets the patient information grid container. This grid contains a usercontrol
        /// </summary>
        Grid PatientInfoGrid { get; }

        /// <summary>
        /// Gets the base grid for patient information.
        /// </summary>
        Grid BaseGrid { get; }

        /// <summary>
        /// Gets the width of the main workarea
        /// </summary> 
        double WorkSpaceWidth { get; }

        /// <summary>
        /// Gets the height of the main workarea
        /// </summary> 
        double WorkSpaceHeight { get; }

        /// <summary>
        /// Gets or Sets the Source of this WorkSpace 
        /// </summary>
        IVideoSource Source { get; set; }

        /// <summary>
        /// Resizes the viewBox of a specific WorkSpace to simulate zoom
        /// Call this method to control the zoom of a PIP video (zoomed)
        /// </summary>
        void ResizePrimaryViewboxForZoom();
        /// <summary>
        /// Undoes ResizePrimaryViewboxForZoom and returns the primary viewbox to its normal size.
        /// Zoom is simulated by resizing the viewbox, so the source keeps running and only the
        /// displayed scale changes. Call this when the zoomed view ends, or the primary layer stays
        /// enlarged. WorkSpaceWidth and WorkSpaceHeight describe the main work area.
        /// RenderMainWorkArea renders that content, while RenderMainWorkAreaCropped limits the
        /// result to the work area rectangle.
        /// </summary>
        void ResetPrimaryViewbox();
    }
}
