using System;
using System.Globalization;
using System.Windows.Data;

namespace CapSure2.AssociatedAudio.Converters
{
    /// <summary>
    /// Elapsed recording/playing time (TimeSpan) as seconds for the recorder's slider.
    /// </summary>
    public class TimeSpanToSecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((TimeSpan)value).TotalSeconds;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
