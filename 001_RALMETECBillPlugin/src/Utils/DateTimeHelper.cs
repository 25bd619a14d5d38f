/*
 * Normalizes date text from spreadsheets to the output pattern held in format, returning an empty
 * string when it cannot. Text containing dashes, the year/month/day characters, or slashes goes to
 * DateTime.TryParse. Dotted text is split into year, month and day, an eight-character string is
 * read as yyyyMMdd, and any other number is treated as an OLE Automation date serial. Every
 * failure, including null input and parse exceptions, ends as "".
 */
using System;

namespace RALMETEC.Bill.Plugin.Utils
{
    /// <summary>
    /// 支持从excel中拿到的日期，用来把各种格式的日期转化成 yyyy-MM-dd 的格式
    /// </summary>
    public class DateTimeHelper
    {
        #region 静态应用
        /// <summary>
        /// One shared instance. format is a public field on it, so changing format changes the
        /// output for every caller.
        /// </summary>
        private static DateTimeHelper helper=new DateTimeHelper();

        public static DateTimeHelper Instance
        {
            get { return helper; }
        }
        #endregion

        public string format= "yyyy-MM-dd";

        public string ToDateTime(string time)
        {
            DateTime result;
            string convertstr;
            try
            {
                // Branches are tried in this order, so text holding both a dash and a dot goes
                // only to the dash branch. TryParse follows the current culture.
                if (time.Contains("-") || (time.Contains("年") && time.Contains("月") && time.Contains("日")))
                {
                    if (DateTime.TryParse(time, out result))
                    {
                        convertstr = result.ToString(format);
                    }
                    else
                    {
                        // A failed parse is retried once with every "0:00:00" removed; text
                        // without it gives "".
                        if (time.IndexOf("0:00:00") != -1)
                        {
                            time = time.Replace("0:00:00", "");

                            if (DateTime.TryParse(time, out result))
                            {
                                convertstr = result.ToString(format);
                            }
                            else
                            {
                                convertstr = "";
                            }
                        }
                        else
                        {
                            convertstr = "";
                        }
                    }
                }
                else if (time.Contains("/"))
                {
                    if (DateTime.TryParse(time, out result))
                    {
                        convertstr = result.ToString(format);
                    }
                    else
                    {
                        if (time.IndexOf("0:00:00") != -1)
                        {
                            time = time.Replace("0:00:00", "");

                            if (DateTime.TryParse(time, out result))
                            {
                                convertstr = result.ToString(format);
                            }
                            else
                            {
                                convertstr = "";
                            }
                        }
                        else
                        {
                            convertstr = "";
                        }
                    }
                }
                else if (time.Contains("."))
                {
                    // Exactly three parts are required, read as year, month and day. Two or four
                    // parts give "". Non-numeric parts or an invalid day make Parse or the
                    // constructor throw, which the catch turns into "".
                    string[] temps = time.Split('.');
                    string convert_temp = "";
                    if (3 == temps.Length)
                    {
                        int year = Int32.Parse(temps[0]);
                        int month = Int32.Parse(temps[1]);
                        int day = Int32.Parse(temps[2]);

                        result = new DateTime(year, month, day);
                        convert_temp = result.ToString(format);
                    }
                    convertstr = convert_temp;
                }
                else if (time.Length == 8)
                {
                    // Characters 0–3 are the year, 4–5 the month and 6–7 the day. An eight-digit
                    // number lands here before it can reach the serial-number branch.
                    int year = Int32.Parse(time.Substring(0, 4));
                    int month = Int32.Parse(time.Substring(4, 2));
                    int day = Int32.Parse(time.Substring(6, 2));

                    result = new DateTime(year, month, day);
                    convertstr = result.ToString(format);
                }
                else if (double.TryParse(time, out double result2))
                {
                    // Reached only for numbers of other lengths with no dash, slash or dot. A
                    // fractional serial such as 45000.5 therefore goes to the dot branch and gives
                    // "", and a value outside the OLE date range throws and also gives "".
                    return DateTime.FromOADate(result2).ToString(format); 
                }
                else
                {
                    convertstr = "";
                }
            }
            catch (Exception ex)
            {
                // Null input also lands here, because Contains on null throws.
                convertstr = "";
                return convertstr;
            }
            return convertstr;
        }
    }
}
