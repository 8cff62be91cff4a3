using System.Windows;
using System.Windows.Controls;

namespace MercuryControl
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// This window adds no behaviour beyond its XAML layout.
        /// </summary>
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
