/*
 * Shows a number as en-US currency text and parses such text back to double. Null and empty values
 * skip the currency format and are written in the current culture, so null shows as an empty
 * string.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace RALMETEC.Bill.Plugin.Bill
{
       
    [ValueConversion(typeof(double), typeof(string))]
    public class USCurrencyConverter : IValueConverter
    {
        private System.Globalization.CultureInfo USCultureInfo = System.Globalization.CultureInfo.GetCultureInfo("EN-US");
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && !object.Equals(string.Empty, value))
            {
                try
                {
                    // Numbers get the "C" format, e.g. 1234.5 becomes "$1,234.50"; a string value
                    // ignores the format specifier and comes back unchanged.
                    return string.Format(USCultureInfo, "{0:C}", value);
                }
                catch (System.FormatException)
                {
                }
                catch (System.OverflowException)
                {
                }
            }
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Accepts currency-style text in en-US form, e.g. "$1,234.50" gives 1234.5; null or
            // unparseable text throws from double.Parse.
            return double.Parse(value as string, System.Globalization.NumberStyles.Currency, USCultureInfo);
        }

    }
}
