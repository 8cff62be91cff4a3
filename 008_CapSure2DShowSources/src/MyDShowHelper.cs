using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace CapSure2.DShowSources
{
    /// <summary>
    /// Filter-graph chores of the property page and of DShowVideo: tear a graph down to some
    /// filters, show the native property pages of a filter or pin, convert frame durations, choose
    /// a pin's format.
    /// </summary>
    public static class MyDShowHelper
    {
        [DllImport("oleaut32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int OleCreatePropertyFrame(IntPtr hwndOwner, int x, int y, string lpszCaption, int cObjects,
            [MarshalAs(UnmanagedType.Interface)] ref object ppUnk, int cPages, IntPtr lpPageClsID, int lcid, int dwReserved, IntPtr lpvReserved);

        /// <summary>Disconnects every pin of every filter in the graph.</summary>
        public static void DisconnectAllPins(IGraphBuilder graphBuilder)
        {
            foreach (IBaseFilter filter in Filters(graphBuilder))
            {
                IEnumPins pins;
                DsError.ThrowExceptionForHR(filter.EnumPins(out pins));
                IPin[] one = new IPin[1];
                while (pins.Next(1, one, IntPtr.Zero) == 0)
                {
                    one[0].Disconnect();
                }
            }
        }

        /// <summary>Removes from the graph every filter that is not in the list.</summary>
        public static void RemoveAllFiltersButSome(IGraphBuilder graphBuilder, List<IBaseFilter> filtersToKeep)
        {
            foreach (IBaseFilter filter in Filters(graphBuilder))
            {
                if (!filtersToKeep.Contains(filter))
                {
                    DsError.ThrowExceptionForHR(graphBuilder.RemoveFilter(filter));
                }
            }
        }

        public static void ShowFilterPropertyPage(IBaseFilter filter)
        {
            ShowPropertyPage(filter);
        }

        public static void ShowPinPropertyPage(IPin pin)
        {
            ShowPropertyPage(pin);
        }

        /// <summary>Frames per second of a frame duration in 100 ns units (333333 -> 30).</summary>
        public static double RefTime2Fps(long avgTimePerFrame)
        {
            return 10000000.0 / avgTimePerFrame;
        }

        /// <summary>
        /// Sets the pin to its video format of the given size, or to its largest one when it offers
        /// none of that size (0 x 0 asks for the largest). A pin that can't be configured keeps its
        /// format.
        /// </summary>
        public static void SetFormat(IPin pin, int width, int height)
        {
            IAMStreamConfig config = pin as IAMStreamConfig;
            if (config == null)
            {
                return;
            }

            int count;
            int size;
            DsError.ThrowExceptionForHR(config.GetNumberOfCapabilities(out count, out size));
            IntPtr caps = Marshal.AllocCoTaskMem(size);
            AMMediaType best = null;
            long bestRank = -1;
            try
            {
                for (int i = 0; i < count; i++)
                {
                    AMMediaType mt;
                    DsError.ThrowExceptionForHR(config.GetStreamCaps(i, out mt, caps));
                    long rank = -1;
                    if (mt.formatType == FormatType.VideoInfo)
                    {
                        BitmapInfoHeader bmi = ((VideoInfoHeader)Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader))).BmiHeader;
                        int lines = Math.Abs(bmi.Height);
                        rank = bmi.Width == width && lines == height ? long.MaxValue : (long)bmi.Width * lines;
                    }

                    if (rank > bestRank)
                    {
                        DsUtils.FreeAMMediaType(best);
                        best = mt;
                        bestRank = rank;
                    }
                    else
                    {
                        DsUtils.FreeAMMediaType(mt);
                    }
                }

                if (best != null)
                {
                    DsError.ThrowExceptionForHR(config.SetFormat(best));
                }
            }
            finally
            {
                DsUtils.FreeAMMediaType(best);
                Marshal.FreeCoTaskMem(caps);
            }
        }

        private static void ShowPropertyPage(object obj)
        {
            ISpecifyPropertyPages specify = obj as ISpecifyPropertyPages;
            if (specify == null)
            {
                return;
            }

            DsCAUUID pages;
            DsError.ThrowExceptionForHR(specify.GetPages(out pages));
            try
            {
                DsError.ThrowExceptionForHR(OleCreatePropertyFrame(IntPtr.Zero, 0, 0, string.Empty, 1, ref obj, pages.cElems, pages.pElems, 0, 0, IntPtr.Zero));
            }
            finally
            {
                Marshal.FreeCoTaskMem(pages.pElems);
            }
        }

        /// <summary>The filters of the graph, collected before any is removed.</summary>
        private static List<IBaseFilter> Filters(IFilterGraph graph)
        {
            List<IBaseFilter> filters = new List<IBaseFilter>();
            IEnumFilters all;
            DsError.ThrowExceptionForHR(graph.EnumFilters(out all));
            IBaseFilter[] one = new IBaseFilter[1];
            while (all.Next(1, one, IntPtr.Zero) == 0)
            {
                filters.Add(one[0]);
            }

            return filters;
        }
    }
}
