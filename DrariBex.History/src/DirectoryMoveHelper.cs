/*
 * Moves a directory tree into a destination and merges it with any folders already there. Files
 * are moved one at a time, and a same-named file in the target is replaced. Subfolders are handled
 * recursively, and each emptied source folder is deleted at the end.
 */
using System.IO;

namespace DrariBex.History
{
    /// <summary>
    /// 文件夹移动：目标已存在时合并，同名文件覆盖
    /// </summary>
    public static class DirectoryMoveHelper
    {
        /// <summary>
        /// 把源文件夹（含子文件夹）移到目标文件夹，完成后删除源文件夹
        /// </summary>
        public static void MoveDirectory(string strSourceDir, string strDestDir)
        {
            if (!Directory.Exists(strDestDir))
            {
                Directory.CreateDirectory(strDestDir);
            }
            foreach (string strFile in Directory.GetFiles(strSourceDir))
            {
                string strDestFile = Path.Combine(strDestDir, Path.GetFileName(strFile));
                if (File.Exists(strDestFile))
                {
                    // File.Move fails when the target file already exists, so the existing file is
                    // deleted first, which lets the source file overwrite it.
                    File.Delete(strDestFile);
                }
                File.Move(strFile, strDestFile);
            }
            foreach (string strDir in Directory.GetDirectories(strSourceDir))
            {
                MoveDirectory(strDir, Path.Combine(strDestDir, Path.GetFileName(strDir)));
            }
            // Files have been moved out and each subfolder was already moved and deleted by its
            // own recursive call, so what remains is the emptied source folder itself.
            Directory.Delete(strSourceDir, true);
        }
    }
}
