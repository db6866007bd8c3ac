/*
 * Reads and adds video-member rows in ZL_VideoUser, which are tied to site users by UserID.
 */
using System;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_VideoUser
    {
        public M_VideoUser GetSelectByUserId(int userId)
        {
            return SqlHelper.Model<M_VideoUser>("SELECT * FROM ZL_VideoUser WHERE UserID=@0", userId);
        }

        /// <summary>
        /// 最新的视频会员编号，没有时为空
        /// </summary>
        public string GetBackUserNum()
        {
            // The highest ID counts as latest. With an empty table the scalar is null, and
            // Convert.ToString turns that into "".
            return Convert.ToString(SqlHelper.Scalar("SELECT UserNum FROM ZL_VideoUser ORDER BY ID DESC LIMIT 1"));
        }

        public int GetInsert(M_VideoUser model)
        {
            // Writes the nine columns from the model as they are and returns the new ID through
            // last_insert_rowid in the same command.
            return DataConverter.CLng(SqlHelper.Scalar("INSERT INTO ZL_VideoUser (UserID, UserGrade, UserNum, UserFall, Status, Score, GradeEndTime, Experience, LoginKey) VALUES (@0, @1, @2, @3, @4, @5, @6, @7, @8); SELECT last_insert_rowid()",
                model.UserID, model.UserGrade, model.UserNum, model.UserFall, model.Status, model.Score, model.GradeEndTime, model.Experience, model.LoginKey));
        }

        /// <summary>
        /// 当前登录用户的视频会员信息
        /// </summary>
        public M_VideoUser GetVideoFriend()
        {
            // With no login, UserID is 0, so an empty model comes back unless some row has UserID
            // 0.
            return GetSelectByUserId(new B_User().GetLogin().UserID);
        }
    }
}
