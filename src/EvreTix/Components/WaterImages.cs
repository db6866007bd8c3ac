/*
 * Draws a watermark on an image and saves the result. DrawImage and DrawFont get the mark's size
 * from the logo or from the measured text, then hand it with a drawing callback to Draw. Draw
 * places the mark from lopostion, runs the callback and saves in the source's format.
 */
using System.Drawing;
using System.IO;
using EvreTix.Common;

namespace EvreTix.Components
{
    /// <summary>
    /// 给图片加水印（图片经流读写：libgdiplus 不认 MONO_IOMAP 的路径）
    /// </summary>
    public class WaterImages
    {
        /// <summary>
        /// 把 logo 画在 src 图片的设定位置，存为 dest
        /// </summary>
        public void DrawImage(string src, string logo, string dest)
        {
            using (Image mark = Image.FromStream(new MemoryStream(File.ReadAllBytes(logo))))
            {
                Draw(src, dest, WaterModuleConfig.WaterConfig.lopostion, mark.Size, (g, p) => g.DrawImage(mark, p.X, p.Y, mark.Width, mark.Height));
            }
        }

        /// <summary>
        /// 把设定的水印文字画在 src 图片的设定位置，存为 dest
        /// </summary>
        public void DrawFont(string src, string dest)
        {
            WaterConfig config = WaterModuleConfig.WaterConfig;
            // The text is measured on a throwaway 1x1 bitmap, because measuring needs a Graphics
            // before the target image is open.
            using (Font font = new Font(config.WaterWordType, 16))
            using (Bitmap measure = new Bitmap(1, 1))
            using (Graphics g0 = Graphics.FromImage(measure))
            {
                Size size = g0.MeasureString(config.WaterWord, font).ToSize();
                Draw(src, dest, config.lopostion, size, (g, p) => g.DrawString(config.WaterWord, font, Brushes.Gray, p));
            }
        }

        private void Draw(string src, string dest, string lopostion, Size mark, System.Action<Graphics, Point> draw)
        {
            // Reading all the bytes first leaves no handle open on src, so dest may be the same
            // file.
            using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(src))))
            using (Bitmap bitmap = new Bitmap(image))
            {
                int position = DataConverter.CLng(lopostion);
                if (position < 1 || position > 9)
                {
                    position = 9;
                }
                // Positions 1-9 form a 3x3 grid, where column (p-1)%3 and row (p-1)/3 each take 0,
                // half or all of the free space. For position 6 on an 800x600 image with a 100x50
                // mark: x=2*700/2=700 and y=1*550/2=275.
                int x = (position - 1) % 3 * (bitmap.Width - mark.Width) / 2;
                int y = (position - 1) / 3 * (bitmap.Height - mark.Height) / 2;
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    draw(g, new Point(x, y));
                }
                using (FileStream stream = File.Create(dest))
                {
                    // Saving with RawFormat keeps the source's file type, so a JPEG stays a JPEG.
                    bitmap.Save(stream, image.RawFormat);
                }
            }
        }
    }
}
