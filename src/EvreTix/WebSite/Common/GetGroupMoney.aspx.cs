/*
 * Returns, as plain text, the group-buy price for a product and a requested group size. Page_Load
 * reads proid and groupnum, loads the product's price tiers and writes the chosen tier's price
 * with two decimals.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Common;
using EvreTix.Components;

public class Common_GetGroupMoney : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
    protected B_ZL_GroupBuy gll = new B_ZL_GroupBuy();


    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["proid"] != null && Request.QueryString["groupnum"] != null)
        {
            int ProID = DataConverter.CLng(Request.QueryString["proid"]);
            int Num = DataConverter.CLng(Request.QueryString["groupnum"]);

            DataTable dt = gll.GetGroupBuyByShopID(ProID);
            if (dt.Rows.Count == 0)
            {
                // With no tiers nothing is written, so the response body is empty.
                return;
            }
            // The first row, in table order, whose number is at least groupnum wins. If none
            // qualifies, index stays 0 and the first row's price is used. With numbers 5, 10, 20
            // and groupnum 8, row 1 wins.
            int index = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int number = DataConverter.CLng(dt.Rows[i]["number"]);
                if (number >= Num)
                {
                    index = i;
                    break;
                }
            }
            string Money = DataConverter.CDouble(dt.Rows[index]["price"]).ToString("F2") ;

            Response.Write(Money);
        }
    }
}
