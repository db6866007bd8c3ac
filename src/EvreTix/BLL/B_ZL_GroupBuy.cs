/*
 * Reads group-buy price tiers for one product. An unknown ShopID gives an empty table.
 */
using System.Data;
using EvreTix.Common;

namespace EvreTix.BLL
{
    public class B_ZL_GroupBuy
    {
        /// <summary>
        /// 商品的团购价格档（number, price），按人数升序
        /// </summary>
        public DataTable GetGroupBuyByShopID(int shopId)
        {
            return SqlHelper.Table("SELECT number, price FROM ZL_GroupBuy WHERE ShopID=@0 ORDER BY number", shopId);
        }
    }
}
