/*
 * Converts a checked state, such as the italic button's, to FontStyles.Italic for true or Normal
 * for false, and converts back. Null or any other type throws in both directions.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System;

namespace CapSure2.Annotation.Converters
{
    public class BoolToFontStyleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is bool)
            {
                return (bool)value == true ? FontStyles.Italic : FontStyles.Normal;
            }

            throw new Exception("Invalid Button Check Value");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is FontStyle)
            {
                // Only Italic maps back to true, so Oblique converts back to false.
                return ((FontStyle)value) == FontStyles.Italic ? true : false;
            }

            throw new Exception("Invalid FontStyle Value");
        }

        #endregion
    }
}
