/*
 * String helpers for list membership and MD5 hashes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace EvreTix.Common
{
    public static class StringHelper
    {
        /// <summary>
        /// item 是否为 list 按 separator 分开的一项
        /// </summary>
        public static bool FoundCharInArr(string list, string item, string separator)
        {
            // Matches whole items exactly and case-sensitively: ("jpg|gif", "gif", "|") is true,
            // but "GIF" or "if" is false. An empty list is one empty item.
            return Array.IndexOf(list.Split(new string[] { separator }, StringSplitOptions.None), item) >= 0;
        }

        /// <summary>
        /// 用户密码的存储形式：MD5 的32位大写十六进制
        /// </summary>
        public static string MD5(string input)
        {
            return MD5DZ(input).ToUpperInvariant();
        }

        /// <summary>
        /// MD5 的32位小写十六进制（加盐密码为 MD5DZ(MD5DZ(密码) + salt)）
        /// </summary>
        public static string MD5DZ(string input)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // Hashes the text as UTF-8, and the 16 hash bytes become 32 hex digits.
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// 两个MD5串是否相同；16位的串与32位串的第8至23位相比
        /// </summary>
        public static bool ValidateMD5(string first, string second)
        {
            // Either argument may be the 16-character form. Other lengths, such as an empty stored
            // password, are compared unchanged and match only an identical string.
            if (first.Length == 32 && second.Length == 16)
            {
                first = first.Substring(8, 16);
            }
            if (second.Length == 32 && first.Length == 16)
            {
                second = second.Substring(8, 16);
            }
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }
    }
}
