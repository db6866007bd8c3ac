/*
 * Builds a 22-character name from 14 digits of local time to the second followed by the first 8
 * hex digits of a new Guid.
 */
using System;

namespace EvreTix.Common
{
    public static class DataSecurity
    {
        /// <summary>
        /// 新的随机文件名，不带扩展名
        /// </summary>
        public static string MakeFileRndName()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
