/*
 * Maps a file name by its extension to the resource path of a PNG icon, in a small and a large
 * icon set. It also tells whether a file is one of the document types that can be previewed after
 * conversion. Both icon paths share GetIconName, which returns the folder icon name for non-files,
 * the first FileTypes group whose extension ends the name, or a fallback name.
 */
namespace DrariBex.Common.Helper
{
    /// <summary>
    /// 按文件名的扩展名取文件类型图标的地址，判断文件能否在线预览
    /// </summary>
    public static class FileTypeUrlHelper
    {
        /// <summary>
        /// 扩展名与图标名（未列出的扩展名用“其他”）
        /// </summary>
        private static readonly string[][] FileTypes =
        {
            new[] { "Excel", ".xls", ".xlsx" },
            new[] { "pdf", ".pdf" },
            new[] { "ppt", ".ppt", ".pptx" },
            new[] { "txt", ".txt", ".ini" },
            new[] { "word", ".doc", ".docx" },
            new[] { "视频", ".rm", ".rmvb", ".mpeg", ".mov", ".mtv", ".dat", ".wmv", ".avi", ".3gp", ".amv", ".flv", ".mp4", ".flash" },
            new[] { "图片", ".bmp", ".jpg", ".jpeg", ".png", ".ico", ".gif" },
            new[] { "压缩", ".zip", ".rar" },
            new[] { "音频", ".mp3", ".wma", ".wav" }
        };

        /// <summary>
        /// 能转换后在线预览的文档
        /// </summary>
        private static readonly string[] TransformTypes = { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".txt" };

        /// <summary>
        /// 小图标地址
        /// </summary>
        public static string GetFileTypeURL(string name, bool isFile)
        {
            return "/DrariBex.Common;component/CustomResources/FileType/" + GetIconName(name, isFile) + ".png";
        }

        /// <summary>
        /// 大图标地址
        /// </summary>
        public static string GetBigFileType1URL(string name, bool isFile)
        {
            return "/DrariBex.Common;component/CustomResources/BigFileType1/" + GetIconName(name, isFile) + ".png";
        }

        /// <summary>
        /// 文件能否转换后在线预览
        /// </summary>
        public static bool CanTransform(string name)
        {
            foreach (string suffix in TransformTypes)
            {
                // Case is ignored here, so "Report.PDF" counts as previewable.
                if (name.EndsWith(suffix, System.StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static string GetIconName(string name, bool isFile)
        {
            if (!isFile)
            {
                return "文件夹";
            }
            // Groups are checked in table order, and index 0 holds the icon name rather than an
            // extension, so the scan starts at 1. "a.mp4" returns the 视频 group name, and a name
            // with no listed extension gets 其他.
            foreach (string[] type in FileTypes)
            {
                for (int i = 1; i < type.Length; i++)
                {
                    if (name.EndsWith(type[i]))
                    {
                        return type[0];
                    }
                }
            }
            return "其他";
        }
    }
}
