/*
 * Lets the main window use an image as its skin. SkinViewModel lists the picture files in the Skin
 * folder next to the program, each as a SkinItemViewModel holding a name and a full path. SetTheme
 * on the shared ThemeEx instance sets the chosen image as the main window's background.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrariBex.ResourceDictionary
{
    /// <summary>
    /// 自定义皮肤（主界面换肤，学校 cd_sszx）
    /// </summary>
    public class CustomThemeSettings
    {
        /// <summary>
        /// Single shared instance, so the Skin folder is scanned only once, when this instance is
        /// created.
        /// </summary>
        public static readonly CustomThemeSettings ThemeEx = new CustomThemeSettings();

        /// <summary>
        /// 可选皮肤
        /// </summary>
        public SkinViewModel SkinVM { get; private set; }

        private CustomThemeSettings()
        {
            SkinVM = new SkinViewModel();
        }

        /// <summary>
        /// 换肤：把所选皮肤图片设为主窗口背景
        /// </summary>
        public void SetTheme(SkinItemViewModel skin)
        {
            // Nothing happens when no skin is given or when no application or main window exists
            // yet.
            if (skin == null || Application.Current == null || Application.Current.MainWindow == null)
            {
                return;
            }
            // URI holds a full file path, which parses as an absolute URI; RelativeOrAbsolute also
            // accepts a relative path.
            ImageBrush brush = new ImageBrush(new BitmapImage(new Uri(skin.URI, UriKind.RelativeOrAbsolute)));
            // UniformToFill keeps the image's aspect ratio and crops it so the whole window is
            // covered.
            brush.Stretch = Stretch.UniformToFill;
            Application.Current.MainWindow.Background = brush;
        }
    }

    /// <summary>
    /// 皮肤列表：程序目录下 Skin 文件夹中的图片
    /// </summary>
    public class SkinViewModel
    {
        public ObservableCollection<SkinItemViewModel> URILst { get; private set; }

        public SkinViewModel()
        {
            URILst = new ObservableCollection<SkinItemViewModel>();
            // BaseDirectory is the program's folder, so the list does not depend on the current
            // working directory.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Skin");
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    // The extension test ignores letter case, so Blue.PNG is listed under the name
                    // Blue; files with other extensions are skipped.
                    string ext = Path.GetExtension(file).ToLower();
                    if (ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".bmp")
                    {
                        URILst.Add(new SkinItemViewModel { Name = Path.GetFileNameWithoutExtension(file), URI = file });
                    }
                }
            }
        }
    }

    /// <summary>
    /// 一个皮肤
    /// </summary>
    public class SkinItemViewModel
    {
        public string Name { get; set; }

        /// <summary>
        /// 皮肤图片地址
        /// </summary>
        public string URI { get; set; }

        /// <summary>
        /// Controls that show this item without a template display the skin name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
