using System.Runtime.InteropServices;
using CapSure2.Core.Log;
using DirectShowLib;

namespace CapSure2.DShowSources
{
    /// <summary>
    /// A DirectShow capture device in its filter graph: the source filter with its capture and
    /// still pins, and the renderer it plays into. DShowPropPage drives it (stop, strip, show a
    /// property page, reassemble, play).
    /// </summary>
    public class DShowVideo
    {
        public DShowVideo(string name, IFilterGraph filterGraph, IBaseFilter sourceFilter, IPin sourcePin, IPin stillPin, D3DRenderer renderer, ILogger logger)
        {
            Name = name;
            FilterGraph = filterGraph;
            SourceFilter = sourceFilter;
            SourcePin = sourcePin;
            StillPin = stillPin;
            D3DRenderer = renderer;
            Logger = logger;
        }

        public string Name { get; private set; }

        public IFilterGraph FilterGraph { get; private set; }

        public IBaseFilter SourceFilter { get; private set; }

        /// <summary>The capture pin of the source filter.</summary>
        public IPin SourcePin { get; private set; }

        /// <summary>The still pin of the source filter; null when the device has none.</summary>
        public IPin StillPin { get; private set; }

        public bool HasStillPin
        {
            get { return StillPin != null; }
        }

        public D3DRenderer D3DRenderer { get; private set; }

        public ILogger Logger { get; private set; }

        public void Play()
        {
            DsError.ThrowExceptionForHR(((IMediaControl)FilterGraph).Run());
        }

        public void Stop()
        {
            DsError.ThrowExceptionForHR(((IMediaControl)FilterGraph).Stop());
        }

        /// <summary>
        /// Connects the capture pin to the renderer's input again; the graph builder puts back the
        /// filters the connection needs.
        /// </summary>
        public void AssembleFullGraph()
        {
            IPin rendererIn = DsFindPin.ByDirection(D3DRenderer.RendererFilter, PinDirection.Input, 0);
            DsError.ThrowExceptionForHR(((IGraphBuilder)FilterGraph).Connect(SourcePin, rendererIn));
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
    }
}
