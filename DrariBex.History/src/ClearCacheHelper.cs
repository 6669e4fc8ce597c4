/*
 * Empties the avatar cache folder by deleting its files and subfolders, but keeps the folder
 * itself.
 */
using System;
using System.IO;
using DrariBex.Core;
using DrariBex.Common;

namespace DrariBex.History
{
    /// <summary>
    /// 缓存清理
    /// </summary>
    public static class ClearCacheHelper
    {
        /// <summary>
        /// 清空头像缓存文件夹（启动时调用，头像随后重新下载）
        /// </summary>
        public static void ClearUserHeaderDir()
        {
            // Any failure, such as a file in use, stops the clearing partway and is only logged;
            // files already deleted stay deleted.
            try
            {
                DirectoryInfo directory = new DirectoryInfo(ApplicationDataCacheDir.UserHeaderDir);
                // A missing folder means there is nothing to clear.
                if (!directory.Exists)
                {
                    return;
                }
                foreach (FileInfo file in directory.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo dir in directory.GetDirectories())
                {
                    // Subfolders are deleted recursively, including everything inside them.
                    dir.Delete(true);
                }
            }
            catch (Exception ex)
            {
                NewLog.Instance.WriteCommon_log("清空头像缓存失败", ex);
            }
        }
    }
}
