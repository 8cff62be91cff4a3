/*
 * A WPF user control whose content is defined wholly in its XAML markup.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace CapSure2.VideoSources
{
    /// <summary>
    /// Interaction logic for PropertyPageHolder.xaml
    /// </summary>
    public partial class PropertyPageHolder : UserControl
    {
        public PropertyPageHolder()
        {
            // Loads the XAML layout; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
