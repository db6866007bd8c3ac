/*
 * Accepts one picture uploaded by a site user and stores it under UserUpload, in folders by
 * extension, year and month. It hands the resulting path to the page's DealwithUploadPic script.
 * BtnUpload_Click validates against the picture settings and calls FileSavePath to build the
 * folder and set m_ShowPath. When watermarking is on, it stamps non-GIF pictures from a staging
 * copy. Success and every error message are reported through ReturnManage to
 * DealwithUploadErrMessage on the same page.
 */
using System;
using System.Text;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Model;
using EvreTix.Common;
using EvreTix.Components;

namespace EvreTix.WebSite.Commons
{
    public class UserUpload : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
    {
        protected B_Node bnode = new B_Node();
        protected B_ModelField bfield = new B_ModelField();
        protected B_Admin badmin = new B_Admin();
        protected B_User ull = new B_User();

        private string m_FieldName;
        /// <summary>
        /// Filled from UploadPicExts in BtnUpload_Click before CheckFilePostfix reads it.
        /// </summary>
        private string m_FileExtArr;
        protected int m_MaxFileSize;
        protected string m_FileSizeField;
        private int m_ModelId;
        /// <summary>
        /// Set by FileSavePath, for example /UserUpload/png/YYYY/3/. It is prefixed with
        /// UploadFiles to form the returned path.
        /// </summary>
        private string m_ShowPath;
        protected M_ModelField m_ModelField;
        protected M_Node m_NodeInfo;

        protected FileUpload FupFile;
        protected Button BtnUpload;
        protected RequiredFieldValidator ValFile;
        protected Label LblMessage;
        protected HiddenField HiddenField1;
        protected HtmlForm form1;

