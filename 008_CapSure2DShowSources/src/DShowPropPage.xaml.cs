/*
 * Builds a WPF panel that shows a DirectShow capture source's name, video size, frame rate and
 * still-capture size, and lets the user open property pages for the source filter, its output pin,
 * its still pin or an upstream crossbar. The constructor reads the graph through RefreshInfo, and
 * UpdateControls then writes those values to the text fields and enables only the buttons whose
 * target exposes property pages. A button click passes a lambda to ShowPropertyAction. That method
 * strips the graph down to source and renderer, runs the lambda, then rebuilds the graph,
 * refreshes the display and restarts playback.
 */
using DirectShowLib;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;

namespace CapSure2.DShowSources
{
    /// <summary>
    /// Interaction logic for DShowPropPage.xaml
    /// </summary>
    public partial class DShowPropPage : UserControl
    {
        #region Member vars
        /// <summary>
        /// Capture source whose graph this panel inspects and rebuilds; RefreshInfo checks it for
        /// null but UpdateControls and the handlers dereference it directly.
        /// </summary>
        DShowVideo _dshowVideo;
        /// <summary>
        /// Rendered video size and frame rate as of the last RefreshInfo; _fps keeps its previous
        /// value when the renderer's connection is not a VideoInfo video format.
        /// </summary>
        double _width;
        double _height;
        double _fps;

        /// <summary>
        /// Still-capture resolution, filled only when the source reports a still pin.
        /// </summary>
        double _stillWidth;
        double _stillHeight;

