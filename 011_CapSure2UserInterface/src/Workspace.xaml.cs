/*
 * Provides a layered video workspace: a primary video layer, plus annotation and drawing layers
 * held in viewboxes, with methods that flatten the work area and annotations into bitmaps. The
 * static constructor builds shared instances: a default workspace showing a no-signal image, a
 * startup workspace showing a splash image at 720x405, and a blank viewer instance. The Source
 * setter and the zoom and reset methods keep the annotation viewbox's size caps equal to the
 * primary viewbox's, so overlays scale with the video. State changes raise StateChanged only when
 * the value actually differs. A per-type dictionary lets other code attach extra interfaces and
 * query them later.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CapSure2.Core;
using CapSure2.Core.PictureInPicture;
using CapSure2.Core.UserInterface.Panel;
using CapSure2.Core.UserInterface.WorkSpace;
using CapSure2.Core.VideoService.Interfaces;

namespace CapSure2.UserInterface
{
    /// <summary>
    /// Interaction logic for WorkSpace.xaml
    /// </summary>
    public partial class WorkSpace : UserControl, IWorkSpace, IQueryableObject
    {
        #region Public Vars

        /// <summary>
        /// IsEmpty compares against this exact instance, and the manager falls back to it when no
        /// other workspace is left.
        /// </summary>
        public static readonly IWorkSpace DefaultWorkSpace;

        public static readonly IWorkSpace StartupWorkSpace;

        /// <summary>
        /// Created blank in the static constructor; unlike the other two shared instances it is not
        /// readonly and can be reassigned.
        /// </summary>
        public static IWorkSpace CVL_Viewer;

        #endregion

        #region Private Vars

        /// <summary>
        /// Loaded from the registry value VideoMaxWidth in the constructor; it stays 0 if the key
        /// cannot be opened or the value is missing or not an int.
        /// </summary>
        private int _videoMaxWidth;

        private WorkSpaceState _state;

        /// <summary>
        /// Backing delegate for StateChanged; the event's add and remove accessors combine handlers
        /// into it by hand.
        /// </summary>
        private WorkSpaceStateChanged _stateChanged;
        private IVideoSource _source;
        #endregion

        #region Constructors

        #region Statics

        /// <summary>
        /// Runs once, before the first use of the type. Each shared instance it creates goes
        /// through the instance constructor, so each one also performs the registry read.
        /// </summary>
        static WorkSpace()
        {
            DefaultWorkSpace = new WorkSpace();
            StartupWorkSpace = new WorkSpace();


            CVL_Viewer = new WorkSpace();

            Image defaultImage = new Image();
            Image StartupImage = new Image();

            // UriSource must be set between BeginInit and EndInit. The pack URI names an image
            // resource compiled into another assembly.
            BitmapImage noSignalBi = new BitmapImage();
            noSignalBi.BeginInit();
            noSignalBi.UriSource =
                new System.Uri("pack://application:,,,/CapSure2.VideoSources;component/Resources/Images/NoSignal.png");
            noSignalBi.EndInit();

            defaultImage.Source = noSignalBi;

            BitmapImage regularClearanceBi = new BitmapImage();
            regularClearanceBi.BeginInit();

            // Chooses one of four splash images. A processor type of exactly "x86" uses the names
            // without ".64", and any other string uses the ".64" names. The Utilities check then
            // picks the ".Vista" variant. For example, "x86" with the check true loads
            // CapSure2SplashScreen.Vista.png.
            if (Utilities.Instance.ProcessorType == "x86")
            {
                if (Utilities.Instance.IsCapSure2Vista())
                    regularClearanceBi.UriSource =
                        new System.Uri("pack://application:,,,/Resources/CapSure2SplashScreen.Vista.png");
                else
                    regularClearanceBi.UriSource =
                        new System.Uri("pack://application:,,,/Resources/CapSure2SplashScreen.png");
            }
            else
            {
                if (Utilities.Instance.IsCapSure2Vista())
                    regularClearanceBi.UriSource =
                        new System.Uri("pack://application:,,,/Resources/CapSure2SplashScreen.Vista.64.png");
                else
                    regularClearanceBi.UriSource =
                        new System.Uri("pack://application:,,,/Resources/CapSure2SplashScreen.64.png");
            }

            regularClearanceBi.EndInit();

            StartupImage.Source = regularClearanceBi;

            // Images are placed as the content of the primary video layer, so
            // FindWorkSpaceByContent-style lookups compare against these Image objects.
            DefaultWorkSpace.PrimaryVideoLayer.Content = defaultImage;
            StartupWorkSpace.PrimaryVideoLayer.Content = StartupImage;

            // Fixes the startup grid at 720x405, a 16:9 area, instead of letting it follow its
            // content.
            StartupWorkSpace.BaseGrid.Height = 405;
            StartupWorkSpace.BaseGrid.Width = 720;
        }

        #endregion

        #region Headers

        private readonly HeaderName _headerName = new HeaderName();

        #endregion

        #region Interfaces

        private readonly Dictionary<System.Type, object> objects = new Dictionary<System.Type, object>();

        #endregion

        /// <summary>
        /// Creates a new CapSure 2 Workspace.
        /// </summary>
        public WorkSpace()
        {
            InitializeComponent();

            // Keeps the base work area grid and the primary viewbox sized to the primary
            // placeholder whenever the placeholder is resized.
            this.primarySourcePlaceHolder.SizeChanged += new System.Windows.SizeChangedEventHandler(primarySourcePlaceHolder_SizeChanged);

            QuickRegistry qr = new QuickRegistry();
            // CreateKey returning true lets the value be read. The int cast throws if the value is
            // absent or of another type, and that exception is swallowed so construction always
            // completes.
            if (qr.CreateKey("HKEY_CURRENT_USER", @"Software\LANLEDEX GROUP,LLC\AV"))
            {
                try { this._videoMaxWidth = (int)qr.GetValue("VideoMaxWidth"); }
                catch (Exception) { }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the placeholder's actual size to the base grid's explicit Width and Height and to
        /// the primary viewbox's caps. WorkSpaceWidth and WorkSpaceHeight report these values, and
        /// ResizePrimaryViewboxForZoom compares against the MaxWidth written here.
        /// </summary>
        private void primarySourcePlaceHolder_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            this.baseWorkAreaGrid.Width = this.PrimaryVideoLayer.ActualWidth;
            this.baseWorkAreaGrid.Height = this.PrimaryVideoLayer.ActualHeight;

            this.primarySourceViewbox.MaxWidth = this.PrimaryVideoLayer.ActualWidth;
            this.primarySourceViewbox.MaxHeight = this.PrimaryVideoLayer.ActualHeight;
        }

        #region Properties

        public ContentPresenter PrimaryVideoLayer
        {
            get
            {
                return primarySourcePlaceHolder;
            }
        }

        public ContentPresenter AnnotationLayer
        {
            get
            {
                return annotationsPlaceHolder;
            }
        }

        public ContentPresenter DrawingLayer
        {
            get
            {
                return drawingPlaceHolder;
            }
        }

        public Viewbox CanvasViewbox
        {
            get
            {
                return canvasViewbox;
            }
        }

        public UIElement BaseWorkArea
        {
            get
            {
                return baseWorkAreaGrid;
            }
        }

        public Grid PatientInfoGrid
        {
            get
            {
                return patientInfoGrid;
            }
        }

        public Grid BaseGrid
        {
            get
            {
                return baseGrid;
            }
        }

        /// <summary>
        /// The bitmap is sized to the primary layer's actual size rounded to whole pixels at 96
        /// dpi; for example, 1279.6 x 720.4 becomes 1280 x 720. The base grid is drawn first and
        /// the annotation layer second, so annotations appear on top. Each is drawn from the origin
        /// at its own render size, and anything beyond the bitmap is clipped.
        /// </summary>
        public BitmapSource RenderMainWorkArea()
        {
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)System.Math.Round(this.PrimaryVideoLayer.ActualWidth),
                (int)System.Math.Round(this.PrimaryVideoLayer.ActualHeight), 96, 96, PixelFormats.Pbgra32);
            VisualBrush vb = new VisualBrush(this.baseWorkAreaGrid);
            VisualBrush vb2 = new VisualBrush(this.annotationsPlaceHolder);

            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            dc.DrawRectangle(vb, null, new System.Windows.Rect(new System.Windows.Point(0, 0), new System.Windows.Point(this.baseWorkAreaGrid.RenderSize.Width, this.baseWorkAreaGrid.RenderSize.Height)));
            dc.DrawRectangle(vb2, null, new System.Windows.Rect(new System.Windows.Point(0, 0), new System.Windows.Point(this.annotationsPlaceHolder.RenderSize.Width, this.annotationsPlaceHolder.RenderSize.Height)));
            dc.Close();

            bmp.Render(dv);

            return bmp;
        }

        /// <summary>
        /// Works in two passes. It first renders the canvas viewbox into a Pbgra32 bitmap of the
        /// viewbox's rounded render size. It then draws that bitmap and the annotation layer,
        /// stretched to the same rectangle, into a second bitmap with the default pixel format,
        /// which is returned.
        /// </summary>
        public BitmapSource RenderMainWorkAreaCropped()
        {
            double cleanWidth = this.canvasViewbox.RenderSize.Width;
            double cleanHeight = this.canvasViewbox.RenderSize.Height;

            RenderTargetBitmap bmp = new RenderTargetBitmap((int)Math.Round(cleanWidth), (int)Math.Round(cleanHeight), 96, 96, PixelFormats.Pbgra32);

            DrawingVisual cleanDv = new DrawingVisual();
            DrawingContext cleanDc = cleanDv.RenderOpen();
            VisualBrush cleanWs = new VisualBrush(this.canvasViewbox);
            cleanDc.DrawRectangle(cleanWs, null, new System.Windows.Rect(new System.Windows.Point(0, 0), new System.Windows.Point(cleanWidth, cleanHeight)));
            cleanDc.Close();

            bmp.Render(cleanDv);

            System.Windows.Rect mainRect = new System.Windows.Rect(0, 0,
                this.canvasViewbox.RenderSize.Width, this.canvasViewbox.RenderSize.Height);

            DrawingVisual mainDv = new DrawingVisual();
            DrawingContext mainDc = mainDv.RenderOpen();
            mainDc.DrawImage(bmp, mainRect);
            VisualBrush vb = new VisualBrush(this.annotationsPlaceHolder);
            mainDc.DrawRectangle(vb, null, mainRect);
            mainDc.Close();

            RenderTargetBitmap returnBmp = new RenderTargetBitmap((int)Math.Round(mainRect.Width), (int)Math.Round(mainRect.Height), 96, 96, PixelFormats.Default);
            returnBmp.Render(mainDv);

            return returnBmp;
        }

        #region IWorkSpace Members

        public WorkSpaceState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Assigning the current state again changes nothing and raises no event, so
                // handlers see each transition once.
                if (value != _state)
                {
                    _state = value;

                    if (_stateChanged != null)
                        _stateChanged(this, _state);

                }
            }
        }

        public event WorkSpaceStateChanged StateChanged
        {
            // Handlers are kept in the private delegate, so the State setter can invoke all of
            // them in one call.
            add { _stateChanged = (WorkSpaceStateChanged)WorkSpaceStateChanged.Combine(_stateChanged, value); }
            remove { _stateChanged = (WorkSpaceStateChanged)WorkSpaceStateChanged.Remove(_stateChanged, value); }
        }

        public IPictureInPictureContent PipContent { get; set; }

        /// <summary>
        /// True only for the shared DefaultWorkSpace instance, by reference; a new blank workspace
        /// is not considered empty.
        /// </summary>
        public bool IsEmpty()
        {
            return (DefaultWorkSpace == this);
        }

        public System.Windows.UIElement WorkSpaceContent
        {
            get { return this; }
        }

        /// <summary>
        /// Returns the explicit Width that the size-changed handler assigns, not ActualWidth.
        /// </summary>
        public double WorkSpaceWidth
        {
            get { return this.baseWorkAreaGrid.Width; }
        }

        public double WorkSpaceHeight
        {
            get { return this.baseWorkAreaGrid.Height; }
        }

        /// <summary>
        /// The value must not be null, because its Dimensions are read at once. The primary viewbox
        /// is capped at the source's native size, and the annotation viewbox receives the same caps
        /// so overlays line up with the video.
        /// </summary>
        public IVideoSource Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                this.primarySourceViewbox.MaxHeight = _source.Dimensions.Height;
                this.primarySourceViewbox.MaxWidth = _source.Dimensions.Width;

                this.annotationsViewbox.MaxHeight = this.primarySourceViewbox.MaxHeight;
                this.annotationsViewbox.MaxWidth = this.primarySourceViewbox.MaxWidth;
            }
        }

        /// <summary>
        /// Acts only while the primary viewbox's MaxWidth still equals the source width. For
        /// example, with a 720-wide source and MaxWidth 720, the caps become 1920x1080; a second
        /// call then changes nothing. A size change that rewrites MaxWidth also makes the check
        /// fail.
        /// </summary>
        public void ResizePrimaryViewboxForZoom()
        {
            if (_source.Dimensions.Width == primarySourceViewbox.MaxWidth)
            {
                this.primarySourceViewbox.MaxHeight = 1080;
                this.primarySourceViewbox.MaxWidth = 1920;

                this.annotationsViewbox.MaxHeight = this.primarySourceViewbox.MaxHeight;
                this.annotationsViewbox.MaxWidth = this.primarySourceViewbox.MaxWidth;
            }
        }

        /// <summary>
        /// Restores the caps set by the Source setter, undoing ResizePrimaryViewboxForZoom; Source
        /// must already be set.
        /// </summary>
        public void ResetPrimaryViewbox()
        {
            {
                this.primarySourceViewbox.MaxHeight = _source.Dimensions.Height;
                this.primarySourceViewbox.MaxWidth = _source.Dimensions.Width;

                this.annotationsViewbox.MaxHeight = this.primarySourceViewbox.MaxHeight;
                this.annotationsViewbox.MaxWidth = this.primarySourceViewbox.MaxWidth;
            }
        }

        #endregion

        /// <summary>
        /// Subscriptions are attached straight to the grid's SizeChanged, so handlers receive the
        /// grid as sender.
        /// </summary>
        public event System.Windows.SizeChangedEventHandler BaseWorkAreaGridSizeChanged
        {
            add { this.baseWorkAreaGrid.SizeChanged += value; }
            remove { this.baseWorkAreaGrid.SizeChanged -= value; }
        }
        #region IQueryableObject Members

        /// <summary>
        /// Lookup uses the exact type argument as the key. An object registered as a derived type
        /// is not found when queried as its base, and an unregistered type yields null.
        /// </summary>
        public T QueryInterface<T>() where T : class
        {
            if (objects.ContainsKey(typeof(T)))
                return (objects[typeof(T)] as T);
            return default(T);
        }

        /// <summary>
        /// The first registration for a type wins. A repeat returns -1 and leaves the stored object
        /// and the event untouched. A new registration returns 0 and raises InterfaceRegistered
        /// with the type.
        /// </summary>
        public int RegisterInterface<T>(T val) where T : class
        {
            if (objects.ContainsKey(typeof(T)))
                return -1;
            objects.Add(typeof(T), val);

            if (_interfaceRegistered != null)
                _interfaceRegistered(this, typeof(T));

            return 0;
        }

        private InterfaceRegisteredDelegate _interfaceRegistered;
        public event InterfaceRegisteredDelegate InterfaceRegistered
        {
            add { _interfaceRegistered = (InterfaceRegisteredDelegate)InterfaceRegisteredDelegate.Combine(_interfaceRegistered, value); }
            remove { _interfaceRegistered = (InterfaceRegisteredDelegate)InterfaceRegisteredDelegate.Remove(_interfaceRegistered, value); }
        }

        #endregion
        #endregion

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            Point thePos = e.GetPosition(sender as UIElement);



        }

        #endregion
    }


}
