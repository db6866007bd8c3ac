/*
 * Answers video-room queries with short text replies chosen by the menu query value.
 * GetRoomCoinfig returns a login flag, stream address, room name and user name joined by |.
 * GetRoomMic returns true or false by login state, and any other menu value gets false||.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.Components;
public class Common_VideoApi : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
    protected B_User ull = new B_User();
    protected B_VideoRoom vll = new B_VideoRoom();


    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["menu"] != null && Request.QueryString["menu"] == "GetRoomCoinfig")
        {
            string LoginSign = "false";
            if (ull.CheckLogin())
            {
                LoginSign = "true";

                int romid = DataConverter.CLng(Request.QueryString["Roomid"]);

                M_VideoRoom dri = vll.GetSelect(romid);
                string roomname = dri.RoomName;
                string serv = dri.VideoServer.ToString();
                // An empty VideoServer falls back to the site-wide Videourl.
                if (serv == "")
                {
                    serv = SiteConfig.SiteOption.Videourl;
                }
                // Example: server S, room id 7 named Lobby, user u1 gives true|S/7|Lobby|u1.
                string RoomConfigArr = LoginSign+"|" + serv + "/" + dri.id.ToString() + "|" + roomname.ToString() + "|" + ull.GetLogin().UserName;
                Response.Write(RoomConfigArr);
            }
            else {
                Response.Write("false||");
            }

            // This return keeps the trailing false|| below from being appended.
            return;
        }
        if (Request.QueryString["menu"] == "GetRoomMic")
        {
            if (ull.CheckLogin())
            {
                int UserId = ull.GetLogin().UserID;
                int romid = DataConverter.CLng(Request.QueryString["Roomid"]);
                M_VideoRoom dri = vll.GetSelect(romid);
                Response.Write("true");
            }
            else {
                Response.Write("false");
            }
            return;
        }
        Response.Write("false||");
    }
}
