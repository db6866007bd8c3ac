/*
 * Serves a video-chat client through one query-string API: when apiKey equals
 * SiteConfig.SiteOption.ApiKey, the menu parameter picks one action, which answers with plain text
 * or hand-built XML. Login issues a token: "UserID|username|password" DES-encrypted under the
 * LoginKey in the user's video-user record. getmsg and sendmsg take that token back as ueis, with
 * the name as usernames, and getUserByDESDecryptInfo decrypts it and rechecks name and password.
 * Several other actions use the login state reported by buser.CheckLogin and GetLogin. Room
 * presence lives in B_VRoom rows; Getonlineuser refreshes and purges them, and other actions set
 * their IsOut and Spack flags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using EvreTix.BLL;
using EvreTix.Model;
using EvreTix.Common;
using System.Data;
using System.Security.Cryptography;
using System.IO;
using System.Security.Principal;
using EvreTix.Components;

public partial class Common_fcheck : System.Web.UI.Page
{
    #region
    /// <summary>
    /// Business-layer helpers shared by the menu cases and by the helper methods below; ASP.NET
    /// creates a new Page object for every request, so each call gets fresh instances.
    /// </summary>
    private B_User buser = new B_User();
    private B_VRoom rll = new B_VRoom();
    private B_VideoHouse hll = new B_VideoHouse();
    private B_Group gll = new B_Group();
    private B_VideoUser bvu = new B_VideoUser();
    private B_VideoMessage bvm = new B_VideoMessage();
    private B_VideoUserFriend bvuf = new B_VideoUserFriend();
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without an apiKey parameter this method writes nothing; with one, the response is ended
        // at the bottom whatever the key or menu.
        if (Request.QueryString["apiKey"] != null)
        {
            string key = Request.QueryString["apiKey"];
            string ykey = SiteConfig.SiteOption.ApiKey;
            // Plain string comparison against the configured key; on a mismatch no menu action
            // runs and the body is just key_error.
            if (key == ykey)
            {
                // Read once before the switch; only the islogin case uses this value, while the
                // other gated cases call CheckLogin again.
                bool islogin = buser.CheckLogin();

                // String matching in a C# switch is case-sensitive, so Delonlineuser and
                // delonlineuser are separate actions; a missing or unknown menu reaches default
                // and the body stays empty.
                switch (Request.QueryString["menu"])
                {
                    case "login":
                        // Response.End stops the request at once, so the ToString and Trim calls
                        // below are never reached with a missing field.
                        if (Request["username"] == null)
                        {
                            Response.End();
                        }
                        if (Request["password"] == null)
                        {
                            Response.End();
                        }
                        #region
                        // Both values are trimmed, so spaces around the password are dropped
                        // before authentication and before the password is put into the token.
                        string username = Request["username"].ToString().Trim();
                        string password = Request["password"].ToString().Trim();
                        string starts = (Request["starts"] ?? "").Trim();
                        M_UserInfo ModelU = new M_UserInfo();
                        // An unknown user name and a wrong password both give the same fail_0||0
                        // reply; an account whose Status is not 0 gets fail_1|0| instead.
                        if (buser.GetUserIDByUserName(username).UserID <= 0)
                        {
                            Response.Write("fail_0||0");
                            Response.End();
                            return;
                        }
                        else
                        {
                            // AuthenticateUser receives the trimmed plain password; its IsNull
                            // flag is what separates a failed check from a found account.
                            ModelU = buser.AuthenticateUser(username, password);
                            if (ModelU.IsNull)
                            {
                                Response.Write("fail_0||0");
                                break;
                            }
                            else
                            {
                                if (ModelU.Status != 0)
                                {
                                    Response.Write("fail_1|0|");
                                    break;
                                }
                                else
                                {
                                    // SetLoginState runs before the video-user record is created
                                    // and before the success reply, so whatever state it records
                                    // is already in place when the client reads success.
                                    buser.SetLoginState(ModelU,"Day");
                                    #endregion 登录用户管理
                                    #region 追加视频会员信息到M_VideoUser表里
                                    // The token needs this user's video-user row, because that row
                                    // holds the LoginKey; an ID of 0 or less means there is no row
                                    // yet, so one is built with starting values.
                                    M_VideoUser modelV = bvu.GetSelectByUserId(ModelU.UserID);
                                    if (modelV.ID <= 0)
                                    {
                                        modelV.UserID = ModelU.UserID;
                                        modelV.UserGrade = 0;
                                        string Num = "";
                                        // User numbers follow on from GetBackUserNum with a floor
                                        // of 10000: null or a value below 10000 gives "10000", and
                                        // "10023" gives "10024".
                                        string NumBack = bvu.GetBackUserNum();
                                        if (NumBack == null || DataConverter.CLng(NumBack) < 10000)
                                        {
                                            Num = "10000";
                                        }
                                        else
                                        {
                                            Num = (DataConverter.CLng(NumBack) + 1).ToString();
                                        }
                                        modelV.UserNum = Num;                           //用户编号
                                        modelV.UserFall = 0;                                   //下线数量 
                                        modelV.Status = 1;                                     //实名                               
                                        modelV.Score = 0;                                       //积分
                                        modelV.GradeEndTime = System.DateTime.Now.ToString();//升级具有时间
                                        modelV.Experience = 0;                                 //经验
                                        //生成KEY
                                        byte[] keyBytes = new byte[4];
                                        // Four random bytes become eight hex characters, for
                                        // example 0x1F,0xA0,0x03,0xC4 → "1F-A0-03-C4" →
                                        // "1FA003C4". As ASCII, those eight characters give the
                                        // 8-byte key and IV that DESEncrypt and DESDecrypt
                                        // require.
                                        new RNGCryptoServiceProvider().GetBytes(keyBytes);
                                        string LoginKey = BitConverter.ToString(keyBytes).Replace("-", "");
                                        modelV.LoginKey = LoginKey;
                                        // modelV keeps the generated LoginKey in memory, and the
                                        // token below is built from that in-memory value.
                                        bvu.GetInsert(modelV);
                                    }
                                    #endregion
                                    // Reply format is success||UserName||token. For example,
                                    // UserID 42, name amy and password pw1 give "42|amy|pw1",
                                    // which is 10 bytes; that pads to 16 bytes and comes out as 32
                                    // hex characters. getUserByDESDecryptInfo later splits the
                                    // token on '|' into those three parts. If encryption fails,
                                    // the token part is empty.
                                    Response.Write("success||" + ModelU.UserName.ToString() + "||" + DESEncrypt(ModelU.UserID + "|" + username + "|" + password, modelV.LoginKey));
                                    Response.Flush();
                                    Response.End();
                                    break;
                                }
                            }
                        }
                        break;
                    // Answers success or fail from the value read before the switch, without a
                    // second CheckLogin call.
                    case "islogin"://验证在线
                        if (!islogin)
                        {
                            Response.Write("fail");
                        }
                        else if (islogin)
                        {
                            Response.Write("success");
                        }
                        else
                        {
                            Response.Write("fail");
                        }               

                        break;
                    // The body holds nothing except the current server time, in 24-hour HH:mm:ss
                    // form after Success|.
                    case "PriChat"://ZL Command 私聊,配合getmsg,sendmsg   
                        Response.Write("Success|" + DateTime.Now.ToString("HH:mm:ss"));
                        Response.Flush();
                        Response.End();

                        break;
                    case "exit":
                        // Marks the caller's presence row in room rid as left with IsOut=1; the
                        // purge in Getonlineuser deletes it later. Both filter values are ints, so
                        // the filter text contains only numbers.
                        int exitUserID = buser.GetLogin().UserID;
                        int roomID = DataConverter.CLng(Request.QueryString["rid"]);
                        DataTable dtexit = rll.Select_Where("UserID=" + exitUserID + " and Rid=" + roomID + "", "*", "");
                        if (dtexit.Rows.Count > 0)
                        {
                            int ryid = DataConverter.CLng(dtexit.Rows[0]["ID"]);
                            M_VRoom Model = rll.GetSelect(ryid);
                            Model.IsOut = 1;
                            rll.GetUpdate(Model);
                            Response.Write("success");
                        }
                        else
                        {
                            Response.Write("fail");
                        }

                        break;
                    case "getuserinfo":

                        // Builds a UserInfo fragment with no XML declaration; when not logged in
                        // the body stays empty, the same as in the other gated list actions.
                        // UserCode is always written empty.
                        if (buser.CheckLogin())
                        {
                            M_UserInfo userinfo = buser.GetLogin();
                            StringBuilder Sb_c = new StringBuilder();
                            Sb_c.Append("<UserInfo>");
                            Sb_c.Append("<UserID>" + userinfo.UserID + "</UserID>");
                            Sb_c.Append("<UserName>" + userinfo.UserName + "</UserName>");
                            Sb_c.Append("<UserExp>" + userinfo.UserExp.ToString() + "</UserExp>");
                            Sb_c.Append("<UserPoint>" + userinfo.UserPoint.ToString() + "</UserPoint>");
                            Sb_c.Append("<DummyPurse>" + userinfo.DummyPurse.ToString() + "</DummyPurse>");
                            Sb_c.Append("<GroupID>" + userinfo.GroupID.ToString() + "</GroupID>");
                            // Group name and face come from two more lookups, one keyed by GroupID
                            // and one by UserID.
                            string GroupName = gll.GetByID(userinfo.GroupID).GroupName;
                            Sb_c.Append("<GroupName>" + GroupName + "</GroupName>");
                            Sb_c.Append("<UserCode></UserCode>");

                            EvreTix.Model.M_Uinfo ModelF = buser.GetUserBaseByuserid(userinfo.UserID);
                            Sb_c.Append("<UserFace>" + ModelF.UserFace + "</UserFace>");

                            Sb_c.Append("</UserInfo>");
                            Response.Write(Sb_c.ToString());
                        }
                        else
                        {
                            StringBuilder Sb = new StringBuilder();
                            Sb.Append("");
                            Response.Write(Sb.ToString());
                        }
                        break;
                    case "GetVideoHall":
                        if (buser.CheckLogin())
                        {
                            StringBuilder Sb = new StringBuilder();
                            B_VideoHall vh = new B_VideoHall();
                            // One VideoHallList element per hall, in the order Select_All returns
                            // them; with no halls the body is just an empty XmlContent element.
                            DataTable dt = vh.Select_All();
                            Sb.Append("<XmlContent>");
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                Sb.Append("<VideoHallList>");
                                Sb.Append("<id>" + dt.Rows[i]["id"] + "</id>");
                                Sb.Append("<Name>" + dt.Rows[i]["Name"] + "</Name>");
                                Sb.Append("<HallNumber>" + dt.Rows[i]["HallNumber"] + "</HallNumber>");
                                Sb.Append("<IsUserAdmin>" + dt.Rows[i]["IsUserAdmin"] + "</IsUserAdmin>");
                                Sb.Append("</VideoHallList>");
                            }
                            Sb.Append("</XmlContent>");
                            Response.Write(Sb.ToString());
                        }
                        else
                        {
                            StringBuilder Sb = new StringBuilder();
                            Sb.Append("");
                            Response.Write(Sb.ToString());
                        }
                        break;
                    case "GetAdmin":
                        if (buser.CheckLogin())
                        {
                            StringBuilder Sb = new StringBuilder();
                            // Every row of GetUserInfos becomes a HaoYou element that carries only
                            // UserID and UserName.
                            DataTable dt = buser.GetUserInfos();
                            Sb.Append("<XmlContent>");
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                Sb.Append("<HaoYou>");
                                Sb.Append("<UserID>" + dt.Rows[i]["UserID"] + "</UserID>");
                                Sb.Append("<UserName>" + dt.Rows[i]["UserName"] + "</UserName>");
                                Sb.Append("</HaoYou>");
                            }
                            Sb.Append("</XmlContent>");
                            Response.Write(Sb.ToString());
                        }
                        else
                        {
                            StringBuilder Sb = new StringBuilder();
                            Sb.Append("");
                            Response.Write(Sb.ToString());
                        }
                        break;
                    case "GetFrient":
                        if (buser.CheckLogin())
                        {
                            StringBuilder Sb = new StringBuilder();
                            // The user whose friends are listed comes from the ID query parameter,
                            // not from the login, which only opens the gate. Each row needs one
                            // more GetUserByUserID call to get the name.
                            int UserID = DataConverter.CLng(Request.QueryString["ID"]);
                            DataTable dt = bvuf.SelectFriend(UserID);
                            Sb.Append("<XmlContent>");
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                Sb.Append("<HaoYou>");
                                Sb.Append("<UserID>" + dt.Rows[i]["UserID"] + "</UserID>");
                                Sb.Append("<UserName>" + buser.GetUserByUserID(DataConverter.CLng(dt.Rows[i]["UserID"])).UserName + "</UserName>");
                                Sb.Append("</HaoYou>");
                            }
                            Sb.Append("</XmlContent>");
                            Response.Write(Sb.ToString());
                        }
                        else
                        {
                            StringBuilder Sb = new StringBuilder();
                            Sb.Append("");
                            Response.Write(Sb.ToString());
                        }
                        break;
                    case "GetMSR":
                        if (buser.CheckLogin())
                        {
                            StringBuilder Sb = new StringBuilder();
                            int UserID = DataConverter.CLng(Request.QueryString["ID"]);
                            // Same shape as GetFrient, but the rows come from SelectMSR and each
                            // entry is wrapped in MSR.
                            DataTable dt = bvuf.SelectMSR(UserID);
                            Sb.Append("<XmlContent>");
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                Sb.Append("<MSR>");
                                string msrUserName = buser.GetUserByUserID(DataConverter.CLng(dt.Rows[i]["UserID"])).UserName;
                                Sb.Append("<UserID>" + dt.Rows[i]["UserID"] + "</UserID>");
                                Sb.Append("<UserName>" + msrUserName + "</UserName>");
                                Sb.Append("</MSR>");
                            }
                            Sb.Append("</XmlContent>");
                            Response.Write(Sb.ToString());
                        }
                        else
                        {
                            StringBuilder Sb = new StringBuilder();
                            Sb.Append("");
                            Response.Write(Sb.ToString());
                        }
                        break;
                    case "GetVideoRoom":

                        if (buser.CheckLogin())
                        {
                            StringBuilder Sb = new StringBuilder();
                            B_VideoRoom vr = new B_VideoRoom();
                            DataTable dt = vr.Select_All();
                            // Sorting through DefaultView and ToTable produces a new table ordered
                            // by OrderNum, highest first; rooms with 5, 9 and 1 come out as 9, 5,
                            // 1.
                            dt.DefaultView.Sort = "OrderNum desc";
                            dt = dt.DefaultView.ToTable();
                            Sb.Append("<XmlContent>");
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                Sb.Append("<VideoRoomList>");
                                Sb.Append("<id>" + dt.Rows[i]["id"] + "</id>");
                                Sb.Append("<RoomName>" + dt.Rows[i]["RoomName"] + "</RoomName>");
                                Sb.Append("<RoomNum>" + dt.Rows[i]["RoomNum"] + "</RoomNum>");
                                Sb.Append("<IsUserAdmin>" + dt.Rows[i]["IsUserAdmin"] + "</IsUserAdmin>");
                                Sb.Append("<MaxPerson>" + dt.Rows[i]["MaxPerson"] + "</MaxPerson>");
                                Sb.Append("<MaxFootfall>" + dt.Rows[i]["MaxFootfall"] + "</MaxFootfall>");
                                Sb.Append("<Score>" + dt.Rows[i]["Score"] + "</Score>");
                                Sb.Append("<VideoServer>" + dt.Rows[i]["VideoServer"] + "</VideoServer>");
                                Sb.Append("<VideoHallID>" + dt.Rows[i]["VideoHallID"] + "</VideoHallID>");
                                Sb.Append("<Remark>" + dt.Rows[i]["Remark"] + "</Remark>");
                                Sb.Append("<OrderNum>" + dt.Rows[i]["OrderNum"] + "</OrderNum>");
                                Sb.Append("<RoomFace>" + dt.Rows[i]["RoomFace"] + "</RoomFace>");
                                Sb.Append("<IsSuo>" + dt.Rows[i]["IsSuo"] + "</IsSuo>");
                                Sb.Append("</VideoRoomList>");
                            }
                            Sb.Append("</XmlContent>");
                            Response.Write(Sb.ToString());
                        }
                        else
                        {
                            StringBuilder Sb = new StringBuilder();
                            Sb.Append("");
                            Response.Write(Sb.ToString());
                        }
                        break;
                    case "getuserid":
                        // Written straight from GetLogin, with no CheckLogin test in front of it;
                        // the same holds for getusername below.
                        Response.Write(buser.GetLogin().UserID);

                        break;
                    case "getusername":
                        Response.Write(buser.GetLogin().UserName);

                        break;
                    case "GetFlexServer":
                        // GetFlexServer and GetSiteUrl both return the same Videourl setting.
                        Response.Write(SiteConfig.SiteOption.Videourl);

                        break;
                    case "GetSiteUrl":
                        Response.Write(SiteConfig.SiteOption.Videourl);

                        break;
                    case "Getonlineuser":
                        // Polled by clients inside a room; a caller who is not logged in gets
                        // isout and the request ends here.
                        if (buser.CheckLogin() == false)
                        {
                            Response.Write("isout");
                            Response.End();
                        }
                        
                        StringBuilder Sbb = new StringBuilder();
                        int Rid = DataConverter.CLng(Request.QueryString["rid"]);
                        int LoginuserId = buser.GetLogin().UserID;
                        // Reads the caller's own presence row before anything changes; the checks
                        // after the purge use this snapshot.
                        DataTable dtss = rll.Select_Where("Rid=" + Rid + " and UserID=" + LoginuserId + "", "*", "");
                        if (dtss != null)
                        {
                            if (dtss.Rows.Count > 0)
                            {
                                M_VRoom mode = rll.GetSelect(DataConverter.CLng(dtss.Rows[0]["ID"]));
                                // Refreshing ActionTiem works as a heartbeat. It has to happen
                                // before the purge below, or the caller's own row could be removed
                                // as stale.
                                mode.ActionTiem = DateTime.Now;
                                rll.GetUpdate(mode);
                            }
                            else
                            {
                                // No presence row in this room means the caller was removed or
                                // never joined, so the client is told it is out.
                                Response.Write("isout");
                                Response.End();
                            }
                        }
                        else
                        {
                            Response.Write("isout");
                            Response.End();
                        }
                        // Across all rooms, deletes rows idle for more than 120 seconds, measured
                        // with SQL Server datediff in seconds, and rows already marked out. A row
                        // last refreshed 130 seconds ago is removed; one refreshed 90 seconds ago
                        // stays. A client therefore has to poll more often than every two minutes
                        // to stay listed.
                        rll.Delete_Where("datediff(s,ActionTiem,getdate())>120 or IsOut=1");//清除无用用户信息
                        // Active members of this room that survived the purge, newest row first.
                        DataTable dtrr = rll.Select_Where("Rid=" + Rid + " and IsOut=0", "*", "ID desc");
                        if (dtss != null)
                        {
                            if (dtss.Rows.Count > 0)
                            {
                                // Uses the snapshot taken before the purge. If the caller's row
                                // was marked out, for example by Delonlineuser, it has just been
                                // deleted, and the caller gets isout instead of the list.
                                if (dtss.Rows[0]["IsOut"].ToString() == "1")
                                {
                                    Response.Write("isout");
                                    Response.End();
                                    break;
                                }
                                // Each member needs one name lookup. The list is sent as a full
                                // XML document with a declaration, while the other actions send
                                // bare fragments.
                                for (int j = 0; j < dtrr.Rows.Count; j++)
                                {
                                    string onlineUserName = buser.GetUserByUserID(DataConverter.CLng(dtrr.Rows[j]["UserID"])).UserName;
                                    Sbb.Append("<usertree>");
                                    Sbb.Append("<userid>" + dtrr.Rows[j]["UserID"].ToString() + "</userid>");
                                    Sbb.Append("<username>" + onlineUserName.ToString() + "</username>");
                                    Sbb.Append("</usertree>");
                                }
                                string str = "<?xml version=\"1.0\" encoding=\"utf-8\"?><list>" + Sbb.ToString() + "</list>";
                                Response.Write(str);
                            }
                            else
                            {
                                string str = "<?xml version=\"1.0\" encoding=\"utf-8\"?><list>" + Sbb.ToString() + "</list>";
                                Response.Write(str);
                            }
                        }
                        else
                        {
                            string str = "<?xml version=\"1.0\" encoding=\"utf-8\"?><list>" + Sbb.ToString() + "</list>";
                            Response.Write(str);
                        }

                        break;
                    case "getmsg":
                        #region
                        // The reader is identified from the login token, with usernames holding
                        // the name and ueis the token from the login reply, not from the session.
                        // A token that does not check out yields an empty M_UserInfo, and its
                        // UserID is passed on as it is.
                        M_UserInfo loginMUI = getUserByDESDecryptInfo(Request["usernames"], Request["ueis"]);
                        int roomId = DataConverter.CLng(Request["roomid"]);
                        string strid = Request["strid"];

                        List<M_VideoMessage> msg = new List<M_VideoMessage>();
                        // Without a positive strid the query goes by time and fetches messages
                        // from the last 1.5 seconds; with one, the query uses that message id
                        // instead.
                        if (strid == null || strid.Trim() == "" || DataConverter.CLng(strid.Trim()) <= 0)
                        {
                            msg = bvm.GetSelectByRoomId(roomId, DateTime.Now.AddSeconds(-1.5), loginMUI.UserID);
                        }
                        else
                        {
                            msg = bvm.GetSelectByRoomId(roomId, DataConverter.CLng(strid.Trim()), loginMUI.UserID);
                        }

                        StringBuilder Sbm = new StringBuilder();
                        if (msg.Count > 0)
                        {
                            Sbm.Append("<XmlContent>");
                            for (int i = 0; i < msg.Count; i++)
                            {

                                Sbm.Append("<VideoMessageList>");
                                Sbm.Append("<id>" + msg[i].id + "</id>");
                                Sbm.Append("<SendUserName>" + buser.GetUserByUserID(msg[i].SendUserID).UserName + "</SendUserName>");
                                Sbm.Append("<VideoRoomId>" + msg[i].VideoRoomId + "</VideoRoomId>");
                                Sbm.Append("<SendDatetime>" + msg[i].SendDatetime + "</SendDatetime>");
                                Sbm.Append("<MsgGrade>" + msg[i].MsgGrade + "</MsgGrade>");
                                Sbm.Append("<IsPrivate>" + msg[i].IsPrivate + "</IsPrivate>");
                                // AdmitUserId is stored as text. "0" means there is no addressee
                                // and is echoed as 0; any other value is parsed and turned into a
                                // user name.
                                Sbm.Append("<AdmitUserName>" + (msg[i].AdmitUserId.Trim() == "0" ? "0" : buser.GetUserByUserID(DataConverter.CLng(msg[i].AdmitUserId.Trim())).UserName) + "</AdmitUserName>");
                                // The message content is HTML-encoded, so markup typed into a
                                // message cannot break the surrounding XML elements.
                                Sbm.Append("<Content>" + HttpUtility.HtmlEncode(msg[i].Content) + "</Content>");
                                Sbm.Append("</VideoMessageList>");
                            }
                            Sbm.Append("</XmlContent>");
                        }
                        // With no messages the body is empty, not an empty XmlContent element.
                        Response.Write(Sbm.ToString());
                        Response.End();
                        #endregion
                        break;
                    case "sendmsg":
                        #region
                        string grade = Request["grade"];
                        string pri = Request["pri"];
                        string romid = Request["roomid"];
                        string get_msg = Request["msg"];
                        string admitname = Request["admitname"];//传过来的用户名

                        // A missing or unknown addressee name leaves admitId at "0", the marker
                        // that getmsg reads as no addressee.
                        M_UserInfo admitName = buser.GetUserIDByUserName(admitname);
                        string admitId = "0";
                        if(!admitName.IsNull) admitId = admitName.UserID.ToString();

                        // The sender must prove identity with the login token. A UserID of 0 or
                        // less means the token did not decrypt or did not match the stored name
                        // and password.
                        M_UserInfo UserModel = getUserByDESDecryptInfo(Request["usernames"], Request["ueis"]);
                        if (UserModel == null || UserModel.UserID <= 0)
                        {
                            Response.Write("Fail|用户信息错误！");
                            Response.End();
                            return;
                        }
                        M_VideoMessage MsgModel = new M_VideoMessage();
                        MsgModel.IsPrivate = DataConverter.CBool(pri);
                        MsgModel.MsgGrade = DataConverter.CLng(grade);
                        // The time is taken once, so the stored SendDatetime and the HH:mm:ss
                        // echoed on success are the same moment.
                        MsgModel.SendDatetime = DateTime.Now;
                        MsgModel.SendUserID = UserModel.UserID;
                        MsgModel.VideoRoomId = DataConverter.CLng(romid);
                        MsgModel.AdmitUserId = admitId;
                        MsgModel.Content = get_msg;

                        // A positive GetInsert result counts as success. Every branch of this case
                        // ends with return, which is why no break follows it.
                        if (bvm.GetInsert(MsgModel) > 0)
                        {
                            Response.Write("Success|" + MsgModel.SendDatetime.ToString("HH:mm:ss"));
                            Response.End();
                            return;
                        }
                        else
                        {
                            Response.Write("Fail|发送失败！");
                            Response.End();
                            return;
                        }
                        #endregion
                    case "GetFriend":
                        if (buser.CheckLogin())
                        {
                            #region
                            StringBuilder Sb = new StringBuilder();
                            B_User bu = new B_User();
                            B_VideoUser vu = new B_VideoUser();
                            // GetAllFriend supplies the friend ids. The muin and mvu values loaded
                            // before the loop are replaced on every pass, so each FriendList entry
                            // shows that friend's own base-info and video-user records.
                            DataTable dt = bu.GetAllFriend();
                            M_UserInfo blu = buser.GetLogin();
                            M_Uinfo muin = buser.GetFriend();
                            M_VideoUser mvu = vu.GetVideoFriend();//状态
                            Sb.Append("<XmlContent>");
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                int friendId = DataConverter.CLng(dt.Rows[i]["UserId"]);
                                muin = buser.GetUserBaseByuserid(friendId);
                                mvu = vu.GetSelectByUserId(friendId);
                                Sb.Append("<FriendList>");
                                Sb.Append("<FriendID>" + friendId + "</FriendID>");
                                Sb.Append("<FriendName>" + buser.GetUserByUserID(friendId).UserName + "</FriendName>");
                                // FriendStatus is the Status of the friend's video-user row; the
                                // login action creates that row with Status 1.
                                Sb.Append("<FriendStatus>" + mvu.Status + "</FriendStatus>");
                                Sb.Append("<FriendSex>" + muin.UserSex + "</FriendSex>");
                                Sb.Append("<FriendProvince>" + muin.Province + "</FriendProvince>");
                                Sb.Append("</FriendList>");
                            }
                            Sb.Append("</XmlContent>");
                            Response.Write(Sb.ToString());
                            #endregion
                        }
                        else
                        {
                            StringBuilder Sb = new StringBuilder();
                            Sb.Append("");
                            Response.Write(Sb.ToString());
                        }

                        break;
                    case "GetFriendByName":
                        if (buser.CheckLogin())
                        {
                            #region
                            StringBuilder Sb = new StringBuilder();
                            B_User tu = new B_User();
                            M_UserInfo ctu = buser.GetLogin();
                            // userId here holds the logged-in UserName, which is what
                            // GetFriendByUserName takes. When not logged in, this case writes
                            // nothing.
                            string userId = buser.GetLogin().UserName;
                            B_VideoUser vu = new B_VideoUser();
                            DataTable dt = buser.GetFriendByUserName(userId);
                            M_Uinfo mm = buser.GetFriend();
                            M_VideoUser sg = vu.GetVideoFriend();
                            Sb.Append("<XmlContent>");
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                int friendId = DataConverter.CLng(dt.Rows[i]["UserId"]);
                                mm = buser.GetUserBaseByuserid(friendId);
                                sg = vu.GetSelectByUserId(friendId);
                                Sb.Append("<FriendList>");
                                Sb.Append("<FriendID>" + friendId + "</FriendID>");
                                Sb.Append("<FriendName>" + buser.GetUserByUserID(friendId).UserName + "</FriendName>");
                                Sb.Append("<FriendStatus>" + sg.Status + "</FriendStatus>");
                                Sb.Append("<FriendSex>" + mm.UserSex + "</FriendSex>");
                                Sb.Append("<FriendProvince>" + mm.Province + "</FriendProvince>");
                                Sb.Append("</FriendList>");
                            }
                            Sb.Append("</XmlContent>");
                            Response.Write(Sb.ToString());
                            #endregion
                        }

                        break;
                    case "GetFriendByID":
                        if (buser.CheckLogin())
                        {
                            #region
                            StringBuilder Sb = new StringBuilder();
                            B_User tu = new B_User();
                            M_UserInfo ctu = buser.GetLogin();
                            int ids = buser.GetLogin().UserID;
                            string userId = ids.ToString();
                            // Friends come from bvuf.SelectFriend keyed by the logged-in UserID,
                            // the same source GetFrient reads with an id from the query string.
                            DataTable dt = bvuf.SelectFriend(ids);
                            M_Uinfo mm = buser.GetFriend();
                            M_VideoUser sg = bvu.GetVideoFriend();
                            Sb.Append("<XmlContent>");
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                int friendId = DataConverter.CLng(dt.Rows[i]["UserId"]);
                                mm = buser.GetUserBaseByuserid(friendId);
                                sg = bvu.GetSelectByUserId(friendId);
                                Sb.Append("<FriendList>");
                                Sb.Append("<FriendID>" + friendId + "</FriendID>");
                                Sb.Append("<FriendName>" + buser.GetUserByUserID(friendId).UserName + "</FriendName>");
                                Sb.Append("<FriendStatus>" + sg.Status + "</FriendStatus>");
                                Sb.Append("<FriendSex>" + mm.UserSex + "</FriendSex>");
                                Sb.Append("<FriendProvince>" + mm.Province + "</FriendProvince>");
                                Sb.Append("</FriendList>");
                            }
                            Sb.Append("</XmlContent>");
                            Response.Write(Sb.ToString());
                            #endregion
                        }

                        break;
                    case "AddFriend":
                        #region  
                        B_VideoUserFriend buf = new B_VideoUserFriend();
                        M_VideoUserFriend mvuf = new M_VideoUserFriend();
                        B_User bus = new B_User();                 
                        DataTable dtID = bus.GetFriendID();
                        // FriendId is assigned on every row, so after the loop it holds the UserID
                        // of the last row of GetFriendID; with no rows it keeps the value a new
                        // M_VideoUserFriend starts with.
                        for (int i = 0; i < dtID.Rows.Count; i++)
                        {
                            mvuf.FriendId = DataConverter.CLng(dtID.Rows[i]["UserID"]);
                        }   
                        string friendName = Request.QueryString["username"];
                        // UserId is the id of the user named by the username query parameter. This
                        // case writes no reply of its own.
                        int friendUserId = buser.GetUserByName(friendName).UserID;
                        mvuf.UserId = friendUserId;
                        mvuf.UserGroupId = 0;
                        mvuf.AddTime = DateTime.Now;
                        buf.GetInsert(mvuf);
                        #endregion
                        break;
                    case "Delonlineuser":
                        // Takes a named user out of room rid, but only for that user or the room's
                        // owner, as CanMoveUser decides. It also clears Spack, so any pending
                        // Senduser request for that user is dropped.
                        string delUserName = Request.QueryString["username"];
                        int delUserId = buser.GetUserByName(delUserName).UserID;
                        int delRid = DataConverter.CLng(Request.QueryString["rid"]);
                        DataTable dtDel = rll.Select_Where("UserID=" + delUserId + " and RID=" + delRid + "", "*", "");
                        if (dtDel.Rows.Count > 0 && CanMoveUser(delUserId, delRid))
                        {
                            string rowId = dtDel.Rows[0]["ID"].ToString();
                            M_VRoom Model = rll.GetSelect(DataConverter.CLng(rowId));
                            Model.IsOut = 1;
                            Model.Spack = 0;
                            rll.GetUpdate(Model);
                            Response.Write("success");
                        }
                        else
                        {
                            Response.Write("fail");
                        }
                        break;
                    case "Senduser":
                        // Sets Spack=1 on the named user's row and refreshes its heartbeat. The
                        // flagged user picks this up through Acceptuser, which sets it back to 0.
                        string speakUserName = Request.QueryString["username"];
                        int speakUserId = buser.GetUserByName(speakUserName).UserID;
                        int speakRid = DataConverter.CLng(Request.QueryString["rid"]);
                        DataTable dtSpeak = rll.Select_Where("UserID=" + speakUserId + " and RID=" + speakRid + "", "*", "");
                        if (dtSpeak.Rows.Count > 0 && CanMoveUser(speakUserId, speakRid))
                        {
                            string rowId = dtSpeak.Rows[0]["ID"].ToString();
                            M_VRoom Model = rll.GetSelect(DataConverter.CLng(rowId));
                            Model.Spack = 1;
                            Model.ActionTiem = DateTime.Now;
                            rll.GetUpdate(Model);
                            Response.Write("success");
                        }
                        else
                        {
                            Response.Write("fail");
                        }
                        break;
                    case "Acceptuser":
                        // Checks whether the caller has a pending Spack=1 request in room rid. If
                        // so, the request is used up by setting it back to 0, so it is reported
                        // only once. The reply is the user name of the id stored as ComapnyID for
                        // this rid in B_VideoHouse.
                        int yeUserId = buser.GetLogin().UserID;
                        int rId = DataConverter.CLng(Request.QueryString["rid"]);
                        DataTable dtdela2 = rll.Select_Where("UserID=" + yeUserId + " and RID=" + rId + " and Spack=1", "*", "");
                        if (dtdela2 != null)
                        {
                            if (dtdela2.Rows.Count > 0)
                            {
                                string rowId = dtdela2.Rows[0]["ID"].ToString();
                                M_VRoom Model = rll.GetSelect(DataConverter.CLng(rowId));
                                Model.Spack = 0;
                                Model.ActionTiem = DateTime.Now;
                                rll.GetUpdate(Model);
                                int companyId = hll.GetSelect(rId).ComapnyID;
                                string companyUserName = buser.GetUserByUserID(companyId).UserName;
                                Response.Write(companyUserName);
                            }
                            else
                            {
                                // With no pending request, the caller's row still gets its
                                // heartbeat refreshed, and ***fail*** is written whether or not a
                                // row was found.
                                DataTable dtAcceptuser = rll.Select_Where("UserID=" + yeUserId + " and RID=" + rId + " and Spack=0", "*", "");
                                if (dtAcceptuser != null)
                                {
                                    if (dtAcceptuser.Rows.Count > 0)
                                    {
                                        string rowId = dtAcceptuser.Rows[0]["ID"].ToString();
                                        M_VRoom Model = rll.GetSelect(DataConverter.CLng(rowId));
                                        Model.Spack = 0;
                                        Model.ActionTiem = DateTime.Now;
                                        rll.GetUpdate(Model);
                                    }
                                    Response.Write("***fail***");
                                }
                            }
                        }
                        else
                        {
                            Response.Write("***fail***");
                        }
                        break;
                    case "GetUserSpk":
                        // GetUserSpk and Spktxt read their parameters but always answer with fixed
                        // text.
                        string username1 = Request.QueryString["username"];
                        int spkUserID = buser.GetLogin().UserID;
                        int RID = DataConverter.CLng(Request.QueryString["rid"]);
                        Response.Write("..........");
                        break;
                    case "Spktxt":
                        string username2 = Request.QueryString["username"];
                        int UserID1 = buser.GetLogin().UserID;
                        int RID1 = DataConverter.CLng(Request.QueryString["rid"]);
                        Response.Write("OK");
                        break;
                    case "RoomUserQueue":
                        int rid = DataConverter.CLng(Request.QueryString["rid"]);
                        B_RoomInfo ri = new B_RoomInfo();
                        // Queue entries from GetRoomNumList, one root element per row holding
                        // MarkNum, UserId, the looked-up UserName and IsUpMark. There is no login
                        // test here.
                        DataTable queueDt = ri.GetRoomNumList(rid);
                        StringBuilder sb = new StringBuilder();
                        sb.Append("<UserList>");
                        for (int i = 0; i < queueDt.Rows.Count; i++)
                        {
                            sb.Append("<root>");
                            sb.Append("<MarkNum>" + queueDt.Rows[i]["MarkNum"] + "</MarkNum>");
                            sb.Append("<UserId>" + queueDt.Rows[i]["UserId"] + "</UserId>");
                            int uid = DataConverter.CLng(queueDt.Rows[i]["UserId"].ToString());
                            sb.Append("<UserName>" + buser.GetUserByUserID(uid).UserName + "</UserName>");
                            sb.Append("<IsUpMark>" + queueDt.Rows[i]["IsUpMark"] + "</IsUpMark>");
                            sb.Append("</root>");
                        }
                        sb.Append("</UserList>");
                        Response.Write(sb.ToString());

                        break;
                    case "RoomUserList":
                        int theRid = DataConverter.CLng(Request.QueryString["rid"]);
                        B_RoomInfo theRi = new B_RoomInfo();
                        // Same XML shape as RoomUserQueue, but the rows come from GetRoomList.
                        DataTable theDt = theRi.GetRoomList(theRid);
                        StringBuilder theSb = new StringBuilder();
                        theSb.Append("<UserList>");
                        for (int i = 0; i < theDt.Rows.Count; i++)
                        {
                            theSb.Append("<root>");
                            theSb.Append("<MarkNum>" + theDt.Rows[i]["MarkNum"] + "</MarkNum>");
                            theSb.Append("<UserId>" + theDt.Rows[i]["UserId"] + "</UserId>");
                            int uid = DataConverter.CLng(theDt.Rows[i]["UserId"].ToString());
                            theSb.Append("<UserName>" + buser.GetUserByUserID(uid).UserName + "</UserName>");
                            theSb.Append("<IsUpMark>" + theDt.Rows[i]["IsUpMark"] + "</IsUpMark>");
                            theSb.Append("</root>");
                        }
                        theSb.Append("</UserList>");
                        Response.Write(theSb.ToString());
                        break;
                    case "delonlineuser":
                        {
                            // This lower-case delonlineuser differs from Delonlineuser above: it
                            // removes the entry through B_RoomInfo.DeleteByOnlineUser instead of
                            // flagging a VRoom row, and it writes no reply.
                            int rid_c = DataConverter.CLng(Request.QueryString["rid"]);
                            string username_c = Request.QueryString["username"];
                            int userid_c = buser.GetUserIDByUserName(username_c).UserID;
                            B_RoomInfo ri_c = new B_RoomInfo();
                            ri_c.DeleteByOnlineUser(rid_c, userid_c);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // The Flush and End below still run, so key_error is the whole body.
                Response.Write("key_error");
            }
            // Every request that carried apiKey is ended here, so no page markup follows the API
            // reply.
            Response.Flush();
            Response.End();
        }
    }

    /// <summary>
    /// 登录用户能否移动房间里的该用户：他本人，或房间所属视频馆的主人
    /// </summary>
    private bool CanMoveUser(int userId, int rid)
    {
        // A loginId of 0 or less is rejected at once, and short-circuiting also skips the house
        // lookup when the user is moving themselves. Example: login 7 may always move user 7, and
        // may move user 9 in room rid only when hll.GetSelect(rid).ComapnyID is 7.
        int loginId = buser.GetLogin().UserID;
        return loginId > 0 && (loginId == userId || loginId == hll.GetSelect(rid).ComapnyID);
    }

    public string DESEncrypt(string pToEncrypt, string sKey)
    {
        // Returns upper-case hex, two characters per byte, or "" on any failure. sKey is used as
        // both key and IV, so it must be exactly 8 ASCII characters, as the generated LoginKey is;
        // any other length makes the key assignment throw, and the catch returns "".
        string rStr = "";
        try
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // On .NET Framework, Encoding.Default is the server's ANSI code page. DESDecrypt uses
            // the same encoding, so text round-trips only between servers that share that code
            // page.
            byte[] inputByteArray = Encoding.Default.GetBytes(pToEncrypt);
            des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
            des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // The provider's default CBC mode and PKCS7 padding apply. FlushFinalBlock adds the
            // padding, so the output is always a whole number of 8-byte blocks: 10 input bytes
            // give 16, and exactly 8 input bytes also give 16.
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                ret.AppendFormat("{0:X2}", b);
            }
            rStr = ret.ToString();
        }
        catch
        {
            rStr = "";
        }
        return rStr;
    }

    /// <summary>
    /// 由用户名获得加密的字符串，然后用DESDecrypt后对比
    /// </summary>
    /// <param name="username">用户名</param>
    /// <param name="desEncrypt">DESEncrypt加密后的字符串</param>
    /// <returns></returns>
    public string getUserInfoByUserNameOrDESEncryptInfo(string username, string desEncrypt) {
        
        // Returns "" for an empty name, an unknown user, or a user with no video-user row;
        // otherwise it returns the decrypted token text, which is itself "" when decryption fails.
        // The LoginKey is chosen only from the name supplied, so a token decrypts properly only
        // together with the name it was issued for.
        string rStr = "";
        if (username == null || username == "")
        {
            return "";
        }
        M_UserInfo uInfo = buser.GetUserIDByUserName(username);
        if (uInfo.UserID <= 0)
        {
            return "";
        }
        M_VideoUser vUserInfo = bvu.GetSelectByUserId(uInfo.UserID);
        if (vUserInfo.ID <= 0)
        {
            return "";
        }
        rStr = DESDecrypt(desEncrypt, vUserInfo.LoginKey);

        return rStr;

    }

    /// <summary>
    /// 用加密字符串获得啊M_UserInfo
    /// </summary>
    /// <param name="username">用户名</param>
    /// <param name="desEncrypt">DESEncrypt加密后的字符串</param>
    /// <returns></returns>
    public M_UserInfo getUserByDESDecryptInfo(string username, string desEncrypt)
    {
        // Loads the record by name first. The decrypted token must then carry the same UserName in
        // its second field and a password that StringHelper.ValidateMD5 accepts against this
        // record's UserPwd. Every failure returns a new, empty M_UserInfo, never null.
        M_UserInfo UserModel = buser.GetUserIDByUserName(username);
        string str = getUserInfoByUserNameOrDESEncryptInfo(username, desEncrypt);
        if (str == null || str == "") {
            return new M_UserInfo();
        }
        // The expected layout is UserID|username|password, as built in the login case; fewer than
        // three parts is rejected. The leading UserID field is not compared.
        string[] ss = str.Split('|');
        if (ss.Length < 3)
        {
            return new M_UserInfo();
        }
        // The default candidate is StringHelper.MD5 of the token's password; the branches below
        // may replace it with UserPwd itself when the stored value matches in another form.
        string passworddz = StringHelper.MD5(ss[2]);
        if (UserModel.salt != null)
        {
            if (UserModel.salt != "")
            {
                // For salted accounts, if MD5DZ of (MD5DZ(password) + salt) equals UserPwd, the
                // candidate becomes UserPwd.
                if (StringHelper.MD5DZ(StringHelper.MD5DZ(ss[2]) + UserModel.salt) == UserModel.UserPwd)
                {
                    passworddz = UserModel.UserPwd;
                }
            }
            else
            {
                // With an empty salt, and in the null-salt branch below, a token password of at
                // least 16 characters is compared with the 16 characters of UserPwd starting at
                // index 8 (positions 8 to 23). UserPwd must be at least 24 characters long for
                // this Substring call.
                if (ss[2].Length >= 16)
                {
                    if (UserModel.UserPwd.Substring(8, 16) == ss[2])
                    {
                        passworddz = UserModel.UserPwd;
                    }
                }
            }
        }
        else
        {
            if (ss[2].Length >= 16)
            {
                if (UserModel.UserPwd.Substring(8, 16) == ss[2])
                {
                    passworddz = UserModel.UserPwd;
                }
            }
        }
        // Final gate: the token's user name must equal the stored one exactly, including case, and
        // ValidateMD5 must accept the candidate.
        if ((UserModel.UserName != ss[1]) || !(StringHelper.ValidateMD5(UserModel.UserPwd, passworddz)))
        {
            return new M_UserInfo();
        }

        return UserModel;
    }

    public string DESDecrypt(string pToDecrypt, string sKey)
    {
        string rStrD = "";
        try
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // Parses the hex two characters at a time, so "1FA0" gives bytes 0x1F and 0xA0.
            // Integer division drops an odd trailing character. A non-hex pair throws, and null
            // input throws on Length; the catch turns both into "".
            byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                inputByteArray[x] = (byte)i;
            }
            // Key and IV must be the same 8-character LoginKey that DESEncrypt used. A wrong key
            // normally fails the padding check in FlushFinalBlock and yields "".
            des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
            des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();          
            rStrD = Encoding.Default.GetString(ms.ToArray());
        }
        catch
        {
            rStrD = "";
        }
        return rStrD;
    }
}
