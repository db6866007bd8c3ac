/*
 * Checks fcheck's friend calls against rows in ZL_VideoUserFriend, added either through AddFriend
 * by a logged-in user or straight into the database. Each test uses its own user ids because every
 * class in the "site" collection shares one site and one database.
 */
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>
    /// fcheck 的好友：一行 {UserId, FriendId} 表示 UserId 是 FriendId 的好友
    /// </summary>
    [Collection("site")]
    public class FriendTests
    {
        private readonly Site site;

        public FriendTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void AddedFriendsAreListed()
        {
            site.AddUser(80, "amy8", "pw80");
            site.AddUser(81, "ben8", "pw81");
            site.AddUser(82, "cal8", "pw82");
            var client = site.Client();
            // Before any login, the list is an empty string, not an empty document.
            Assert.Equal("", site.Fcheck(client, "menu=GetFrient&ID=80"));
            site.Login(client, "amy8", "pw80");
            // AddFriend adds the named user to the friend list of the logged-in amy8.
            site.Fcheck(client, "menu=AddFriend&username=ben8");
            site.Fcheck(client, "menu=AddFriend&username=cal8");
            Assert.Equal("<XmlContent><HaoYou><UserID>81</UserID><UserName>ben8</UserName></HaoYou><HaoYou><UserID>82</UserID><UserName>cal8</UserName></HaoYou></XmlContent>", site.Fcheck(client, "menu=GetFrient&ID=80"));
            // GetMSR with ID=81 answers with user 81 alone, ben8.
            Assert.Equal("<XmlContent><MSR><UserID>81</UserID><UserName>ben8</UserName></MSR></XmlContent>", site.Fcheck(client, "menu=GetMSR&ID=81"));
            string admin = site.Fcheck(client, "menu=GetAdmin");
            // The test only checks that the three users appear in id order, because other tests
            // add their own users to the same table.
            Assert.Contains("<HaoYou><UserID>80</UserID><UserName>amy8</UserName></HaoYou><HaoYou><UserID>81</UserID><UserName>ben8</UserName></HaoYou><HaoYou><UserID>82</UserID><UserName>cal8</UserName></HaoYou>", admin);
        }

        [Fact]
        public void FriendListCallsWriteOneDocument()
        {
            site.AddUser(85, "dot8", "pw85");
            site.AddUser(86, "eli8", "pw86");
            site.AddUser(87, "fin8", "pw87");
            // Only eli8 gets a ZL_UserBase row, so fin8's sex and province come back as empty
            // elements.
            site.Sql("INSERT INTO ZL_UserBase (UserID, UserSex, Province) VALUES (86, '1', 'Kent')");
            site.Sql("INSERT INTO ZL_VideoUserFriend (UserId, FriendId) VALUES (86, 85), (87, 85)");
            // eli8 logs in on a separate client, so its FriendStatus reads 1; fin8 never logs in
            // and reads 0.
            site.Login(site.Client(), "eli8", "pw86");
            var client = site.Client();
            site.Login(client, "dot8", "pw85");
            string friends = "<XmlContent><FriendList><FriendID>86</FriendID><FriendName>eli8</FriendName><FriendStatus>1</FriendStatus><FriendSex>1</FriendSex><FriendProvince>Kent</FriendProvince></FriendList>"
                + "<FriendList><FriendID>87</FriendID><FriendName>fin8</FriendName><FriendStatus>0</FriendStatus><FriendSex></FriendSex><FriendProvince></FriendProvince></FriendList></XmlContent>";
            // All three menus must write the same document for the logged-in dot8.
            Assert.Equal(friends, site.Fcheck(client, "menu=GetFriend"));
            Assert.Equal(friends, site.Fcheck(client, "menu=GetFriendByName"));
            Assert.Equal(friends, site.Fcheck(client, "menu=GetFriendByID"));
        }
    }
}
