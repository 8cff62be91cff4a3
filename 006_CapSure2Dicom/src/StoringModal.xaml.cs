/*
 * Always-on-top window that hides itself as soon as it is built, so callers must show it when
 * needed.
 */
using System.Windows;
using System.Windows.Controls;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for StoringModal.xaml
    /// </summary>
    public partial class StoringModal : Window
    {
        public StoringModal()
        {
            InitializeComponent();
            this.Topmost = true;
            Hide();
        }
    }
}
