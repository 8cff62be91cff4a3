using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using CapSure2.DrawingTool.Logic;

namespace CapSure2.DrawingTool.Converters
{
    /// <summary>
    /// Tool ListBox's SelectedItem (a DrawingToolObject) to the current tool, and back: the tool
    /// to the item of the ListBox given as parameter that has that ObjType (null when none has).
    /// </summary>
    public class ObjTypeToButtonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DrawingToolObject item = value as DrawingToolObject;
            return item != null ? (object)item.ObjType : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ListBox list = parameter as ListBox;
            if (list != null && value is objType)
            {
                foreach (object o in list.Items)
                {
                    DrawingToolObject item = o as DrawingToolObject;
                    if (item != null && item.ObjType == (objType)value)
                        return item;
                }
            }
            return null;
        }
    }
}
