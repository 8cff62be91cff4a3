using System;
using System.Globalization;
using System.Windows.Data;
using CapSure2.DrawingTool.Logic;

namespace CapSure2.DrawingTool.Converters
{
    /// <summary>
    /// Current tool to a dynamic text box's IsHitTestVisible: the box takes the mouse only while
    /// the dynamic text tool is selected; with any other tool clicks go to the canvas.
    /// </summary>
    public class ObjTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is objType && (objType)value == objType.DynamicText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
