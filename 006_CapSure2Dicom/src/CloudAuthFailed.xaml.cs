/*
 * Defines a window that the main window owns and that opens centered on screen; its OK button
 * hides it rather than closing it.
 */
using System.Windows;
using System.Windows.Controls;
using Ge.Welvivex.CapSure;

namespace CapSure2.Dicom
{
    public partial class CloudAuthFailed : Window
    {
        public CloudAuthFailed()
        {
            InitializeComponent();

            // Set the owner/parent of this window to be the mainwindow.
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void btnAuthFailedOK_Click(object sender, RoutedEventArgs e)
        {
            // Hide keeps the WPF window object alive so Show can reopen it, which a closed window
            // cannot.
            this.Hide();
        }
    }
}
