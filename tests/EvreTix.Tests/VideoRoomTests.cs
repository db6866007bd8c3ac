/*
 * Drives fcheck's video calls for halls, rooms, presence and the mic queue, seeding rows straight
 * into the tables. Presence rows in ZL_VRoom hold a room id, an IsOut flag and the last action
 * time in ActionTiem. Reading the online list removes rows that are out or idle. Several calls
 * answer "fail", "isout" or an empty string on a client without a session.
 */
using System;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>
    /// fcheck 的视频大厅、房间、在线状态和排麦队列
    /// </summary>
    [Collection("site")]
    public class VideoRoomTests
    {
        private readonly Site site;

        public VideoRoomTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void HallsAndRoomsAreListedForALoggedInUser()
        {
            site.AddUser(40, "hal", "pw40");
            // Both halls are expected in the list whatever IsUserAdmin holds.
            site.Sql("INSERT INTO ZL_VideoHall (id, Name, HallNumber, IsUserAdmin) VALUES (40, 'East', 'H1', 0), (41, 'West', 'H2', 1)");
            site.Sql("INSERT INTO ZL_VideoRoom (id, RoomName, RoomNum, IsUserAdmin, MaxPerson, MaxFootfall, Score, VideoServer, VideoHallID, Remark, OrderNum, RoomFace, IsSuo) VALUES (40, 'Low', 'R1', 0, 10, 100, 5, 'rtmp://a', 40, 'r', 1, 'f.png', 0), (41, 'High', 'R2', 1, 20, 200, 6, '', 41, '', 900, '', 1)");
            var client = site.Client();
            // Without a login, both lists are empty strings.
            Assert.Equal("", site.Fcheck(client, "menu=GetVideoHall"));
            Assert.Equal("", site.Fcheck(client, "menu=GetVideoRoom"));
            site.Login(client, "hal", "pw40");
            string halls = site.Fcheck(client, "menu=GetVideoHall");
            Assert.Contains("<VideoHallList><id>40</id><Name>East</Name><HallNumber>H1</HallNumber><IsUserAdmin>0</IsUserAdmin></VideoHallList>", halls);
            Assert.Contains("<id>41</id><Name>West</Name>", halls);
            string rooms = site.Fcheck(client, "menu=GetVideoRoom");
            // Room 41, with OrderNum 900, is expected ahead of room 40, with OrderNum 1.
            Assert.StartsWith("<XmlContent><VideoRoomList><id>41</id><RoomName>High</RoomName>", rooms);
            Assert.Contains("<VideoRoomList><id>40</id><RoomName>Low</RoomName><RoomNum>R1</RoomNum><IsUserAdmin>0</IsUserAdmin><MaxPerson>10</MaxPerson><MaxFootfall>100</MaxFootfall><Score>5</Score><VideoServer>rtmp://a</VideoServer><VideoHallID>40</VideoHallID><Remark>r</Remark><OrderNum>1</OrderNum><RoomFace>f.png</RoomFace><IsSuo>0</IsSuo></VideoRoomList>", rooms);
        }

        [Fact]
        public void PresenceDropsIdleAndOutUsersAndCallsUsersToSpeak()
        {
            site.AddUser(50, "eve", "pw50");
            site.AddUser(51, "fay", "pw51");
            site.AddUser(52, "gus", "pw52");
            // eve acted just now and fay five minutes ago, while gus is marked out; @0 and @1 hold
            // the two times.
            site.Sql("INSERT INTO ZL_VRoom (UserID, Rid, IsOut, ActionTiem) VALUES (50, 50, 0, @0), (51, 50, 0, @1), (52, 50, 1, @0)", DateTime.Now, DateTime.Now.AddMinutes(-5));
            // House 50 names user 52, gus, in ComapnyID.
            site.Sql("INSERT INTO ZL_VideoHouse (ID, ComapnyID) VALUES (50, 52)");
            var client = site.Client();
            Assert.Equal("isout", site.Fcheck(client, "menu=Getonlineuser&rid=50"));
            site.Login(client, "eve", "pw50");
            // eve has no presence row in room 51, so that room answers isout, just as it does for
            // a client without a login.
            Assert.Equal("isout", site.Fcheck(client, "menu=Getonlineuser&rid=51"));
            // Only eve is listed, and the call deletes fay's idle row and gus's out row, leaving
            // one row in room 50.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><list><usertree><userid>50</userid><username>eve</username></usertree></list>", site.Fcheck(client, "menu=Getonlineuser&rid=50"));
            Assert.Equal(1L, site.Sql("SELECT COUNT(*) FROM ZL_VRoom WHERE Rid=50"));

            // With nobody sent yet, Acceptuser answers ***fail***.
            Assert.Equal("***fail***", site.Fcheck(client, "menu=Acceptuser&rid=50"));
            Assert.Equal("fail", site.Fcheck(site.Client(), "menu=Senduser&username=eve&rid=50"));
            Assert.Equal("success", site.Fcheck(client, "menu=Senduser&username=eve&rid=50"));
            // Once eve is sent, Acceptuser answers gus, the user the house names, and only once.
            Assert.Equal("gus", site.Fcheck(client, "menu=Acceptuser&rid=50"));
            Assert.Equal("***fail***", site.Fcheck(client, "menu=Acceptuser&rid=50"));
            // fay's row was removed above, so she cannot be sent.
            Assert.Equal("fail", site.Fcheck(client, "menu=Senduser&username=fay&rid=50"));
            Assert.Equal("..........", site.Fcheck(client, "menu=GetUserSpk&rid=50"));
            Assert.Equal("OK", site.Fcheck(client, "menu=Spktxt&rid=50"));

            // exit fails for a room the user is not in. In room 50 it marks eve's row out instead
            // of deleting it.
            Assert.Equal("fail", site.Fcheck(client, "menu=exit&rid=51"));
            Assert.Equal("success", site.Fcheck(client, "menu=exit&rid=50"));
            Assert.Equal(1L, site.Sql("SELECT COUNT(*) FROM ZL_VRoom WHERE UserID=50 AND IsOut=1"));
            Assert.Equal("fail", site.Fcheck(site.Client(), "menu=Delonlineuser&username=eve&rid=50"));
            // Delonlineuser needs a login; it succeeds for eve and fails for fay, who has no row
            // left.
            Assert.Equal("success", site.Fcheck(client, "menu=Delonlineuser&username=eve&rid=50"));
            Assert.Equal("fail", site.Fcheck(client, "menu=Delonlineuser&username=fay&rid=50"));
            // With eve no longer active, room 50 answers isout again.
            Assert.Equal("isout", site.Fcheck(client, "menu=Getonlineuser&rid=50"));
        }

        [Fact]
        public void MicQueueListsTheRoomsUsers()
        {
            site.AddUser(60, "ida", "pw60");
            site.AddUser(61, "jon", "pw61");
            // ida has MarkNum 2 and IsUpMark 0; jon has MarkNum 1 and IsUpMark 1.
            site.Sql("INSERT INTO ZL_RoomInfo (RoomID, UserId, MarkNum, IsUpMark) VALUES (60, 60, 2, 0), (60, 61, 1, 1)");
            var client = site.Client();
            string ida = "<root><MarkNum>2</MarkNum><UserId>60</UserId><UserName>ida</UserName><IsUpMark>0</IsUpMark></root>";
            string jon = "<root><MarkNum>1</MarkNum><UserId>61</UserId><UserName>jon</UserName><IsUpMark>1</IsUpMark></root>";
            // RoomUserQueue puts jon first while RoomUserList keeps ida first; both run on a
            // client that never logged in.
            Assert.Equal("<UserList>" + jon + ida + "</UserList>", site.Fcheck(client, "menu=RoomUserQueue&rid=60"));
            Assert.Equal("<UserList>" + ida + jon + "</UserList>", site.Fcheck(client, "menu=RoomUserList&rid=60"));
            // The lower-case menu name still removes ida from the room's list.
            site.Fcheck(client, "menu=delonlineuser&rid=60&username=ida");
            Assert.Equal("<UserList>" + jon + "</UserList>", site.Fcheck(client, "menu=RoomUserList&rid=60"));
        }
    }
}
