/*
 * One-way WPF converter that shows an element only when the text of the bound TextBlock is wider
 * than the width that block was laid out to, which requires the TextBlock itself to be the binding
 * value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace RALMETEC.Broker.Plugin.UI.UnderLineExec
{
    /// <summary>
    /// 文本被截断时返回可见
    /// </summary>
    internal class TrimmedTextBlockVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;
            // Any non-null value that is not a TextBlock throws InvalidCastException here.
            var partChanged = (TextBlock)value;
            if (this.IsTextTrimmed(partChanged, culture))
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private bool IsTextTrimmed(TextBlock textBlock, System.Globalization.CultureInfo culture)
        {
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle,
                textBlock.FontWeight, textBlock.FontStretch);
            // The text is measured with the block's font settings and the current thread culture
            // rather than the culture argument. Rounding both widths to seven places stops tiny
            // floating-point differences from counting as trimmed.
            var formattedText = new FormattedText(
                textBlock.Text, System.Threading.Thread.CurrentThread.CurrentCulture, textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground);
            return Math.Round(formattedText.Width, 7) > Math.Round(textBlock.ActualWidth, 7);
        }
    }
}
