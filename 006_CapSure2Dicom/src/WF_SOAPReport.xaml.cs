/*
 * Code-behind for a SOAP report panel. The Assessment and Plan boxes start collapsed and are shown
 * or hidden together by clicking a [+]/[-] label, which turns red while the mouse is over it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CapSure2.Dicom
{
    public partial class WF_SOAPReport : UserControl
    {
        public WF_SOAPReport()
        {
            InitializeComponent();
            txtSoapSubjective.IsEnabled = true;
            txtSoapAssessment.Visibility = Visibility.Collapsed;
            txtSoapPlan.Visibility = Visibility.Collapsed;
        }


        private void lblExpander_MouseEnter(object sender, MouseEventArgs e)
        {
            lblExpander.Foreground = Brushes.Red;
        }

        private void lblExpander_MouseLeave(object sender, MouseEventArgs e)
        {
            lblExpander.Foreground = Brushes.Black;
        }

        private void lblExpander_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The label's text is the toggle state. Any content other than "[+]" counts as
            // expanded, so the first click opens the section only if the label starts as "[+]".
            if ((string)lblExpander.Content == "[+]") 
            {
                lblExpander.Content = "[-]";
                txtSoapAssessment.Visibility = Visibility.Visible;
                txtSoapPlan.Visibility = Visibility.Visible;

            }
            else
            {
                lblExpander.Content = "[+]";
                txtSoapAssessment.Visibility = Visibility.Collapsed;
                txtSoapPlan.Visibility = Visibility.Collapsed;

            }


        }
    }
}
