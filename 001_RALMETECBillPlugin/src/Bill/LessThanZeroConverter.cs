/*
 * Turns a numeric value into whether it is below zero, e.g. -2 gives true and 0 gives false.
 * Unlike the greater-than converter, a null value yields false, not UnsetValue. A wrong target
 * type or an unconvertible value still gives UnsetValue.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

/******************************
 * 小于0 解析器
 *****************************/

namespace RALMETEC.Bill.Plugin.Bill
{
    [ValueConversion(typeof(double), typeof(bool))]
    public class LessThanZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!targetType.IsAssignableFrom(typeof(bool)))
            {
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                return false;
            }

            double dValueUserVar = 0.0;
            try
            {
                dValueUserVar = System.Convert.ToDouble(value);
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }

            return dValueUserVar < 0.0;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!targetType.IsAssignableFrom(typeof(Double)))
            {
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                return 0.0;
            }

            // True maps to -1.0, so converting the result again still yields true.
            return (((bool)value) ? (-1.0) : (0.0));
        }

    }
}
