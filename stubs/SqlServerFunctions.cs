// Stand-in for SQL Server: the site's SQL is T-SQL, its data lives in SQLite.
// This file gives SQLite the T-SQL functions that the site's SQL uses: getdate(), and datediff(datepart, start, end)
// for the datepart s (seconds). A bare datepart is turned into a value before SQLite reads the SQL.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs
{
    public static class SqlServerFunctions
    {
        public static void Register()
        {
            SqliteFunction.RegisterFunction(typeof(GetDate));
            SqliteFunction.RegisterFunction(typeof(DateDiff));
        }

        /// <summary>datediff(s, ...) becomes datediff('s', ...)</summary>
        public static string Translate(string sql)
        {
            return Regex.Replace(sql, @"\bdatediff\(\s*(\w+)\s*,", "datediff('$1',", RegexOptions.IgnoreCase);
        }

        [SqliteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class GetDate : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
            }
        }

        [SqliteFunction(Name = "datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                string part = Convert.ToString(args[0]).ToLowerInvariant();
                if (part != "s" && part != "ss" && part != "second")
                {
                    throw new NotSupportedException("datediff datepart " + part);
                }
                if (args[1] is DBNull || args[2] is DBNull)
                {
                    return DBNull.Value;
                }
                DateTime start = DateTime.Parse(Convert.ToString(args[1]), CultureInfo.InvariantCulture);
                DateTime end = DateTime.Parse(Convert.ToString(args[2]), CultureInfo.InvariantCulture);
                return end.Ticks / TimeSpan.TicksPerSecond - start.Ticks / TimeSpan.TicksPerSecond;
            }
        }
    }
}
