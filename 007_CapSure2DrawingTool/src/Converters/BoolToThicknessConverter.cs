using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CapSure2.DrawingTool.Converters
{
    /// <summary>
    /// IsActive of a dynamic text object to its TextBox border: a border only while it is active.
    /// </summary>
    public class BoolToThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool && (bool)value) ? new Thickness(1) : new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
