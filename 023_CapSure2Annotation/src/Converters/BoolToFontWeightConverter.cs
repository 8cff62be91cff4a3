/*
 * Converts true to FontWeights.Bold and false to Normal, and converts back. Null or a value of the
 * wrong type throws an exception in either direction.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System;

namespace CapSure2.Annotation.Converters
{
    public class BoolToFontWeightConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is bool)
            {
                return (bool)value == true ? FontWeights.Bold : FontWeights.Normal;
            }

            throw new Exception("Invalid Button Check Value");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is FontWeight)
            {
                // Only an exact Bold maps back to true, so SemiBold or Black converts back to
                // false.
                return ((FontWeight)value) == FontWeights.Bold ? true : false;
            }

            throw new Exception("Invalid FontWeight Value");
        }

        #endregion
    }
}
