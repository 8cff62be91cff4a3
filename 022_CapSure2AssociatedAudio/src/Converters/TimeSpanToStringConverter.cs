using System;
using System.Globalization;
using System.Windows.Data;

namespace CapSure2.AssociatedAudio.Converters
{
    /// <summary>
    /// Elapsed recording/playing time (TimeSpan) shown in the recorder's label as hh:mm:ss.
    /// </summary>
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((TimeSpan)value).ToString(@"hh\:mm\:ss");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
