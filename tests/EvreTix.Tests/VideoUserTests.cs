/*
 * Checks fcheck's login and user-information calls and VideoApi's room calls. Each fcheck call
 * compares apiKey with the key in Config/Site.config, and the site picks up a change to that file.
 * A successful login stores a ZL_VideoUser row with an eight-digit hex LoginKey and answers
 * success||name||token, where the token is id|name|password encrypted by DESEncrypt under that
 * key.
 */
using System;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>
    /// fcheck 的登录和用户信息，VideoApi
    /// </summary>
    [Collection("site")]
    public class VideoUserTests
    {
        private readonly Site site;

        public VideoUserTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void LoginRefusesWrongUsersAndKeepsTheVideoRecord()
        {
            site.AddUser(10, "ann", "pw10");
            site.AddUser(11, "locked", "pw11", 1);
            site.AddUser(12, "bob", "pw12");
            var client = site.Client();
            Assert.Equal("key_error", site.Get(client, "Common/fcheck.aspx?apiKey=WRONG&menu=login&username=ann&password=pw10&starts=0"));
            string config = site.Root + "/Config/Site.config", option = System.IO.File.ReadAllText(config);
            // After this key swap, the tests' usual key is refused and the new one accepted; the
            // original text is written back afterwards.
            System.IO.File.WriteAllText(config, option.Replace("YOUR_API_KEY", "OTHER_KEY"));
            Assert.Equal("key_error", site.Fcheck(client, "menu=islogin"));
            Assert.Equal("fail", site.Get(client, "Common/fcheck.aspx?apiKey=OTHER_KEY&menu=islogin"));
            System.IO.File.WriteAllText(config, option);
            // An unknown user and a wrong password both give fail_0||0, and a user with Status 1
            // gives fail_1|0|.
            Assert.Equal("fail_0||0", site.Login(client, "nobody", "pw10"));
            Assert.Equal("fail_0||0", site.Login(client, "ann", "wrong"));
            Assert.Equal("fail_1|0|", site.Login(client, "locked", "pw11"));
            Assert.Equal("fail", site.Fcheck(client, "menu=islogin"));

            string answer = site.Login(client, "ann", "pw10");
            string key = (string)site.Sql("SELECT LoginKey FROM ZL_VideoUser WHERE UserID=10");
            Assert.Matches("^[0-9A-F]{8}$", key);
            // The expected token is built with the site's own DESEncrypt and the stored key; for
            // user 10 the plain text is 10|ann|pw10.
            Assert.Equal("success||ann||" + new Common_fcheck().DESEncrypt("10|ann|pw10", key), answer);
            Assert.Equal("success", site.Fcheck(client, "menu=islogin"));
            // A login from a fresh client, and one without starts, give the same answer, so the
            // key is kept and no second row is added.
            Assert.Equal(answer, site.Login(site.Client(), "ann", "pw10"));
            Assert.Equal(answer, site.Get(site.Client(), "Common/fcheck.aspx?apiKey=YOUR_API_KEY&menu=login&username=ann&password=pw10"));
            Assert.Equal(1L, site.Sql("SELECT COUNT(*) FROM ZL_VideoUser WHERE UserID=10"));

            site.Login(client, "bob", "pw12");
            // UserNum is 10000 or above, and bob's is ann's plus one. Comparing with a string
            // expects the column to come back as text.
            int ann = Convert.ToInt32(site.Sql("SELECT UserNum FROM ZL_VideoUser WHERE UserID=10"));
            Assert.True(ann >= 10000);
            Assert.Equal((ann + 1).ToString(), site.Sql("SELECT UserNum FROM ZL_VideoUser WHERE UserID=12"));
        }

        [Fact]
        public void UserInfoCallsAnswerForTheLoggedInUser()
        {
            site.Sql("INSERT INTO ZL_Group (GroupID, GroupName) VALUES (3, 'Gold')");
            // cat gets group 3, exp 5, points 6 and purse 7.5, and getuserinfo must echo each of
            // them.
            site.Sql("INSERT INTO ZL_User (UserID, UserName, UserPwd, GroupID, UserExp, UserPoint, DummyPurse) VALUES (20, 'cat', @0, 3, 5, 6, 7.5)", EvreTix.Common.StringHelper.MD5("pw20"));
            site.Sql("INSERT INTO ZL_UserBase (UserID, UserFace) VALUES (20, 'face.png')");
            var client = site.Client();
            // Without a login, getuserinfo answers with an empty string.
            Assert.Equal("", site.Fcheck(client, "menu=getuserinfo"));
            site.Login(client, "cat", "pw20");
            Assert.Equal("20", site.Fcheck(client, "menu=getuserid"));
            Assert.Equal("cat", site.Fcheck(client, "menu=getusername"));
            // No UserCode is seeded, so the element is empty.
            Assert.Equal("<UserInfo><UserID>20</UserID><UserName>cat</UserName><UserExp>5</UserExp><UserPoint>6</UserPoint><DummyPurse>7.5</DummyPurse><GroupID>3</GroupID><GroupName>Gold</GroupName><UserCode></UserCode><UserFace>face.png</UserFace></UserInfo>",
                site.Fcheck(client, "menu=getuserinfo"));
            // Both menus give the same address.
            Assert.Equal("rtmp://127.0.0.1/video", site.Fcheck(client, "menu=GetFlexServer"));
            Assert.Equal("rtmp://127.0.0.1/video", site.Fcheck(client, "menu=GetSiteUrl"));
        }

        [Fact]
        public void VideoApiGivesTheRoomConfigurationToALoggedInUser()
        {
            site.AddUser(30, "dan", "pw30");
            // Room 31 has an empty VideoServer.
            site.Sql("INSERT INTO ZL_VideoRoom (id, RoomName, VideoServer) VALUES (30, 'Red', 'rtmp://media/live'), (31, 'Blue', '')");
            var client = site.Client();
            // Without a login, GetRoomCoinfig answers false|| and GetRoomMic answers false.
            Assert.Equal("false||", site.Get(client, "Common/VideoApi.aspx?menu=GetRoomCoinfig&Roomid=30"));
            Assert.Equal("false", site.Get(client, "Common/VideoApi.aspx?menu=GetRoomMic&Roomid=30"));
            site.Login(client, "dan", "pw30");
            Assert.Equal("true|rtmp://media/live/30|Red|dan", site.Get(client, "Common/VideoApi.aspx?menu=GetRoomCoinfig&Roomid=30"));
            Assert.Equal("true|rtmp://127.0.0.1/video/31|Blue|dan", site.Get(client, "Common/VideoApi.aspx?menu=GetRoomCoinfig&Roomid=31"));
            Assert.Equal("true", site.Get(client, "Common/VideoApi.aspx?menu=GetRoomMic&Roomid=30"));
            // An unknown menu answers false||, the same as a call without a login.
            Assert.Equal("false||", site.Get(client, "Common/VideoApi.aspx?menu=other"));
        }
    }
}
