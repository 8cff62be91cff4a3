using System.Runtime.InteropServices;
using DirectShowLib;

namespace CapSure2.DShowSources
{
    /// <summary>
    /// The video renderer filter a DShowVideo plays into; its size is the one of the video format
    /// connected to its input.
    /// </summary>
    public class D3DRenderer
    {
        public D3DRenderer(IBaseFilter rendererFilter)
        {
            RendererFilter = rendererFilter;
        }

        public IBaseFilter RendererFilter { get; private set; }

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
