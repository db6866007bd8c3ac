/*
 * Reads or deletes one room's rows in ZL_RoomInfo, with every statement filtered by RoomID.
 */
using System.Data;
using EvreTix.Common;

namespace EvreTix.BLL
{
    /// <summary>
    /// 房间的排麦队列（ZL_RoomInfo）
    /// </summary>
    public class B_RoomInfo
    {
        /// <summary>
        /// Rows come ordered by MarkNum rather than by row key.
        /// </summary>
        public DataTable GetRoomNumList(int roomId)
        {
            return SqlHelper.Table("SELECT * FROM ZL_RoomInfo WHERE RoomID=@0 ORDER BY MarkNum", roomId);
        }

        public DataTable GetRoomList(int roomId)
        {
            // rowid is SQLite's built-in row key, so rows come in key order.
            return SqlHelper.Table("SELECT * FROM ZL_RoomInfo WHERE RoomID=@0 ORDER BY rowid", roomId);
        }

        public void DeleteByOnlineUser(int roomId, int userId)
        {
            // Removes every row for that user in that room. Matching no rows is not an error.
            SqlHelper.Execute("DELETE FROM ZL_RoomInfo WHERE RoomID=@0 AND UserId=@1", roomId, userId);
        }
    }
}
