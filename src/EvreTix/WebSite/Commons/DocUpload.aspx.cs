/*
 * Takes one uploaded document for a content field, stores it under the node's folder, and passes
 * the resulting path to the parent page's insertAtCaret script. Page_Load puts NodeId, ModelID and
 * FieldName into ViewState. BtnUpload_Click validates against the site's upload settings and calls
 * FileSavePath, which builds the folder and also sets m_ShowPath and HiddenField1. It then either
 * stamps a watermark on a picture or converts the saved file to HTML through Word automation. Both
 * results and errors go back through ReturnManage to parent.DealwithUploadErrMessage.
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
    public class DocUpload : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
    {
        protected B_Node bnode = new B_Node();
        protected B_ModelField bfield = new B_ModelField();
        private string m_FieldName;
        /// <summary>
        /// Set from UploadFileExts in BtnUpload_Click before CheckFilePostfix reads it.
        /// </summary>
        private string m_FileExtArr;
        protected int m_MaxFileSize;
        protected string m_FileSizeField;
        private int m_ModelId;
        /// <summary>
        /// The relative path built by FileSavePath, reused in the path sent to the client. It is
        /// empty until FileSavePath runs.
        /// </summary>
        private string m_ShowPath;
        protected M_ModelField m_ModelField;
        protected M_Node m_NodeInfo;
        protected B_Admin badmin = new B_Admin();
        protected B_User ull = new B_User();

        protected FileUpload FupFile;
        protected Button BtnUpload;
        protected RequiredFieldValidator ValFile;
        protected Label LblMessage;
        protected HiddenField HiddenField1;
        protected HtmlForm form1;

        protected void BtnUpload_Click(object sender, EventArgs e)
        {
            // The login check runs before any file handling.
            ull.CheckIsLogin();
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
                m_FileExtArr = SiteConfig.SiteOption.UploadFileExts;
                if (string.IsNullOrEmpty(m_FileExtArr))
                {
                    ReturnManage("上传文件类型没有设定，不允许上传");
                    return;
                }
                // A name without an extension fails here. Otherwise the dot is removed, so .doc is
                // looked up as doc.
                if (string.IsNullOrEmpty(fileExtension) || !CheckFilePostfix(fileExtension.Replace(".", "")))
                {
                    ReturnManage("上传的文件类型不允许！");
                    return;
                }
                string fileName = DataSecurity.MakeFileRndName();
                // FileSavePath must run here, before m_ShowPath or HiddenField1.Value are read
                // below. Forward slashes become backslashes for the physical path.
                string path = Request.PhysicalApplicationPath + (VirtualPathUtility.AppendTrailingSlash(SiteConfig.SiteOption.UploadDir) + FileSavePath()).Replace("/", @"\");
                string filePathName = FileSystemObject.CreateFileFolder(path, HttpContext.Current) + fileName + fileExtension;
                //-------------图片水印处理
                string picExts = "jpg,gif,png,jpeg,bmp";
                string[] ary = picExts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                bool isPicture = false;
                for (int i = 0; i < ary.Length; i++)
                {
                    // This is a substring test: any extension containing one of these names counts
                    // as a picture.
                    if (fileExtension.ToLower().IndexOf(ary[i]) > -1) { isPicture = true; }
                }
                if (WaterModuleConfig.WaterConfig.IsUsed)
                {
                    if (isPicture)
                    {
                        // Replacing the node folder name held in HiddenField1 with test gives a
                        // staging folder. The raw upload is saved there, and the watermarked copy
                        // is written to filePathName.
                        string test = path.Replace(this.HiddenField1.Value, "test");
                        string filetest = FileSystemObject.CreateFileFolder(test, HttpContext.Current) + fileName + fileExtension;
                        FupFile.SaveAs(filetest);
                        WaterImages wpic = new WaterImages();
                        // WaterClass 1 overlays the logo image at imgLogo, and any other value
                        // draws text instead.
                        if (WaterModuleConfig.WaterConfig.WaterClass == "1")
                        {
                            string filelogo = Request.PhysicalApplicationPath + WaterModuleConfig.WaterConfig.imgLogo;
                            wpic.DrawImage(filetest, filelogo, filePathName);
                        }
                        else
                        {
                            wpic.DrawFont(filetest, filePathName);
                        }
                        string thName = m_ShowPath + fileName + fileExtension;
                        GetScriptByModuleName(thName);
                        ReturnManage("文件上传成功");
                        // Returning here skips the Word conversion, so watermarked pictures keep
                        // their image form.
                        return;
                    }
                }
                //-------------
                FupFile.SaveAs(filePathName);
                string thName2 = m_ShowPath + fileName + fileExtension;
                //Office转换成html
                // 利用Reflection,使用COM组件中的现有函数.
                Microsoft.Office.Interop.Word.ApplicationClass wordApp = new Microsoft.Office.Interop.Word.ApplicationClass();
                Type wordType = wordApp.GetType();

                // 设定为WORD Document
                Microsoft.Office.Interop.Word.Documents docs = wordApp.Documents;
                Type docsType = docs.GetType();
                // The finally block tells Word to quit and releases the documents and application
                // objects, even if Open or SaveAs throws.
                try
                {
                    Microsoft.Office.Interop.Word.Document doc = (Microsoft.Office.Interop.Word.Document)docsType.InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, docs, new object[] { filePathName, true, true });
                    Type docType = doc.GetType();
                    // 另存为html文件

                    docType.InvokeMember("SaveAs", System.Reflection.BindingFlags.InvokeMethod, null, doc, new object[] { filePathName + ".htm", Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatHTML });
                    docType.InvokeMember("Close", System.Reflection.BindingFlags.InvokeMethod, null, doc, null);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(doc);
                }
                finally
                {
                    wordType.InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, wordApp, null);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(docs);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApp);
                }
                string str = FileSystemObject.ReadFile(filePathName + ".htm");
                // The uploaded file is deleted, leaving only the .htm copy on disk.
                FileSystemObject.Delete(filePathName, FsoMethod.File);

                // Doubled backslashes are first collapsed, then every backslash is doubled so the
                // path survives inside the single-quoted JavaScript string.
                string hstr = (thName2 + ".htm").Replace("\\\\", "\\");
                hstr = hstr.Replace("\\", "\\\\");
                GetScriptByModuleName(hstr);
                ReturnManage("文件上传成功");
            }
        }


        /// <summary>
        /// 验证上传文件是否合法
        /// </summary>
        /// <param name="fileExtension">文件扩展名</param>
        private bool CheckFilePostfix(string fileExtension)
        {
            return StringHelper.FoundCharInArr(m_FileExtArr.ToLower(), fileExtension.ToLower(), "|");
        }

        private string FileSavePath()
        {
            string fileSavePath = "";
            if (SiteConfig.SiteOption.EnableUploadFiles)
            {
                // NodeId comes from ViewState, which Page_Load fills from the query string.
                m_NodeInfo = bnode.GetNodeXML(DataConverter.CLng(ViewState["NodeId"].ToString()));
                fileSavePath = m_NodeInfo.NodeDir + "/{$FileType}/{$Year}/{$Month}/";
                HiddenField1.Value = m_NodeInfo.NodeDir;
                // Example: node dir news, file Report.DOC and month 3 give news/doc/YYYY/3/. The
                // month is not zero-padded.
                fileSavePath = fileSavePath.Replace("{$FileType}", Path.GetExtension(FupFile.FileName).ToLower().Replace(".", "")).Replace("{$Year}", DateTime.Now.Year.ToString()).Replace("{$Month}", DateTime.Now.Month.ToString()).Replace(@"\", @"/");
                m_ShowPath = fileSavePath;
            }
            // Returns an empty string when uploads are disabled, though BtnUpload_Click has
            // already returned in that case.
            return fileSavePath;
        }

        private void GetScriptByModuleName(string thumbnailPath)
        {
            // FieldName is JavaScript-encoded before going into the script. The parent receives it
            // joined to the path by six | characters.
            string strField = HttpUtility.JavaScriptStringEncode(Request.QueryString["FieldName"].ToString());
            StringBuilder strb = new StringBuilder();
            strb.Append("<script language=\"javascript\" type=\"text/javascript\">");
            strb.Append("parent.insertAtCaret('" + strField + "||||||" + thumbnailPath + "');");
            strb.Append("</script>");
            Page.ClientScript.RegisterStartupScript(this.GetType(), "UpdateParent", strb.ToString());
        }

        /// <summary>
        /// 页面载入
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            badmin.CheckMulitLogin();
            // Page_Load runs on every request, including the upload postback, so these ViewState
            // entries are set from the query string each time.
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
                // Success messages also go through this call, not only errors.
                builder.Append("   parent.DealwithUploadErrMessage(\"" + manage + "\");");
                builder.Append("</script>");
                Page.ClientScript.RegisterStartupScript(this.GetType(), "ShowErr", builder.ToString());
            }
        }

    }
}
