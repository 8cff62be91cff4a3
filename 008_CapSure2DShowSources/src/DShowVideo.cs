using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CapSure2.Core.Log;
using CapSure2.Core.VideoService.BaseClasses;
using DirectShowLib;

namespace CapSure2.DShowSources
{
    /// <summary>
    /// The video source of one DirectShow capture device, registered with the video service by
    /// DShowSourcesService. Connect builds its filter graph: the capture pin into the renderer whose
    /// frames the video control shows, and the still pin, when the device has one, into a second
    /// renderer that keeps the still image. DShowPropPage drives it too (stop, strip, show a
    /// property page, reassemble, play).
    /// </summary>
    public class DShowVideo : VideoSourceBase
    {
        /// <summary>How long GetStillImage waits for the image asked of the still pin.</summary>
        private const int StillImageTimeout = 5000;

        private readonly DsDevice _device;
        private IFilterGraph _filterGraph;
        private Size _dimensions;
        private Size _stillDimensions;
        private Grid _videoControl;
        private TextBlock _text;
        private bool _stillRequested;

        public DShowVideo(DsDevice device, ILogger logger)
        {
            _device = device;
            Logger = logger;
        }

        public override string Name
        {
            get { return _device.Name; }
        }

        public ILogger Logger { get; private set; }

        public IBaseFilter SourceFilter { get; private set; }

        /// <summary>The capture pin of the source filter.</summary>
        public IPin SourcePin { get; private set; }

        /// <summary>The still pin of the source filter; null when the device has none.</summary>
        public IPin StillPin { get; private set; }

        /// <summary>The renderer of the capture pin.</summary>
        public D3DRenderer D3DRenderer { get; private set; }

        /// <summary>The renderer of the still pin; null without a still pin.</summary>
        public D3DRenderer StillRenderer { get; private set; }

        public override IFilterGraph FilterGraph
        {
            get { return _filterGraph; }
        }

        public override bool IsConnected
        {
            get { return _filterGraph != null; }
        }

        public override bool HasStillPin
        {
            get { return StillPin != null; }
        }

        /// <summary>720 lines or more.</summary>
        public override bool IsHD
        {
            get { return Dimensions.Height >= 720; }
        }

        /// <summary>The size of the video connected to the renderer; after Disconnect the last one.</summary>
        public override Size Dimensions
        {
            get { return IsConnected ? new Size(D3DRenderer.Width, D3DRenderer.Height) : _dimensions; }
        }

        /// <summary>The still pin's resolution, as read at Connect or by UpdateStillResolution.</summary>
        public override Size StillDimensions
        {
            get { return _stillDimensions; }
        }

        /// <summary>The video with the text of DisplayText over it; made anew by each Connect.</summary>
        public override UIElement VideoControl
        {
            get { return _videoControl; }
        }

        public override UIElement PropertyPage
        {
            get { return IsConnected ? new DShowPropPage(this) : null; }
        }

        /// <summary>No caller in the tree.</summary>
        public override IBaseFilter TeeSource
        {
            get { return null; }
        }

        /// <summary>Connects at the largest format each pin offers.</summary>
        public override void Connect()
        {
            Connect2(new Size(), new Size());
        }

        /// <summary>
        /// Builds the graph with the capture and still pins set to these sizes; a pin that offers
        /// no format of its size gets its largest.
        /// </summary>
        public override void Connect2(Size sourceDimensions, Size stillDimensions)
        {
            IGraphBuilder graph = (IGraphBuilder)new DirectShowLib.FilterGraph();
            Guid baseFilter = typeof(IBaseFilter).GUID;
            object source;
            _device.Mon.BindToObject(null, null, ref baseFilter, out source);
            SourceFilter = (IBaseFilter)source;
            DsError.ThrowExceptionForHR(graph.AddFilter(SourceFilter, Name));

            ICaptureGraphBuilder2 capture = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
            DsError.ThrowExceptionForHR(capture.SetFiltergraph(graph));
            IPin pin;
            DsError.ThrowExceptionForHR(capture.FindPin(SourceFilter, PinDirection.Output, PinCategory.Capture, MediaType.Video, false, 0, out pin));
            SourcePin = pin;
            // A device without a still pin gives none.
            capture.FindPin(SourceFilter, PinDirection.Output, PinCategory.Still, MediaType.Video, false, 0, out pin);
            StillPin = pin;
            Marshal.ReleaseComObject(capture);

            MyDShowHelper.SetFormat(SourcePin, (int)sourceDimensions.Width, (int)sourceDimensions.Height);
            D3DRenderer = new D3DRenderer();
            if (HasStillPin)
            {
                MyDShowHelper.SetFormat(StillPin, (int)stillDimensions.Width, (int)stillDimensions.Height);
                StillRenderer = new D3DRenderer();
            }

            _filterGraph = graph;
            AssembleFullGraph();
            UpdateStillResolution();
            CreateVideoControl();
        }

