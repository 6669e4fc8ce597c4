/*
 * Writes images into the capture directory under names taken from the current time in milliseconds
 * and returns the new path through an out parameter. One overload re-encodes a Bitmap, choosing
 * its extension and encoder from the format it was decoded from. Another copies an existing file
 * and keeps its extension. The GIF method always encodes as GIF.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows;

namespace DrariBex.Core
{
    public class CaptureImageManager
    {
        /// <summary>
        /// 保存bitmap为文件,传出filename
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="filename"></param>
        public void SaveBitmap(Bitmap bmp, out string filename)
        {
            // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds; two saves in the
            // same millisecond produce the same path.
            string picName = string.Format("{0}\\{1}", ApplicationDataCacheDir.CaptureImageDir, DateTime.Now.Ticks / 10000);
            // JPEG is both the explicit JPEG case and the fallback for any other source format.
            ImageFormat format = ImageFormat.Jpeg;
            // A bitmap built in memory rather than decoded from a file reports MemoryBmp and ends
            // up in the JPEG fallback.
            if (bmp.RawFormat.Equals(ImageFormat.Jpeg))
            {
                filename = string.Format("{0}.jpg", picName);
            }
            else if (bmp.RawFormat.Equals(ImageFormat.Png))
            {
                filename = string.Format("{0}.png", picName);
                format = ImageFormat.Png;
            }
            else if (bmp.RawFormat.Equals(ImageFormat.Bmp))
            {
                filename = string.Format("{0}.bmp", picName);
                format = ImageFormat.Bmp;
            }
            else
            {
                filename = string.Format("{0}.jpg", picName);
            }
            FileStream fs = new FileStream(filename, FileMode.OpenOrCreate);
            bmp.Save(fs, format);
            fs.Flush();
            fs.Close();
        }
        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="imgPath"></param>
        /// <param name="filename"></param>
        public void SaveBitmap(string imgPath, out string filename)
        {
            // A missing source file gives an empty filename and copies nothing.
            if (File.Exists(imgPath))
            {
                string picName = string.Format("{0}\\{1}", ApplicationDataCacheDir.CaptureImageDir, DateTime.Now.Ticks / 10000);
                // GetExtension includes the leading dot, e.g. ".png", and returns empty when the
                // source has no extension.
                string suffix = Path.GetExtension(imgPath);
                filename = picName + suffix;
                // The true argument overwrites a file that already has the same name.
                File.Copy(imgPath, filename,true);
            }
            else
            {
                filename = "";
            }
        }

        /// <summary>
        /// 保存gif
        /// </summary>
        /// <param name="image"></param>
        /// <param name="filename"></param>
        public void SaveGif(Image image, out string filename)
        {
            filename = string.Format("{0}.gif", string.Format("{0}\\{1}", ApplicationDataCacheDir.CaptureImageDir, DateTime.Now.Ticks / 10000));
            FileStream fs = new FileStream(filename, FileMode.OpenOrCreate);
            image.Save(fs, ImageFormat.Gif);
            fs.Flush();
            fs.Close();
        }
    }
}
