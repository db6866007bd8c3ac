/*
 * Chat message row. AdmitUserId is a string, so B_VideoMessage binds the user id as text to
 * compare against it.
 */
using System;

namespace EvreTix.Model
{
    public class M_VideoMessage
    {
        public int id { get; set; }
        public int SendUserID { get; set; }
        public int VideoRoomId { get; set; }
        public DateTime SendDatetime { get; set; }
        public int MsgGrade { get; set; }
        public bool IsPrivate { get; set; }
        public string AdmitUserId { get; set; } = "";
        public string Content { get; set; } = "";
    }
}
