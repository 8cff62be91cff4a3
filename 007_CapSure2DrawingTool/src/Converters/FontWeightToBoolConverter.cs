using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CapSure2.DrawingTool.Converters
{
    /// <summary>
    /// Label FontWeight to the bold toggle (Bold = checked), and back. The inverse of 023's
    /// BoolToFontWeightConverter.
    /// </summary>
    public class FontWeightToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is FontWeight && (FontWeight)value == FontWeights.Bold;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool && (bool)value) ? FontWeights.Bold : FontWeights.Normal;
        }
    }
}
