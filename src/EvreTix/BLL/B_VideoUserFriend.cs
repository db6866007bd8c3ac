/*
 * Reads and adds rows of the friend table ZL_VideoUserFriend.
 */
using System.Data;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    /// <summary>
    /// 好友：一行 {UserId, FriendId} 表示 UserId 是 FriendId 的好友
    /// </summary>
    public class B_VideoUserFriend
    {
        /// <summary>
        /// Matching on FriendId returns the rows whose UserId is a friend of userId.
        /// </summary>
        public DataTable SelectFriend(int userId)
        {
            return SqlHelper.Table("SELECT * FROM ZL_VideoUserFriend WHERE FriendId=@0", userId);
        }

        public DataTable SelectMSR(int userId)
        {
            // Matching on UserId gives the reverse direction: the rows where userId is someone
            // else's friend.
            return SqlHelper.Table("SELECT * FROM ZL_VideoUserFriend WHERE UserId=@0", userId);
        }

        public void GetInsert(M_VideoUserFriend model)
        {
            SqlHelper.Execute("INSERT INTO ZL_VideoUserFriend (UserId, FriendId, UserGroupId, AddTime) VALUES (@0, @1, @2, @3)", model.UserId, model.FriendId, model.UserGroupId, model.AddTime);
        }
    }
}
