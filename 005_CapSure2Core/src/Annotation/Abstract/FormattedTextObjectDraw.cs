/*
 * Adds five font settings, stored as WPF dependency properties, to the point-based shape from
 * ObjectDraw. Each has a default (Arial, normal style, size 8.0, normal weight, white brush), and
 * all five share one change callback. The CLR properties only wrap GetValue and SetValue, so a
 * value set by a style or binding is read back through them too. The class is abstract and its
 * constructor protected, so only subclasses create instances.
 */
using System.Windows;
using System.Windows.Media;

namespace CapSure2.Core.Annotation.Abstract
{
    public abstract class FormattedTextObjectDraw : ObjectDraw, IFormattedText
    {
        public static readonly DependencyProperty FontFamilyProperty =
            DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(FormattedTextObjectDraw), new UIPropertyMetadata(new FontFamily("Arial"), new PropertyChangedCallback(Propert_PropertyChanged)));

        public static readonly DependencyProperty FontStyleProperty =
            DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(FormattedTextObjectDraw), new UIPropertyMetadata(FontStyles.Normal, new PropertyChangedCallback(Propert_PropertyChanged)));

        /// <summary>
        /// The default size is 8.0, and any double is accepted because the registration has no
        /// validation callback.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(FormattedTextObjectDraw), new UIPropertyMetadata(8.0, new PropertyChangedCallback(Propert_PropertyChanged)));

        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(FormattedTextObjectDraw), new UIPropertyMetadata(FontWeights.Normal, new PropertyChangedCallback(Propert_PropertyChanged)));

        /// <summary>
        /// This is registered under the name FontColor but exposed through the FontBrush wrapper.
        /// Style setters and SetValue calls must therefore name FontColor or use FontColorProperty,
        /// while code reads and writes FontBrush.
        /// </summary>
        public static readonly DependencyProperty FontColorProperty =
            DependencyProperty.Register("FontColor", typeof(Brush), typeof(FormattedTextObjectDraw), new UIPropertyMetadata(System.Windows.Media.Brushes.White, new PropertyChangedCallback(Propert_PropertyChanged)));

        /// <summary>
        /// Shared callback for all five font properties. The change has already reached
        /// OnPropertyChanged, whose base calls this callback, so it is not passed on again.
        /// </summary>
        public static void Propert_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        public Brush FontBrush
        {
            get { return (Brush)GetValue(FontColorProperty); }
            set { SetValue(FontColorProperty, value); }
        }

        protected FormattedTextObjectDraw() { }
    }
}
