/*
 * Keeps site-user login state in the UserState cookie and looks users up. SetLoginState writes the
 * id and the stored password. On later requests GetLogin reloads that user and accepts the cookie
 * only while the stored password still equals the cookie's, so a password change drops old
 * cookies. CheckLogin, CheckIsLogin and the friend helpers all build on GetLogin.
 */
using System;
using System.Data;
using System.Web;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_User
    {
        /// <summary>
        /// 保存登录状态：Cookie UserState 存用户ID和密码，type 为 "Day" 时保持一天
        /// </summary>
        public void SetLoginState(M_UserInfo user, string type)
        {
            HttpCookie cookie = new HttpCookie("UserState");
            cookie["UserID"] = user.UserID.ToString();
            cookie["Password"] = user.UserPwd;
            // Any type other than "Day" leaves Expires unset, which gives a session cookie that
            // the browser drops when it closes.
            if (type == "Day")
            {
                cookie.Expires = DateTime.Now.AddDays(1);
            }
            HttpContext.Current.Response.Cookies.Add(cookie);
        }

        /// <summary>
        /// 当前登录的用户，未登录时为空实体
        /// </summary>
        public M_UserInfo GetLogin()
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies["UserState"];
            if (cookie != null)
            {
                // A missing or non-numeric UserID converts to 0, and that id is looked up.
                M_UserInfo user = GetUserByUserID(DataConverter.CLng(cookie["UserID"]));
                // IsNull is true only when no row filled the entity, so a deleted user and a
                // changed password both fall through to the empty entity.
                if (!user.IsNull && user.UserPwd == cookie["Password"])
                {
                    return user;
                }
            }
            return new M_UserInfo();
        }

        public bool CheckLogin()
        {
            return !GetLogin().IsNull;
        }

        public void CheckIsLogin()
        {
            if (!CheckLogin())
            {
                function.WriteErrMsg("您还没有登录，请先登录！");
            }
        }

        /// <summary>
        /// 用户名和密码正确时返回用户，否则为空实体
        /// </summary>
        public M_UserInfo AuthenticateUser(string userName, string password)
        {
            M_UserInfo user = GetUserByName(userName);
            // The typed password is hashed to upper-case hex, and ValidateMD5 ignores case. For an
            // unknown name the stored UserPwd is "", whose length is neither 16 nor 32, so it is
            // compared whole against 32 characters and the check fails.
            return StringHelper.ValidateMD5(user.UserPwd, StringHelper.MD5(password)) ? user : new M_UserInfo();
        }

        public M_UserInfo GetUserByName(string userName)
        {
            return SqlHelper.Model<M_UserInfo>("SELECT * FROM ZL_User WHERE UserName=@0", userName);
        }

        public M_UserInfo GetUserIDByUserName(string userName)
        {
            return GetUserByName(userName);
        }

        public M_UserInfo GetUserByUserID(int userID)
        {
            return SqlHelper.Model<M_UserInfo>("SELECT * FROM ZL_User WHERE UserID=@0", userID);
        }

        public M_Uinfo GetUserBaseByuserid(int userID)
        {
            return SqlHelper.Model<M_Uinfo>("SELECT * FROM ZL_UserBase WHERE UserID=@0", userID);
        }

        public DataTable GetUserInfos()
        {
            return SqlHelper.Table("SELECT UserID, UserName FROM ZL_User ORDER BY UserID");
        }

        /// <summary>
        /// 当前登录用户的UserID（一行）
        /// </summary>
        public DataTable GetFriendID()
        {
            return SqlHelper.Table("SELECT UserID FROM ZL_User WHERE UserID=@0", GetLogin().UserID);
        }

        /// <summary>
        /// 当前登录用户的好友
        /// </summary>
        public DataTable GetAllFriend()
        {
            return GetFriendByUserName(GetLogin().UserName);
        }

        /// <summary>
        /// 该用户的好友：好友表一行 {UserId, FriendId} 表示 UserId 是 FriendId 的好友
        /// </summary>
        public DataTable GetFriendByUserName(string userName)
        {
            // Joining on FriendId keeps the rows where the named user is the FriendId, so each
            // row's UserId is one of that user's friends. Only friend-table columns are returned.
            return SqlHelper.Table("SELECT f.* FROM ZL_VideoUserFriend f JOIN ZL_User u ON u.UserID=f.FriendId WHERE u.UserName=@0", userName);
        }

        /// <summary>
        /// 当前登录用户的基本信息
        /// </summary>
        public M_Uinfo GetFriend()
        {
            // M_Uinfo has no IsNull flag, so a missing row shows up only as empty strings.
            return GetUserBaseByuserid(GetLogin().UserID);
        }
    }
}
