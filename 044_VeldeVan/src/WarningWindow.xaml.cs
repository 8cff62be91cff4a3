/*
 * Warning window with one text message, set through SetAlertMessages. It can be dragged, closed
 * from its image, or used to bring the main application above all windows. On load it moves to the
 * bottom-right corner of the desktop work area. If it has an owner, each layout pass centres it
 * over that owner instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;

using ZalsaNex;
using EvmeVik;


namespace VeldeVan
{
    /// <summary>
    /// Interaction logic for WarningWindow.xaml
    /// </summary>
    public partial class WarningWindow : Window
    {
        MainWindow _mainWindow;
        
        public WarningWindow(MainWindow mainWindow)
        {
            InitializeComponent();

            lblAlertMsg1.Text = "";

            _mainWindow = mainWindow;
        }

        public void SetAlertMessages(string msg)
        {
            lblAlertMsg1.Text = msg;
        }

        private void Window_LayoutUpdated(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                Left = this.Owner.Left + (this.Owner.Width / 2 - this.Width / 2);
                Top = this.Owner.Top + (this.Owner.Height / 2 - this.Height / 2);
            }
        }

        private void rectMouse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) { DragMove(); }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var desktopWorkingArea = System.Windows.SystemParameters.WorkArea;
            // The work area excludes the taskbar. A work area right edge of 1920 and a width of
            // 400 give Left 1518, leaving a 2-unit gap from the edge.
            this.Left = desktopWorkingArea.Right - this.Width - 2;
            this.Top = desktopWorkingArea.Bottom - this.Height - 2;
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void btnOpenAppManager_Click(object sender, RoutedEventArgs e)
        {
            if (_mainWindow != null)
                _mainWindow.SetApplicationVisibility(ApplicationVisibilityState.AboveAllWindows);
        }
    }
}
