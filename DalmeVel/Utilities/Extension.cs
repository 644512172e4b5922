using System;
using System.Text.RegularExpressions;

namespace DalmeVel.Utilities
{
    /// <summary>
    /// 扩展方法：取值为null、DBNull或无法转换时返回给定的默认值。
    /// </summary>
    public static class Extension
    {
        public static string GetDefaultString(this object value, string defaultValue)
        {
            return value == null || value is DBNull ? defaultValue : value.ToString();
        }

        public static int GetDefaultInt32(this object value, int defaultValue)
        {
            return int.TryParse(value.GetDefaultString(null), out int result) ? result : defaultValue;
        }

        public static long GetDefaultInt64(this object value, long defaultValue)
        {
            return long.TryParse(value.GetDefaultString(null), out long result) ? result : defaultValue;
        }

        public static DateTime GetDefaultDateTime(this object value, DateTime defaultValue)
        {
            return value is DateTime date ? date : DateTime.TryParse(value.GetDefaultString(null), out DateTime result) ? result : defaultValue;
        }

        public static bool GetDefaultBoolean(this object value, bool defaultValue)
        {
            string text = value.GetDefaultString(null);
            if (text == "1" || text == "0")
            {
                return text == "1";
            }
            return bool.TryParse(text, out bool result) ? result : defaultValue;
        }

        public static double GetDefaultDouble(this object value, double defaultValue)
        {
            return double.TryParse(value.GetDefaultString(null), out double result) ? result : defaultValue;
        }

        public static decimal GetDefaultDecimal(this object value, decimal defaultValue)
        {
            return decimal.TryParse(value.GetDefaultString(null), out decimal result) ? result : defaultValue;
        }

        /// <summary>
        /// 字符串中是否含有汉字。
        /// </summary>
        public static bool IsStringWithChinese(this string value)
        {
            return value != null && Regex.IsMatch(value, @"[\u4e00-\u9fa5]");
        }
    }
}
