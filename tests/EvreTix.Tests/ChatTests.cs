/*
 * Exercises chat in room 70 through fcheck: each user is added and logged in to get a token,
 * messages go in with sendmsg, and they are read back with getmsg. A poll that passes strid, a
 * message id, expects only the messages after it, and a private message appears only for its
 * addressee. A poll with an empty strid asks for recent messages instead. All three users log in
 * on one client, so each call names its user through usernames and ueis.
 */
using System;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>
    /// fcheck 的房间聊天：sendmsg、getmsg 带 menu=login 给的令牌
    /// </summary>
    [Collection("site")]
    public class ChatTests
    {
        private readonly Site site;

        public ChatTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// Adds the user with password "pw" plus the id, logs in, and takes the third
        /// "||"-separated part of the answer. For example, "success||ann7||X" gives X as the token.
        /// </summary>
        private string Token(HttpClient client, int id, string name)
        {
            site.AddUser(id, name, "pw" + id);
            return site.Login(client, name, "pw" + id).Split(new[] { "||" }, StringSplitOptions.None)[2];
        }

        /// <summary>
        /// pri "1" with admitName sends a private message to that user; pri "0" with an empty
        /// admitName sends to the whole room.
        /// </summary>
        private string Send(HttpClient client, string name, string token, string msg, string pri, string admitName)
        {
            return site.Fcheck(client, "menu=sendmsg&roomid=70&grade=0&usernames=" + name + "&ueis=" + token + "&msg=" + msg + "&pri=" + pri + "&admitname=" + admitName);
        }

        private string Poll(HttpClient client, string name, string token, string strid)
        {
            return site.Fcheck(client, "menu=getmsg&roomid=70&usernames=" + name + "&ueis=" + token + "&strid=" + strid);
        }

        [Fact]
        public void MessagesReachTheRoomAndPrivateOnesOnlyTheirAddressee()
        {
            var client = site.Client();
            string ann = Token(client, 70, "ann7"), bob = Token(client, 71, "bob7"), cid = Token(client, 72, "cid7");
            Assert.Matches("^Success\\|\\d\\d:\\d\\d:\\d\\d$", Send(client, "ann7", ann, "first", "0", ""));
            // Id of the first message. Later polls start after it, so "first" itself must never
            // come back.
            string first = site.Sql("SELECT MAX(id) FROM ZL_VideoMessage").ToString();
            Send(client, "ann7", ann, "later", "0", "");
            Send(client, "ann7", ann, "secret", "1", "bob7");
            // URL-encoded "1 < 2 & 3", checking that the server escapes the content in the XML and
            // that a parser decodes it back.
            Send(client, "ann7", ann, "1 %3C 2 %26 3", "0", "");

            string toBob = Poll(client, "bob7", bob, first);
            Assert.StartsWith("<XmlContent><VideoMessageList><id>", toBob);
            Assert.Contains("<SendUserName>ann7</SendUserName><VideoRoomId>70</VideoRoomId>", toBob);
            // Public messages report AdmitUserName as 0 even though admitname was sent empty.
            Assert.Contains("<IsPrivate>False</IsPrivate><AdmitUserName>0</AdmitUserName><Content>later</Content>", toBob);
            Assert.Contains("<IsPrivate>True</IsPrivate><AdmitUserName>bob7</AdmitUserName><Content>secret</Content>", toBob);
            Assert.DoesNotContain("first", toBob);
            Assert.Equal("1 < 2 & 3", System.Xml.Linq.XElement.Parse(toBob).Elements().Last().Element("Content").Value);
            // cid7 sees the public messages but not the one addressed to bob7.
            string toCid = Poll(client, "cid7", cid, first);
            Assert.Contains("<Content>later</Content>", toCid);
            Assert.DoesNotContain("secret", toCid);

            // The pause makes the earlier messages old enough that a poll with an empty strid
            // leaves them out, while "now" is kept.
            System.Threading.Thread.Sleep(1600);
            Send(client, "bob7", bob, "now", "0", "");
            string recent = Poll(client, "cid7", cid, "");
            Assert.Contains("<Content>now</Content>", recent);
            Assert.DoesNotContain("later", recent);
            // Polling from the newest id answers with an empty string rather than an empty list.
            Assert.Equal("", Poll(client, "cid7", cid, site.Sql("SELECT MAX(id) FROM ZL_VideoMessage").ToString()));
            Assert.Matches("^Success\\|\\d\\d:\\d\\d:\\d\\d$", site.Fcheck(client, "menu=PriChat"));
        }

        [Fact]
        public void AChangedTokenIsRefused()
        {
            var client = site.Client();
            string token = Token(client, 75, "dee7");
            // Swapping the first character between A and B makes the token differ in exactly one
            // place.
            string changed = (token[0] == 'A' ? "B" : "A") + token.Substring(1);
            Assert.Equal("Fail|用户信息错误！", Send(client, "dee7", changed, "hi", "0", ""));
        }
    }
}
