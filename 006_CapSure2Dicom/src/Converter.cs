/*
 * Converts between dates and display text for WPF bindings, with "--/--/----" standing for a null,
 * unparsable or DateTime.MinValue date in both directions. Converter has no members.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CapSure2.Dicom
{
    public class Converter
    {

    }

    public class DateConverter : IValueConverter
    {


        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
              if (value == null)
                  return "--/--/----";

              DateTime d;
              if (DateTime.TryParse(value.ToString(),out d))
              {
                  // DateTime.MinValue marks an unset date, so it shows as the placeholder; a valid
                  // date is returned as a DateTime, so the binding target does the formatting.
                  if (d == DateTime.MinValue)
                      return "--/--/----";
                  else
                      return d;
                      
                      
              }

              return "--/--/----"; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return DateTime.MinValue;

            // The placeholder goes back to DateTime.MinValue without being parsed, matching what
            // Convert shows for it.
            if (value.ToString() == "--/--/----")
                return DateTime.MinValue;

            DateTime d;
            if (DateTime.TryParse(value.ToString(), out d))
            {

                return d;

            }

            return DateTime.MinValue;
        }

        #endregion
    }


}
