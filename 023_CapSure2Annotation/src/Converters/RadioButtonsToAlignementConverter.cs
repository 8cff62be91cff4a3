/*
 * Combines three radio button states, taken in the order left, center and right, into one
 * horizontal alignment, and splits an alignment back into three flags. The first true flag decides
 * the result, and Center is the fallback when no flag is set or the count is not three.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using CapSure2.Annotation.Objects;

namespace CapSure2.Annotation.Converters
{
    public class RadioButtonsToAlignementConverter:IMultiValueConverter
    {

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            AlignedStaticLabel.HAlign align = AlignedStaticLabel.HAlign.Center;

            // With any count other than three the result stays Center. With [false, true, true]
            // the check stops at the second flag and returns Center.
            if (values != null && values.Count() == 3)
            {
                if ((bool)values[0])
                {
                    align = AlignedStaticLabel.HAlign.Left;
                }
                else if ((bool)values[1])
                {
                    align = AlignedStaticLabel.HAlign.Center;
                }
                else if ((bool)values[2])
                {
                    align = AlignedStaticLabel.HAlign.Right;
                }
            }

            return align;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Starts with all three flags false, so a null value or an unlisted alignment gives
            // three unchecked buttons; otherwise exactly one flag is set.
            object[] values = new object[3];
            values[0] = values[1] = values[2] = false;

           
            if (value != null)
            {
                switch((AlignedStaticLabel.HAlign)value)
                {
                    case AlignedStaticLabel.HAlign.Left:
                        values[0] = true;
                        break;

                    case AlignedStaticLabel.HAlign.Center:
                        values[1] = true;
                        break;

                    case AlignedStaticLabel.HAlign.Right:
                        values[2] = true;
                        break;
                        
                    default:
                        break;
                }
            }
            return values;
        }
       

        #endregion
    }
}
