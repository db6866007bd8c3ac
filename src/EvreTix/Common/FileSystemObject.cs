/*
 * Thin file helpers over System.IO.
 */
using System;
using System.IO;
using System.Web;

namespace EvreTix.Common
{
    public static class FileSystemObject
    {
        /// <summary>
        /// 建立目录，返回以分隔符结尾的目录
        /// </summary>
        public static string CreateFileFolder(string path, HttpContext context)
        {
            // CreateDirectory also makes missing parent folders and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(path);
            // A backslash is appended when no separator ends the path, so "up/img" becomes
            // "up/img\".
            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + "\\";
        }

        public static string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }

        public static void Delete(string path, FsoMethod method)
        {
            // File.Delete raises no error for a file that doesn't exist, but it does throw when
            // the folder is missing.
            File.Delete(path);
        }
    }
}
