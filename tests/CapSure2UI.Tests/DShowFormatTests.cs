using System;
using System.Runtime.InteropServices;
using CapSure2.DShowSources;
using DirectShowLib;
using Xunit;

namespace CapSure2UI.Tests
{
    /// <summary>
    /// 008's DShowVideo sets its capture and still pins through MyDShowHelper.SetFormat: Connect asks
    /// for the largest format, Connect2 (sources reset) for the size the source had. DirectShow does
    /// not run here, so the pin offering the formats is made up.
    /// </summary>
    public class DShowFormatTests
    {
        [Fact]
        public void PinIsSetToTheAskedSizeElseToItsLargest()
        {
            var pin = new CapturePin(640, 480, 1920, 1080, 1280, 720);

            MyDShowHelper.SetFormat(pin, 0, 0);
            Assert.Equal("1920x1080", pin.Format);
            MyDShowHelper.SetFormat(pin, 1280, 720);
            Assert.Equal("1280x720", pin.Format);
            MyDShowHelper.SetFormat(pin, 800, 600);
            Assert.Equal("1920x1080", pin.Format);
        }

        private class CapturePin : IPin, IAMStreamConfig
        {
            private readonly int[] _sizes;

            public CapturePin(params int[] sizes)
            {
                _sizes = sizes;
            }

            public string Format { get; private set; }

            public int GetNumberOfCapabilities(out int piCount, out int piSize)
            {
                piCount = _sizes.Length / 2;
                piSize = 128;
                return 0;
            }

            public int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC)
            {
                var vih = new VideoInfoHeader { SrcRect = new DsRect(), TargetRect = new DsRect(), BmiHeader = new BitmapInfoHeader { Width = _sizes[2 * iIndex], Height = _sizes[2 * iIndex + 1] } };
                ppmt = new AMMediaType { majorType = MediaType.Video, formatType = FormatType.VideoInfo, formatSize = Marshal.SizeOf(vih) };
                ppmt.formatPtr = Marshal.AllocCoTaskMem(ppmt.formatSize);
                Marshal.StructureToPtr(vih, ppmt.formatPtr, false);
                return 0;
            }

            public int SetFormat(AMMediaType pmt)
            {
                var bmi = ((VideoInfoHeader)Marshal.PtrToStructure(pmt.formatPtr, typeof(VideoInfoHeader))).BmiHeader;
                Format = bmi.Width + "x" + bmi.Height;
                return 0;
            }

            public int GetFormat(out AMMediaType pmt) { throw new NotSupportedException(); }

            public int Disconnect() { throw new NotSupportedException(); }

            public int ConnectedTo(out IPin ppPin) { throw new NotSupportedException(); }

            public int ConnectionMediaType(AMMediaType pmt) { throw new NotSupportedException(); }

            public int QueryDirection(out PinDirection pPinDir) { throw new NotSupportedException(); }
        }
    }
}