        /// <summary>Stops the graph and lets go of it and its device.</summary>
        public override void Disconnect()
        {
            if (!IsConnected)
            {
                return;
            }

            _dimensions = Dimensions;
            Stop();
            // The grabbers hold the renderers as their callbacks: releasing them ends that cycle.
            object[] comObjects = { SourcePin, StillPin, SourceFilter, D3DRenderer.RendererFilter, HasStillPin ? StillRenderer.RendererFilter : null, _filterGraph };
            foreach (object comObject in comObjects)
            {
                if (comObject != null)
                {
                    Marshal.ReleaseComObject(comObject);
                }
            }

            _filterGraph = null;
            SourceFilter = null;
            SourcePin = null;
            StillPin = null;
            D3DRenderer = null;
            StillRenderer = null;
            _videoControl = null;
            _text = null;
            _stillRequested = false;
        }

        public override void Play()
        {
            DsError.ThrowExceptionForHR(((IMediaControl)FilterGraph).Run());
        }

        public override void Pause()
        {
            DsError.ThrowExceptionForHR(((IMediaControl)FilterGraph).Pause());
        }

        public override void Stop()
        {
            DsError.ThrowExceptionForHR(((IMediaControl)FilterGraph).Stop());
        }

        public override FilterState GetMediaControlState()
        {
            FilterState state;
            DsError.ThrowExceptionForHR(((IMediaControl)FilterGraph).GetState(0, out state));
            return state;
        }

        /// <summary>
        /// Connects the capture pin through its renderer and the still pin, when there is one,
        /// through the still renderer. The renderers put back the filters the property page removed.
        /// </summary>
        public void AssembleFullGraph()
        {
            IGraphBuilder graph = (IGraphBuilder)FilterGraph;
            D3DRenderer.Connect(graph, SourcePin);
            if (HasStillPin)
            {
                StillRenderer.Connect(graph, StillPin);
            }
        }

        /// <summary>The resolution the still pin is set to (0 x 0 without a still pin).</summary>
        public void GetStillResolution(out int width, out int height)
        {
            width = 0;
            height = 0;
            IAMStreamConfig config = StillPin as IAMStreamConfig;
            if (config == null)
            {
                return;
            }

            AMMediaType mt;
            DsError.ThrowExceptionForHR(config.GetFormat(out mt));
            if (mt.formatType == FormatType.VideoInfo)
            {
                VideoInfoHeader vih = (VideoInfoHeader)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader));
                width = vih.BmiHeader.Width;
                height = vih.BmiHeader.Height;
            }

            DsUtils.FreeAMMediaType(mt);
        }

        public override void UpdateStillResolution()
        {
            int width;
            int height;
            GetStillResolution(out width, out height);
            _stillDimensions = new Size(width, height);
        }

        /// <summary>Asks the still pin for an image; GetStillImage hands it out.</summary>
        public override void CreateStillPinImage()
        {
            if (!HasStillPin)
            {
                return;
            }

            StillRenderer.ResetFrame();
            _stillRequested = true;
            DsError.ThrowExceptionForHR(((IAMVideoControl)SourceFilter).SetMode(StillPin, VideoControlFlags.Trigger));
        }

        /// <summary>
        /// The image asked of the still pin by CreateStillPinImage once it has come, else the
        /// current frame of the video; null when not connected or before the first frame.
        /// </summary>
        public override BitmapSource GetStillImage()
        {
            if (!IsConnected)
            {
                return null;
            }

            if (_stillRequested)
            {
                _stillRequested = false;
                if (StillRenderer.WaitFrame(StillImageTimeout))
                {
                    return StillRenderer.CurrentImage();
                }
            }

            return D3DRenderer.CurrentImage();
        }

        /// <summary>Shows the text (011: the vitals) over the video. 011 hands no bitmap.</summary>
        public override void DisplayText(string text, IntPtr bitmap)
        {
            if (_text != null)
            {
                _text.Text = text;
            }
        }

        /// <summary>No caller in the tree.</summary>
        public override void DisplayScreenOverlay(IntPtr bitmap)
        {
        }

        /// <summary>No caller in the tree.</summary>
        public override void DisplayScreenOverlaySP(IntPtr bitmap)
        {
        }

        /// <summary>No caller in the tree.</summary>
        public override void FlipVertical()
        {
        }

        /// <summary>No caller in the tree.</summary>
        public override void FlipHorizontal()
        {
        }

        /// <summary>No caller in the tree.</summary>
        public override void Grayscale()
        {
        }

        /// <summary>No caller in the tree.</summary>
        public override void Negative()
        {
        }

        /// <summary>
        /// The image the capture renderer's frames are drawn into, under the text of DisplayText.
        /// Frames come on the streaming thread; one draw of the latest frame waits on the UI thread
        /// at a time.
        /// </summary>
        private void CreateVideoControl()
        {
            Image image = new Image();
            _text = new TextBlock();
            _text.Foreground = Brushes.White;
            _text.Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
            _text.FontSize = Math.Max(12, Dimensions.Height / 24);
            _text.HorizontalAlignment = HorizontalAlignment.Left;
            _text.VerticalAlignment = VerticalAlignment.Top;
            _videoControl = new Grid();
            _videoControl.Children.Add(image);
            _videoControl.Children.Add(_text);

            D3DRenderer renderer = D3DRenderer;
            int drawPending = 0;
            renderer.FrameArrived += delegate
            {
                if (Interlocked.Exchange(ref drawPending, 1) == 0)
                {
                    image.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Interlocked.Exchange(ref drawPending, 0);
                        renderer.Draw(image);
                    }));
                }
            };
        }
    }
}
