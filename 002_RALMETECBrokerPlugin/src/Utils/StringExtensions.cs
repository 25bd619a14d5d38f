/*
 * String checks for input filtering that return an empty string or false for null or empty input
 * instead of throwing.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace RALMETEC.Broker.Plugin.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// 只保留汉字，如 "张三zs" 得 "张三"；null 得空串
        /// </summary>
        public static string IsChinese(this string self)
        {
            // The class covers U+4E00 to U+9FA5 only, so Chinese punctuation such as a full-width
            // comma is removed too.
            return string.IsNullOrEmpty(self) ? string.Empty : Regex.Replace(self, @"[^\u4e00-\u9fa5]", string.Empty);
        }

        /// <summary>
        /// 非空且全为数字 0-9
        /// </summary>
        public static bool IsNumber(this string self)
        {
            return !string.IsNullOrEmpty(self) && self.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// 非空且全为数字 1-9
        /// </summary>
        public static bool IsNumberWithoutZero(this string self)
        {
            // For example, "19" passes while "105" fails on its zero.
            return !string.IsNullOrEmpty(self) && self.All(c => c >= '1' && c <= '9');
        }
    }
}
