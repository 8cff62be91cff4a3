namespace CapSure2.Core.VideoService.Interfaces
{
    using System.Windows;
    using System.Windows.Media.Imaging;
    using DirectShowLib;

    /// <summary>
    /// An IVideoSource represents an object to send video to a screen.
    /// </summary>
    public interface IVideoSource
    {
        /// <summary>
        /// Get the name of the video source, the name will be displayed in the GUI letting the user choose the main source.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Insert the given bitmap with a transparent background to add a text layer to the video. 
        /// </summary>
        /// <param name="text">Specify the text for debugging purpose</param>
        /// <param name="bitmap">Bitmap data to write</param>
        void DisplayText(string text, System.IntPtr bitmap);

        /// <summary>
        /// Overlay the given bitmap over the video source. 
        /// </summary>
        /// <param name="bitmap">Bitmap data to write</param>
        void DisplayScreenOverlay(System.IntPtr bitmap);

        /// <summary>
        /// Overlay the given bitmap from pin 4 over the video source. 
        /// </summary>
        /// <param name="bitmap">Bitmap data to write</param>
        void DisplayScreenOverlaySP(System.IntPtr bitmap);

        /// <summary>
        /// Add a processing effect that flip the image
        /// </summary>
        void FlipVertical();

        /// <summary>
        /// Add a processing effect that flip the image
        /// </summary>
        void FlipHorizontal();

        /// <summary>
        /// Add a processing effect that move the video to gray scaling
        /// </summary>
        void Grayscale();

        /// <summary>
        /// Add a processing effect that inverse the color of the video
        /// </summary>
        void Negative();

        /// <summary>
        /// Prepares a still image from the source's still pin. It is relevant only when HasStillPin
        /// is true, and the image size follows StillDimensions rather than Dimensions.
        /// GetStillImage returns a frame from the current video feed.
        /// </summary>
        void CreateStillPinImage();

        /// <summary>
        /// Return a source image from the current video feed
        /// </summary>
        BitmapSource GetStillImage();

        /// <summary>
        /// start the display of the video source. 
        /// </summary>
        void Play();

        /// <summary>
        /// pause the display of the video source
        /// </summary>
        void Pause();

        /// <summary>
        /// stop the display of the video source
        /// </summary>
        void Stop();

        /// <summary>
        /// Return the current state of the flow
        /// </summary>
        FilterState GetMediaControlState();

        /// <summary>
        /// Get the WPF control rendering the video source. THe control is usually a wpfhost containing a videorenderer to play the source. This control is usually returned in the window __videoContainer.Content = source.VideoControl;
        /// </summary>
        UIElement VideoControl { get; }

        /// <summary>
        /// Get the WPF control rendering the video source properties. The control is usually a wpfhost containing a propertybase to get the user control the source.
        /// </summary>
        UIElement PropertyPage { get; }

        /// <summary>
        /// Activate the controller for the current video source to build the inner filter graph, then initiate the loading of the source and rendering.
        /// </summary>
        void Connect();

        /// <summary>
        /// Variant of Connect that receives the video size and the still size from the caller
        /// instead of using the source's maximum dimensions. Effects such as the flips, Grayscale
        /// and Negative are processing steps added to the inner filter graph, so they need the
        /// graph built by a connect call. Disconnect shuts that graph down, and TeeSource and
        /// FilterGraph refer to it. The overlay methods take raw bitmap pointers, and the caller
        /// keeps ownership of that memory.
        /// </summary>
        void Connect2(System.Windows.Size sourceDimensions, System.Windows.Size StillDimensions);

        /// <summary>
        /// Disconnect the current source and shutdown the inner filter graph video processing.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Flags that the source is connected or not
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Flags that the source is in HD or not
        /// </summary>
        bool IsHD { get; }

        /// <summary>
        /// Flags that the source has a still pin or not
        /// </summary>
        bool HasStillPin { get; }

        /// <summary>
        /// Return the Max dimensions of the video source.
        /// </summary>
        Size Dimensions { get; }

        /// <summary>
        /// Return the Max dimensions of the video source.
        /// </summary>
        Size StillDimensions { get; }

        /// <summary>
        /// Pin to one of the source.

        /// </summary>
        DirectShowLib.IBaseFilter TeeSource { get; }

        /// <summary>
        /// The graph filter represented by the source.

        /// </summary>
        DirectShowLib.IFilterGraph FilterGraph { get; }

        /// <summary>
        /// Confirms that the source being created for the SP video src.
        /// </summary>
        void UpdateStillResolution();
    }
}
