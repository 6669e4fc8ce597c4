// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls), which no registry serves.
// Plain stand-in: holds the application theme and the Windows8 palette values the program sets;
// the stand-in controls draw with the WPF system look and the program's own resource dictionaries.
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// 主题基类
    /// </summary>
    public class Theme
    {
    }

    /// <summary>
    /// Windows8 主题
    /// </summary>
    public class Windows8Theme : Theme
    {
    }

    /// <summary>
    /// 主题管理
    /// </summary>
    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    /// <summary>
    /// Windows8 主题的字体与颜色
    /// </summary>
    public class Windows8Palette
    {
        private static readonly Windows8Palette _palette = new Windows8Palette();

        public static Windows8Palette Palette
        {
            get { return _palette; }
        }

        public FontFamily FontFamily { get; set; }

        public FontFamily FontFamilyLight { get; set; }

        public FontFamily FontFamilyStrong { get; set; }

        public double FontSize { get; set; }

        public double FontSizeS { get; set; }

        public double FontSizeXS { get; set; }

        public double FontSizeL { get; set; }

        public double FontSizeXL { get; set; }

        public double FontSizeXXL { get; set; }

        public double FontSizeXXXL { get; set; }

        public Color BasicColor { get; set; }

        public Color AccentColor { get; set; }
    }
}
