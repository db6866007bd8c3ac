/*
 * Runs the site for the tests. It copies the web folder into a fresh temporary directory, rebuilds
 * the SQLite database there from schema.sql, and serves the copy on port 8089 through start.sh;
 * Dispose stops the server and deletes the copy. Tests seed data by writing straight into that
 * database with Sql and AddUser, then drive the site over HTTP with Client, Get, Fcheck, Login and
 * PostBack. SiteCollection makes xUnit share one instance among every class in the "site"
 * collection, so their tests run one at a time against the same data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using EvreTix.Common;
using Mono.Data.Sqlite;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>
    /// 用 start.sh 在站点的临时副本上以新数据启动站点（http://127.0.0.1:8089/），测试完后停止
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each run's copy apart from the others.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "evretix-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;

        public Site()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the build output to the folder holding start.sh, which is taken as the
            // repository root.
            while (!File.Exists(Path.Combine(repo, "start.sh")))
            {
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            }
            Process.Start("cp", "-r " + repo + "/src/EvreTix/WebSite " + Root).WaitForExit();
            // Removing the copied database lets Sql's first connection create an empty file for
            // the schema to fill.
            File.Delete(Root + "/App_Data/EvreTix.db");
            Sql(File.ReadAllText(Root + "/App_Data/schema.sql"));
            // setsid gives the server its own process group, and Dispose kills that group as a
            // whole.
            server = Process.Start(new ProcessStartInfo("setsid", "bash " + repo + "/start.sh " + Root + " 8089") { UseShellExecute = false });
            // Waits until islogin answers "fail", which a running site gives a client without a
            // session. Get returns null while nothing answers, so the loop sleeps at most 240 ×
            // 0.5 s = 120 s.
            for (int i = 0; i < 240 && Fcheck(Client(), "menu=islogin") != "fail"; i++)
            {
                Thread.Sleep(500);
            }
        }

        public void Dispose()
        {
            // The leading minus sends the signal to the whole process group, stopping start.sh and
            // whatever it launched.
            Process.Start("kill", "-- -" + server.Id).WaitForExit();
            Directory.Delete(Root, true);
        }

        /// <summary>直接在站点的数据里执行SQL，参数为 @0、@1…；返回第一行第一列</summary>
        public object Sql(string sql, params object[] args)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Root + "/App_Data/EvreTix.db"))
            {
                conn.Open();
                SqliteCommand cmd = new SqliteCommand(sql, conn);
                for (int i = 0; i < args.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@" + i, args[i]);
                }
                // ExecuteScalar gives null when no row comes back and a long for COUNT(*), which
                // is why tests compare counts with 1L.
                return cmd.ExecuteScalar();
            }
        }

        public void AddUser(int id, string name, string password, int status = 0)
        {
            // The password is stored as StringHelper.MD5 of the plain text, the form the site's
            // login accepts.
            Sql("INSERT INTO ZL_User (UserID, UserName, UserPwd, Status) VALUES (@0, @1, @2, @3)", id, name, StringHelper.MD5(password), status);
        }

        /// <summary>带 Cookie 的浏览器</summary>
        public HttpClient Client()
        {
            // Each client has its own cookie container, so a new client acts as a separate browser
            // with no session.
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8089/") };
        }

        public string Get(HttpClient client, string path)
        {
            try
            {
                return client.GetAsync(path).Result.Content.ReadAsStringAsync().Result;
            }
            catch (AggregateException)
            {
                // Failures that surface as AggregateException, such as no server listening, give
                // null instead of throwing; HTTP error pages still come back as text.
                return null;
            }
        }

        public string Fcheck(HttpClient client, string query)
        {
            return Get(client, "Common/fcheck.aspx?apiKey=YOUR_API_KEY&" + query);
        }

        public string Login(HttpClient client, string name, string password)
        {
            return Fcheck(client, "menu=login&starts=0&username=" + name + "&password=" + password);
        }

        /// <summary>
        /// 像浏览器那样提交页面的表单：页面给出的隐藏字段、按钮和文件（字段名, 文件名, 内容）
        /// </summary>
        public string PostBack(HttpClient client, string path, string button, params Tuple<string, string, byte[]>[] files)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            // Fetches the page first and posts back each hidden input that has this attribute
            // order, HTML-decoded, as a WebForms postback expects.
            foreach (Match m in Regex.Matches(Get(client, path), "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                form.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
            }
            // Sending the button's name with a value marks which button was pressed.
            form.Add(new StringContent("上传"), button);
            foreach (Tuple<string, string, byte[]> file in files)
            {
                form.Add(new ByteArrayContent(file.Item3), file.Item1, file.Item2);
            }
            return client.PostAsync(path, form).Result.Content.ReadAsStringAsync().Result;
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
