/*
 * Friend link row: UserId is a friend of FriendId, added at AddTime.
 */
using System;

namespace EvreTix.Model
{
    public class M_VideoUserFriend
    {
        public int UserId { get; set; }
        public int FriendId { get; set; }
        public int UserGroupId { get; set; }
        public DateTime AddTime { get; set; }
    }
}
