/*
 * Posts files through three upload pages with PostBack and checks what each page saves in the
 * site's copy. Each check finds the saved path in the script the page writes back, then reads the
 * file from Site.Root. Watermark checks count dark pixels on a plain white picture. Watermarking
 * is switched on by editing Water.config and switched off again in a finally block, because other
 * tests compare saved bytes with the uploaded picture.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace EvreTix.Tests
{
    /// <summary>
    /// 三个上传页面和两种水印
    /// </summary>
    [Collection("site")]
    public class UploadTests
    {
        private readonly Site site;

        public UploadTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// Field name, file name and content, in the order PostBack adds them to the form.
        /// </summary>
        private static Tuple<string, string, byte[]> File(string field, string name, byte[] content)
        {
            return Tuple.Create(field, name, content);
        }

        /// <summary>64x64 的白色图片</summary>
        private static byte[] Picture(ImageFormat format)
        {
            using (Bitmap bitmap = new Bitmap(64, 64))
            using (MemoryStream stream = new MemoryStream())
            {
                // Every pixel is cleared to white, so any pixel that Marked counts was drawn by
                // the site.
                Graphics.FromImage(bitmap).Clear(Color.White);
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        /// <summary>图片中不是白色的像素数</summary>
        private int Marked(string file)
        {
            using (Bitmap bitmap = new Bitmap(new MemoryStream(System.IO.File.ReadAllBytes(Path.Combine(site.Root, file)))))
            {
                int marked = 0;
                for (int x = 0; x < bitmap.Width; x++)
                {
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        // Counts pixels with brightness below 0.8; an untouched white picture
                        // gives 0.
                        marked += bitmap.GetPixel(x, y).GetBrightness() < 0.8 ? 1 : 0;
                    }
                }
                return marked;
            }
        }

        private void Water(bool isUsed, string waterClass)
        {
            string config = site.Root + "/Config/Water.config";
            // Rewrites only the IsUsed and WaterClass elements and leaves the rest of the config
            // as it was; the next upload is expected to follow the new values.
            string xml = Regex.Replace(System.IO.File.ReadAllText(config), "<IsUsed>.*</IsUsed>", "<IsUsed>" + isUsed.ToString().ToLower() + "</IsUsed>");
            System.IO.File.WriteAllText(config, Regex.Replace(xml, "<WaterClass>.*</WaterClass>", "<WaterClass>" + waterClass + "</WaterClass>"));
        }

        private HttpClient UserClient(int id)
        {
            // The user name is "up" plus the id, so each test passes an id that no other test
            // uses.
            site.AddUser(id, "up" + id, "pw" + id);
            HttpClient client = site.Client();
            site.Login(client, "up" + id, "pw" + id);
            return client;
        }

        private string UserUpload(HttpClient client, params Tuple<string, string, byte[]>[] files)
        {
            return site.PostBack(client, "Commons/UserUpload.aspx?FieldName=f", "BtnUpload", files);
        }

        [Fact]
        public void EditorSavesEachAllowedPicture()
        {
            HttpClient client = site.Client();
            // The page states the 1024K limit before anything is posted.
            Assert.Contains("图片大小不能超过1024K", site.Get(client, "Common/UploadMultiPicEditor.aspx"));
            string answer = site.PostBack(client, "Common/UploadMultiPicEditor.aspx", "Button1",
                File("FupFile1", "a.png", Picture(ImageFormat.Png)), File("FupFile2", "b.txt", new byte[] { 1 }), File("FupFile3", "c.jpg", Picture(ImageFormat.Jpeg)));
            // Saved paths sit in a folder named by the four-digit year and the two-digit month.
            MatchCollection images = Regex.Matches(answer, "setImg\\('(UploadFiles/FCKeditor/pic/" + DateTime.Now.ToString("yyyyMM") + "/\\w+\\.(png|jpg))'\\);");
            Assert.Equal(2, images.Count);
            // The PNG must be stored byte for byte, which needs the watermark off; the JPEG is
            // only checked to exist.
            Assert.Equal(Picture(ImageFormat.Png), System.IO.File.ReadAllBytes(Path.Combine(site.Root, images[0].Groups[1].Value)));
            Assert.True(System.IO.File.Exists(Path.Combine(site.Root, images[1].Groups[1].Value)));
            Assert.Contains("window.parent.Cancel()", answer);
        }

        [Fact]
        public void UserUploadSavesAnAllowedFileOfALoggedInUser()
        {
            // Without a login the page answers with a plain message instead of the form.
            Assert.Equal("您还没有登录，请先登录！", site.Get(site.Client(), "Commons/UserUpload.aspx?FieldName=f"));
            HttpClient client = UserClient(90);
            Assert.Contains("DealwithUploadErrMessage(\"请指定一个上传文件\")", UserUpload(client));
            Assert.Contains("DealwithUploadErrMessage(\"上传的文件类型不允许！\")", UserUpload(client, File("FupFile", "x.exe", new byte[] { 1 })));
            // The FieldName f%22 arrives as f" and must be echoed inside the script string as f\".
            string answer = site.PostBack(client, "Commons/UserUpload.aspx?FieldName=f%22", "BtnUpload", File("FupFile", "a.png", Picture(ImageFormat.Png)));
            // This folder uses Year and Month without zero padding, unlike the editor's yyyyMM.
            Match saved = Regex.Match(answer, "DealwithUploadPic\\(\"(UploadFiles/UserUpload/png/" + DateTime.Now.Year + "/" + DateTime.Now.Month + "/\\w+\\.png)\",\"f\\\\\"\"\\);");
            Assert.True(saved.Success, answer);
            Assert.Contains("DealwithUploadErrMessage(\"文件上传成功\")", answer);
            Assert.Equal(Picture(ImageFormat.Png), System.IO.File.ReadAllBytes(Path.Combine(site.Root, saved.Groups[1].Value)));
        }

        [Fact]
        public void WatermarkDrawsTheLogoOrTheWord()
        {
            HttpClient client = UserClient(91);
            try
            {
                // Both water classes must leave more than 20 dark pixels on the white picture.
                foreach (string waterClass in new[] { "1", "2" })
                {
                    Water(true, waterClass);
                    string answer = UserUpload(client, File("FupFile", "a.png", Picture(ImageFormat.Png)));
                    string saved = Regex.Match(answer, "DealwithUploadPic\\(\"([^\"]+)\"").Groups[1].Value;
                    Assert.True(Marked(saved) > 20, waterClass);
                }
            }
            finally
            {
                // Resets the config so that uploads in later tests are saved unchanged.
                Water(false, "1");
            }
        }

        [Fact]
        public void DocUploadWatermarksAPictureUnderTheNodesFolder()
        {
            // The manager's password is stored as given and sent back as-is in the ManageState
            // cookie below.
            site.Sql("INSERT INTO ZL_Manager (AdminName, AdminPassword) VALUES ('boss', 'B055')");
            site.Sql("INSERT INTO ZL_Node (NodeID, NodeDir) VALUES (92, 'news')");
            HttpClient client = UserClient(92);
            // Being logged in as an ordinary user is not enough for this page.
            Assert.Equal("您还没有以管理员身份登录！", site.Get(client, "Commons/DocUpload.aspx?NodeId=92&FieldName=f"));
            // A raw Cookie header supplies the admin state alongside the session cookies the
            // container already sends.
            client.DefaultRequestHeaders.Add("Cookie", "ManageState=AdminName=boss&Password=B055");
            Water(true, "1");
            try
            {
                Assert.Contains("DealwithUploadErrMessage(\"上传的文件类型不允许！\")", site.PostBack(client, "Commons/DocUpload.aspx?NodeId=92&FieldName=f", "BtnUpload", File("FupFile", "x.exe", new byte[] { 1 })));
                string answer = site.PostBack(client, "Commons/DocUpload.aspx?NodeId=92&FieldName=f'", "BtnUpload", File("FupFile", "a.jpg", Picture(ImageFormat.Jpeg)));
                Match saved = Regex.Match(answer, "parent.insertAtCaret\\('f\\\\u0027\\|\\|\\|\\|\\|\\|(news/jpg/" + DateTime.Now.Year + "/" + DateTime.Now.Month + "/\\w+\\.jpg)'\\);");
                Assert.True(saved.Success, answer);
                Assert.True(Marked("UploadFiles/" + saved.Groups[1].Value) > 20);
            }
            finally
            {
                Water(false, "1");
            }
        }
    }
}
