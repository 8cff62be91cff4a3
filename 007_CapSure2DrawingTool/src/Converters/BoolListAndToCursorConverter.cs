using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace CapSure2.DrawingTool.Converters
{
    /// <summary>
    /// Same inputs as BoolListAndToVisibilityConverter: while the crosshair guide shows, the
    /// canvas hides the mouse cursor; otherwise the canvas keeps the default cursor (null).
    /// </summary>
    public class BoolListAndToCursorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return BoolListAndToVisibilityConverter.AllTrue(values) ? Cursors.None : null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
