/*
 * Defines a login window whose buttons each write the WSRInterface singleton's credentials and
 * then run a DicomPanelViewModel command. Because each command runs after the assignments, it sees
 * the values just set. Cancel runs its command without touching the credentials.
 */
using System.Windows;
using System.Windows.Controls;
using Ge.Welvivex.CapSure;
using Dicom.Log;

namespace CapSure2.Dicom
{
    public partial class CloudLoginForm : Window
    {
        public CloudLoginForm()
        {
            InitializeComponent();

            txtUserName.Text = string.Empty;
            txtPassword.Password = string.Empty;
            // Puts keyboard input in the user name box so typing starts there.
            txtUserName.Focus();

            // Set the owner/parent of this window to be the mainwindow.
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            WSRInterface.Instance.WS_Username = txtUserName.Text;
            // WS_Password gets the HashPassword256 result, not the typed text.
            WSRInterface.Instance.WS_Password = Utility.HashPassword256(txtPassword.Password);

            DicomPanelViewModel.Instance.WebServiceLoginCmd.Execute(null);
        }

        private void btnEmergency_Click(object sender, RoutedEventArgs e)
        {
            // The emergency path uses a fixed user name and an empty password.
            WSRInterface.Instance.WS_Username = "Anonymous User";
            WSRInterface.Instance.WS_Password = string.Empty;

            DicomPanelViewModel.Instance.AnonymousLoginCmd.Execute(null);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DicomPanelViewModel.Instance.WebServiceLoginCancelCmd.Execute(null);
        }
    }
}
