using System;
using System.Globalization;
using System.Windows.Data;

namespace CapSure2.Ruler.Converters
{
    /// <summary>
    /// Multiplies the bound double by the double given as ConverterParameter (-1 turns a translate
    /// offset into a padding; an origin percentage turns a distance into an origin).
    /// </summary>
    public class DoubleToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value * (double)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
