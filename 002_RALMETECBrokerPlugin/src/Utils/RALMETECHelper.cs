/*
 * Static helpers for the broker plugin: a copy made through a message serialization round trip,
 * string comparisons that accept null, text for the tenor left until a yyyyMMdd date, and the set
 * of user names tied to the current user's order permissions.
 */
using Ats.Foundation.Message;
using RALMETEC.Broker.Plugin.Model;
using RALMETEC.Broker.Plugin.UI;
using RALMETEC.Frame.Core;
using RALMETEC.Frame.Utils;
using RALMETEC.Frame.Utils.UIUtil;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using RALMETEC.Data.Plugin.Org;


namespace RALMETEC.Broker.Plugin.Utils
{
    public class RALMETECHelper
    {
        public static T Copy<T>(T a)
        {
            // The result is built from the serialized form of a, so T must be something MsgHelper
            // can serialize and deserialize.
            return MsgHelper.Deserialize<T>(MsgHelper.Serializer(a));
        }

        /// <summary>
        /// 判断字符内容是否相等,考虑为null的情况
        /// </summary>
        public static bool CheckStrEqual(string oldStr, string newStr)
        {
            if (oldStr == null)
            {
                oldStr = "";
            }

            if (newStr == null)
            {
                newStr = "";
            }

            return oldStr.Equals(newStr);
        }

        /// <summary>
        /// 检查新旧字符内容是否相等 
        /// 如果旧字符为空且新字符不为空，则返回true
        /// </summary>
        public static bool CheckStr(string oldStr, string newStr)
        {
            if (string.IsNullOrEmpty(oldStr) && !string.IsNullOrEmpty(newStr))
            {
                return true;
            }

            if (oldStr == null)
            {
                oldStr = "";
            }

            if (newStr == null)
            {
                newStr = "";
            }

            return oldStr.Equals(newStr);
        }

        /// <summary>
        /// 计算剩余期限
        /// </summary>
        /// <param name="date">yyyyMMdd</param>
        /// <returns>30D 4.30Y</returns>
        public static string CalcLeftTenor(string date)
        {
            try
            {
                string format = "yyyyMMdd";
                // Formatting the server time to yyyyMMdd and parsing it back drops the time of
                // day, so whole days are counted.
                DateTime now = DateTime.ParseExact(DateTimeEx.ServerTime.ToString(format), format, CultureInfo.CurrentCulture);
                DateTime goodsExpireTime = DateTime.ParseExact(date, format, CultureInfo.CurrentCulture);
                TimeSpan differenceTime = goodsExpireTime.Subtract(now);
                int leftDays = differenceTime.Days;
                int leftYears = goodsExpireTime.Year - now.Year;

                // Fixed-width MMdd strings compare in calendar order, which decides whether the
                // expiry's month and day have passed this year.
                string nowMonthDate = String.Format("{0:yyyyMMdd}", now).Substring(4, 4);
                string goodsExpireMonthDate = date.Substring(4, 4);

                // Example for the same year: from 20240115 to 20240301 the MMdd "0301" is later
                // than "0115", which gives "46D". An earlier MMdd in the same year falls through
                // to an empty result.
                if (leftYears == 0)
                {
                    if (goodsExpireMonthDate.CompareTo(nowMonthDate) == 0)
                    {
                        return "0D";
                    }

                    if (goodsExpireMonthDate.CompareTo(nowMonthDate) > 0)
                    {
                        return leftDays + "D";
                    }
                }
                else if (leftYears > 0)
                {
                    // Example: from 20240115 to 20260601, now moves to 20260115 and the 137 days
                    // left give 137/365 = 0.38, which produces "2.38Y". From 20240601 to 20250301
                    // leftYears drops to 0 and the result is "273D".
                    if (goodsExpireMonthDate.CompareTo(nowMonthDate) >= 0)
                    {
                        now = now.AddYears(leftYears);
                    }
                    else
                    {
                        now = now.AddYears(leftYears - 1);
                        leftYears -= 1;
                    }

                    differenceTime = goodsExpireTime.Subtract(now);
                    leftDays = differenceTime.Days;
                    // The divisor depends on the expiry year being a leap year, not on the span
                    // covered.
                    double t = leftDays / (DateTime.IsLeapYear(goodsExpireTime.Year) ? 366.0 : 365.0);
                    t = Math.Round(t, 2);
                    if (leftYears == 0)
                    {
                        return leftDays + "D";
                    }
                    else
                    {
                        t = t + leftYears;
                        return t.ToString("#0.00") + "Y";
                    }
                }
            }
            catch (Exception)
            {
            }

            // Past years, an earlier date this year and any parse or substring failure all end
            // here with an empty string.
            return string.Empty;
        }

        /// <summary>
        /// 获取权限的更新者操作者名称
        /// </summary>
        public static HashSet<string> GetAuthorizedUserName()
        {
            // Starts from the current user's full name; the HashSet drops duplicate names that
            // appear in both lists.
            HashSet<string> hashSet = new HashSet<string>() { LocalEnv.UserInfo.FullName };
            SetNames(SystemParamHandler.GlobSystemParameter.UpdateOrders, hashSet);
            SetNames(SystemParamHandler.GlobSystemParameter.QueryOrders, hashSet);
            return hashSet;
        }

        public static void SetNames(List<AccountInfo> accountInfos, HashSet<string> hashSet)
        {
            if (accountInfos != null)
            {
                // Only the first account whose userName is the current user's login counts. A null
                // list, no match or null Users adds nothing.
                AccountInfo accountInfo = accountInfos.FirstOrDefault(x => x.userName == LocalEnv.UserInfo.UserName);
                if (accountInfo != null)
                {
                    if (accountInfo.Users != null)
                    {
                        foreach (AccountInfo info in accountInfo.Users)
                        {
                            hashSet.Add(info.Name);
                        }
                    }
                }
            }
        }
    }
}
