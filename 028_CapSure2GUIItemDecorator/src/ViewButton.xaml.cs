/*
 * Button subclass that gets its appearance from XAML markup loaded in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace CapSure2.GUIItemDecorator
{
    public partial class ViewButton : Button
    {
        public ViewButton()
        {
            InitializeComponent();
        }
    }
}
