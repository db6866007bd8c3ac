/*
 * Checks an admin login. The ManageState cookie's AdminName and Password must match a ZL_Manager
 * row; if they don't, a message is written and the response ends.
 */
using System.Web;
using EvreTix.Common;

namespace EvreTix.BLL
{
    public class B_Admin
    {
        /// <summary>
        /// 管理员登录检查：Cookie ManageState 的 AdminName 和 Password（存储的密码）须与 ZL_Manager 相符
        /// </summary>
        public void CheckMulitLogin()
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies["ManageState"];
            // A missing cookie and a count of zero take the same branch. A null scalar converts to
            // 0 through CLng.
            if (cookie == null || DataConverter.CLng(SqlHelper.Scalar("SELECT COUNT(*) FROM ZL_Manager WHERE AdminName=@0 AND AdminPassword=@1", cookie["AdminName"], cookie["Password"])) == 0)
            {
                function.WriteErrMsg("您还没有以管理员身份登录！");
            }
        }
    }
}
