/*
 * A WPF user control that adds one boolean dependency property, ShowCursorGuide, which defaults to
 * false so it can be set from XAML, styles or bindings. A static change handler reacts only when
 * Width or Height changes on a DTControl instance.
 */
using System.Windows;
using System.Windows.Controls;

namespace CapSure2.DrawingTool.UI
{
    public class DTControl : UserControl
    {
        public static readonly DependencyProperty ShowCursorGuideProperty =
            DependencyProperty.Register("ShowCursorGuide",
            typeof(bool),
            typeof(DTControl),
            new UIPropertyMetadata(false));


        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A cleared or unset value arrives as null, and the handler stops there.
            if (e.NewValue == null)
                return;

            // Properties are matched by name, so any property called Width or Height passes this
            // test.
            if (e.Property.Name == FrameworkElement.WidthProperty.Name || e.Property.Name == FrameworkElement.HeightProperty.Name)
                if (d is DTControl)
                {
                    DTControl dt = d as DTControl;
                    Size s = new Size(dt.Width, dt.Height);
                }
        }

        public bool ShowCursorGuide
        {
            get { return (bool)GetValue(ShowCursorGuideProperty); }
            set { SetValue(ShowCursorGuideProperty, value); }
        }
    }
}
