/*
 * Converts a value into an expand/collapse glyph string, a down mark for true and a right mark
 * otherwise, each padded with spaces. A null value throws, and ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace RALMETEC.Bill.Plugin.Bill
{
        [ValueConversion(typeof(int), typeof(string))]
        public class ExtendConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                int TgridViewId = System.Convert.ToInt32(parameter);
                if (value == null)
                {
                    throw new System.ArgumentNullException("value can not be null");
                }
                // The value is compared by its string form, so a bool true or the string "True"
                // matches, but "true" in lower case does not.
                if (value.ToString() == "True") 
                {
                    return "   ∨  ";
                }
                else
                {
                    return "   > ";
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }

        }
}
