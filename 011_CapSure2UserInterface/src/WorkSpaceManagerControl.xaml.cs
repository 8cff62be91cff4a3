/*
 * Exposes the named parts of this control's XAML (toolbar, grids, canvas, notification panel) and
 * the workspace manager held in its resources through IWorkSpaceManagerControl. It also turns
 * pointer actions on the take-picture image into acquisition and toolbar actions. A mouse-up asks
 * the acquisition service, found through the core's service manager, to capture. Hovering the
 * image clicks the toolbar's show-top-bar button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CapSure2.Core;
using CapSure2.Core.UserInterface;


namespace CapSure2.UserInterface
{
    /// <summary>
    /// Interaction logic for WorkSpaceManagerControl.xaml
    /// </summary>
    public partial class WorkSpaceManagerControl : UserControl, IWorkSpaceManagerControl
    {
        #region Properties

        /// <summary>
        /// Explicit implementation, so the manager is reachable only through the interface. It is
        /// whatever object the XAML stores under the "wsManager" resource key; the as-cast gives
        /// null if that object is not an IWorkSpaceManager.
        /// </summary>
        IWorkSpaceManager IWorkSpaceManagerControl.WorkSpaceManager
        {
            get
            {
                return this.Resources["wsManager"] as IWorkSpaceManager;
            }
        }

        public CapSure2.Core.UserInterface.ToolBar.IToolBar ToolBar
        {
            get
            {
                return this.toolBar as CapSure2.Core.UserInterface.ToolBar.IToolBar;
            }
        }

        public Canvas SecondarySourceCanvas
        {
            get
            {
                return this.secondarySourceCanvas;
            }
        }

        public StackPanel NotificationStackPanel
        {
            get
            {
                return this.notificationStackPanel;
            }
        }

        public Grid PatientInfoGrid2
        {
            get
            {
                return this.patientInfoGrid2;
            }
        }

        public Grid CameraGrid
        {
            get
            {
                return this.cameraGrid;
            }
        }

        public Grid CommunicationInfoGrid
        {
            get
            {
                return this.communicationInfoGrid;
            }
        }

        public Grid AetNotificationGrid
        {
            get
            {
                return this.aetNotificationGrid;
            }
        }

        /// <summary>
        /// Starts true and is changed only through the CanTakeImages setter.
        /// </summary>
        bool _canTakeImages = true;
        public bool CanTakeImages
        {
            get { return _canTakeImages; }
            set { _canTakeImages = value; }
        }

        #endregion

        /// <summary>
        /// Must be assigned by the host before the take-picture image is released, because the
        /// mouse-up handler reaches the service manager through it.
        /// </summary>
        public CapSure2.Core.ICore core;

        public WorkSpaceManagerControl()
        {
            InitializeComponent();
        }

        #region Methods
        private void imgTakePicture_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The service is looked up by its registered name string. The as-cast yields null if
            // the name is not registered with an object implementing IAcqusitionService. The
            // capture handler is then invoked directly with the original sender and null event
            // args.
            CapSure2.Core.Acqusition.IAcqusitionService srv = core.ServiceManager.GetService("CapSure2.ImageAcqusition") as CapSure2.Core.Acqusition.IAcqusitionService;
            srv._captureFullBtn_Click(sender, null);
        }

        #endregion

        private void imgTakePicture_MouseEnter(object sender, MouseEventArgs e)
        {
            // Raising Button.ClickEvent on the toolbar button runs that button's own click
            // handling, so the top bar appears as soon as the pointer enters the image.
            toolBar.btnShowTopBar.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }
}
