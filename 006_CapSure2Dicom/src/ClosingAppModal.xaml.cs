/*
 * Builds a borderless window that opens centred on the screen, applying both settings after the
 * markup loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for ClosingAppModal.xaml
    /// </summary>
    public partial class ClosingAppModal : Window
    {
        public ClosingAppModal()
        {
            InitializeComponent();
            WindowStyle = WindowStyle.None;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
        }
    }
}
