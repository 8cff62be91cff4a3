/*
 * Button subclass whose look comes from its XAML markup, loaded when it is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace CapSure2.GUIItemDecorator
{
    public partial class CloseButton : Button
    {
        public CloseButton()
        {
            InitializeComponent();
        }
    }
}
