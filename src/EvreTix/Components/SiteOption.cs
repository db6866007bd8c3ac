/*
 * XmlSerializer fills each property from the element of the same name. Absent elements leave the
 * default: null for strings, 0 or false otherwise.
 */
namespace EvreTix.Components
{
    /// <summary>
    /// 站点设置（Config/Site.config）
    /// </summary>
    public class SiteOption
    {
        public string Videourl { get; set; }
        /// <summary>视频客户端调用 fcheck 的 apiKey</summary>
        public string ApiKey { get; set; }
        /// <summary>上传图片的最大大小（KB）</summary>
        public int UploadPicMaxSize { get; set; }
        /// <summary>允许上传的图片类型，如 jpg|gif|png</summary>
        public string UploadPicExts { get; set; }
        /// <summary>节点文档允许上传的文件类型，如 doc|docx|jpg</summary>
        public string UploadFileExts { get; set; }
        public bool EnableUploadFiles { get; set; }
        /// <summary>站点根下的上传目录</summary>
        public string UploadDir { get; set; }
    }
}
