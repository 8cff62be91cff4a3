using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CapSure2.DrawingTool.Logic;

namespace CapSure2.DrawingTool.Converters
{
    /// <summary>
    /// values = [mouse over the canvas, current tool, show cursor guide]: the crosshair guide is
    /// visible only when all hold (a tool counts when it is not None); otherwise hidden.
    /// </summary>
    public class BoolListAndToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return AllTrue(values) ? Visibility.Visible : Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal static bool AllTrue(object[] values)
        {
            foreach (object v in values)
            {
                if (v is objType ? (objType)v == objType.None : !(v is bool && (bool)v))
                    return false;
            }
            return true;
        }
    }
}
