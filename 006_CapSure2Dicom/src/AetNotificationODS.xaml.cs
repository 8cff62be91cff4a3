using System.Windows.Controls;
using Dicom.Data;

namespace CapSure2.Dicom
{
    /// <summary>
    /// Interaction logic for AetNotificationODS.xaml
    /// </summary>
    public partial class AetNotificationODS : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup and must run before any named element is used.
        /// </summary>
        public AetNotificationODS()
        {
            InitializeComponent();
        }

    }
}
