/*
 * Alert window that shows one text message, set by the alert controller through SetAlertMessages.
 * While it has an owner, it recentres over that owner on every layout pass. It can be dragged by a
 * rectangle or closed by its button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;

namespace VeldeVan
{
    /// <summary>
    /// Interaction logic for AlertWindow.xaml
    /// </summary>
    public partial class AlertWindow : Window
    {
        MainWindow _mainWindow;
        
        public AlertWindow(MainWindow mainWindow)
        {
            InitializeComponent();

            lblAlertMsg1.Text = "";

            _mainWindow = mainWindow;
        }

        public void SetAlertMessages(string msg)
        {
            lblAlertMsg1.Text = msg;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_LayoutUpdated(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                // Centres on the owner. With owner Left 100 and Width 800 and this Width 400, Left
                // becomes 100 + (400 - 200) = 300; Top is worked out the same way.
                Left = this.Owner.Left + (this.Owner.Width / 2 - this.Width / 2);
                Top = this.Owner.Top + (this.Owner.Height / 2 - this.Height / 2);
            }
        }

        private void rectMouse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) { DragMove(); }
        }
    }
}