        protected void BtnUpload_Click(object sender, EventArgs e)
        {
            if (!FupFile.HasFile)
            {
                ReturnManage("请指定一个上传文件");
            }
            else
            {
                if (!SiteConfig.SiteOption.EnableUploadFiles)
                {
                    ReturnManage("本站不允许上传文件！");
                    return;
                }

                string fileExtension = Path.GetExtension(this.FupFile.FileName).ToLower();
                // Only the picture extension list applies here, not UploadFileExts.
                m_FileExtArr = SiteConfig.SiteOption.UploadPicExts;
                if (string.IsNullOrEmpty(m_FileExtArr))
                {
                    ReturnManage("上传图片文件类型没有设定，不允许上传");
                    return;
                }
                if (string.IsNullOrEmpty(fileExtension) || !CheckFilePostfix(fileExtension.Replace(".", "")))
                {
                    ReturnManage("上传的文件类型不允许！");
                    return;
                }
                string fileName = DataSecurity.MakeFileRndName();
                // FileSavePath must be evaluated here so m_ShowPath is ready before the path
                // strings below are built.
                string path = Request.PhysicalApplicationPath + (VirtualPathUtility.AppendTrailingSlash(SiteConfig.SiteOption.UploadDir) + FileSavePath()).Replace("/", @"\");
                string filePathName = FileSystemObject.CreateFileFolder(path, HttpContext.Current) + fileName + fileExtension;
                //-------------图片水印处理
                string picExts = "jpg,gif,png,jpeg,bmp";
                string[] ary = picExts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                bool isPicture = false;
                for (int i = 0; i < ary.Length; i++)
                {
                    if (fileExtension.ToLower().IndexOf(ary[i]) > -1) { isPicture = true; }
                }
                if (WaterModuleConfig.WaterConfig.IsUsed)
                {
                    // GIF files skip the watermark and are saved unchanged below.
                    if (isPicture && fileExtension.IndexOf("gif")==-1)
                    {
                        // Swapping UserUpload for test in the physical path gives a staging folder
                        // for the raw file. The watermarked result goes to filePathName.
                        string test = path.Replace("UserUpload", "test");
                        string filetest = FileSystemObject.CreateFileFolder(test, HttpContext.Current) + fileName + fileExtension;
                        FupFile.SaveAs(filetest);
                        WaterImages wpic = new WaterImages();
                        // WaterClass 1 draws the logo at imgLogo, and other values draw text.
                        if (WaterModuleConfig.WaterConfig.WaterClass == "1")
                        {
                            string filelogo = Request.PhysicalApplicationPath + WaterModuleConfig.WaterConfig.imgLogo;
                            wpic.DrawImage(filetest, filelogo, filePathName);
                        }
                        else
                        {
                            wpic.DrawFont(filetest, filePathName);

                        }
                        // m_ShowPath starts with a slash, so this yields
                        // UploadFiles/UserUpload/jpg/YYYY/M/name.jpg.
                        string thName = "UploadFiles" + m_ShowPath + fileName + fileExtension;
                        GetScriptByModuleName(thName);
                        ReturnManage("文件上传成功");
                        return;
                    }
                }
                //-------------
                FupFile.SaveAs(filePathName);
                string thName2 = "UploadFiles" + m_ShowPath + fileName + fileExtension;
                GetScriptByModuleName(thName2);
                ReturnManage("文件上传成功");
            }
        }

        /// <summary>
        /// 验证上传文件是否合法
        /// </summary>
        /// <param name="fileExtension">文件扩展名</param>
        private bool CheckFilePostfix(string fileExtension)
        {
            // Expects the extension without its dot, matched case-insensitively against the
            // |-separated list.
            return StringHelper.FoundCharInArr(m_FileExtArr.ToLower(), fileExtension.ToLower(), "|");
        }
        /// <summary>
        /// UpFile
        /// </summary>
        /// <returns></returns>
        private string FileSavePath()
        {
            string fileSavePath = "";
            if (SiteConfig.SiteOption.EnableUploadFiles)
            {
                fileSavePath = "/UserUpload/{$FileType}/{$Year}/{$Month}/";
                // {$FileType} becomes the lower-case extension without its dot, {$Year} the
                // current year, and {$Month} the month without zero padding. Backslashes are then
                // turned into slashes.
                fileSavePath = fileSavePath.Replace("{$FileType}", Path.GetExtension(FupFile.FileName).ToLower().Replace(".", "")).Replace("{$Year}", DateTime.Now.Year.ToString()).Replace("{$Month}", DateTime.Now.Month.ToString()).Replace(@"\", @"/");
                m_ShowPath = fileSavePath;
            }
            // Empty when uploads are disabled, but the click handler has already returned in that
            // case.
            return fileSavePath;
        }

        private void GetScriptByModuleName(string thumbnailPath)
        {
            String strField = string.Empty;
            // Without FieldName in the query string no script is registered, so the page gets no
            // path even though the file was saved.
            if (Request.QueryString["FieldName"] != null)
            {
                strField = HttpUtility.JavaScriptStringEncode(Request.QueryString["FieldName"]);
                StringBuilder strb = new StringBuilder();
                strb.Append("<script language=\"javascript\" type=\"text/javascript\">");
                // Calls DealwithUploadPic on this page, with the path first and the encoded field
                // name second.
                strb.Append("  DealwithUploadPic(\"" + thumbnailPath + "\",\"" + strField + "\");");
                strb.Append("</script>");
                Page.ClientScript.RegisterStartupScript(this.GetType(), "UpdateParent", strb.ToString());
            }
        }
        /// <summary>
        /// 页面载入
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            function.AccessRulo();
            // Refreshed from the query string on every request, postbacks included.
            ViewState["NodeId"] = Request.QueryString["NodeId"];
            ViewState["ModelId"] = Request.QueryString["ModelID"];
            ViewState["FieldName"] = Request.QueryString["FieldName"];
        }
        /// <summary>
        /// 返回错误信息,并关闭窗口
        /// </summary>
        /// <param name="manage">错误信息</param>
        private void ReturnManage(string manage)
        {
            if (!String.IsNullOrEmpty(manage))
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("<script language=\"javascript\" type=\"text/javascript\">");
                // Used for both success and error texts. Unlike DocUpload, it calls the function
                // on this page rather than on parent.
                builder.Append("  DealwithUploadErrMessage(\"" + manage + "\");");
                builder.Append("</script>");
                Page.ClientScript.RegisterStartupScript(this.GetType(), "ShowErr", builder.ToString());
            }
        }
    }
}
