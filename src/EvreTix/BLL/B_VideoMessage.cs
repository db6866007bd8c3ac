/*
 * Reads and writes room chat messages. Both reads append Visible, so they filter to what one user
 * may see and order by id. One overload polls by send time and the other by the last id seen,
 * which GetInsert's return value can supply.
 */
using System;
using System.Collections.Generic;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_VideoMessage
    {
        /// <summary>
        /// 用户能看的消息：公开的，及他发出或发给他的私聊
        /// </summary>
        private const string Visible = " AND (IsPrivate=0 OR SendUserID=@2 OR AdmitUserId=@3) ORDER BY id";

        /// <summary>
        /// 房间里 since 之后的消息
        /// </summary>
        public List<M_VideoMessage> GetSelectByRoomId(int roomId, DateTime since, int userId)
        {
            return SqlHelper.Models<M_VideoMessage>("SELECT * FROM ZL_VideoMessage WHERE VideoRoomId=@0 AND SendDatetime>@1" + Visible, roomId, since, userId, userId.ToString());
        }

        /// <summary>
        /// 房间里 id 在 afterId 之后的消息
        /// </summary>
        public List<M_VideoMessage> GetSelectByRoomId(int roomId, int afterId, int userId)
        {
            return SqlHelper.Models<M_VideoMessage>("SELECT * FROM ZL_VideoMessage WHERE VideoRoomId=@0 AND id>@1" + Visible, roomId, afterId, userId, userId.ToString());
        }

        public int GetInsert(M_VideoMessage model)
        {
            // The insert and last_insert_rowid run in one command, because each Command opens its
            // own connection and last_insert_rowid is per connection.
            return DataConverter.CLng(SqlHelper.Scalar("INSERT INTO ZL_VideoMessage (SendUserID, VideoRoomId, SendDatetime, MsgGrade, IsPrivate, AdmitUserId, Content) VALUES (@0, @1, @2, @3, @4, @5, @6); SELECT last_insert_rowid()",
                model.SendUserID, model.VideoRoomId, model.SendDatetime, model.MsgGrade, model.IsPrivate, model.AdmitUserId, model.Content));
        }
    }
}
