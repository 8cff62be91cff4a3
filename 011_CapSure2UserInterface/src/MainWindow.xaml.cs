/*
 * Hosts the application's main WPF window, exported as a service. It lays out the workspace, the
 * right and bottom panels and the toolbar. It saves and restores the theme, language, window
 * placement and visible toolbar buttons, and reports window moves to the DICOM workflow module.
 * The core calls Init first, which shows the window and subscribes to the core's events;
 * OnServicesLoaded then fills the language list and applies saved settings, and OnModulesLoaded
 * builds the draggable button list and decides which toolbar buttons stay visible. A native
 * message hook clamps sizes and records the window position in a static field, and the size,
 * location and state handlers pass that position on. A two-second timer reads a vitals text and
 * draws it on the main workspace through the dispatcher, using a static copy of the core.
 */
namespace CapSure2.UserInterface
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using System.Xml;
    using CapSure2.Core;
    using CapSure2.Core.Acqusition;
    using CapSure2.Core.Dicom.Interfaces;
    using CapSure2.Core.Log;
    using CapSure2.Core.Session.Service;
    using CapSure2.Core.SettingsPersistence;
    using CapSure2.Core.UserInterface;
    using CapSure2.Core.UserInterface.ListBoxSettings;
    using CapSure2.Core.UserInterface.Panel;
    using CapSure2.Core.UserInterface.Skin;
    using CapSure2.Core.Util;
    using CapSure2.Core.VideoService.Interfaces;
    using CapSure2.Core.WelchAllynService.Interfaces;
    using CapSure2.UserInterface.Resources.Templates;
    using WPFLocalizeExtension.Engine;

    /// <summary>
    /// Main application window.
    /// It's an export of CapSure2.Core.IService and implements IUserInterface.
    /// </summary>
    [Export(typeof(IService))]
    public partial class MainWindow : Window, IUserInterface, IService
    {
        public static RoutedCommand DemoResetCommand = new RoutedCommand();
        /// <summary>
        /// This is both the module's name and the key under which the service manager returns this
        /// window as IUserInterface. Many methods below reach the window through that lookup
        /// instead of using this.
        /// </summary>
        private const string _name = "CapSure2.UserInterface";

        #region Shared Vitals Object

        /// <summary>
        /// Static copy of the core, set by the Core setter, so the static vitals callback can reach
        /// services. It stays null until Init runs; until then GetSetVitals fails inside its own
        /// catch.
        /// </summary>
        private static ICore _coreCentral = null;
        /// <summary>
        /// Last vitals text read from the vitals service, or an empty string when that service is
        /// not available.
        /// </summary>
        private static string _vitals = "";

        /// <summary>
        /// Custom Task Timer, adds Param1 to return another form object
        /// for manipulation by the timed method.
        /// </summary>
        public class TaskTimer : System.Timers.Timer
        {
            /// <summary>
            /// Carries the window to the static Elapsed handler, which has no instance of its own
            /// to work with.
            /// </summary>
            private object param1;

            /// <summary>
            /// Gets or sets Param1 Object
            /// </summary>
            public object Param1
            {
                get { return this.param1; }
                set { this.param1 = value; }
            }
        }

        /// <summary>
        /// Signature used to post GetSetVitals onto the window's dispatcher.
        /// </summary>
        private delegate void VitalsTransfer();

        #endregion

        #region AOT Vitals

        /// <summary>
        /// Delegate handeling any button.
        /// </summary>
        private delegate void ButtonsHandler();

        /// <summary>
        /// Timer to aquire the vitals string from AOT service
        /// </summary>
        private TaskTimer _timer;

        /// <summary>
        /// Path to AOT Process
        /// </summary>
        private string _procPath = @"C:\Program Files\LANLEDEX GROUP LLC\Vitals Service\";

        /// <summary>
        /// AOT Process name
        /// </summary>
        private string _procName = "GM_WAVitalsService";

        #endregion

        #region Window Positioning Structs

        /// <summary>
        /// Win32 MonitorFromWindow, used by WmGetMinMaxInfo to find the monitor holding the window;
        /// the flags pick the fallback monitor when the window touches none.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        /// <summary>
        /// Only the no-move bit of the SetWindowPos flags is declared; WindowProc leaves
        /// WINDOWPOSCHANGING messages that carry it untouched.
        /// </summary>
        [Flags]
        public enum SWP
        {
            NoMove = 2
        }

        /// <summary>
        /// These structs follow the Win32 layouts field for field, so Marshal can copy them to and
        /// from message parameters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left, top, right, bottom;

            /// <summary>
            /// All-zero value; ToString compares against it to print the short empty form.
            /// </summary>
            public static readonly RECT Empty = new RECT();

            /// <summary>
            /// Uses the absolute difference, so a rect with right to the left of left still gives a
            /// positive width: left 100, right 40 gives 60.
            /// </summary>
            public int Width
            {
                get { return Math.Abs(right - left); }
            }

            public int Height
            {
                get { return bottom - top; }
            }

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public RECT(RECT rcSrc)
            {
                this.left = rcSrc.left;
                this.top = rcSrc.top;
                this.right = rcSrc.right;
                this.bottom = rcSrc.bottom;
            }

            /// <summary>
            /// True when the rect has no area, meaning right is not past left or bottom is not
            /// below top; a rect of 10,10,10,50 counts as empty.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    // BUGBUG : On Bidi OS (hebrew arabic) left > right
                    return left >= right || top >= bottom;
                }
            }

            public override string ToString()
            {
                if (this == RECT.Empty)
                {
                    return "RECT {Empty}";
                }

                return "RECT { left : " + left + " / top : " + top + " / right : "
                + right + " / bottom : " + bottom + " }";
            }

            /// <summary>
            /// Value equality over all four edges, the same test as the == operator; any object
            /// that is not a RECT, including null, is unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is RECT))
                {
                    return false;
                }

                return this == (RECT)obj;
            }

            /// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
            public override int GetHashCode()
            {
                // Sums the four edge hashes, so rects with the same edges in another order, such
                // as 0,10,20,30 and 30,20,10,0, get the same hash; equality still tells them
                // apart.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }

            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom;
            }

            /// <summary>Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Declared as a class so GetMonitorInfo receives a reference and fills it in place; the
        /// API needs cbSize to hold the marshaled size before the call, which the field initializer
        /// provides.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        /// <summary>
        /// Filled by Windows for WM_GETMINMAXINFO; WmGetMinMaxInfo edits the maximized position,
        /// the maximized width and the minimum tracking size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// Window messages intercepted by WindowProc, with their standard Win32 message codes.
        /// </summary>
        internal enum WM
        {
            WM_GETMINMAXINFO = 0x0024,
            WINDOWPOSCHANGING = 0x0046
        }

        /// <summary>
        /// Fills the monitor's full rectangle and its work-area rectangle into the MONITORINFO
        /// passed in.
        /// </summary>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// Win32 WINDOWPOS, which WINDOWPOSCHANGING delivers by pointer; x and y give the proposed
        /// top-left corner and cx and cy the proposed size in pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        #endregion

        #region Constants

        private const double aspectRatio = 0.5625;

        /// <summary>
        /// Minimum tracking width and height applied in WmGetMinMaxInfo, so the user cannot drag
        /// the window below 320 by 180 pixels.
        /// </summary>
        private const int minWidth = 320;

        private const int minHeight = 180;

        // NOTE: For now we only have logic to store the last style
        // and language (not as a list). If we decide to add a list,
        // we might need to use XmlNodeList.
        private const string ACTIVE_STYLE_NAME = "ActiveStyle";
        /// <summary>
        /// Keys under which SaveSettings writes, and LoadSettings reads, the language, window
        /// state, normal size, normal location and the list of visible toolbar buttons.
        /// </summary>
        private const string ACTIVE_LANGUAGE_NAME = "ActiveLanguage";
        private const string WINDOW_STATE = "WindowState";
        private const string WINDOW_SIZE = "WindowSize";
        private const string WINDOW_LOCATION = "WindowLocation";
        private const string VISIBLE_BUTTONS = "cs_buttons";

        #endregion

        #region Member Variables

        /// <summary>
        /// Static because the static WindowProc writes it. It holds the last WINDOWPOSCHANGING
        /// position after the border offsets, and the size, location and state handlers pass its y
        /// and x to the DICOM module.
        /// </summary>
        private static MainWindow.WINDOWPOS curPosition;

        /// <summary>
        /// Debounce timer. Each size change restarts it, and only after 500 ms pass with no further
        /// change does its tick reset the scraper size.
        /// </summary>
        private DispatcherTimer _resizeTimer;

        private Rect originalSizeAndPosition = Rect.Empty;

        /// <summary>
        /// Last pointer position used by MoveDraggingButton to place the floating copy of a button.
        /// </summary>
        private System.Windows.Point startPoint;

        /// <summary>
        /// Set by a single press on the main border. It is cleared on button release or when the
        /// mouse leaves the window, and while it is set, mouse moves drag the window.
        /// </summary>
        private bool isTitleBarDragging = false;

        /// <summary>
        /// Screen position of the previous drag step; each move adds only the difference since this
        /// point to Left and Top.
        /// </summary>
        private System.Windows.Point titleBarDragLastMousePos;

        private ICore _core;

        private ILogger _logger;

        /// <summary>
        /// Panel containing tools buttons.
        /// </summary>
        private ToolBarButtonsPanel _panel = new ToolBarButtonsPanel();

        /// <summary>
        /// List of all buttons in the toolbar.
        /// </summary>
        public ObservableCollection<ButtonBase> lstAllButtons = new ObservableCollection<ButtonBase>();

        /// <summary>
        /// The right and bottom panels are created here and put into their placeholders by Init.
        /// </summary>
        private RightPanel _rightPanel = new RightPanel();

        private BottomPanel _bottomPanel = new BottomPanel();

        private WorkSpaceManager _workSpaceManager = new WorkSpaceManager();

        /// <summary>
        /// The Click handler creates an About window only while this is null, and clears it after
        /// the modal dialog returns.
        /// </summary>
        private About _aboutWindow;

        /// <summary>
        /// Buttons read from settings by LoadSettings; Core_OnModulesLoaded later makes them
        /// visible on the toolbar again.
        /// </summary>
        private List<ButtonBase> savedBtnList;

        private Window mainWindow;

        /// <summary>
        /// True when the dragged button is dragged.
        /// </summary>
        private bool isDraggingButton;

        /// <summary>
        /// True when the dragged button is part of the ToolBar.
        /// </summary>
        private bool isToolbarButtonVisible;

        /// <summary>
        /// Currently dragged button.
        /// </summary>
        private ButtonBase draggingButton;

        /// <summary>
        /// Buttons registered through AddWFButton. They are shown on the toolbar after modules
        /// load, and SaveSettings leaves them out of the stored visible list.
        /// </summary>
        private List<ButtonBase> wfBtnList = new List<ButtonBase>();

        /// <summary>
        /// Set when the constructor took position and size from the command line, so LoadSettings
        /// does not overwrite them with stored values.
        /// </summary>
        private bool isPositionSetByCommandLineArgs;

        // image to be used with interject_image()
        private volatile System.Windows.Media.Imaging.BitmapSource _interjectImage;

        /// <summary>
        /// Constructor. Creates the window and all the resizing filters for it.
        /// </summary>
        public MainWindow()
        {
            this.InitializeComponent();
            // The window handle exists only from SourceInitialized onward, so that handler is
            // where the native message hook gets installed.
            this.SourceInitialized += this.MainWindow_SourceInitialized;
            this.SizeChanged += this.Window_SizeChanged;
            this.LocationChanged += this.Window_LocationChanged;
            this.StateChanged += this.Window_StateChanged;
            // Makes sure the external vitals process is running before the polling timer is armed.
            StartVitalsServer();

            // System.Timers.Timer raises Elapsed on a thread-pool thread every 2000 ms. Param1
            // gives the static handler the window whose dispatcher it must use.
            this._timer = new TaskTimer();
            this._timer.Param1 = this;
            this._timer.Interval = 2000;
            this._timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
            this._timer.Enabled = true;

            // Created disabled; Window_SizeChanged starts it and its own tick turns it off again.
            _resizeTimer = new DispatcherTimer();
            _resizeTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _resizeTimer.IsEnabled = false;
            _resizeTimer.Tick += new EventHandler(_resizeTimer_Tick);

            // Exactly five entries are accepted: the program path plus left, top, width and
            // height. Every entry must end in .exe or parse as a number, or all of them are
            // ignored. For example, app.exe 10 20 800 450 places the window at 10,20 with a size
            // of 800 by 450.
            string[] args = Environment.GetCommandLineArgs();

            if (args.Length == 5)
            {
                bool areValidArgs = true;

                foreach (string arg in args)
                {
                    double check;

                    if (!arg.EndsWith(".exe") && !double.TryParse(arg, out check))
                    {
                        areValidArgs = false;
                        break;
                    }
                }

                if (areValidArgs)
                {
                    this.Left = Convert.ToDouble(args[1]);
                    this.Top = Convert.ToDouble(args[2]);
                    this.Width = Convert.ToDouble(args[3]);
                    this.Height = Convert.ToDouble(args[4]);

                    this.isPositionSetByCommandLineArgs = true;
                }
            }

            // Raising Topmost and then dropping it brings the window to the front without leaving
            // it always on top.
            this.Activate();
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }

        /// <summary>
        /// Starts the external vitals process by name, with its install folder as working
        /// directory, only when no process of that name is running. Any failure, such as a missing
        /// executable, is swallowed so the window still opens.
        /// </summary>
        private void StartVitalsServer()
        {
            try
            {
                var processes = Process.GetProcessesByName(_procName);
                if (processes.Length == 0)
                {
                    var newProc = new Process();
                    newProc.StartInfo.FileName = _procName;
                    newProc.StartInfo.WorkingDirectory = _procPath;

                    newProc.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Timer Event sending vitals info from AOT to Main Window
        /// </summary>
        /// <param name="sender">TaskTimer from above</param>
        /// <param name="e">Elapsed event</param>
        private static void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The work is queued on the window's dispatcher at Background priority because this
            // handler runs on a thread-pool thread and the workspace belongs to the UI thread. The
            // timer is switched off around the post and back on afterwards.
            TaskTimer pTimer = (TaskTimer)sender;
            pTimer.Enabled = false;

            MainWindow form = (MainWindow)pTimer.Param1;

            if (form != null)
            {
                form.Dispatcher.BeginInvoke(new MainWindow.VitalsTransfer(MainWindow.GetSetVitals), DispatcherPriority.Background, null);
            }

            pTimer.Enabled = true;
        }

        /// <summary>
        /// Handle getting the vitals string and sending it to the UI
        /// </summary>
        private static void GetSetVitals()
        {
            // Runs on the UI thread. It reads the vitals text from the vitals service, or uses an
            // empty string when that service is missing, then passes the text with a zero bitmap
            // handle to the main workspace's source. Services are reached only through the static
            // _coreCentral, and any exception is caught and dropped.
            try
            {
                IWelchAllynService wa_service = _coreCentral.ServiceManager.GetService("CapSure2.WelchAllynControl") as IWelchAllynService;

                if (wa_service != null)
                {
                    _vitals = wa_service.VitalSignsData;
                }
                else
                {
                    _vitals = "";
                }

                IntPtr hBitmap = IntPtr.Zero;

                // This window itself, fetched back through the service manager by its own name.
                IUserInterface iface = _coreCentral.ServiceManager.GetService(MainWindow._name) as IUserInterface;

                // Nothing is drawn while the main workspace is empty.
                if (!iface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.IsEmpty())
                {
                    iface.WorkSpaceManagerControl.WorkSpaceManager.MainWorkSpace.Source.DisplayText(_vitals, hBitmap);      
                }
            }
            catch (Exception ex)
            {
                // error handling
                string vit = ex.Message;
            }
        }

        #endregion

        #region Resize Functions

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // From here on, every message sent to the window passes through WindowProc before WPF
            // handles it.
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        private static IntPtr WindowProc(
                      IntPtr hwnd,
                      int msg,
                      IntPtr wParam,
                      IntPtr lParam,
                      ref bool handled)
        {
            // Handles two messages. WM_GETMINMAXINFO is answered in full and marked handled.
            // WINDOWPOSCHANGING is changed in place but left unhandled, so WPF still processes it.
            // Every other message passes through with a zero result.
            switch ((MainWindow.WM)msg)
            {
                case WM.WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;

                case MainWindow.WM.WINDOWPOSCHANGING:
                    {
                        MainWindow.WINDOWPOS pos = (MainWindow.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(MainWindow.WINDOWPOS));

                        // Size-only changes carry the no-move flag; they skip the clamp and leave
                        // curPosition as it was.
                        if ((pos.flags & (int)MainWindow.SWP.NoMove) != 0)
                        {
                            return IntPtr.Zero;
                        }

                        Visual rootVisual = HwndSource.FromHwnd(hwnd).RootVisual;

                        // Until content is attached to the window there is nothing to adjust.
                        if (rootVisual == null)
                        {
                            return IntPtr.Zero;
                        }

                        // A proposed size below 100 pixels in either direction is raised to 100,
                        // and that clamped size is written back to the message at the end.
                        if (pos.cx < 100)
                        {
                            pos.cx = 100;
                        }

                        if (pos.cy < 100)
                        {
                            pos.cy = 100;
                        }

                        // curPosition gets the proposed position with offsets: x 0 becomes -8, y 0
                        // becomes -8, and any other y is lowered by 2. For example, x 0 and y 300
                        // record -8, 298, while x 40 and y 0 record 40, -8.
                        curPosition = pos;

                        // Subtracting 8 from these values is to deal with
                        // the border of a WPF window. Otherwise, the location
                        // will always be off by 8 pixels to the left and 8
                        // pixels above the main window.
                        if (pos.x == 0)
                        {
                            curPosition.x = -8;
                        }

                        // Otherwise the position is shifted up by 2 pixels
                        // to allow title bar overlap.
                        if (pos.y == 0)
                        {
                            curPosition.y = -8;
                        }
                        else
                        {
                            curPosition.y = pos.y - 2;
                        }

                        // Only pos goes back to Windows, so the offsets kept in curPosition never
                        // move the window itself.
                        Marshal.StructureToPtr(pos, lParam, true);
                        break;
                    }
            }

            return (System.IntPtr)0;
        }

        private static void WmGetMinMaxInfo(System.IntPtr hwnd, System.IntPtr lParam)
        {
            // The structure is copied out, edited and copied back, because Windows reads the
            // answer from the same memory it passed in.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximized size and position to fit the work area of the correct monitor
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            int flags = MONITOR_DEFAULTTONEAREST;

            // MONITOR_DEFAULTTONEAREST makes a window that lies outside every monitor use the
            // closest one.
            IntPtr monitor = MonitorFromWindow(hwnd, flags);
            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;

                // The maximized position is the work area's offset inside its monitor, and the
                // maximized width is the work area's width. For example, a monitor at 0,0 with a
                // 40 pixel taskbar along the top has a work-area top of 40, so the maximized y
                // becomes 40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMinTrackSize.x = MainWindow.minWidth;
                mmi.ptMinTrackSize.y = MainWindow.minHeight;
            }

            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// The main window is loaded, so initialize the default theme.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Template parts such as colorCombo can be found only once the template is applied, so
            // the theme is read at load time rather than in the constructor.
            this.InitializeTheme();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every size change reports the last hooked position to the DICOM module, passing y
            // first and then x.
            IDicomPatient dcm = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;

            if (dcm != null)
            {
                dcm.WorkflowManagementWindowPosition(curPosition.y, curPosition.x);
            }

            // Before the window has loaded, only the report and the save happen. After that,
            // setting IsEnabled and then calling Stop and Start restarts the 500 ms countdown, so
            // a burst of changes produces a single tick.
            if (this.IsLoaded)
            {
                this._resizeTimer.IsEnabled = true;
                this._resizeTimer.Stop();
                this._resizeTimer.Start();

                // When maximized, the bounds of the screen containing the window's top-left point
                // become the scraper output size, but only if the video service has a scraper
                // defined.
                if (this.WindowState == WindowState.Maximized)
                {
                    System.Drawing.Rectangle screen = System.Windows.Forms.Screen.GetBounds(new System.Drawing.Point((int)Left, (int)Top));

                    if (_logger != null)
                    {
                        _logger.Info("Screen width:" + screen.Width + ", height:" + screen.Height);
                    }

                    IVideoService iVideoSource = _core.ServiceManager.GetService("CapSure2.VideoSources") as IVideoService;

                    if (iVideoSource != null)
                    {
                        if (iVideoSource.ScraperDefined())
                        {
                            iVideoSource.SetScraperOutputSize(screen.Width, screen.Height);
                        }
                    }

                    _logger.Debug("Did we get here????");
                }

            }

            // Settings are saved on every size change, including each step of a drag resize.
            SaveSettings();
        }

        private void _resizeTimer_Tick(object sender, EventArgs e)
        {
            // One-shot: the timer disables itself, then tells a defined scraper to reset its size
            // once resizing has settled.
            this._resizeTimer.IsEnabled = false;

            IVideoService iVideoSource = _core.ServiceManager.GetService("CapSure2.VideoSources") as IVideoService;

            if (iVideoSource != null)
            {
                if (iVideoSource.ScraperDefined())
                {
                    iVideoSource.ResetScraperSize();
                }
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Same position report and save as the size handler, without the scraper work.
            IDicomPatient dcm = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;

            if (dcm != null)
            {
                dcm.WorkflowManagementWindowPosition(curPosition.y, curPosition.x);
            }

            SaveSettings();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Reports the position and saves, so a change such as maximizing is persisted.
            IDicomPatient dcm = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;

            if (dcm != null)
            {
                dcm.WorkflowManagementWindowPosition(curPosition.y, curPosition.x);
            }

            SaveSettings();
        }

        #endregion

        /// <summary>
        /// Initializes the theme.
        /// </summary>
        private void InitializeTheme()
        {
            // Reads the last style straight from settings.xml under the common application data
            // folder. It scans text lines instead of parsing the XML.
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string fileDirectory = Path.Combine(appData, @"LANLEDEX GROUP LLC\CapSure2.0");
            string settingsXmlFilePath = Path.Combine(fileDirectory, "settings.xml");

            string activeStyle = string.Empty;
            int styleIndex = 0;

            ComboBox cb = (ComboBox)this.Template.FindName("colorCombo", this);

            if (File.Exists(settingsXmlFilePath))
            {
                using (var reader = new StreamReader(settingsXmlFilePath))
                {
                    string lineNode = null;
                    while (null != (lineNode = reader.ReadLine()))
                    {
                        // A line counts when, after trimming, it starts with the tag opening for
                        // ActiveStyle in any letter case and is longer than the name plus four
                        // characters. The style is the text between the first > and the next <, so
                        // the element ActiveStyle holding Blue gives Blue. An empty value ends the
                        // scan with no style, and only the first matching line is used.
                        if (lineNode.Length > 4 + ACTIVE_STYLE_NAME.Length &&
                            lineNode.Trim().StartsWith("<" + ACTIVE_STYLE_NAME, StringComparison.OrdinalIgnoreCase))
                        {
                            string temp = lineNode.Split('>')[1];

                            if (temp.Split('<')[0] == string.Empty)
                            {
                                break;
                            }

                            string resNode = lineNode.Split('>')[1];
                            activeStyle = resNode.Split('<')[0];

                            break;
                        }
                    }
                }
            }

            // The stored name is compared with each combo item's Name. A missing file, an empty
            // value or no match leaves index 0, the first style.
            if (!string.IsNullOrEmpty(activeStyle))
            {
                for (int i = 0; i < cb.Items.Count; i++)
                {
                    WindowColorTemplate col = (WindowColorTemplate)cb.Items[i];

                    if (col.Name.Equals(activeStyle))
                    {
                        styleIndex = i;
                        break;
                    }
                }
            }

            cb.SelectedIndex = styleIndex;
        }

        #region Events Handling

        /// <summary>
        /// Preview Mouse Down event.
        /// </summary>
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // When the skin hides the title bar buttons, the top 31 units of the window act as a
            // workflow strip. A press in its leftmost 50 units advances the workflow; a press
            // elsewhere opens the workflow window if it is hidden. Either action ends the handler.
            // If the workflow window is already visible or the DICOM module is missing, the press
            // falls through to the border logic below.
            System.Windows.Point pt = e.GetPosition(this);

            if (pt.Y < 31 && this.ActiveSkin.TitleBarButtonsVisibility == Visibility.Collapsed)
            {
                IDicomPatient dcm = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;

                if (dcm != null)
                {
                    if (pt.X < 50)
                    {
                        dcm.WorkflowNext();
                        return;
                    }
                    else if (!dcm.IsWorkflowWindowVisible())
                    {
                        dcm.ShowWorkflowControlWindow();
                        return;
                    }
                }
            }

            if (e.OriginalSource is Border)
            {
                Border border = e.OriginalSource as Border;

                // Only the border named mainBorder acts as a title bar. A double click toggles
                // between maximized and normal; a single press starts a manual drag, capturing the
                // mouse so moves keep arriving even outside the window.
                if (border.Name == "mainBorder")
                {
                    if (e.ClickCount == 2)
                    {
                        if (this.WindowState != System.Windows.WindowState.Maximized)
                        {
                            this.WindowState = System.Windows.WindowState.Maximized;
                        }
                        else
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                    }
                    else
                    {
                        this.isTitleBarDragging = true;
                        this.titleBarDragLastMousePos = this.PointToScreen(e.GetPosition(this));
                        Mouse.Capture(this);
                    }
                }
            }
        }

        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a title bar drag and releases the capture. Every left-button release also hides
            // the video source window, whether or not a drag was running.
            if (this.isTitleBarDragging == true)
            {
                this.isTitleBarDragging = false;
                Mouse.Capture(null);
            }

            IVideoService iVideoSource = _core.ServiceManager.GetService("CapSure2.VideoSources") as IVideoService;

            if (iVideoSource != null)
            {
                iVideoSource.HideVideoSourceWindow();
            }
        }

        /// <summary>
        /// Theme buttons click handling functions
        /// </summary>
        private void Window_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while the splash screen is shown. Buttons are told apart only by
            // their Name, so a button whose Name has no case below does nothing.
            if (Utilities.Instance.SplashscreenDisplayed)
                return;

            if (e.OriginalSource is Button)
            {
                var txt = e.OriginalSource as Button;

                ToolBar tb = null;

                // The cast expects sender to be this window; the toolbar and its child count are
                // read on every click.
                tb = ((MainWindow)sender).WorkSpaceManagerControl.ToolBar as ToolBar;
                int length = tb.stackPanel.Children.Count;

                switch (txt.Name)
                {
                    case "btnSystemClose":
                        this.Close();

                        break;

                    case "btnSystemMinimize":
                        this.WindowState = System.Windows.WindowState.Minimized;

                        break;

                    // Restoring and maximizing both show the workflow control window again, when
                    // the DICOM module is loaded.
                    case "btnSystemRestore":
                        this.WindowState = System.Windows.WindowState.Normal;

                        IDicomPatient dcm1 = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
                        if (dcm1 != null)
                        {
                            dcm1.ShowWorkflowControlWindow();
                        }

                        break;

                    case "btnSystemMaximize":
                        this.WindowState = System.Windows.WindowState.Maximized;

                        IDicomPatient dcm2 = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
                        if (dcm2 != null)
                        {
                            dcm2.ShowWorkflowControlWindow();
                        }

                        break;

                    case "btnAbout":
                        // ShowDialog blocks until the About window closes; the field is then
                        // cleared so the next click opens a new one.
                        if (this._aboutWindow == null)
                        {
                            this._aboutWindow = new About(this._logger);
                            this._aboutWindow.Owner = Application.Current.MainWindow;
                            this._aboutWindow.ShowDialog();
                            this._aboutWindow = null;
                        }

                        break;

                    case "btnVideoSource":
                        IVideoService iVideoSourceShow = _core.ServiceManager.GetService("CapSure2.VideoSources") as IVideoService;

                        if (iVideoSourceShow != null)
                        {
                            // When maximized, the source window opens at 0,0; otherwise it opens
                            // at the window's top and left. The window's measured width is passed
                            // in both cases.
                            if (MasterWindow.WindowState == WindowState.Maximized)
                            {
                                iVideoSourceShow.ShowVideoSourceWindow(0, 0, this.DesiredSize.Width);
                            }
                            else
                            {
                                iVideoSourceShow.ShowVideoSourceWindow(this.Top, this.Left, this.DesiredSize.Width);
                            }
                        }

                        break;

                    case "btnResetVideoSource":
                        IVideoService iVideoSourceReset = _core.ServiceManager.GetService("CapSure2.VideoSources") as IVideoService;

                        if (iVideoSourceReset != null)
                        {
                            iVideoSourceReset.ResetVideoSources();
                        }

                        break;
                    case "btnEndSession":

                        IDicomPatient dcm = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
                        if (dcm != null)
                        {
                            dcm.EndSession();
                        }

                        break;
                    case "btnWebLogout":

                        IDicomPatient dcmLog = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
                        if (dcmLog != null)
                        {
                            dcmLog.WebLogout();
                        }

                        break;
                    case "btnNext":
                        IDicomPatient dcmNext = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;
                        break;
                }
            }
            else if (e.OriginalSource is ToggleButton)
            {
                var tBtn = e.OriginalSource as ToggleButton;

                // The stay-on-top toggle maps its checked state straight to Topmost; an unset
                // IsChecked counts as unchecked.
                if (tBtn.Name == "btnStayOnTop")
                {
                    if (tBtn.IsChecked == true)
                    {
                        this.Topmost = true;
                    }
                    else
                    {
                        this.Topmost = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reorders the toolbar's children to match the order of the right-panel list. For each
        /// list button, the first of the first length toolbar children with an equal ToolTip is
        /// moved to that button's index in the list. For example, if the list holds B then A and
        /// the toolbar holds A then B, A moves to index 1.
        /// </summary>
        private void ReorderToolBarItems(object sender, ToolBar tbr, int length)
        {
            foreach (ButtonBase btn in ((MainWindow)sender)._panel.lbAllButtons.Items)
            {

                for (int i = 0; i < length; i++)
                {
                    ButtonBase nbTBbtn = tbr.stackPanel.Children[i] as ButtonBase;
                    int pos = ((MainWindow)sender)._panel.lbAllButtons.Items.IndexOf(btn);
                    if (btn.ToolTip.Equals(nbTBbtn.ToolTip))
                    {
                        tbr.stackPanel.Children.RemoveAt(i);
                        tbr.stackPanel.Children.Insert(pos, nbTBbtn);
                        break;
                    }
                }
            }
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The window moves only while the flag is set and the left button is still pressed, so
            // a stale flag with the button up moves nothing.
            if (this.isTitleBarDragging == true &&
                e.LeftButton == MouseButtonState.Pressed)
            {
                System.Windows.Point pt = this.PointToScreen(e.GetPosition(this));
                System.Windows.Vector delta = (pt - this.titleBarDragLastMousePos);

                this.Left += delta.X;
                this.Top += delta.Y;

                this.titleBarDragLastMousePos = pt;
            }
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leave events that bubble up from child elements are ignored; only leaving the window
            // itself cancels a drag.
            if (e.OriginalSource == this)
            {
                this.isTitleBarDragging = false;
            }
        }

        /// <summary>
        /// Fires when one of the window status buttons is pressed
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnStateChanged(EventArgs e)
        {
            // Swaps the maximize and restore buttons: the normal state shows maximize, the
            // maximized state shows restore, and minimizing leaves both as they were.
            switch (this.WindowState)
            {
                case System.Windows.WindowState.Normal:
                    {
                        this.SetMaximizeButtonVisibility(Visibility.Visible);
                        break;
                    }
                    
                case System.Windows.WindowState.Maximized:
                    {
                        this.SetMaximizeButtonVisibility(Visibility.Collapsed);
                        break; 
                    }
                        
            }
        }

        private void OnLanguageComboChanged(object sender, SelectionChangedEventArgs e)
        {
            // Attached by LoadSettings. It restores the toolbar buttons, refreshes the right panel
            // and its tabs, rebuilds the draggable list from the toolbar items and saves.
            ComboBox cb = (ComboBox)this.Template.FindName("languageCombo", this);
            WindowLanguageTemplate lang = (WindowLanguageTemplate)cb.Items[cb.SelectedIndex];

            HandleRestoreButtons();

            this._rightPanel.tabControl.Items.Refresh();
            this._rightPanel.Refresh();

            // The list must be cleared first because CreateButtonItem skips any item whose ToolTip
            // is already listed.
            this.lstAllButtons.Clear();

            ToolBar tbr = (ToolBar)this.WorkSpaceManagerControl.ToolBar;
            foreach (ButtonBase btn in tbr.ToolBarItems)
            {
                this.CreateButtonItem(btn);
            }

            this.SaveSettings();
        }

        /// <summary>
        /// Public combobox changed
        /// </summary>
        /// <param name="sender">Sender as toolbarcombo</param>
        public void LanguageComboChanged(Object sender)
        {
            // Copies the selection from another combo into the window's own language combo, which
            // raises that combo's selection handlers when the item changes. It then applies the
            // active language's culture to the localization dictionary and does the same rebuild
            // as OnLanguageComboChanged.
            ComboBox cb = sender as ComboBox;
            ComboBox maincb = (ComboBox)this.Template.FindName("languageCombo", this);
            maincb.SelectedItem = cb.SelectedItem;
            WindowLanguageTemplate lang = WindowTemplateManagerSingleton.Instance.ActiveLanguage;

            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(lang.InternalName);
            HandleRestoreButtons();

            this._rightPanel.tabControl.Items.Refresh();
            this._rightPanel.Refresh();

            this.lstAllButtons.Clear();

            ToolBar tbr = (ToolBar)this.WorkSpaceManagerControl.ToolBar;
            foreach (ButtonBase btn in tbr.ToolBarItems)
            {
                this.CreateButtonItem(btn);
            }

            this.SaveSettings();
        }

        /// <summary>
        /// Public theme changed
        /// </summary>
        /// <param name="sender">Sender as toolbarcombo</param>
        public void ThemeComboChanged(Object sender)
        {
            // Mirrors another combo's theme choice into colorCombo, then saves so the active style
            // name is stored.
            ComboBox cb = sender as ComboBox;
            ComboBox maincb = (ComboBox)this.Template.FindName("colorCombo", this);
            maincb.SelectedItem = cb.SelectedItem;

            this.SaveSettings();
        }

        /// <summary>
        /// Close the main window
        /// </summary>
        public void CloseMainWindow()
        {
            // Closes the window the core's application holds as its main window, which Init sets
            // to this one. The close goes through Window_Closing and can therefore be cancelled
            // there.
            this.Core.Application.MainWindow.Close();
        }

        /// <summary>
        /// Toggles the max/restore button's visibility.
        /// </summary>
        /// <param name="visibility">The visibility.</param>
        private void SetMaximizeButtonVisibility(Visibility visibility)
        {
            // Keeps exactly one of maximize and restore visible: collapsing maximize shows
            // restore, and any other value hides restore. Failures, such as the template not being
            // applied yet, are swallowed.
            try
            {
                Button btn = (Button)this.Template.FindName("btnSystemMaximize", this);
                btn.Visibility = visibility;

                if (visibility == Visibility.Collapsed)
                {
                    Button btnRestore = (Button)this.Template.FindName("btnSystemRestore", this);
                    btnRestore.Visibility = Visibility.Visible;
                }
                else
                {
                    Button btnRestore = (Button)this.Template.FindName("btnSystemRestore", this);
                    btnRestore.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
        }

        /// <summary>
        /// Create a button to be added into the right panel
        /// </summary>
        /// <param name="btn">Button to base the new button from</param>
        private void CreateButtonItem(ButtonBase btn)
        {
            // Builds a right-panel copy of a toolbar button: a new button 35 units high whose
            // image is recreated from the source image's URI, with the same ToolTip, Tag and Name,
            // plus drag and double-click handlers. The source button's Content must be an Image.
            System.Windows.Media.ImageSource s1 = new ImageSourceConverter().ConvertFromString(((Image)btn.Content).Source.ToString()) as ImageSource;

            ButtonBase newButton = new Button();

            // ClickMode.Hover makes the copy raise Click as soon as the pointer enters it.
            newButton.ClickMode = ClickMode.Hover;
            newButton.Height = 35;
            newButton.ToolTip = btn.ToolTip;
            newButton.MouseLeftButtonDown += new MouseButtonEventHandler(btnItem_MouseLeftButtonDown);
            newButton.MouseDoubleClick += new MouseButtonEventHandler(btnItem_MouseDoubleClick);
            newButton.TouchDown += new EventHandler<TouchEventArgs>(btnItem_TouchDown);

            Image img = new Image();
            img.Source = s1;
            img.Stretch = Stretch.Fill;

            newButton.Content = img;
            newButton.Tag = btn.Tag;
            newButton.Name = btn.Name;

            bool bFound = false;
            // A copy is added only when no listed button has the same ToolTip, compared with == on
            // object, which is a reference comparison. The source must also have no Name, so named
            // toolbar buttons never appear in the list.
            foreach (ButtonBase b in this.lstAllButtons)
            {
                if (b.ToolTip == newButton.ToolTip)
                {
                    bFound = true;
                    break;
                }
            }

            if (!bFound && string.IsNullOrEmpty(newButton.Name))
            {
                this.lstAllButtons.Add(newButton);
            }
        }

        private void btnItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a list entry shows every toolbar button with the same ToolTip and
            // marks the current drag as having already shown its button.
            IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
            ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

            foreach (ButtonBase btn in tbr.ToolBarItems)
            {
                if (btn.ToolTip == (sender as ButtonBase).ToolTip)
                {
                    btn.Visibility = Visibility.Visible;
                    this.isToolbarButtonVisible = true;
                }
            }
        }

        /// <summary>
        /// Mouse and touch share the same drag logic: a release ends the drag, moves are measured
        /// against the right panel, and presses against the canvas.
        /// </summary>
        private void window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ButtonTouchUpProcessing(sender);
        }

        private void window_TouchUp(object sender, TouchEventArgs e)
        {
            this.ButtonTouchUpProcessing(sender);
        }

        private void window_MouseMove(object sender, MouseEventArgs e)
        {
            this.ButtonTouchMove(sender, e.GetPosition(this._panel));
        }

        private void window_TouchMove(object sender, TouchEventArgs e)
        {
            this.ButtonTouchMove(sender, e.GetTouchPoint(this._panel).Position);
        }

        private void btnItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The second press of a double click does not start another drag.
            if (e.ClickCount == 1)
            {
                this.ButtonTouchDown(sender, e.GetPosition(this.canv));
            }
        }

        private void btnItem_TouchDown(object sender, TouchEventArgs e)
        {
            this.ButtonTouchDown(sender, e.GetTouchPoint(this.canv).Position);
        }

        private void ButtonTouchUpProcessing(object sender)
        {
            // Removes the floating copy, resets all drag state and tells the toolbar the drag
            // ended. With no drag in progress it only resets state and calls DragEnd.
            if (this.draggingButton != null)
            {
                this.RemoveCreatedButtonToBeMoved(this.draggingButton);
            }

            this.isDraggingButton = false;
            this.draggingButton = null;
            this.isToolbarButtonVisible = false;
            this.WorkSpaceManagerControl.ToolBar.DragEnd();
        }

        private void ButtonTouchMove(object sender, System.Windows.Point pt)
        {
            // The floating copy follows the pointer. Once the pointer crosses the panel's left
            // edge, where x is below 0 (for example -5), the toolbar button with the same ToolTip
            // is made visible; after it is found, later moves stop searching.
            if (this.draggingButton != null)
            {
                this.MoveDraggingButton(this.draggingButton, pt);
            }

            if (this.isDraggingButton && this.draggingButton != null)
            {
                if (!this.isToolbarButtonVisible)
                {
                    IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
                    ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

                    if (pt.X < 0)
                    {
                        foreach (ButtonBase btn in tbr.ToolBarItems)
                        {
                            if (btn.ToolTip == this.draggingButton.ToolTip)
                            {
                                btn.Visibility = Visibility.Visible;
                                this.isToolbarButtonVisible = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void ButtonTouchDown(object sender, System.Windows.Point pt)
        {
            // Starts a drag from a list entry. It records the entry, tells the toolbar DragStart,
            // and adds a hidden 35 by 35 copy with the same image and ToolTip text to the canvas
            // at the press point. The copy is later found again only by its ToolTip.
            this.isDraggingButton = true;
            this.isToolbarButtonVisible = false;

            this.draggingButton = sender as ButtonBase;
            this.WorkSpaceManagerControl.ToolBar.DragStart();

            ButtonBase newButton = new Button();

            System.Windows.Media.ImageSource imgSource = new ImageSourceConverter().ConvertFromString(((Image)this.draggingButton.Content).Source.ToString()) as ImageSource;

            Image img = new Image();
            img.Source = imgSource;
            img.Stretch = Stretch.Fill;
            newButton.Content = img;

            string tip = this.draggingButton.ToolTip.ToString();
            newButton.ToolTip = tip;

            newButton.Width = 35;
            newButton.Height = 35;
            newButton.Visibility = Visibility.Hidden;
            this.canv.Children.Add(newButton);

            Canvas.SetLeft(newButton, pt.X);
            Canvas.SetTop(newButton, pt.Y);
        }

        private void RemoveCreatedButtonToBeMoved(ButtonBase button)
        {
            // Removes the canvas children whose ToolTip equals the button's; every canvas child is
            // expected to be a button with a ToolTip.
            for (int i = 0; i < this.canv.Children.Count; i++)
            {
                ButtonBase createdBtn = this.canv.Children[i] as ButtonBase;
                if (createdBtn.ToolTip.Equals(button.ToolTip))
                {
                    this.canv.Children.RemoveAt(i);
                }
            }
        }

        private void MoveDraggingButton(ButtonBase draggingB, System.Windows.Point pt)
        {
            // Moves every canvas copy with a matching ToolTip to the pointer position and keeps
            // that point in startPoint.
            for (int i = 0; i < this.canv.Children.Count; i++)
            {
                ButtonBase createdBtn = this.canv.Children[i] as ButtonBase;
                if (createdBtn.ToolTip.Equals(draggingB.ToolTip))
                {
                    this.startPoint = pt;
                    Canvas.SetLeft(createdBtn, this.startPoint.X);
                    Canvas.SetTop(createdBtn, this.startPoint.Y);
                }
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// Save the current theme settings.
        /// </summary>
        public void SaveSettings(bool clear = false)
        {
            // Does nothing when there is no settings service. With clear, this module's stored
            // settings are wiped first, so only what follows gets written.
            ISettingsPersistence settingsService = _core.ServiceManager.GetServiceType<ISettingsPersistence>("CapSure2.SettingsPersistence");

            if (settingsService == null)
            {
                return;
            }

            try
            {
                if (_logger != null)
                {
                    _logger.Debug("User Interface: Save settings started.");
                }

                if (clear)
                {
                    settingsService.ClearSettings(_name);
                }

                IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
                ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

                // The toolbar's saved button visibility is restored before the visible buttons are
                // read.
                tbr.RestoreButtonsVisibility();

                // Each visible toolbar button outside wfBtnList is appended to the stored list
                // unless one with the same ToolTip text is already there. Buttons are only
                // appended here, so hiding one later does not remove it unless clear was passed.
                foreach (ButtonBase btn in ((ToolBar)this.WorkSpaceManagerControl.ToolBar).ToolBarItems)
                {
                    if ((Visibility)btn.Visibility == Visibility.Visible)
                    {
                        if (!this.wfBtnList.Contains(btn))
                        {
                            List<ButtonBase> lstSavedBtn = settingsService.GetDataRefObjList<ButtonBase>(_name, VISIBLE_BUTTONS);

                            bool isFound = false;

                            foreach (ButtonBase savedbtn in lstSavedBtn)
                            {
                                if ((string)savedbtn.ToolTip == (string)btn.ToolTip)
                                {
                                    isFound = true;
                                    break;
                                }
                            }

                            if (!isFound)
                            {
                                settingsService.SetDataRefObj<ButtonBase>(_name, VISIBLE_BUTTONS, btn);
                            }
                        }
                    }
                }

                // The style is stored by Name and the language by VisibleName, which are the
                // fields LoadSettings matches against.
                WindowColorTemplate col = WindowTemplateManagerSingleton.Instance.ActiveStyle;
                settingsService.SetDataRef<string>(_name, ACTIVE_STYLE_NAME, col.Name);

                WindowLanguageTemplate lang = WindowTemplateManagerSingleton.Instance.ActiveLanguage;
                settingsService.SetDataRef<string>(_name, ACTIVE_LANGUAGE_NAME, lang.VisibleName);

                settingsService.SetDataVal<WindowState>(_name, WINDOW_STATE, this.WindowState);

                // Size and location are stored only in the normal state, so the last normal
                // placement survives maximizing; DesiredSize is what gets stored as the size.
                if (this.WindowState == WindowState.Normal)
                {
                    settingsService.SetDataVal<Size>(_name, WINDOW_SIZE, this.DesiredSize);
                    settingsService.SetDataVal<Point>(_name, WINDOW_LOCATION, new System.Windows.Point(this.Left, this.Top));
                }

                // Writes everything collected above in one save; any exception on the way is only
                // logged.
                settingsService.SaveSettings();

                if (_logger != null)
                {
                    _logger.Debug("User Interface: Saving settings completed.");
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    _logger.Error("Failed saving user interface settings. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Loads the settings.
        /// </summary>
        /// <param name="settingsService">The settings manager service.</param>
        private void LoadSettings(ISettingsPersistence settingsService)
        {
            // Selects the stored style in colorCombo by Name, falling back to index 0 when the
            // stored value is missing or unknown.
            string activeStyle = settingsService.GetDataRef<string>(_name, ACTIVE_STYLE_NAME);

            int styleIndex = 0;
            ComboBox cb = (ComboBox)this.Template.FindName("colorCombo", this);

            for (int i = 0; i < cb.Items.Count; i++)
            {
                WindowColorTemplate col = (WindowColorTemplate)cb.Items[i];

                if (col.Name.Equals(activeStyle))
                {
                    styleIndex = i;
                    break;
                }
            }

            cb.SelectedIndex = styleIndex;

            string activeLanguage = settingsService.GetDataRef<string>(_name, ACTIVE_LANGUAGE_NAME);

            int langIndex = 0;
            ComboBox cbLang = (ComboBox)this.Template.FindName("languageCombo", this);
            // The change handler is attached before the stored index is set. So applying a stored
            // language that differs from the current selection already runs the rebuild and save
            // in OnLanguageComboChanged.
            cbLang.SelectionChanged += OnLanguageComboChanged;

            for (int i = 0; i < cbLang.Items.Count; i++)
            {
                WindowLanguageTemplate lang = (WindowLanguageTemplate)cbLang.Items[i];

                if (lang.VisibleName.Equals(activeLanguage))
                {
                    langIndex = i;
                    break;
                }
            }

            cbLang.SelectedIndex = langIndex;

            // A stored state takes precedence; with none stored, the window starts maximized.
            WindowState? properStyle = settingsService.GetDataVal<WindowState>(_name, WINDOW_STATE);

            if (properStyle.HasValue)
            {
                this.WindowState = properStyle.Value;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }

            // A failure while reading size or location is swallowed and leaves the current
            // placement.
            try
            {
                // Only retrieve values for size and location if the window is in normal state and 
                // window is not set to a different size / location via command line.
                if (this.WindowState == System.Windows.WindowState.Normal && 
                    this.isPositionSetByCommandLineArgs == false)
                {
                    Size? windowSize = settingsService.GetDataVal<Size>(_name, WINDOW_SIZE);

                    if (windowSize.HasValue)
                    {
                        this.Width = windowSize.Value.Width;
                        this.Height = windowSize.Value.Height;
                    }

                    Point? windowLocation = settingsService.GetDataVal<Point>(_name, WINDOW_LOCATION);
                    if (windowLocation.HasValue)
                    {
                        this.Left = windowLocation.Value.X;
                        this.Top = windowLocation.Value.Y;
                    }
                }
            }
            catch (Exception ex)
            {
                string e = ex.Message;
            }

            // Kept for Core_OnModulesLoaded, which runs later and makes these buttons visible.
            this.savedBtnList = settingsService.GetDataRefObjList<ButtonBase>(_name, VISIBLE_BUTTONS);

            // Sets the right panel's width to 350 units whatever was stored.
            this._rightPanel.LayoutRoot.Width = 350;
        }
        #endregion

        /// <summary>
        /// Assigning the core also copies it to the static _coreCentral used by the vitals timer; a
        /// null value is rejected with ArgumentNullException.
        /// </summary>
        private ICore Core
        {
            get
            {
                return this._core;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ICore");
                }

                this._core = value;
                _coreCentral = this._core;
            }
        }

        #region IUserInterface Members

        /// <summary>
        /// Exposes the bottom panel's inner content control rather than the panel itself, so
        /// callers place their content inside it.
        /// </summary>
        public ContentControl BottomPanel
        {
            get { return this._bottomPanel.bottomPanel; }
        }

        public IPanel RightPanel
        {
            get { return this._rightPanel; }
        }

        /// <summary>
        /// Returns the shared template manager singleton, so every caller sees the same style and
        /// title bar state.
        /// </summary>
        public WindowTemplatesManager ActiveSkin
        {
            get { return WindowTemplateManagerSingleton.Instance; }
        }

        public System.Windows.Window MasterWindow
        {
            get { return this; }
        }

        #endregion

        #region IModuleBase Members

        string IModuleBase.Name
        {
            get { return _name; }
        }

        void IModuleBase.Init(ICore core)
        {
            // Called by the core to start the module. It stores the core, makes this the
            // application's main window, fills the panel placeholders, subscribes to the core's
            // lifecycle events and hands the core to the panels and the workspace control. The
            // services and modules loaded handlers therefore run only if the core raises those
            // events after Init.
            this.Core = core;
            this.Core.Application.MainWindow = this;
            this.mainWindow = this;

            this.RightPanelPlaceHolder.Content = this.RightPanel;
            this.BottomPanelPlaceHolder.Content = this._bottomPanel;

            this.Core.OnServicesLoaded += this.Core_OnServicesLoaded;
            this.Core.OnModulesLoaded += this.Core_OnModulesLoaded;
            this.Core.OnShutDown += this.Core_OnShutDown;
            this.Core.OnSaveSettings += this.Core_OnSaveSettings;

            ((RightPanel)this._rightPanel).Core = this.Core;
            ((BottomPanel)this._bottomPanel).Core = this.Core;

            this.mngCtrl.core = core;

            // To reflect the actual monitor width and height value, 
            // Show() method should be called before window size is changed
            // otherwise WndProc has incorrect Screen.Bounds
            this.Show();
        }
        #endregion

        /// <summary>
        /// Pass-throughs to the core, usable once Init has set it.
        /// </summary>
        public Application Application
        {
            get { return this.Core.Application; }
        }

        public IServiceManager ServiceManager
        {
            get { return this.Core.ServiceManager; }
        }

        public IModuleManager ModuleManager
        {
            get { return this.Core.ModuleManager; }
        }

        void Core_OnShutDown(object sender, EventArgs e)
        {
            // Stops the vitals polling so no further ticks queue work during shutdown.
            if (this._timer != null)
                this._timer.Enabled = false;
        }

        void Core_OnModulesLoaded(object sender, EventArgs e)
        {
            // When there are more than three arguments and the first matches a fixed keyword, the
            // second title bar line shows an expiry date from Utilities, or is hidden if there is
            // none. Otherwise it gets a localized hint but stays collapsed.
            string[] args = Environment.GetCommandLineArgs();

            if (args.Length > 3 && args[1].ToLower() == "lanribex")
            {
                string expDate = Utilities.Instance.GetExpireDate();
                if (!string.IsNullOrEmpty(expDate))
                {
                    this.ActiveSkin.TitleBar2Text = "LANRIBEX Test Version - Expires " + expDate;
                    this.ActiveSkin.TitleBar2Visibility = Visibility.Visible;
                }
                else
                {
                    this.ActiveSkin.TitleBar2Text = string.Empty;
                    this.ActiveSkin.TitleBar2Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.ActiveSkin.TitleBar2Text = GetLocalizedString("Click_on_title_bar");
                this.ActiveSkin.TitleBar2Visibility = Visibility.Collapsed;
            }

            // Adds the draggable button panel to the right panel and hands the toolbar items to
            // the list box setup.
            IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
            ((IItemHolder<IPanelItem>)iface.RightPanel).Add(this._panel);

            ListBoxButtonsSetup.Instance.InitDefault(((ToolBar)iface.WorkSpaceManagerControl.ToolBar).ToolBarItems);

            ((ToolBar)iface.WorkSpaceManagerControl.ToolBar).ToolBarItems.CollectionChanged += new NotifyCollectionChangedEventHandler(ToolBarItems_CollectionChanged);

            // Every current toolbar button gets a list entry and is collapsed. The loops below
            // then show only the workflow buttons and the saved buttons, so the visible toolbar is
            // made of those two sets.
            foreach (ButtonBase btn in ((ToolBar)iface.WorkSpaceManagerControl.ToolBar).ToolBarItems)
            {
                this.CreateButtonItem(btn);
                btn.Visibility = Visibility.Collapsed;
            }

            ListBoxButtonsSetup.Instance.ListAllButtons = this.lstAllButtons;
            // The drag handlers are attached to the whole window, so moves and releases are seen
            // wherever the pointer goes.
            this.MouseLeftButtonUp += new MouseButtonEventHandler(window_MouseLeftButtonUp);
            this.MouseMove += new MouseEventHandler(window_MouseMove);
            this.TouchUp += new EventHandler<TouchEventArgs>(window_TouchUp);
            this.TouchMove += new EventHandler<TouchEventArgs>(window_TouchMove);
            this._panel.lbAllButtons.ItemsSource = this.lstAllButtons;

            foreach (CustomTabItem tabI in this._rightPanel.tabControl.Items)
            {
                tabI.Visible = true;
            }

            if (this.wfBtnList != null)
            {
                for (int i = 0; i < this.wfBtnList.Count; i++)
                {
                    WorkSpaceManagerControl.ToolBar.SetButtonVisibility(this.wfBtnList[i], Visibility.Visible);
                }
            }

            // savedBtnList stays null when no settings service was found, and then no extra
            // buttons are shown.
            if (this.savedBtnList != null)
            {
                for (int i = 0; i < this.savedBtnList.Count; i++)
                {
                    WorkSpaceManagerControl.ToolBar.SetButtonVisibility(this.savedBtnList[i], Visibility.Visible);
                }
            }

            ComboBox cb = (ComboBox)this.Template.FindName("languageCombo", this);
            WindowLanguageTemplate lang = (WindowLanguageTemplate)cb.Items[cb.SelectedIndex];

            IDicomPatient dcm = _core.ModuleManager.GetModule("CapSure2.Dicom") as IDicomPatient;

            if (dcm != null)
            {
                // The DICOM module gets the main window's current top and left, in that order.
                dcm.WorkflowManagementWindowPosition(System.Windows.Application.Current.MainWindow.Top, System.Windows.Application.Current.MainWindow.Left);
            }

            // The startup workspace is removed once the modules are loaded.
            this.WorkSpaceManagerControl.WorkSpaceManager.DeleteWorkSpace(WorkSpace.StartupWorkSpace);

            // Same bring-to-front step as in the constructor, repeated now that the modules are
            // loaded.
            iface.MasterWindow.Activate();
            iface.MasterWindow.Topmost = true;
            iface.MasterWindow.Topmost = false;
            iface.MasterWindow.Focus();
        }

        void Core_OnSaveSettings(object sender, EventArgs e)
        {
            ISettingsPersistence settingsService = _core.ServiceManager.GetServiceType<ISettingsPersistence>("CapSure2.SettingsPersistence");
        }

        void ToolBarItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Buttons added to the toolbar later get list entries and start collapsed, like those
            // present at load; removals are not mirrored in the list.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (ButtonBase btn in e.NewItems)
                {
                    this.CreateButtonItem(btn);
                    btn.Visibility = Visibility.Collapsed;
                }
            }
        }

        void Core_OnServicesLoaded(object sender, EventArgs e)
        {
            // Runs once services are loaded. It gets a logger named after the window's element
            // Name rather than _name, fills the language combo, then applies the stored settings.
            // The combo must be filled before LoadSettings so the stored language can be matched.
            this._panel.core = this._core;

            ILoggerManagerService loggerService = this._core.ServiceManager.GetServiceType<ILoggerManagerService>("CapSure2.Logging");

            if (loggerService != null)
            {
                this._logger = loggerService.GetLogger(Name);
            }

            try
            {
                ComboBox cb = (ComboBox)this.Template.FindName("languageCombo", this);
                cb.Items.Clear();

                // SupportedLanguages is a two-column table: column 0 becomes InternalName, used as
                // the culture name, and column 1 becomes VisibleName, which is shown and stored in
                // settings.
                for (int i = 0; i < WindowLanguageTemplate.SupportedLanguages.GetLength(0); ++i)
                {
                    WindowLanguageTemplate style = new WindowLanguageTemplate();
                    style.InternalName = WindowLanguageTemplate.SupportedLanguages[i, 0];
                    style.VisibleName = WindowLanguageTemplate.SupportedLanguages[i, 1];

                    cb.Items.Add(style);
                }

                // This handler only sets the culture; the toolbar rebuild handler is attached
                // later by LoadSettings.
                cb.SelectionChanged += new SelectionChangedEventHandler(this.MainWindow_langComboSelectionChanged);
            }
            catch (Exception ex)
            {
                if (this._logger != null)
                    this._logger.Error(ex.ToString());
            }

            // Each step has its own try, so a failure while filling the combo still lets settings
            // load; each failure is logged only when a logger exists.
            try
            {
                ISettingsPersistence settingsService = this._core.ServiceManager.GetServiceType<ISettingsPersistence>("CapSure2.SettingsPersistence");

                if (settingsService != null)
                {
                    this.LoadSettings(settingsService);
                }
            }
            catch (Exception ex)
            {
                if (this._logger != null)
                    this._logger.Error(ex.Message + ex.StackTrace);
            }
        }

        private void MainWindow_langComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Applies the active language's culture to the localization dictionary, which drives
            // the localized texts.
            WindowLanguageTemplate lang = WindowTemplateManagerSingleton.Instance.ActiveLanguage;

            LocalizeDictionary.Instance.Culture = CultureInfo.GetCultureInfo(lang.InternalName);
        }


        #region IUserInterface Members


        public IWorkSpaceManagerControl WorkSpaceManagerControl
        {
            get { return mngCtrl; }
        }

        #endregion

        public void RightPanelOpen(bool open)
        {
            // Only opening is handled: a right panel that has slid away is brought back and its
            // slider shown, while false does nothing.
            if (open == true)
            {
                if (_rightPanel.SlideButton.IsSlided == true)
                {
                    _rightPanel.SlideButton.IsSlided = false;
                    _rightPanel.SlideButton.Visibility = Visibility.Visible;
                }
            }
        }

        public void BottomPanelOpen(bool open)
        {
            // For the bottom panel, IsSlided true is the open state, the reverse of the right
            // panel. Opening sets it and shows the slider; closing clears it and unhides a
            // collapsed slider.
            if (open == true)
            {
                if (_bottomPanel.SlideButton2.IsSlided == false)
                {
                    _bottomPanel.SlideButton2.IsSlided = true;
                    _bottomPanel.SlideButton2.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (_bottomPanel.SlideButton2.IsSlided == true)
                {
                    _bottomPanel.SlideButton2.IsSlided = false;
                }

                if (_bottomPanel.SlideButton2.Visibility == Visibility.Collapsed)
                {
                    _bottomPanel.SlideButton2.Visibility = Visibility.Visible;
                }
            }
        }

        public void ShowPanelSliders(bool show)
        {
            // Showing reveals both sliders and leaves clean mode. Hiding enters clean mode, slides
            // the right panel away and hides its slider, hides the bottom slider only when that
            // panel is open, and hides the toolbar.
            if (show == true)
            {
                _rightPanel.SlideButton.Visibility = Visibility.Visible;
                _bottomPanel.SlideButton2.Visibility = Visibility.Visible;
                _bottomPanel.SlideButton2.CleanMode = false;
            }
            else
            {
                _bottomPanel.SlideButton2.CleanMode = true;

                if (_rightPanel.SlideButton.IsSlided == false)
                {
                    _rightPanel.SlideButton.IsSlided = true;
                }
                _rightPanel.SlideButton.Visibility = Visibility.Collapsed;

                if (_bottomPanel.SlideButton2.IsSlided == true)
                {
                    _bottomPanel.SlideButton2.Visibility = Visibility.Collapsed;
                }

                this.WorkSpaceManagerControl.ToolBar.HideToolbar();
            }
        }

        public void DiscontinueButtonEnabled(bool isEnabled)
        {
        }

        public void EndSessionButtonEnabled(bool isEnabled)
        {
        }

        // Add DICOM Send Button to Workflow Management Window
        public void AddWFButton(Button item, bool add)
        {
            // Buttons listed here are shown after modules load and are never stored as saved
            // visible buttons. Adding a button twice lists it twice, and Remove drops only one
            // occurrence.
            if (add == true)
            {
                wfBtnList.Add(item);
            }
            else
            {
                wfBtnList.Remove(item);
            }
        }

        // Set the mouse cursor override,
        // falling back to the arrow cursor when none is given
        public void ChangeCursor(Cursor cursor)
        {
            // Invoke is synchronous, so a caller on another thread waits until the cursor has been
            // set on the UI thread.
            this.Dispatcher.Invoke((Action)(() =>
            {
                if (cursor != null)
                {
                    Mouse.OverrideCursor = cursor;
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }));
        }

        // get and set interject icon
        public System.Windows.Media.Imaging.BitmapSource InterjectImage
        {
            get
            {
                // Reading takes the stored image and clears it, so each image is returned once and
                // a second read gives null until a new one is set; volatile makes a set from
                // another thread visible to the next read.
                BitmapSource temp = null;

                // get image and clear
                temp = _interjectImage;
                _interjectImage = null;

                return temp;
            }
            set
            {
                // store new image
                _interjectImage = value;
            }
        }

        #region Button Click

        /// <summary>
        /// Handle the processing of an external click event for buttons on the primary CapSure toolbar.
        /// </summary>
        /// <param name="buttonName">Name Property from ButtonBase object that defines the button metadata and handler</param>
        public void ButtonClickHandler(string buttonName)
        {
            // Finds a toolbar button by its ToolTip text and presses it through UI Automation: a
            // Button is invoked, which raises its Click, and a RadioButton is toggled. Any other
            // type, or no match, does nothing.
            IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
            ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

            ButtonBase foundButton = tbr.GetButtonFromToolTip(buttonName);

            if (foundButton is Button)
            {
                ButtonAutomationPeer peer = new ButtonAutomationPeer((Button)foundButton);

                IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;

                invokeProv.Invoke();
            }
            else if (foundButton is RadioButton)
            {
                RadioButtonAutomationPeer peer = new RadioButtonAutomationPeer((RadioButton)foundButton);

                IToggleProvider toggleProv = peer;

                toggleProv.Toggle();
            }
        }

        public void ReceiveButtons()
        {
            // Queues HandleReceiveButtons at Background priority on the toolbar's dispatcher and
            // returns at once, so other threads can call it; ReleaseButtons queues the matching
            // restore.
            IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
            ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

            if (tbr != null)
            {
                tbr.Dispatcher.BeginInvoke(new ButtonsHandler(HandleReceiveButtons), DispatcherPriority.Background);
            }
        }

        public void ReleaseButtons()
        {
            IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
            ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

            if (tbr != null)
            {
                tbr.Dispatcher.BeginInvoke(new ButtonsHandler(HandleRestoreButtons), DispatcherPriority.Background);
            }
        }

        private void HandleReceiveButtons()
        {
            IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
            ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

            // Records each button's visibility before collapsing them all; HandleRestoreButtons
            // later restores that visibility together with the button functions.
            tbr.SaveButtonsVisibility();
            tbr.SetButtonsVisibility(Visibility.Collapsed);
        }

        private void HandleRestoreButtons()
        {
            IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
            ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

            tbr.RestoreButtonsFunctions();
            tbr.RestoreButtonsVisibility();
        }

        /// <summary>
        /// Ask the toolbar to display a specific button
        /// </summary>
        /// <param name="buttonName">Tooltip string uniquely identifying the button</param>
        public void VisibleButton(string buttonName)
        {
            IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
            ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

            if (tbr != null)
            {
                // The button name is passed through BeginInvoke as the handler's single argument.
                tbr.Dispatcher.BeginInvoke(new HandleButton(ButtonVisibilityHandler), DispatcherPriority.Background, buttonName);
            }
        }

        /// <summary>
        /// Delegate for handling a button press.
        /// </summary>
        /// <param name="name">Tooltip of button interacted with</param>
        private delegate void HandleButton(string name);

        /// <summary>
        /// Handle setting the visibility of a particular button
        /// </summary>
        /// <param name="name">Tooltip of button being displayed</param>
        private void ButtonVisibilityHandler(string name)
        {
            IUserInterface iface = _core.ServiceManager.GetService(_name) as IUserInterface;
            ToolBar tbr = (ToolBar)iface.WorkSpaceManagerControl.ToolBar;

            tbr.SetButtonVisibilityByToolTip(name, Visibility.Visible);
        }

        #endregion

        #region Keyboard Shortcuts
        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Ctrl+Space with no other modifier starts a snapshot on the image acquisition service
            // when the keys are released.
            if (e.Key == Key.Space &&
            Keyboard.Modifiers == ModifierKeys.Control)
            {
                IAcqusitionService cap = _core.ServiceManager.GetService("CapSure2.ImageAcqusition") as IAcqusitionService;
                cap.StartSnapshot();
            }
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // When the same chord is pressed, focus moves to the window itself, so no child
            // control keeps keyboard focus.
            if (e.Key == Key.Space &&
            Keyboard.Modifiers == ModifierKeys.Control)
            {
                Keyboard.ClearFocus();
                Keyboard.Focus(this);
            }
        }
        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            // Shuts down the application with exit code 0 after the window closes, but only when a
            // session manager service exists.
            ISessionManager sessionManager = this.Core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;

            if (sessionManager != null)
            {
                System.Windows.Application.Current.Shutdown(0);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ISessionManager sessionManager = this.Core.ServiceManager.GetService("CapSure2.SessionManager") as ISessionManager;

            // In the keyword mode, closing while the active session has files asks for
            // confirmation. Yes deletes the session and lets the window close; No cancels the
            // close. In every other case the window closes without asking.
            if (sessionManager != null && sessionManager.ActiveSession != null)
            {
                string[] args = Environment.GetCommandLineArgs();

                if (args.Length > 3 && args[1].ToLower() == "lanribex" && sessionManager.ActiveSession.GetSessionFiles().Count > 0)
                {
                    MessageBoxResult result = MessageBox.Show("You have images that have not been saved.\nClose CapSure anyway?", "Application Closing", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                    if (result == MessageBoxResult.Yes)
                    {
                        sessionManager.DeleteSession(sessionManager.ActiveSession);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        private string GetLocalizedString(string strName)
        {
            // Resolves the key from the translations dictionary through a LocExtension built for
            // it; any failure yields an empty string.
            string localizedString = "";

            try
            {
                WPFLocalizeExtension.Extensions.LocExtension loc = new WPFLocalizeExtension.Extensions.LocExtension("CapSure2:Translations:" + strName);
                loc.ResolveLocalizedValue<string>(out localizedString);
            }
            catch
            {
                localizedString = "";
            }

            return localizedString;
        }
    }
}
