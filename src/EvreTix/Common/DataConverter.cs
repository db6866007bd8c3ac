/*
 * Lenient converters that never throw on bad text.
 */
using System;
using System.Globalization;

namespace EvreTix.Common
{
    /// <summary>
    /// 数据类型转换，无法转换时为 0 或 false
    /// </summary>
    public static class DataConverter
    {
        public static int CLng(object input)
        {
            int result;
            // Null becomes "" and fails. "12.5" and "3000000000" also fail int parsing, so they
            // give 0 rather than a rounded or clipped value.
            return int.TryParse(Convert.ToString(input, CultureInfo.InvariantCulture), out result) ? result : 0;
        }

        public static double CDouble(object input)
        {
            double result;
            // NumberStyles.Any also accepts thousands separators, so "1,200.5" gives 1200.5.
            return double.TryParse(Convert.ToString(input, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static bool CBool(string input)
        {
            bool result;
            // Only "1" or a case-insensitive "true" gives true; "0", "yes" and null give false.
            return input == "1" || (bool.TryParse(input, out result) && result);
        }
    }
}
