/*
 * Runs all SQL through Command. Command opens a new SQLite connection on every call, builds the
 * database from schema.sql the first time the file is missing, rewrites datediff calls and binds
 * args. Table, Scalar and Execute dispose the command and its connection when done. Models maps
 * rows onto properties by column name, and Model takes the first of them. The static constructor
 * registers the getdate and datediff SQLite functions before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web;
using Mono.Data.Sqlite;
using Stubs;

namespace EvreTix.Common
{
    /// <summary>
    /// 运行全部SQL：数据在 App_Data/EvreTix.db，缺少时由 App_Data/schema.sql 建立；参数依次为 @0、@1…
    /// </summary>
    public static class SqlHelper
    {
        static SqlHelper()
        {
            SqlServerFunctions.Register();
        }

        private static SqliteCommand Command(string sql, object[] args)
        {
            string file = HttpRuntime.AppDomainAppPath + "App_Data/EvreTix.db";
            // Checked before Open, because opening creates an empty file, after which File.Exists
            // would already be true.
            bool create = !File.Exists(file);
            SqliteConnection conn = new SqliteConnection("Data Source=" + file);
            conn.Open();
            SqliteCommand cmd = conn.CreateCommand();
            if (create)
            {
                // The whole schema script runs as one multi-statement command before the caller's
                // SQL.
                cmd.CommandText = File.ReadAllText(HttpRuntime.AppDomainAppPath + "App_Data/schema.sql");
                cmd.ExecuteNonQuery();
            }
            cmd.CommandText = SqlServerFunctions.Translate(sql);
            for (int i = 0; i < args.Length; i++)
            {
                // A null arg binds as DBNull, which is SQL NULL; for example Scalar(sql, 5, null)
                // binds @0=5 and @1=NULL.
                cmd.Parameters.AddWithValue("@" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        public static DataTable Table(string sql, params object[] args)
        {
            // The second using disposes the connection that Command opened, because disposing the
            // command does not close it.
            using (SqliteCommand cmd = Command(sql, args))
            using (cmd.Connection)
            {
                DataTable dt = new DataTable();
                new SqliteDataAdapter(cmd).Fill(dt);
                return dt;
            }
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            using (cmd.Connection)
            {
                // Returns the first column of the first row, or null when no rows come back.
                return cmd.ExecuteScalar();
            }
        }

        public static int Execute(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            using (cmd.Connection)
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 查询结果的每一行按同名列填入一个实体；实体的 IsNull 置为 false
        /// </summary>
        public static List<T> Models<T>(string sql, params object[] args) where T : new()
        {
            List<T> list = new List<T>();
            foreach (DataRow row in Table(sql, args).Rows)
            {
                T model = new T();
                foreach (PropertyInfo p in typeof(T).GetProperties())
                {
                    // Columns with no matching property are skipped, and so are NULL values, which
                    // leave the property's initial value.
                    if (row.Table.Columns.Contains(p.Name) && row[p.Name] != DBNull.Value)
                    {
                        // ChangeType converts SQLite values, for example a long 1 into bool true
                        // or date text into DateTime. It throws when a value doesn't fit, such as
                        // a long too large for an int.
                        p.SetValue(model, Convert.ChangeType(row[p.Name], p.PropertyType, CultureInfo.InvariantCulture), null);
                    }
                }
                PropertyInfo isNull = typeof(T).GetProperty("IsNull");
                if (isNull != null)
                {
                    // Every filled model is marked found. IsNull stays true only on the new T()
                    // that Model returns for an empty result.
                    isNull.SetValue(model, false, null);
                }
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// 第一行的实体，没有时为新实体
        /// </summary>
        public static T Model<T>(string sql, params object[] args) where T : new()
        {
            List<T> list = Models<T>(sql, args);
            return list.Count > 0 ? list[0] : new T();
        }
    }
}
