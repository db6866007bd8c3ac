/*
 * Site-wide helpers for the root path, error output and the login rule.
 */
using System;
using System.Web;
using EvreTix.BLL;

namespace EvreTix.Common
{
    public static class function
    {
        /// <summary>
        /// 站点的虚拟根路径，以 / 结尾
        /// </summary>
        public static string ApplicationRootPath
        {
            // At the site root the virtual path is "/", which is left as it is; under "/app" it
            // becomes "/app/".
            get { return VirtualPathUtility.AppendTrailingSlash(HttpRuntime.AppDomainAppVirtualPath); }
        }

        /// <summary>
        /// 显示信息并结束输出
        /// </summary>
        public static void WriteErrMsg(string msg)
        {
            HttpContext.Current.Response.Write(msg);
            // Response.End stops the request, so callers do not continue past a failed check.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 访问规则：未登录的用户不能访问
        /// </summary>
        public static void AccessRulo()
        {
            new B_User().CheckIsLogin();
        }
    }
}
