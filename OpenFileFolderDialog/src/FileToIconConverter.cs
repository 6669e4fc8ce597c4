/*
 * Gets the shell's icon for a file or folder path and turns it into a WPF ImageSource. GetImage
 * calls SHGetFileInfo with the icon flags, builds a BitmapSource from the returned icon handle and
 * then frees the handle. Convert uses GetImage to show a small icon for a bound FileOrFolderModel.
 * Any failure gives null, meaning no image.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OpenFileFolderDialog
{
    /// <summary>
    /// 取文件或文件夹在系统中的图标
    /// </summary>
    public class FileToIconConverter : IValueConverter
    {
        /// <summary>
        /// Laid out field by field like the Win32 structure so SHGetFileInfo can fill it; the two
        /// strings are fixed-size character buffers of 260 and 80.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// 取路径的图标，size 大于16时取大图标
        /// </summary>
        public ImageSource GetImage(string path, int size)
        {
            try
            {
                SHFILEINFO info = new SHFILEINFO();
                // For size 16 the flags are 0x100 | 0x1 = 0x101 (small icon); for size 32 they are
                // 0x100 | 0x0 = 0x100 (large icon).
                uint flags = SHGFI_ICON | (size > 16 ? SHGFI_LARGEICON : SHGFI_SMALLICON);
                // Failure is detected below through a zero hIcon rather than through the return
                // value.
                SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), flags);
                if (info.hIcon == IntPtr.Zero)
                {
                    return null;
                }
                BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // The shell hands the icon handle to the caller, so it is destroyed once the
                // bitmap has been built from it.
                DestroyIcon(info.hIcon);
                return source;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FileOrFolderModel item = value as FileOrFolderModel;
            // Always asks for the 16-pixel size, so bound items get small icons; values of any
            // other type give null.
            return item == null ? null : GetImage(item.Path, 16);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: nothing is converted back.
            return null;
        }
    }
}