        /// <summary>
        /// Whether each target supports ISpecifyPropertyPages; RefreshInfo overwrites a flag only
        /// when its target is non-null, otherwise it keeps its last value, initially false.
        /// </summary>
        bool _hasSourceFilterPPage;
        bool _hasSourcePinPPage;
        bool _hasStillPinPPage;
        bool _hasCrossbarPPage;
        #endregion
        #region Properties
        public double VideoWidth
        {
            get { return _width; }
        }
        public double VideoHeight
        {
            get { return _height; }
        }
        #endregion
        #region Construction
        public DShowPropPage(DShowVideo dsVideo)
        {
            _dshowVideo = dsVideo;
            // Handlers are attached after InitializeComponent because the buttons exist only then,
            // and RefreshInfo must run before UpdateControls since it fills the fields that
            // UpdateControls displays.
            InitializeComponent();
            controlBtn.Click += new RoutedEventHandler(controlBtn_Click);
            formatBtn.Click += new RoutedEventHandler(formatBtn_Click);
            inputBtn.Click += new RoutedEventHandler(inputBtn_Click);
            RefreshInfo();
            UpdateControls();
        }
        #endregion
        #region Actions
        /// <summary>
        /// Does nothing for a null action; otherwise stops playback, reduces the graph to the
        /// source filter and the renderer, runs the action, and always rebuilds and restarts
        /// afterwards.
        /// </summary>
        private void ShowPropertyAction(Action act)
        {
            if (act == null)
                return;
            _dshowVideo.Stop();
            IBaseFilter sf = _dshowVideo.SourceFilter;
            IBaseFilter vrf = _dshowVideo.D3DRenderer.RendererFilter;
            // Only these two filters survive the teardown; AssembleFullGraph later reconnects the
            // graph around them.
            List<IBaseFilter> toKeep = new List<IBaseFilter>();
            toKeep.Add(sf);
            toKeep.Add(vrf);
            IGraphBuilder gb = (IGraphBuilder)_dshowVideo.FilterGraph;
            // Pins are disconnected first so the property page sees the source pins unconnected,
            // and filter removal works on a graph with no links left.
            MyDShowHelper.DisconnectAllPins(gb);
            MyDShowHelper.RemoveAllFiltersButSome(gb, toKeep);
            // The finally block rebuilds the graph and resumes playback even when the page throws;
            // the exception still propagates to the caller.
            try
            {
                act();
            }
            finally
            {
                _dshowVideo.Logger.Debug("DShowPropPage->Rebuilding graph...");
                _dshowVideo.AssembleFullGraph();
                RefreshInfo();
                UpdateControls();
                _dshowVideo.Play();
            }
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Does nothing when the source filter has no property pages, matching the disabled state
        /// set in UpdateControls.
        /// </summary>
        private void controlBtn_Click(object sender, RoutedEventArgs e)
        {
            Action act = null;
            if (_hasSourceFilterPPage)
            {
                act = () =>
                {
                    MyDShowHelper.ShowFilterPropertyPage(_dshowVideo.SourceFilter);
                };
                ShowPropertyAction(act);
            }
        }
        private void formatBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Action act = null;
            if (_hasSourcePinPPage)
            {
                act = () =>
                {
                    MyDShowHelper.ShowPinPropertyPage(_dshowVideo.SourcePin);
                };
                ShowPropertyAction(act);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Same pattern applied to the still pin.
        /// </summary>
        private void stillPinBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            
            Action act = null;
            if (_hasStillPinPPage)
            {
                act = () =>
                {
                    MyDShowHelper.ShowPinPropertyPage(_dshowVideo.StillPin);
                };
                ShowPropertyAction(act);
            }
            e.Handled = true;
        }
        private void inputBtn_Click(object sender, RoutedEventArgs e)
        {
            Action act = null;
            int hr = 0;
            ICaptureGraphBuilder2 cap2 = null;
            IBaseFilter crossbar = null;
            try
            {
                // The lambda assigns the captured cap2 and crossbar so the outer finally can
                // release them after ShowPropertyAction has rebuilt the graph.
                act = () =>
                {
                    cap2 = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
                    hr = cap2.SetFiltergraph((IGraphBuilder)_dshowVideo.FilterGraph);
                    DsError.ThrowExceptionForHR(hr);
                    object co;
                    // Searches upstream from the source filter for a filter implementing
                    // IAMCrossbar, the same lookup RefreshInfo uses to set _hasCrossbarPPage.
                    hr = cap2.FindInterface(FindDirection.UpstreamOnly, null, _dshowVideo.SourceFilter, typeof(IAMCrossbar).GUID, out co);
                    crossbar = (IBaseFilter)co;
                    DsError.ThrowExceptionForHR(hr);
                    MyDShowHelper.ShowFilterPropertyPage(crossbar);
                };
                ShowPropertyAction(act);
            }
            finally
            {
                if (cap2 != null)
                    Marshal.ReleaseComObject(cap2);
                if (crossbar != null)
                    Marshal.ReleaseComObject(crossbar);
            }
        }
        #endregion
        #region Info and UI
        /// <summary>
        /// Reads the renderer's negotiated format, the still resolution and property-page
        /// availability into the fields; it does nothing when no source is set.
        /// </summary>
        private void RefreshInfo()
        {
            if (_dshowVideo != null)
            {
                int hr;
                AMMediaType mt;

                VideoInfoHeader videoInfo;

                IBaseFilter rend = _dshowVideo.D3DRenderer.RendererFilter;
                // Index 0 picks the first connected pin on the renderer, its input from the
                // upstream chain; with none connected, the frame rate is left unchanged.
                IPin pinUp = DsFindPin.ByConnectionStatus(rend, PinConnectedStatus.Connected, 0);
                if (pinUp != null)
                {
                    mt = new AMMediaType();               
                    hr = pinUp.ConnectionMediaType(mt);
                    DsError.ThrowExceptionForHR(hr);
                    if (mt.majorType == MediaType.Video
                        && mt.formatType == DirectShowLib.FormatType.VideoInfo)
                    {
                        videoInfo = Marshal.PtrToStructure(mt.formatPtr, typeof(VideoInfoHeader)) as VideoInfoHeader;
                        // AvgTimePerFrame is in 100-nanosecond units, e.g. 333333 for roughly 30
                        // frames per second.
                        long TPF = videoInfo.AvgTimePerFrame;
                        _fps = MyDShowHelper.RefTime2Fps(TPF);
                    }
                    // The media type owns an unmanaged format block that must be freed after each
                    // ConnectionMediaType call.
                    DsUtils.FreeAMMediaType(mt);
                    mt = null;
                    Marshal.ReleaseComObject(pinUp);
                }

                _width = _dshowVideo.D3DRenderer.Width;
                _height = _dshowVideo.D3DRenderer.Height;

                if (_dshowVideo.HasStillPin)
                {
                    int w = 0;
                    int h = 0;
                    _dshowVideo.GetStillResolution(out w, out h);
                    _stillWidth = w;
                    _stillHeight = h;
                }

                IBaseFilter sf = _dshowVideo.SourceFilter;
                if (sf != null)
                {
                    ISpecifyPropertyPages sfPpg = sf as ISpecifyPropertyPages;
                    if (sfPpg != null)
                    {
                        _hasSourceFilterPPage = true;
                    }
                    else
                    {
                        _hasSourceFilterPPage=false;
                    }
                }

                IPin sp = _dshowVideo.SourcePin;
                if (sp != null)
                {
                    ISpecifyPropertyPages spPpg = sp as ISpecifyPropertyPages;
                    if (spPpg != null)
                    {
                        _hasSourcePinPPage = true;
                    }
                    else
                    {
                        _hasSourcePinPPage = false;
                    }
                }
                
                IPin spp = _dshowVideo.StillPin;
                if (spp != null)
                {
                    ISpecifyPropertyPages sppPpg = spp as ISpecifyPropertyPages;
                    if (sppPpg != null)
                    {
                        _hasStillPinPPage = true;
                    }
                    else
                    {
                        _hasStillPinPPage = false;
                    }
                }

                if (sf != null)
                {
                    ICaptureGraphBuilder2 graphBldr2 = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();
                    hr = graphBldr2.SetFiltergraph((IGraphBuilder)_dshowVideo.FilterGraph);
                    DsError.ThrowExceptionForHR(hr);
                    object co;
                    hr = graphBldr2.FindInterface(FindDirection.UpstreamOnly, null, sf, typeof(IAMCrossbar).GUID, out co);
                    IBaseFilter crossbar = (IBaseFilter)co;
                    Marshal.ReleaseComObject(graphBldr2);
                    // When no crossbar is found the cast yields null, so the flag becomes false
                    // and the input button is disabled.
                    ISpecifyPropertyPages cppPpg = crossbar as ISpecifyPropertyPages;
                    if (cppPpg != null)
                    {
                        _hasCrossbarPPage = true;
                    }
                    else
                    {
                        _hasCrossbarPPage=false;
                    }
                }
            }
        }
        /// <summary>
        /// Writes the fields gathered by RefreshInfo into the text blocks and sets which buttons
        /// are enabled.
        /// </summary>
        private void UpdateControls()
        {
            string annot = "";

            sourceName.Text = _dshowVideo.Name + " (dshow)";

            // Only the exact widths 1280 and 1920 get a label; any other width shows none.
            if (_width == 1280)
                annot = "(720P)";
            else if (_width == 1920)
                annot = "(1080P)";
            
            // Placeholders are out of order so the label follows the size, e.g. 1920, 1080 and 30
            // fps give "1920x1080 (1080P) @ 30".
            string info = string.Format("{0}x{1} {3} @ {2} ", Math.Floor(_width), Math.Floor(_height),
                Math.Floor(_fps), annot);
            
            sourceInfo.Text = info.ToString();

            // The still-pin line is only written when a still pin exists; otherwise the text block
            // keeps its previous content.
            if (_dshowVideo.HasStillPin)
            {
                annot = "";
                if (_stillWidth == 1280)
                    annot = "(1 MP Snapshot)";
                else if (_stillWidth == 1920)
                    annot = "(2.1 MP Snapshot)";
                else if (_stillWidth == 3840)
                    annot = "(4K - 8.4 MP Snapshot)";
                string str = string.Format("{0}x{1} {2}", Math.Floor(_stillWidth), Math.Floor(_stillHeight),annot);
                stillPinInfo.Text = str;
            }
            
            controlBtn.IsEnabled = _hasSourceFilterPPage;
            formatBtn.IsEnabled = _hasSourcePinPPage;
            inputBtn.IsEnabled = _hasCrossbarPPage;

            // For these two device names the control button stays disabled even when the source
            // filter has property pages.
            if (_dshowVideo.Name == "ADLINK HDV62 Video Capture" || _dshowVideo.Name == "Total Exam HD")
                controlBtn.IsEnabled = false;


        }

        
        private void WriteInfo(double width, double height, double fps)
        {

        }

        private void WriteName()
        {
        }
      
        #endregion
    }
}
