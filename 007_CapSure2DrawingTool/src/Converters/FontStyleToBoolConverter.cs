using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CapSure2.DrawingTool.Converters
{
    /// <summary>
    /// Label FontStyle to the italic toggle (Italic = checked), and back. The inverse of 023's
    /// BoolToFontStyleConverter.
    /// </summary>
    public class FontStyleToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is FontStyle && (FontStyle)value == FontStyles.Italic;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool && (bool)value) ? FontStyles.Italic : FontStyles.Normal;
        }
    }
}
