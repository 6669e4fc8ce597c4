// Stand-in for GifImageLib (the GifImage control of the image viewers), which no registry serves.
// Does the real work for still pictures: Source (a file path or URI) is loaded and shown;
// an animated GIF shows its first frame only.
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace GifImageLib
{
    /// <summary>
    /// 按路径显示图片的控件
    /// </summary>
    public class GifImage : Image
    {
        private string source;

        /// <summary>
        /// 图片路径
        /// </summary>
        public new string Source
        {
            get { return source; }
            set
            {
                source = value;
                if (string.IsNullOrEmpty(value))
                {
                    base.Source = null;
                    return;
                }
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.UriSource = new Uri(value, UriKind.RelativeOrAbsolute);
                bi.EndInit();
                base.Source = bi;
            }
        }
    }
}
