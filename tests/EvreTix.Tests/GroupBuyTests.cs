/*
 * Reads group-buy prices from GetGroupMoney.aspx for product 1, which has two tiers: 20 buyers at
 * 80 and 10 buyers at 90.
 */
using Xunit;

namespace EvreTix.Tests
{
    [Collection("site")]
    public class GroupBuyTests
    {
        private readonly Site site;

        public GroupBuyTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void PriceOfTheFirstTierThatReachesTheNumber()
        {
            site.Sql("INSERT INTO ZL_GroupBuy (ShopID, number, price) VALUES (1, 20, 80), (1, 10, 90)");
            var client = site.Client();
            // A group of 15 expects 80.00, and groups of 5 and 25 expect 90.00. Without groupnum
            // the answer is empty.
            Assert.Equal("80.00", site.Get(client, "Common/GetGroupMoney.aspx?proid=1&groupnum=15"));
            Assert.Equal("90.00", site.Get(client, "Common/GetGroupMoney.aspx?proid=1&groupnum=5"));
            Assert.Equal("90.00", site.Get(client, "Common/GetGroupMoney.aspx?proid=1&groupnum=25"));
            Assert.Equal("", site.Get(client, "Common/GetGroupMoney.aspx?proid=1"));
        }
    }
}
