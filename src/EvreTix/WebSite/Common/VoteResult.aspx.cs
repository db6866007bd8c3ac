/*
 * Renders the results of one survey as HTML table rows. Page_Load reads SID, loads the survey and
 * its questions, and emits one row per option of each question. Each row has a bar image whose
 * width is that option's share of the question's answers, followed by the count and percentage.
 * All rows go into the ResultHtml literal.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.Common;
using EvreTix.BLL;
using EvreTix.Model;

public class Common_VoteResult : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
    protected Literal LitSurveyName;
    protected Literal ResultHtml;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            int Sid = string.IsNullOrEmpty(Request.QueryString["SID"]) ? 0 : DataConverter.CLng(Request.QueryString["SID"]);
            // Zero covers both an absent SID and any value DataConverter turns into 0 or less.
            if (Sid <= 0)
            {
                function.WriteErrMsg("缺少问卷投票的ID参数！");
                return;
            }
            M_Survey modelSurvey = B_Survey.GetSurveyBySid(Sid);
            if (modelSurvey.IsNull)
            {
                function.WriteErrMsg("该问卷投票不存在！可能已被删除");
                return;
            }
            LitSurveyName.Text = modelSurvey.SurveyName;

            StringBuilder strHTML = new StringBuilder();
            if (!string.IsNullOrEmpty(modelSurvey.Description))
            {
                strHTML.AppendLine("<tr class=\"tdbg\">");
                strHTML.AppendLine("<td colspan=\"3\" align=\"left\">" + modelSurvey.Description + "</td></tr>");
            }
            IList<M_Question> queList = B_Survey.GetQueList(Sid);
            // i is 1-based so it can serve as the displayed question number, and the list is read
            // with i - 1.
            for (int i = 1; i <= queList.Count; i++)
            {
                int ansCount = B_Survey.GetAnsCount(queList[i - 1].QuestionID);//题目的总数，即参与回答问卷的数量

                strHTML.AppendLine("<tr class=\"tdbgleft\">");
                strHTML.AppendLine("<td colspan=\"3\" align=\"left\">" + i.ToString() + "." + queList[i - 1].QuestionTitle + " &nbsp;总数：" + ansCount.ToString() + "</td></tr>");

                // Options are stored as one |-separated string. Each piece is both the shown label
                // and the value counted by GetAnsOptionCount.
                string[] arrOption = queList[i - 1].QuestionContent.Split('|');
                for (int j = 0; j < arrOption.Length; j++)
                {
                    strHTML.AppendLine("<tr class=\"tdbg\">");
                    strHTML.AppendLine("<td align=\"left\" width=\"20%\">" + arrOption[j] + "</td>");

                    int optionCount = B_Survey.GetAnsOptionCount(queList[i - 1].QuestionID, arrOption[j]);
                    float rate = 0f;
                    // With no answers the rate stays 0 rather than dividing by zero. Example: 3 of
                    // 12 answers gives 25, so the bar width is 25% and the label reads 3(25.00%).
                    if (ansCount > 0)
                    {
                        rate = (((float)optionCount / ansCount) * 100);
                    }
                    strHTML.AppendLine("<td align=\"left\" width=\"50%\"><img src=\"/images/redline.jpg\" border=\"0\" width=\"" + rate.ToString("F0") + "%\" height=\"20px\" /></td>");
                    strHTML.AppendLine("<td align=\"center\">" + optionCount.ToString() + "(" + rate.ToString("F2") + "%)</td></tr>");
                }
            }
            ResultHtml.Text = strHTML.ToString();
        }
    }
}
