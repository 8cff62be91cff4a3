/*
 * Named colour set for the window skin, held as bindable WPF dependency properties so templates
 * can bind to its background and title bar brush.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace CapSure2.Core.UserInterface.Skin
{
    /// <summary>
    /// Color Template for the UserInterface
    /// </summary>
    public class WindowColorTemplate:DependencyObject
    {
        public WindowColorTemplate()
        {
        }

        /// <summary>
        /// The default name is an empty string, not null, so bindings see text even before a name
        /// is assigned.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof (string), typeof (WindowColorTemplate), new UIPropertyMetadata(""));

        [Bindable(true)]
        public string Name
        {
            // The wrappers only forward to GetValue and SetValue; WPF bindings and XAML set the
            // value directly, so any logic added here would be skipped.
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Unset brushes fall back to the shared Brushes.Transparent instance, so an unstyled
        /// template paints nothing rather than holding null.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof (Brush), typeof (WindowColorTemplate), new UIPropertyMetadata(Brushes.Transparent));
      
        [Bindable(true)]
        public Brush Background
        {
            get { return (Brush) GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public static readonly DependencyProperty WindowBarBrushProperty =
            DependencyProperty.Register("WindowBarBrush", typeof(Brush), typeof(WindowColorTemplate), new UIPropertyMetadata(Brushes.Transparent));
        
        [Bindable(true)]
        public Brush WindowBarBrush
        {
            get { return (Brush)GetValue(WindowBarBrushProperty); }
            set { SetValue(WindowBarBrushProperty, value); }
        }
   }
}
