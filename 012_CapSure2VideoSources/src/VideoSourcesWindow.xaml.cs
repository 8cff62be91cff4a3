using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;

using CapSure2.Core;
using DirectShowLib;

namespace CapSure2.VideoSources
{
    public partial class VideoSourcesWindow : Window
    {
        public bool UseHighPerformanceMessage { get; set; }
        private QuickRegistry _registry = new QuickRegistry();

        public VideoSourcesWindow()
        {
            InitializeComponent();          
        }
        
        private void btnHide_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the same window can be shown again.
            Hide();               
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Measured relative to this window, so a click outside reads as negative or beyond its
            // size.
            Point mousePosition = e.GetPosition(this);

            //Use bounds rather than ActualWidth and ActualHeight so this works when this window is used as a context menu
            if (mousePosition.X < 0 || mousePosition.X > this.Width || mousePosition.Y < 0 || mousePosition.Y > this.Height)
            {
                //Hide the window programatically by "click"ing the hide button, this will ensure that all travel events
                //are processed (e.g., ui controls hanging on to mouse capture)
                btnHide.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
            }                           
        }


        private void Window_Activated(object sender, EventArgs e)
        {            
            // Capturing the mouse makes outside clicks still reach Window_MouseDown, so an outside
            // click can hide the panel; SubTree lets child controls keep their own input.
            Mouse.Capture(this, CaptureMode.SubTree);
        }

        public UIElement Control
        {
            get
            {
                return this;
            }
        }

    }
}
