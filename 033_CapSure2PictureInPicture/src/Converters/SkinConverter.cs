/*
 * Chooses between two brushes for a three-part multi-binding: values[0] while the bool in
 * values[2] is false, values[1] while it is true.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;


namespace CapSure2.PictureInPicture.Converters
{
    public class SkinConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Length == 3)
            {
                if (values[0] is System.Windows.Media.Brush && values[1] is System.Windows.Media.Brush && values[2] is bool)
                {
                    if (((bool)values[2]) == false)
                    {
                        return values[0];
                    }
                    else
                    {
                        return values[1];
                    }
                }
                else
                {
                    // Three values of other types yield an unset value, including while a bound
                    // brush is still null.
                    return DependencyProperty.UnsetValue;
                }
            }
            else
            {
                // A null array or any count other than three throws, unlike wrong types, which
                // only yield an unset value.
                throw new Exception("Invalid Input Values");
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter, since converting back always throws.
            throw new NotImplementedException();
        }
    }
}
