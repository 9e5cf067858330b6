/*
 * Adds a string check for digit-only text that fits in an int.
 */
using System.Globalization;

namespace DebugHelper.Common.Help
{
    /// <summary>
    /// 字符串扩展方法
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// 是否为可转为int的非负整数（只含数字）
        /// </summary>
        public static bool IsNumber(this string str)
        {
            // NumberStyles.None rejects signs and spaces; overflow or null yields false.
            return int.TryParse(str, NumberStyles.None, CultureInfo.InvariantCulture, out _);
        }
    }
}
