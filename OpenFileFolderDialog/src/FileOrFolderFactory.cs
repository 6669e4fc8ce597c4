/*
 * Builds the folder tree. GetTops gives the root nodes, and LoadFolders fills a node's Children
 * once, on first access through the Children getter. ExpanderCurrentItem reads one level ahead, so
 * each shown child already holds its own subfolders.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace OpenFileFolderDialog
{
    /// <summary>
    /// 读取文件夹节点
    /// </summary>
    public static class FileOrFolderFactory
    {
        /// <summary>
        /// 顶层节点：桌面、我的文档、最近使用项和各个驱动器
        /// </summary>
        public static ObservableCollection<FileOrFolderModel> GetTops()
        {
            var tops = new ObservableCollection<FileOrFolderModel>();
            // The three special folders get fixed display names and no parent.
            tops.Add(new FileOrFolderModel(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)), null, "桌面"));
            tops.Add(new FileOrFolderModel(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal)), null, "我的文档"));
            tops.Add(new FileOrFolderModel(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Recent)), null, "最近使用项"));
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Drives that are not ready, such as an empty optical drive, are left out.
                if (drive.IsReady)
                {
                    tops.Add(new FileOrFolderModel(drive.RootDirectory, null));
                }
            }
            return tops;
        }

        /// <summary>
        /// 节点展开时读出其子文件夹的下一级，使之可以再展开
        /// </summary>
        public static void ExpanderCurrentItem(FileOrFolderModel item)
        {
            // Reading item.Children first loads item itself if that has not happened yet.
            foreach (FileOrFolderModel child in item.Children)
            {
                LoadFolders(child);
            }
        }

        /// <summary>
        /// 读取文件夹的子文件夹（无权限的跳过）
        /// </summary>
        internal static void LoadFolders(FileOrFolderModel folder)
        {
            if (folder.IsFile || folder.IsLoaded)
            {
                return;
            }
            // Marked before reading because folder.Children below calls back into this method,
            // which then returns at once instead of recursing; a folder whose read throws keeps
            // whatever was added and is not retried.
            folder.IsLoaded = true;
            try
            {
                foreach (DirectoryInfo dir in folder.DirInfo.GetDirectories())
                {
                    // A folder with Hidden, System or both set gives a non-zero mask and is
                    // skipped.
                    if ((dir.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0)
                    {
                        folder.Children.Add(new FileOrFolderModel(dir, folder));
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
