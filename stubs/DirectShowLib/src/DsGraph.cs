// Stand-in for DirectShowLib (the DirectShow .NET interop library, not served by any registry here):
// the graph, pin, media-type and helper types 008 DShowSources uses. Plain interfaces and classes with
// DirectShowLib's names and signatures; no DirectShow COM object stands behind them, so the helpers
// work on whatever implementations are handed in and CaptureGraphBuilder2 finds nothing.
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public enum PinDirection
    {
        Input,
        Output
    }

    public enum PinConnectedStatus
    {
        Unconnected,
        Connected
    }

    /// <summary>Search direction of ICaptureGraphBuilder2.FindInterface (LOOK_UPSTREAM_ONLY).</summary>
    public static class FindDirection
    {
        public static readonly Guid UpstreamOnly = new Guid(0xac798be0, 0x98e3, 0x11d1, 0xb3, 0xf1, 0x00, 0xaa, 0x00, 0x37, 0x61, 0xc5);
    }

    public partial interface IBaseFilter
    {
        int EnumPins(out IEnumPins ppEnum);
    }

    public partial interface IFilterGraph
    {
        int AddFilter(IBaseFilter pFilter, string pName);

        int RemoveFilter(IBaseFilter pFilter);

        int EnumFilters(out IEnumFilters ppEnum);
    }

    public interface IGraphBuilder : IFilterGraph
    {
        int Connect(IPin ppinOut, IPin ppinIn);
    }

    public interface IMediaControl
    {
        int Run();

        int Pause();

        int Stop();

        int GetState(int msTimeout, out FilterState pfs);
    }

    public interface IPin
    {
        int Disconnect();

        int ConnectedTo(out IPin ppPin);

        int ConnectionMediaType(AMMediaType pmt);

        int QueryDirection(out PinDirection pPinDir);
    }

    public interface IEnumPins
    {
        int Next(int cPins, IPin[] ppPins, IntPtr pcFetched);
    }

    public interface IEnumFilters
    {
        int Next(int cFilters, IBaseFilter[] ppFilter, IntPtr pcFetched);
    }

    public interface ISpecifyPropertyPages
    {
        int GetPages(out DsCAUUID pPages);
    }

    public interface IAMCrossbar
    {
    }

    public interface IAMStreamConfig
    {
        int SetFormat(AMMediaType pmt);

        int GetFormat(out AMMediaType pmt);

        int GetNumberOfCapabilities(out int piCount, out int piSize);

        int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder pfg);

        int FindInterface(DsGuid pCategory, DsGuid pType, IBaseFilter pbf, Guid riid, out object ppint);

        int FindPin(object pSource, PinDirection pindir, DsGuid PinCategory, DsGuid MediaType, bool fUnconnected, int ZeroBasedIndex, out IPin ppPin);
    }

    /// <summary>The capture graph builder; off Windows it finds no interface or pin (E_NOINTERFACE).</summary>
    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        private IGraphBuilder _graph;

        public int SetFiltergraph(IGraphBuilder pfg)
        {
            _graph = pfg;
            return 0;
        }

        public int FindInterface(DsGuid pCategory, DsGuid pType, IBaseFilter pbf, Guid riid, out object ppint)
        {
            ppint = null;
            return DsError.E_NoInterface;
        }

        public int FindPin(object pSource, PinDirection pindir, DsGuid PinCategory, DsGuid MediaType, bool fUnconnected, int ZeroBasedIndex, out IPin ppPin)
        {
            ppPin = null;
            return DsError.E_NoInterface;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DsCAUUID
    {
        public int cElems;
        public IntPtr pElems;
    }

    /// <summary>A GUID that may be passed as null.</summary>
    public class DsGuid
    {
        private Guid _guid;

        public DsGuid(Guid g)
        {
            _guid = g;
        }

        public static implicit operator DsGuid(Guid g)
        {
            return new DsGuid(g);
        }

        public static implicit operator Guid(DsGuid g)
        {
            return g._guid;
        }
    }

    public static class DsError
    {
        public const int E_NoInterface = unchecked((int)0x80004002);

        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public bool fixedSizeSamples;
        public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unkPtr;
        public int formatSize;
        public IntPtr formatPtr;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
        public int ImageSize;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public DsRect SrcRect;
        public DsRect TargetRect;
        public int BitRate;
        public int BitErrorRate;
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class DsRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid(0x73646976, 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xaa, 0x00, 0x38, 0x9b, 0x71);
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = new Guid(0x05589f80, 0xc356, 0x11ce, 0xbf, 0x01, 0x00, 0xaa, 0x00, 0x55, 0x59, 0x5a);
    }

    public static class DsFindPin
    {
        /// <summary>The index-th pin of the filter that is (or is not) connected; null if none.</summary>
        public static IPin ByConnectionStatus(IBaseFilter vSource, PinConnectedStatus vStat, int iIndex)
        {
            return Find(vSource, iIndex, pin =>
            {
                IPin other;
                bool connected = pin.ConnectedTo(out other) >= 0 && other != null;
                return connected == (vStat == PinConnectedStatus.Connected);
            });
        }

        /// <summary>The index-th pin of the filter with the given direction; null if none.</summary>
        public static IPin ByDirection(IBaseFilter vSource, PinDirection vDir, int iIndex)
        {
            return Find(vSource, iIndex, pin =>
            {
                PinDirection dir;
                return pin.QueryDirection(out dir) >= 0 && dir == vDir;
            });
        }

        private static IPin Find(IBaseFilter filter, int index, Func<IPin, bool> match)
        {
            IEnumPins pins;
            if (filter == null || filter.EnumPins(out pins) < 0 || pins == null)
            {
                return null;
            }

            IPin[] one = new IPin[1];
            while (pins.Next(1, one, IntPtr.Zero) == 0)
            {
                if (match(one[0]) && index-- == 0)
                {
                    return one[0];
                }
            }

            return null;
        }
    }

    public static class DsUtils
    {
        /// <summary>Frees the format block (and the IUnknown) an AMMediaType holds.</summary>
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType == null)
            {
                return;
            }

            if (mediaType.formatSize != 0 && mediaType.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(mediaType.formatPtr);
            }

            mediaType.formatSize = 0;
            mediaType.formatPtr = IntPtr.Zero;
            if (mediaType.unkPtr != IntPtr.Zero)
            {
                Marshal.Release(mediaType.unkPtr);
                mediaType.unkPtr = IntPtr.Zero;
            }
        }
    }
}
