/*
 * Captures every monitor at once into one new 32-bit bitmap the size of the virtual screen. The
 * caller owns the returned Bitmap and must dispose it.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DrariBex.DrariBexRemoteControl.Models
{
    /// <summary>
    /// 屏幕截图
    /// </summary>
    public static class ScreenCapture
    {
        /// <summary>
        /// 截取所有屏幕（虚拟屏幕）的图像
        /// </summary>
        public static Bitmap GetVirtualScreenImage()
        {
            Rectangle rect = SystemInformation.VirtualScreen;
            Bitmap bitmap = new Bitmap(rect.Width, rect.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Left and Top are negative when a monitor sits left of or above the primary one.
                // Copying from there to (0,0) shifts the whole desktop into the bitmap.
                g.CopyFromScreen(rect.Left, rect.Top, 0, 0, rect.Size, CopyPixelOperation.SourceCopy);
            }
            return bitmap;
        }
    }
}
