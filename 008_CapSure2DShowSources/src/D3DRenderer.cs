using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DirectShowLib;

namespace CapSure2.DShowSources
{
    /// <summary>
    /// The renderer a pin of a DShowVideo plays into: a sample grabber that takes every frame as
    /// RGB32, followed by a null renderer. Its size is the one of the video format connected to its
    /// input. The last frame is kept; it is drawn into the WPF image of the video (capture pin) or
    /// handed out as the still image (still pin).
    /// </summary>
    public class D3DRenderer : ISampleGrabberCB
    {
        private readonly IBaseFilter _nullRenderer = (IBaseFilter)new NullRenderer();
        private readonly ManualResetEvent _frameArrived = new ManualResetEvent(false);
        private readonly object _frameLock = new object();
        private byte[] _frame;
        private int _frameWidth;
        private int _frameHeight;
        private bool _bottomUp;

        public D3DRenderer()
        {
            ISampleGrabber grabber = (ISampleGrabber)new SampleGrabber();
            AMMediaType mt = new AMMediaType();
            mt.majorType = MediaType.Video;
            mt.subType = MediaSubType.RGB32;
            mt.formatType = FormatType.VideoInfo;
            DsError.ThrowExceptionForHR(grabber.SetMediaType(mt));
            // 1: BufferCB, called with the frame's bytes.
            DsError.ThrowExceptionForHR(grabber.SetCallback(this, 1));
            RendererFilter = (IBaseFilter)grabber;
        }

        public IBaseFilter RendererFilter { get; private set; }

        /// <summary>Raised on the streaming thread after each frame is kept.</summary>
        public event EventHandler FrameArrived;

        public double Width
        {
            get
            {
                BitmapInfoHeader bmi = ConnectedFormat();
                return bmi == null ? 0 : bmi.Width;
            }
        }

        public double Height
        {
            get
            {
                BitmapInfoHeader bmi = ConnectedFormat();
                return bmi == null ? 0 : System.Math.Abs(bmi.Height);
            }
        }

        /// <summary>
        /// Puts the grabber and the null renderer into the graph (again, after the property page
        /// stripped it) and connects the upstream pin through them; the graph builder adds the
        /// decoder or colour converter the connection needs.
        /// </summary>
        public void Connect(IGraphBuilder graph, IPin upstream)
        {
            // Fails harmlessly for a filter that is not in the graph.
            graph.RemoveFilter(RendererFilter);
            graph.RemoveFilter(_nullRenderer);
            DsError.ThrowExceptionForHR(graph.AddFilter(RendererFilter, "Sample Grabber"));
            DsError.ThrowExceptionForHR(graph.AddFilter(_nullRenderer, "Null Renderer"));
            DsError.ThrowExceptionForHR(graph.Connect(upstream, DsFindPin.ByDirection(RendererFilter, PinDirection.Input, 0)));
            DsError.ThrowExceptionForHR(graph.Connect(DsFindPin.ByDirection(RendererFilter, PinDirection.Output, 0),
                DsFindPin.ByDirection(_nullRenderer, PinDirection.Input, 0)));

            BitmapInfoHeader bmi = ConnectedFormat();
            lock (_frameLock)
            {
                _frame = null;
                _frameArrived.Reset();
                _frameWidth = bmi.Width;
                _frameHeight = System.Math.Abs(bmi.Height);
                // An RGB frame with a positive height is stored bottom row first.
                _bottomUp = bmi.Height > 0;
            }
        }

        /// <summary>Forgets the frame kept, so that WaitFrame waits for the next one.</summary>
        public void ResetFrame()
        {
            _frameArrived.Reset();
        }

        public bool WaitFrame(int millisecondsTimeout)
        {
            return _frameArrived.WaitOne(millisecondsTimeout);
        }

        /// <summary>The last frame, upright; null before the first frame.</summary>
        public BitmapSource CurrentImage()
        {
            BitmapSource image;
            lock (_frameLock)
            {
                if (_frame == null)
                {
                    return null;
                }

                image = BitmapSource.Create(_frameWidth, _frameHeight, 96, 96, PixelFormats.Bgr32, null, _frame, _frameWidth * 4);
            }

            if (_bottomUp)
            {
                image = new TransformedBitmap(image, new ScaleTransform(1, -1));
            }

            image.Freeze();
            return image;
        }

        /// <summary>
        /// Draws the last frame into the image's bitmap, giving the image a new bitmap when the
        /// frame size changed (a new format chosen on the property page). UI thread only.
        /// </summary>
        public void Draw(Image image)
        {
            lock (_frameLock)
            {
                if (_frame == null)
                {
                    return;
                }

                WriteableBitmap bitmap = image.Source as WriteableBitmap;
                if (bitmap == null || bitmap.PixelWidth != _frameWidth || bitmap.PixelHeight != _frameHeight)
                {
                    bitmap = new WriteableBitmap(_frameWidth, _frameHeight, 96, 96, PixelFormats.Bgr32, null);
                    image.Source = bitmap;
                    image.RenderTransformOrigin = new Point(0.5, 0.5);
                    image.RenderTransform = new ScaleTransform(1, _bottomUp ? -1 : 1);
                }

                bitmap.WritePixels(new Int32Rect(0, 0, _frameWidth, _frameHeight), _frame, _frameWidth * 4, 0);
            }
        }

        int ISampleGrabberCB.SampleCB(double SampleTime, IMediaSample pSample)
        {
            return 0;
        }

        int ISampleGrabberCB.BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
        {
            lock (_frameLock)
            {
                if (_frame == null || _frame.Length != BufferLen)
                {
                    _frame = new byte[BufferLen];
                }

                Marshal.Copy(pBuffer, _frame, 0, BufferLen);
            }

            _frameArrived.Set();
            EventHandler frameArrived = FrameArrived;
            if (frameArrived != null)
            {
                frameArrived(this, EventArgs.Empty);
            }

            return 0;
        }

        private BitmapInfoHeader ConnectedFormat()
        {
            IPin pin = DsFindPin.ByConnectionStatus(RendererFilter, PinConnectedStatus.Connected, 0);
            if (pin == null)
            {
                return null;
            }

            AMMediaType mt = new AMMediaType();
            try
            {
                if (pin.ConnectionMediaType(mt) < 0 || mt.formatType != FormatType.VideoInfo)
                {
                    return null;
                }

                VideoInfoHeader vih = (VideoInfoHeader)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader));
                return vih.BmiHeader;
            }
            finally
            {
                DsUtils.FreeAMMediaType(mt);
                Marshal.ReleaseComObject(pin);
            }
        }
    }
}
