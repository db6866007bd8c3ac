/*
 * XmlSerializer fills these by element name. WaterImages reads lopostion for every mark, and
 * WaterWord with WaterWordType for text marks.
 */
namespace EvreTix.Components
{
    /// <summary>
    /// 水印设置（Config/Water.config）
    /// </summary>
    public class WaterConfig
    {
        public bool IsUsed { get; set; }
        /// <summary>"1" 为图片水印，其他为文字水印</summary>
        public string WaterClass { get; set; }
        /// <summary>水印图片，站点根下的路径</summary>
        public string imgLogo { get; set; }
        /// <summary>水印位置：1 至 9 为左上至右下（按行），其他为右下</summary>
        public string lopostion { get; set; }
        public string WaterWord { get; set; }
        /// <summary>水印文字的字体</summary>
        public string WaterWordType { get; set; }
    }
}
