/*
 * Converts shorthand trader input into numbers. AnalysisQty expands quantity suffixes,
 * AnalysisPrice completes a truncated yield against a valuation, and CompareDateDay counts the
 * days since a timestamp. All three are static and keep no state. The quantity and price methods
 * return an empty string when the input cannot be read, which a caller such as the credit rule
 * sees as a failed decimal parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RALMETEC.Broker.Plugin.Model.UnderExec;

namespace RALMETEC.Broker.Plugin.UI.UnderLineExec
{
    /// <summary>
    /// 划线执行默认规则，用于字符串与数值之间的转换
    /// </summary>
    public class DataAnalysisHelper
    {
        /// <summary>
        /// 分析价位
        /// </summary>
        /// <param name="price"></param>
        /// <param name="vi"></param>
        /// <returns></returns>
        public static string AnalysisPrice(string price, ValuationInfo vi)
        {
            string value = string.Empty;
            decimal data = default(decimal);
            if (decimal.TryParse(price, out data))
            {
                // Zero is returned as "0" before any formatting or valuation step.
                if (data == 0M) //当输入0的时候返回0
                {
                    value = "0";
                    return value;
                }

                // Input that already contains a decimal point is taken as a complete value and
                // returned as typed.
                if (price.Contains('.'))//小数无需转换
                {
                    value = price;
                }
                else
                {
                    //如果只输入一位数字(6速记为6.0)，如果两位数自动取估值
                    if (!price.StartsWith("0") && price.Length == 1)
                    {
                        // A single non-zero digit is read as a whole number, so "6" becomes "6.00"
                        // under N2 formatting in the current culture.
                        value = data.ToString("N2");
                        return value;
                    }
                    // With no valuation, the input is returned unchanged. If Valuationyield is
                    // blank, value stays empty and the method returns an empty string.
                    if (vi == null)
                        value = price;
                    else if (!string.IsNullOrWhiteSpace(vi.Valuationyield))
                    {
                        decimal valvalue = 0;
                        decimal val = 0;

                        //估值收益率包含了收益率
                        if (vi.Valuationyield.IndexOf('|') != -1)
                        {
                            // For an "a|b" value, the first part is used, or the second when the
                            // first is blank. With three or more parts, only the first part is
                            // tried. If no parse succeeds, val stays 0.
                            string[] arr = vi.Valuationyield.Split('|');
                            if (arr.Length == 2)
                            {
                                if (decimal.TryParse(string.IsNullOrWhiteSpace(arr[0]) ? arr[1] : arr[0], out valvalue))
                                {
                                    val = valvalue;
                                }

                            }
                            else if (decimal.TryParse(arr[0], out valvalue))
                            {
                                val = valvalue;
                            }
                        }

                        //估值收益率是一个数字
                        else if (decimal.TryParse(vi.Valuationyield, out valvalue))
                        {
                            val = valvalue;
                        }

                        //计算估值前后收益率
                        decimal web = (decimal)Math.Pow(10, price.Length);
                        decimal int_part = Math.Truncate(val);
                        decimal bf = int_part - 1 + data / web;
                        decimal bc = int_part + data / web;
                        decimal af = int_part + 1 + data / web;

                        //计算收益率绝对值
                        decimal subbf = Math.Abs(bf - val);
                        decimal subbc = Math.Abs(bc - val);
                        decimal subaf = Math.Abs(af - val);

                        //取收益率最小转换为价格
                        decimal std = default(decimal);
                        // The candidate nearest the valuation wins, and on a tie the earlier of
                        // bf, bc and af is chosen. For example, a valuation of 3.2714 with input
                        // "25" gives 2.25, 3.25 and 4.25 at distances 1.0214, 0.0214 and 0.9786,
                        // so "3.25" is returned.
                        std = new List<decimal>() { subbf, subbc, subaf }.Min();
                        if (std == subbf)
                        {
                            value = bf + "";
                        }
                        else if (std == subbc)
                        {
                            value = bc + "";
                        }
                        else if (std == subaf)
                        {
                            value = af + "";
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 比较日期大小,返回差异（天）
        /// </summary>
        /// <param name="start"></param>
        /// <returns></returns>
        public static int CompareDateDay(string start)
        {
            int diff = 0;
            try
            {
                // Days counts whole elapsed days, so a start 2.5 days ago gives 2 and a future
                // start gives zero or a negative value. An unparseable string gives 0.
                var begin = DateTime.ParseExact(start, "yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture);
                diff = (DateTime.Now - begin).Days;
            }
            catch (Exception)
            {
            }
            return diff;
        }

        /// <summary>
        /// 速记量词转换
        /// </summary>
        /// <param name="qty"></param>
        /// <returns></returns>
        public static string AnalysisQty(string qty)
        {
            string value = string.Empty;
            decimal data = default(decimal);
            if (decimal.TryParse(qty, out data))
            {
                // A bare number is returned as typed, in the same unit as a value with a 'w'
                // suffix.
                value = qty;
            }
            else if (qty.EndsWith("K") || qty.EndsWith("k") || qty.EndsWith("e") || qty.EndsWith("亿") || qty.EndsWith("E"))
            {
                // A 'k' suffix multiplies by 1000, so "3k" gives "3000". The k split also runs for
                // e/亿 endings: "2.5e" survives it as one unparseable piece and drops to the E/e/亿
                // split, giving 25000.
                string[] strs = qty.Split(new string[] { "k", "K", }, StringSplitOptions.RemoveEmptyEntries);
                if (strs.Length == 1 && decimal.TryParse(strs[0], out data))
                {
                    value = (data * 1000) + "";
                    return value;
                }
                else
                {
                    strs = qty.Split(new string[] { "E", "e", "亿" }, StringSplitOptions.RemoveEmptyEntries);
                    if (strs.Length == 1 && decimal.TryParse(strs[0], out data))
                    {
                        value = (data * 10000) + "";
                        return value;
                    }

                }
            }
            else if (qty.ToLower().EndsWith("kw"))
            {
                // Since "kw" ends in 'w', it is tested before the plain w branch; "3kw" gives
                // 3000, the same as "3k".
                string[] strs = qty.Split(new string[] { "kw", "Kw", "kW", "KW" }, StringSplitOptions.RemoveEmptyEntries);
                if (strs.Length == 1 && decimal.TryParse(strs[0], out data))
                {
                    value = (data * 1000) + "";
                }
            }
            else if (qty.EndsWith("W") || qty.EndsWith("w"))
            {
                // A 'w' suffix is stripped without scaling, so "3000w" gives "3000". Any other
                // unrecognised text returns an empty string.
                string[] strs = qty.Split(new string[] { "W", "w", }, StringSplitOptions.RemoveEmptyEntries);
                if (strs.Length == 1 && decimal.TryParse(strs[0], out data))
                {
                    value = data + "";
                }
            }
            return value;
        }
    }
}
