/*
 * Saves up to six pictures posted from an editor dialog and hands their web paths back to the
 * browser. Page_Load shows the configured size limit. Button1_Click checks the site upload
 * switches, then walks the six file inputs and saves each acceptable picture under a month folder
 * with a random name. It collects one setImg call per saved file into a single startup script,
 * which ends by calling window.parent.Cancel. Configuration problems are reported through
 * ReturnManage as an alert instead.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using EvreTix.BLL;
using EvreTix.Components;
using EvreTix.Common;

namespace EvreTix.WebSite.Common
{
    public class UploadMultiPicEditor : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// FupFile1 to FupFile6 are looked up by name in Button1_Click, so their IDs must keep this
        /// numbering.
        /// </summary>
        protected FileUpload FupFile1;
        protected FileUpload FupFile2;
        protected FileUpload FupFile3;
        protected FileUpload FupFile4;
        protected FileUpload FupFile5;
        protected FileUpload FupFile6;
        protected TextBox TxtWidth;
        protected TextBox TxtHeight;
        protected Button Button1;
        protected HtmlGenericControl span1;
        protected HtmlForm form1;

        B_UpLoadFile BUpLoadFile = new B_UpLoadFile();
        protected void Page_Load(object sender, EventArgs e)
        {
            span1.InnerText = "图片大小不能超过" + SiteConfig.SiteOption.UploadPicMaxSize.ToString() + "K,超过限制的不会上传";
        }
        /// <summary>
        /// 返回错误信息,并关闭窗口
        /// </summary>
        /// <param name="manage">错误信息</param>
        private void ReturnManage(string manage)
        {
            // An empty message registers nothing. Because the script key is ShowErr, only the
            // first message registered in a request is emitted.
            if (!String.IsNullOrEmpty(manage))
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("<script language=\"javascript\" type=\"text/javascript\">");
                builder.Append("alert(\"" + manage + "\");");
                builder.Append("</script>");
                Page.ClientScript.RegisterStartupScript(this.GetType(), "ShowErr", builder.ToString());
            }
        }

        /// <summary>
        /// 验证上传文件是否合法
        /// </summary>
        /// <param name="fileExtension">文件扩展名</param>
        private bool CheckFilePostfix(string fileExtension)
        {
            // The caller passes the extension without its dot. Both sides are lower-cased and
            // matched against the |-separated UploadPicExts list.
            return StringHelper.FoundCharInArr(SiteConfig.SiteOption.UploadPicExts.ToLower(), fileExtension.ToLower(), "|");
        }

        /// <summary>
        /// 上传附件
        /// </summary>
        protected void Button1_Click(object sender, System.EventArgs e)
        {
            if (!SiteConfig.SiteOption.EnableUploadFiles)
            {
                ReturnManage("本站不允许上传文件！");
                return;
            }
            if (string.IsNullOrEmpty(SiteConfig.SiteOption.UploadPicExts))
            {
                ReturnManage("在线编辑器上传图片文件类型没有设定，不允许上传");
                return;
            }
            StringBuilder insertImgScript = new StringBuilder();
            insertImgScript.Append("<script language=\"javascript\" type=\"text/javascript\">");
            // i runs from 1 to 6, matching the control names FupFile1 to FupFile6.
            for (int i = 1; i < 7; i++)
            {
                FileUpload upfile = (FileUpload)this.FindControl("FupFile" + i.ToString());
                if (upfile.HasFile)
                {
                    string fileExtension = System.IO.Path.GetExtension(upfile.FileName).ToLower();
                    // Files of the wrong type or over the size limit are skipped without a
                    // message, and the remaining inputs are still processed.
                    if (!CheckFilePostfix(fileExtension.Replace(".", "")))
                    {
                        continue;
                    }
                    // UploadPicMaxSize is in kilobytes: a setting of 200 allows up to 204800
                    // bytes.
                    if (upfile.FileContent.Length > SiteConfig.SiteOption.UploadPicMaxSize * 1024)
                    {
                        continue;
                    }

                    string filePath = DateTime.Now.ToString("yyyyMM");
                    string fileName = DataSecurity.MakeFileRndName();

                    // The web path is UploadDir, then FCKeditor/pic/, then the yyyyMM folder. The
                    // physical folder is created on first use.
                    string fileDir = VirtualPathUtility.AppendTrailingSlash(SiteConfig.SiteOption.UploadDir) + "FCKeditor/pic/" + filePath + "/";
                    string dirPath = System.Web.HttpContext.Current.Server.MapPath(function.ApplicationRootPath + fileDir);
                    if (!System.IO.Directory.Exists(dirPath))
                    {
                        System.IO.Directory.CreateDirectory(dirPath);
                    }
                    string filePathName = dirPath + fileName + fileExtension;

                    upfile.SaveAs(filePathName);

                    fileDir = fileDir + fileName + fileExtension;

                    // Each saved file adds one setImg call with its virtual path, and skipped
                    // files add nothing.
                    insertImgScript.Append("setImg('" + fileDir + "');");
                }
            }
            // Cancel is appended even when no file was saved, so the dialog is asked to close
            // either way.
            insertImgScript.Append("window.parent.Cancel() ;");
            insertImgScript.Append("</script>");
            Page.ClientScript.RegisterStartupScript(this.GetType(), "InsertImg", insertImgScript.ToString());
        }
    }
}
