// Stand-in for DirectShowLib (the DirectShow .NET interop library, not served by any registry here):
// the device, capture and sample-grabber types 008's DShowVideo uses. There is no DirectShow and no
// capture device here: the device list is empty and the COM classes (filter graph, sample grabber,
// null renderer) have no interface behind them, so a cast to one of their interfaces fails.
using System;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    /// <summary>A device of a DirectShow filter category.</summary>
    public class DsDevice
    {
        private DsDevice()
        {
        }

        public IMoniker Mon { get; private set; }

        public string Name { get; private set; }

        /// <summary>The devices of the category: none here.</summary>
        public static DsDevice[] GetDevicesOfCat(Guid FilterCategory)
        {
            return new DsDevice[0];
        }
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid(0x860bb310, 0x5d01, 0x11d0, 0xbd, 0x3b, 0x00, 0xa0, 0xc9, 0x11, 0xce, 0x86);
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid(0xfb6c4281, 0x0353, 0x11d1, 0x90, 0x5f, 0x00, 0x00, 0xc0, 0xcc, 0x16, 0xba);

        public static readonly Guid Still = new Guid(0xfb6c428a, 0x0353, 0x11d1, 0x90, 0x5f, 0x00, 0x00, 0xc0, 0xcc, 0x16, 0xba);
    }

    public static class MediaSubType
    {
        public static readonly Guid RGB32 = new Guid(0xe436eb7e, 0x524f, 0x11ce, 0x9f, 0x53, 0x00, 0x20, 0xaf, 0x0b, 0xa7, 0x70);
    }

    /// <summary>DirectShow's filter graph manager (COM class).</summary>
    public class FilterGraph
    {
    }

    /// <summary>DirectShow's sample grabber filter (COM class).</summary>
    public class SampleGrabber
    {
    }

    /// <summary>DirectShow's null renderer filter (COM class).</summary>
    public class NullRenderer
    {
    }

    public interface IMediaSample
    {
    }

    public interface ISampleGrabber
    {
        int SetMediaType(AMMediaType pmt);

        int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
    }

    public interface ISampleGrabberCB
    {
        int SampleCB(double SampleTime, IMediaSample pSample);

        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    [Flags]
    public enum VideoControlFlags
    {
        None = 0x0,
        Trigger = 0x8
    }

    public interface IAMVideoControl
    {
        int SetMode(IPin pPin, VideoControlFlags Mode);
    }
}
