/*
 * Derives a one-letter index from a string and parses optional decimal text. GetFirstPY maps each
 * character through GetPYChar and keeps the first character of the combined result. Printable
 * ASCII passes through unchanged. Other characters are encoded in GB2312, and their two-byte code
 * is placed in an ascending range table to pick a letter, with "*" for codes outside it. The
 * static constructor registers the code-page provider that makes "gb2312" available before either
 * method runs.
 */
using System;
using System.Text;
using RALMETEC.Frame.Utils;

namespace RALMETEC.Bill.Plugin.Utils
{
    public class ChinesePYHelper
    {
        static ChinesePYHelper()
        {
            // Without this registration, Encoding.GetEncoding("gb2312") throws on .NET Core and
            // later, and GetPYChar would return "*" for every non-ASCII character through its
            // catch.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// 获取首位拼音
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetFirstPY(string str)
        {
            string r = string.Empty;
            string dataStr = str;
            // Every character is converted even though only one letter is kept; characters that
            // give "" add nothing, so the letter comes from the first character that gives one.
            // str must not be null, since Length is read directly.
            for (int j = 0; j < dataStr.Length; j++)
            {
                char data = dataStr[j];
                r += GetPYChar(data);
            }
            if (string.IsNullOrEmpty(r))
            {
                // An empty string, or one whose characters all encode to a single GB2312 byte,
                // yields "1".
                return "1";
            }
            else
            {
                // ASCII letters keep their case, so "abc" gives "a", and a leading space gives "
                // ".
                return r.Substring(0, 1);
            }
        }

        private static string GetPYChar(char c)
        {
            string str = c.ToString();
            try
            {
                // Printable ASCII, from space through tilde, is returned as is without consulting
                // the encoding.
                if (c >= ' ' && c <= '~')
                {
                    return str;
                }
                // Non-ASCII characters are encoded in GB2312; a single-byte result yields "".
                byte[] array = new byte[2];
                array = System.Text.Encoding.GetEncoding("gb2312").GetBytes(str);
                if (array.Length < 2)
                {
                    return "";
                }
                // The first byte is the high part: bytes 0xB0 and 0xC5 give 176 × 256 + 197 =
                // 45253, which is not below 45253 but is below 45761, so the result is "B".
                int i = (short)(array[0] - '\0') * 256 + ((short)(array[1] - '\0'));
                // The thresholds ascend, so the first one the code falls below decides the letter.
                // The sequence has no I, U or V, so those letters are never returned.
                if (i < 45217)
                {
                    return "*";
                }
                else if (i < 45253)
                {
                    return "A";
                }
                else if (i < 45761)
                {
                    return "B";
                }
                else if (i < 46318)
                {
                    return "C";
                }
                else if (i < 46826)
                {
                    return "D";
                }
                else if (i < 47010)
                {
                    return "E";
                }
                else if (i < 47297)
                {
                    return "F";
                }
                else if (i < 47614)
                {
                    return "G";
                }
                else if (i < 48119)
                {
                    return "H";
                }
                else if (i < 49062)
                {
                    return "J";
                }
                else if (i < 49324)
                {
                    return "K";
                }
                else if (i < 49896)
                {
                    return "L";
                }
                else if (i < 50371)
                {
                    return "M";
                }
                else if (i < 50614)
                {
                    return "N";
                }
                else if (i < 50622)
                {
                    return "O";
                }
                else if (i < 50906)
                {
                    return "P";
                }
                else if (i < 51387)
                {
                    return "Q";
                }
                else if (i < 51446)
                {
                    return "R";
                }
                else if (i < 52218)
                {
                    return "S";
                }
                else if (i < 52698)
                {
                    return "T";
                }
                else if (i < 52980)
                {
                    return "W";
                }
                else if (i < 53689)
                {
                    return "X";
                }
                else if (i < 54481)
                {
                    return "Y";
                }
                else if (i < 55290)
                {
                    return "Z";
                }
                else
                {
                    // Codes of 55290 and above are treated like codes below 45217.
                    return "*";
                }
            }
            catch (Exception ex)
            {
                // Encoding failures are logged and reported as "*", the same marker used for codes
                // outside the table.
                LogHelper.Error(ex);
                return "*";
            }
        }

        public static decimal? TryParseDecimal(string strDecimal)
        {
            // Null, empty and whitespace-only text give null without logging; only text that fails
            // to parse is logged.
            if (string.IsNullOrWhiteSpace(strDecimal))
            {
                return null;
            }
            else
            {
                // decimal.TryParse uses the current culture, so the accepted decimal and group
                // separators depend on the machine's settings.
                if (decimal.TryParse(strDecimal, out var qtyParse))
                {
                    return qtyParse;
                }
                else
                {
                    LogHelper.Error("转化数值失败,原值为:" + strDecimal);
                    return null;
                }
            }
        }
    }
}
