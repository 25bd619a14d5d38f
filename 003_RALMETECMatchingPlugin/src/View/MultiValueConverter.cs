/*
 * Converter for multi-bindings that passes the bound values on as one object array; converting
 * back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RALMETEC.Matching.Plugin.View
{
    /// <summary>
    /// 把多值绑定的各值合成 object[]，作为命令参数
    /// </summary>
    public class MultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns a shallow copy, a new array holding the same references, so later changes to
            // the passed array do not reach the result.
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
