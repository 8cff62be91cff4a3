using System;
using System.Globalization;
using System.Windows.Data;

namespace CapSure2.Ruler.Converters
{
    /// <summary>
    /// values = [padding already multiplied by -1, zoom], parameter = tick position: gives the
    /// on-screen offset of that tick, its position scaled by the zoom and shifted by the padding.
    /// </summary>
    public class PanZoomToPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)parameter * (double)values[1] + (double)values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
