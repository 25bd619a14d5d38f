/*
 * Turns an enum type into lists of comboxModel items. GetEnumInfo uses each member's integer value
 * as the key and its name as the text. GetEnumDescriptionList keeps only members carrying a
 * DescriptionAttribute, shows that description, and takes a sort value from the name's suffix
 * after an underscore. Both enumerate through GetValues<T>, which throws ArgumentException when T
 * is not an enum type.
 */
using System;
using System.Collections.Generic;
using Ats.Foundation.Extension;

namespace RALMETEC.Bill.Plugin.Utils
{
    public class EnumHelper
    {
        /// <summary>
        /// 根据枚举对象获取键值ID
        /// </summary>
        public static List<comboxModel> GetEnumInfo<T>()
        {
            List<comboxModel> datalist = new List<comboxModel>();
            Array enumValues = GetValues<T>();
            foreach (var en in enumValues)
            {
                // Unboxing to int works only for enums whose underlying type is int; other
                // underlying types throw InvalidCastException here, while the description method
                // uses Convert.ToInt32.
                int enum_id = (int)en;
                //枚举值
                string enum_value = System.Enum.GetName(typeof(T), en);
                //枚举ID
                string enum_key = enum_id.ToString();
                comboxModel m = new comboxModel();
                m.KeyValue = enum_key;
                m.DisplayValue = enum_value;
                datalist.Add(m);
            }
            return datalist;
        }

        /// <summary>
        /// 根据枚举对象获取键值ID和文本值
        /// </summary>
        public static List<comboxModel> GetEnumDescriptionList<T>()
        {
            List<comboxModel> datalist = new List<comboxModel>();
            Array enumValues = GetValues<T>();
            foreach (var en in enumValues)
            {
                //Item1是排序值：0_0
                int item1_int = 1;
                int enum_id = Convert.ToInt32(en);
                string second_enum_text = en.ToString();
                // Example: a member named Open_3 gets OrderBy 3. A name with no underscore, or
                // with two or more, keeps 1, and a non-numeric suffix such as Open_x throws
                // FormatException.
                if (second_enum_text.IndexOf('_') != -1)
                {
                    string[] second_str = second_enum_text.Split('_');
                    if (second_str.Length == 2)
                    {
                        item1_int = Convert.ToInt32(second_str[1]);
                    }
                }

                //枚举ID
                string enum_key = enum_id.ToString();
                //枚举文本值
                System.Reflection.FieldInfo fi = en.GetType().GetField(en.ToString());
                Object[] attributes = fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), true);
                // Members without a Description are left out, so the list can be shorter than the
                // enum. Items keep GetValues order; OrderBy is only stored, not applied.
                if (null != attributes && attributes.Length != 0)
                {
                    System.ComponentModel.DescriptionAttribute da = attributes[0] as System.ComponentModel.DescriptionAttribute;
                    comboxModel m = new comboxModel();
                    m.KeyValue = enum_key;
                    m.DisplayValue = da.Description;
                    m.OrderBy = item1_int;
                    datalist.Add(m);
                }
            }
            return datalist;
        }

        /// <summary>
        /// 枚举类型数组名称
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static string[] GetNamesArr<T>()
        {
            return System.Enum.GetNames(typeof(T));
        }

        /// <summary>
        /// 枚举类型数组值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static Array GetValues<T>()
        {
            return System.Enum.GetValues(typeof(T));
        }
    }
}
