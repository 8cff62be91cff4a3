/*
 * Code-behind for a user control that loads its markup and hands itself to hosts through
 * IWpfControl.Control, so they can place it in a content area.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using CapSure2.Core.UserInterface;

namespace CapSure2.SessionManager
{
    public partial class CurrentSessionPanel : System.Windows.Controls.UserControl, IWpfControl
    {
        public CurrentSessionPanel()
        {
            InitializeComponent();
        }

        public System.Windows.UIElement Control
        {
            get { return this; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
